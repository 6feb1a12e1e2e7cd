/*
 * Builds the admin list of delivered and completed orders, optionally narrowed to one calendar
 * month. It loads active delivery men, every order row and active delivered bulk invoices, then
 * filters them in memory and passes the results to the view through ViewBag. Without an admin
 * session it redirects to the admin login instead.
 */
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using System.Data.SqlClient;
using System.Data.Entity;
using System.Data;
using System.Net.Mail;
using CyveDex.Models;

namespace CyveDex.Controllers
{
    public partial class AdminHeadController : Controller
    {
        public ActionResult DeliverdList(int? Year, int? Month)
        {
            var del = db.Tbl_DeliveryManMaster.Where(x => x.IsActive == true).ToList();
            ViewBag.del = del;


            var allOrders = db.View_OrderList.OrderByDescending(x => x.OrderPk).ToList();
            var bulkOrder = db.VWBulkInvoiceMasters.Where(x => x.IsActive == true && x.Status == "Delivered" && x.Status != "Complete").OrderByDescending(x => x.cDate).ToList();

            // The queries above run before this check, so they execute even when the request ends
            // in a redirect.
            if (Session["UserName5"] != null)
            {
                // A null Year or Month compares false here, so only two positive values select the
                // month filter. Any other mix, such as Year 2023 with Month null, matches none of
                // the three branches and leaves both ViewBag entries unset.
                if (Year > 0 && Month > 0)
                {
                    // Grouping by OrderNo keeps one row per order number, the one with the highest
                    // OrderPk: rows 10 and 12 sharing an OrderNo yield row 12.
                    var deliveredOrders = allOrders.Where(x => (x.OrderStatus == "Delivered" || x.OrderStatus == "Complete") && x.OrderDate.Value.Year == Year && x.OrderDate.Value.Month == Month).GroupBy(x=>x.OrderNo).Select(x => x.OrderByDescending(y=>y.OrderPk).FirstOrDefault()).ToList();

                    ViewBag.PendingOrderList = deliveredOrders;

                    var selectedInvoice = bulkOrder.Where((x => x.cDate.Value.Year == Year && x.cDate.Value.Month == Month)).ToList();

                    ViewBag.bulk = selectedInvoice;
                }

                if (Year == 0 && Month == 0)
                {
                    var deliveredOrders = allOrders.Where(x => x.OrderStatus == "Delivered" || x.OrderStatus == "Complete").GroupBy(x => x.OrderNo).Select(x => x.OrderByDescending(y => y.OrderPk).FirstOrDefault()).ToList();

                    ViewBag.PendingOrderList = deliveredOrders;

                    ViewBag.bulk = bulkOrder;
                }

                if (Year == null && Month == null)
                {
                    var deliveredOrders = allOrders.Where(x => x.OrderStatus == "Delivered" || x.OrderStatus == "Complete").GroupBy(x => x.OrderNo).Select(x => x.OrderByDescending(y => y.OrderPk).FirstOrDefault()).ToList();

                    ViewBag.PendingOrderList = deliveredOrders;

                    ViewBag.bulk = bulkOrder;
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
