/*
 * Builds admin report pages for received purchases and completed sales, filtered by an optional
 * year and month. Each action checks the UserName5 session key and sends visitors without it to
 * the admin login. Otherwise it loads rows from the shared db context, narrows them in memory and
 * hands them to the view through ViewBag. A year with month 0 selects that whole year, and both
 * null selects everything.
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
        public ActionResult Purchase_Product_Report(int? Year,int? Month)
        {
            if (Session["UserName5"] != null)
            {
              
                // Loads both fully and half received admin orders, newest receipt first; only the
                // unfiltered branch shows both statuses.
                var list = db.VWOrderProductMasters.Where(x => x.IsActive == true && x.OrderBY == "Admin" && (x.Status == "Recieved" || x.Status == "Half Recieve")).OrderByDescending(x => x.Recieve_date).ToList();

                if (Year > 0 && Month > 0)
                {
                    // Keeps only fully received rows, so half received orders drop out whenever a
                    // year is given; Year=2023, Month=4 keeps rows received in April 2023.
                    var OrderDateRangeList = list.Where(x => x.IsActive == true && x.OrderBY == "Admin" && x.Status == "Recieved" &&(x.Recieve_date.Value.Year == Year) && (x.Recieve_date.Value.Month == Month)).ToList();
                    ViewBag.req = OrderDateRangeList;
                }
                else if (Year > 0 && Month == 0)
                {
                    // Month 0 means the whole year; a Year with a null Month reaches no branch,
                    // since null == 0 is false, so ViewBag.req is not set.
                    var OrderDateRangeList = list.Where(x => x.IsActive == true && x.OrderBY == "Admin" && x.Status == "Recieved" && (x.Recieve_date.Value.Year == Year)).ToList();
                    ViewBag.req = OrderDateRangeList;
                }

              
                else if (Year == null && Month == null)
                {
                    ViewBag.req = list;
                   
                }

                return View();

            }
            return RedirectToAction("AdminLogin", "Home");
        }

        public ActionResult Return_Product_Report(int? Year, int? Month)
        {
            // Only the session check runs before the view is rendered; Year and Month are not read
            // here.
            if (Session["UserName5"] != null)
            {
                return View();
            }
            else
                return RedirectToAction("AdminLogin", "Home");
        }
        public ActionResult SaleProductReport(int? Year, int? Month)
        {
            // These three queries run before the session check, so they execute even when the
            // visitor is then redirected.
            ViewBag.del = db.Tbl_DeliveryManMaster.Where(x => x.IsActive == true).ToList();
            var list = db.View_OrderList.OrderByDescending(x => x.OrderPk).ToList();
            var billing = db.VWBulkInvoiceMasters.Where(x => x.IsActive == true && (x.Status == "Complete" || x.Status == "Delivered")).OrderByDescending(x => x.cDate).ToList();
            if (Session["UserName5"] != null)
            {

                if (Year > 0 && Month > 0)
                {
                    // Grouping by OrderNo keeps one row per order, the one with the highest
                    // OrderPk: rows 10 and 12 sharing an order number yield row 12.
                    var reqlist = list.Where(x => (x.OrderStatus == "Complete" || x.OrderStatus == "Delivered") && (x.OrderDate.Value.Year == Year) && (x.OrderDate.Value.Month == Month)).GroupBy(x => x.OrderNo)
                     .Select(x => x.OrderByDescending(y => y.OrderPk).FirstOrDefault())
                     .ToList();
                    ViewBag.PendingOrderList = reqlist;

                    // Bulk invoices are filtered by their cDate, while orders use OrderDate.
                    var billnglist = billing.Where(x => (x.cDate.Value.Year == Year) && (x.cDate.Value.Month == Month)).ToList();
                    ViewBag.bulk = billnglist;


                }
                else if (Year > 0 && Month == 0)
                {

                    var reqlist = list.Where(x => (x.OrderStatus == "Complete" || x.OrderStatus == "Delivered") && (x.OrderDate.Value.Year == Year)).GroupBy(x => x.OrderNo)
                     .Select(x => x.OrderByDescending(y => y.OrderPk).FirstOrDefault())
                     .ToList();
                 
                    ViewBag.PendingOrderList = reqlist;
                    ViewBag.bulk = billing.Where(x => x.cDate.Value.Year == Year).ToList();
                }

              
                else if (Year == null && Month == null)
                {
                    var reqlist = list.Where(x => (x.OrderStatus == "Complete" || x.OrderStatus == "Delivered")).GroupBy(x => x.OrderNo)
                    .Select(x => x.OrderByDescending(y => y.OrderPk).FirstOrDefault())
                    .ToList();
                        ViewBag.PendingOrderList = reqlist;
                    // With no filter, every complete or delivered bulk invoice is shown.
                    ViewBag.bulk = billing;
                }

                return View();
            }
            return RedirectToAction("AdminLogin", "Home");
        }
    }
}
