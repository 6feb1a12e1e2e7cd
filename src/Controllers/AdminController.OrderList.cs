/*
 * Builds the admin order list: it loads all order lines and the active completed bulk invoices,
 * then, for a logged-in user, keeps one line per order number with the requested status,
 * optionally limited to a year and month, and hands both lists to the view through ViewBag.
 * Requests without a session user name are redirected to the admin login.
 */
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using CyveDex.Models;


namespace CyveDex.Controllers
{
    public partial class AdminController : Controller
    {


        public ActionResult OrderList(string orderStatus, int? Year, int? Month)
        {
      

            // Both queries run before the session check, so they run even for requests that end in
            // a redirect.
            var allOrderLines = db.View_OrderList.OrderByDescending(x => x.OrderPk).ToList();
            var completeBulkInvoices = db.VWBulkInvoiceMasters.Where(x => x.IsActive == true && x.Status == "Complete" && x.Status != "").OrderByDescending(x => x.cDate).ToList();


            if (Session["UserName"] != null) {

                var firstLineOfEachOrder = allOrderLines.GroupBy(x => x.OrderNo).Select(x => x.OrderByDescending(y => y.OrderPk).FirstOrDefault()).ToList();

                // A lifted comparison with a null operand is false, so this branch needs both
                // values positive, e.g. Year=2023, Month=5 keeps May 2023 orders.
                if (Year > 0 && Month > 0)
                {
                    // Grouping by OrderNo and keeping the highest OrderPk reduces each order to
                    // its newest line.
                    var filteredOrders = allOrderLines.Where(x => (x.OrderStatus == orderStatus && x.OrderDate.Value.Year == Year && x.OrderDate.Value.Month == Month)).GroupBy(x => x.OrderNo).Select(x => x.OrderByDescending(y => y.OrderPk).FirstOrDefault()).ToList();


                    ViewBag.CompleteOrderList = filteredOrders;


                    var filteredBulkInvoices = completeBulkInvoices.Where(x => (x.cDate.Value.Year == Year && x.cDate.Value.Month == Month)).ToList();
                    ViewBag.bulk = filteredBulkInvoices;

                }

                // Mixed input, such as Year=0 with Month=5, matches no branch and leaves both
                // ViewBag entries unset.
                if (Year == 0 && Month == 0)
                {
                    var filteredOrders = allOrderLines.Where(x => (x.OrderStatus == orderStatus)).GroupBy(x => x.OrderNo).Select(x => x.OrderByDescending(y => y.OrderPk).FirstOrDefault()).ToList();


                    ViewBag.CompleteOrderList = filteredOrders;


                    ViewBag.bulk = completeBulkInvoices;


                }






                //If no filter 




                if (Year == null && Month == null)
                {
                    var filteredOrders = allOrderLines.Where(x => (x.OrderStatus == orderStatus)).GroupBy(x => x.OrderNo).Select(x => x.OrderByDescending(y => y.OrderPk).FirstOrDefault()).ToList();


                    ViewBag.CompleteOrderList = filteredOrders;


                    ViewBag.bulk = completeBulkInvoices;

                }










                return View();
            }

            return RedirectToAction("AdminLogin", "Home");

        }
    }

}
