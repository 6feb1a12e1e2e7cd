/*
 * Serves admin reports on purchases and sales by date, and each action first checks the
 * "UserName5" session key. Two actions return JSON monthly totals for one year. Purchase totals
 * come from received order-product rows. Sale totals merge single orders with bulk invoices per
 * month and add 18 percent. The third action filters admin purchases by day, month and year and
 * passes them to its view through ViewBag.data.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using CyveDex.Models;

namespace CyveDex.Controllers
{
    public partial class AdminHeadController : Controller
    {
        public JsonResult GetPurchasePaymentDetailsByYear(int? year)
        {
            // Without a session, the login message string is returned in place of the totals.
            if (Session["UserName5"] == null) return Json("PLease Login First !!!", JsonRequestBehavior.AllowGet);
            // Months with no received rows produce no entry, so the result holds up to twelve
            // month/amount pairs.
            var purchase = db.VWOrderProductMasters
                .Where(x => x.Recieve_date.Value.Year == year)
                .GroupBy(x => x.Recieve_date.Value.Month)
                .Select(y => new
                {
                    Amount = y.Sum(p=>p.Amount),
                    month = y.Key
                })
                .ToList();
            return Json(purchase);
        }

        public JsonResult GetSalePaymentDetailsByYear(int? year)
        {
            if (Session["UserName5"] == null) return Json("PLease Login First !!!", JsonRequestBehavior.AllowGet);
            var sale = db.Tbl_Order
                .Where(x => x.CompleteOrderDate.Value.Year==year)
                .GroupBy(x => x.CompleteOrderDate.Value.Month)
                .Select(y => new
                {
                    Amount = y.Sum(x=>x.ProductPrice * x.OrderQuantity),
                    month = y.Key
                });
            // Only active bulk invoices whose status is Delivered or Complete count as sales.
            var sale2 = db.Tbl_BulkInvoiceMaster
                .Where(x=>x.IsActive == true && (x.Status == "Delivered" || x.Status == "Complete") && x.recieveDate.Value.Year==year)
                .GroupBy(x => x.recieveDate.Value.Month)
                .Select(y => new
                {
                    Amount = y.Sum(x=>x.TotalPrice),
                    month = y.Key
                });

            // Regrouping the concatenated sources gives one entry per month, with the combined sum
            // multiplied by 1.18. For example, 1000 from orders and 500 from invoices in month 3
            // yield 1770.
            var salesWithTax = sale.Concat(sale2).GroupBy(x => x.month).Select(
            x => new
            {
                
                Amount = x.Sum(x2 => x2.Amount)*0.18+x.Sum(x2 => x2.Amount),
                month = x.Key
            });
            return Json(salesWithTax);
        }

        public ActionResult purchaseList(int? day, int? month, int? year)
        {
            if (Session["UserName5"] != null)
            {
                // Admin-placed active purchases, excluding Pending and Process, are loaded into
                // memory before any date filtering.
                List<VWOrderProductMaster> data = db.VWOrderProductMasters.Where(x => x.IsActive == true && x.OrderBY=="Admin" && x.Status!="Pending" && x.Status!="Process").ToList();
                // A day only applies together with month and year. With a year, month 0 and day 5,
                // no branch matches and ViewBag.data stays unset.
                if (year > 0 && month > 0 && day > 0)
                {
                    var data1 = data.Where(x => x.Recieve_date.Value.Day == day && x.Recieve_date.Value.Month == month && x.Recieve_date.Value.Year == year && x.IsActive == true).ToList();
                    ViewBag.data = data1;
                }
                else if (year > 0 && month > 0 && (day == null || day == 0))
                {
                    var data1 = data.Where(x => x.Recieve_date.Value.Month == month && x.Recieve_date.Value.Year == year && x.IsActive == true).ToList();
                    ViewBag.data = data1;
                }
                else if (year > 0 && (month ?? 0) == 0 && (day ?? 0) == 0)
                {
                    var data1 = data.Where(x => x.Recieve_date.Value.Year == year && x.IsActive == true).ToList();
                    ViewBag.data = data1;
                }
                else if (year == null && month == null && day == null)
                {
                    // Only when all three values are null does the view get the whole unfiltered
                    // list.
                    ViewBag.data = data;
                   
                }
                return View();
            }
            return RedirectToAction("AdminLogin", "Home");
        }
       
}
}
