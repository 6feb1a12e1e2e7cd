/*
 * Both admin actions check the "UserName5" session entry and redirect to the admin login when it
 * is absent. Otherwise they fill ViewBag from the shared db context and render the default view.
 * One action gathers active products, a customer or distributor record, its payment rows and its
 * active bulk invoices. The other filters active supplier payment records by a day, month and
 * year.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using CyveDex.Models;
using System.Security.Cryptography;

namespace CyveDex.Controllers
{
    public partial class AdminHeadController : Controller
    {
        /// <summary>
        /// If both ids are given, the distributor block runs second, so ViewBag.user, prd, inst and
        /// inv end up with distributor values while ViewBag.data still holds the registration
        /// record.
        /// </summary>
        public ActionResult BulkOrderUserPayDetail(int? UserId, int? Disfk)
        {
            if (Session["UserName5"] != null)
            {
                if (UserId != null)
                {
                    List<Tbl_Product>prd=db.Tbl_Product.Where(x=>x.IsActive==true).ToList();
                    ViewBag.prd = prd;
                    ViewBag.user = UserId;
                    // FirstOrDefault leaves ViewBag.data null when no active registration has this
                    // UID.
                    var data = db.Tbl_Registration.Where(x => x.IsActive == true && x.UID == UserId).FirstOrDefault();
                    ViewBag.data = data;
                    List<PaymentMaster> inst = db.PaymentMasters.Where(x => x.cust_FK == UserId).ToList();
                    ViewBag.inst = inst;
                    List<Tbl_BulkInvoiceMaster> inv = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && x.UserPk == UserId).ToList();
                    ViewBag.inv = inv;
                }
                if (Disfk != null)
                {
                    List<Tbl_Product> prd = db.Tbl_Product.Where(x => x.IsActive == true).ToList();
                    ViewBag.prd = prd;
                    ViewBag.user = Disfk;
                    var data2 = db.Tbl_Distributor.Where(x => x.IsActive == true && x.dist_pk == Disfk).FirstOrDefault();
                    ViewBag.data2 = data2;
                    List<PaymentMaster> inst = db.PaymentMasters.Where(x => x.DistFk == Disfk).ToList();
                    ViewBag.inst = inst;
                    List<Tbl_BulkInvoiceMaster> inv = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && x.DistFk == Disfk).ToList();
                    ViewBag.inv = inv;
                }

                return View();
            }
            return RedirectToAction("AdminLogin", "Home");
        }

        public ActionResult TotalPurchaseRecord(int? day, int? month, int? year)
        {
            if (Session["UserName5"] != null)
            {
                // All matching rows are loaded first, newest PayDate first. The date filters below
                // then run in memory on this list and keep that order.
                List<VWSupplierPayMaster> container = db.VWSupplierPayMasters.Where(x => x.IsActive == true).OrderByDescending(x => x.PayDate).ToList();
                // At most one branch below assigns ViewBag.data. A year with month 0 and day 5
                // matches none of them, so ViewBag.data is left unset.
                if (year > 0 && month > 0 && day > 0)
                {
                    List<VWSupplierPayMaster>data=container.Where(x => x.PayDate.Value.Day == day && x.PayDate.Value.Month == month && x.PayDate.Value.Year == year).ToList();
                    ViewBag.data = data;
                }
                if (year > 0 && month > 0 && (day == null || day == 0))
                {
                    List<VWSupplierPayMaster> data = container.Where(x => x.PayDate.Value.Month == month && x.PayDate.Value.Year == year).ToList();
                    ViewBag.data = data;
                }
                // Using ?? here treats a missing month or day the same as zero, so a year alone
                // selects that whole year.
                if (year > 0 && (month ?? 0) == 0 && (day ?? 0) == 0)
                {
                    ViewBag.data = container.Where(x => x.PayDate.Value.Year == year).ToList();
                }
                // All zeros, or all three absent in the next branch, show the full unfiltered
                // list.
                if (year == 0 && month == 0 && day == 0)
                {
                    ViewBag.data = container;
                }
                if (year == null && month == null && day == null)
                {
                    ViewBag.data = container;
                }
                return View();
            }
            return RedirectToAction("AdminLogin", "Home");
        }
    }
}
