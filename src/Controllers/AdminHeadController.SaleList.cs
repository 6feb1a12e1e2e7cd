/*
 * Serves the admin sale list: with an admin session it loads admin fund rows and one active bulk
 * invoice row per user, narrows the fund rows by whichever of day, month and year are given, and
 * hands both to the view through ViewBag; otherwise it redirects to the admin login.
 */
using CyveDex.Models;
using Spire.Xls;
using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using ZXing.QrCode.Internal;
using System.Security.Principal;

namespace CyveDex.Controllers
{
    public partial class AdminHeadController : Controller
    {
        public ActionResult SaleList(int? day, int? month, int? year)
        {
            if (Session["UserName5"] != null)
            {
                int adminId = Convert.ToInt32(Session["AdminId"]);

                // The date filters below run in memory on this list, so every admin row with order
                // number 1000 or more is fetched first.
                var dat = db.vw_Fund2_master.Where(x => x.FundMaster == "Admin" && x.order_no >= 1000).ToList();

                // Grouping by UserPk keeps one active bulk invoice row per user.
                var bulk = db.VWBulkInvoiceMasters.Where(x => x.IsActive == true).GroupBy(x => x.UserPk).Select(x => x.OrderByDescending(y => y.UserPk).FirstOrDefault()).ToList();

                ViewBag.bulk = bulk;

                if (year > 0 && month > 0 && day > 0)
                {
                    var filteredData = dat.Where(x => x.cdate.Value.Day == day && x.cdate.Value.Month == month && x.cdate.Value.Year == year).ToList();
                    ViewBag.data = filteredData;
                }

                if (year > 0 && month > 0 && (day == null || day == 0))
                {
                    var filteredData = dat.Where(x => x.cdate.Value.Month == month && x.cdate.Value.Year == year).ToList();
                    ViewBag.data = filteredData;
                }
                if (year > 0 && (month ?? 0) == 0 && (day ?? 0) == 0)
                {
                    var filteredData = dat.Where(x => x.cdate.Value.Year == year).ToList();
                    ViewBag.data = filteredData;
                }

                // The list stays unfiltered only when all three are null; other mixes, such as a
                // month without a year, leave ViewBag.data unset.
                if (year == null && month == null && day == null)
                {

                    ViewBag.data = dat;
                }

                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }


    }
}
