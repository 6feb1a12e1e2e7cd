/*
 * Serves admin pages for product complaints, each gated on the "UserName5" session key and
 * otherwise sending the user to the Home controller's AdminLogin action. Both list actions load
 * active delivery men into ViewBag.del, fetch active complaints with a status filter ordered
 * newest complaint first, then narrow them in memory by the optional day, month and year values
 * into ViewBag.lst. ReportDashboard only performs the session check before rendering its view.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using CyveDex.Models;

namespace CyveDex.Controllers
{
    public partial class AdminHeadController : Controller
    {
        /// <summary>
        /// Lists complaints whose Status is exactly "Pending", matching dates against ComplainDate.
        /// </summary>
        public ActionResult PendinComplaim_List(int? day, int? month, int? year)
        {
            if (Session["UserName5"] != null)
            {
                int id = Convert.ToInt32(Session["AdminId"]);
                var date = DateTime.Now;
                ViewBag.del = db.Tbl_DeliveryManMaster.Where(x => x.IsActive == true).ToList();
                // ToList runs the database query here, so the date branches below filter in memory
                // and keep this descending ComplainDate order.
                var lst = db.VWProductComplainMasters.Where(x => x.IsAsctive == true&&x.Status=="Pending").OrderByDescending(x => x.ComplainDate).ToList();


                // Conditions based on the provided day, month, and year
                if (year > 0 && month > 0 && day > 0)
                {
                    // All three parts must be positive to match one exact day.
                    ViewBag.lst = lst.Where(x => x.ComplainDate.Value.Day == day &&
                                         x.ComplainDate.Value.Month == month &&
                                         x.ComplainDate.Value.Year == year).ToList();
                }
                else if (year > 0 && month > 0 && (day == null || day == 0))
                {
                    // A positive year and month with day null or 0 matches the whole month.
                    ViewBag.lst = lst.Where(x => x.ComplainDate.Value.Month == month &&
                                         x.ComplainDate.Value.Year == year).ToList();
                }
                else if (year > 0 && (month ?? 0) == 0 && (day ?? 0) == 0)
                {
                    // A positive year with month and day each null or 0 matches the whole year.
                    ViewBag.lst = lst.Where(x =>
                                         x.ComplainDate.Value.Year == year).ToList();
                }


                else if (year == null && month == null && day == null)
                {
                    // Only all three null shows the unfiltered list; other mixes, such as a month
                    // without a year or a year of 0, match no branch and leave ViewBag.lst unset.
                    ViewBag.lst = lst;

                }
                return View();
            }
            return RedirectToAction("AdminLogin", "Home");
        }

        /// <summary>
        /// Same flow as the pending list, but keeps status "Delivered" or "Close" and matches dates
        /// against ClosingDate while still ordering by ComplainDate.
        /// </summary>
        public ActionResult DeliverComplaim_List(int? day, int? month, int? year)
        {
            if (Session["UserName5"] != null)
            {
                int id = Convert.ToInt32(Session["AdminId"]);
                var date = DateTime.Now;
                ViewBag.del = db.Tbl_DeliveryManMaster.Where(x => x.IsActive == true).ToList();
                var lst = db.VWProductComplainMasters.Where(x => x.IsAsctive == true && (x.Status=="Delivered"||x.Status== "Close")).OrderByDescending(x => x.ComplainDate).ToList();


                // Conditions based on the provided day, month, and year
                if (year > 0 && month > 0 && day > 0)
                {
                    ViewBag.lst = lst.Where(x => x.ClosingDate.Value.Day == day &&
                                         x.ClosingDate.Value.Month == month &&
                                         x.ClosingDate.Value.Year == year).ToList();
                }
                else if (year > 0 && month > 0 && (day == null || day == 0))
                {
                    ViewBag.lst = lst.Where(x => x.ClosingDate.Value.Month == month &&
                                         x.ClosingDate.Value.Year == year).ToList();
                }
                else if (year > 0 && (month ?? 0) == 0 && (day ?? 0) == 0)
                {
                    ViewBag.lst = lst.Where(x =>
                                         x.ClosingDate.Value.Year == year).ToList();
                }


                else if (year == null && month == null && day == null)
                {
                    ViewBag.lst = lst;

                }
                return View();
            }
            return RedirectToAction("AdminLogin", "Home");
        }

        /// <summary>
        /// Renders the report view only when the admin session key is present.
        /// </summary>
        public ActionResult ReportDashboard()
        {
            if (Session["UserName5"] != null)
            {
                return View();
            }
            return RedirectToAction("AdminLogin", "Home");
        }
    }
}
