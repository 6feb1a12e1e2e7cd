/*
 * Builds the admin pending-orders page: it loads active delivery men, order-list rows and bulk
 * invoices into ViewBag, and filters them by order status and an optional year and month. Only a
 * session with a UserName gets the view; other requests are redirected to the admin login.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Web;
using System.Web.Mvc;
using System.Web.Mvc.Filters;
using System.Web.Security;
using CyveDex.Models;
using System.Net.Mail;
using static CyveDex.Controllers.HomeController;
using Spire.Xls;
using System.Web.Hosting;
using ZXing;
using System.Drawing.Imaging;

namespace CyveDex.Controllers
{
    public partial class AdminController : Controller
    {
        public ActionResult PendingOrderList(string orderStatus, int? Year, int? Month)
        {
            ViewBag.del = db.Tbl_DeliveryManMaster.Where(x => x.IsActive == true).ToList();

            // The full order view is loaded into memory, newest first, before the session check,
            // so every later filter runs in memory.
            List<View_OrderList> o = db.View_OrderList.OrderByDescending(x => x.OrderPk).ToList();
            // Since && binds tighter than ||, this keeps active Pending invoices, plus Distributor
            // invoices whose IsOrderByDistributor is not true.
            List<VWBulkInvoiceMaster> b = db.VWBulkInvoiceMasters.Where(x => x.IsActive == true && x.Status == "Pending" || x.Status == "Distributor" && x.Status != "" && x.IsOrderByDistributor != true).OrderByDescending(x => x.cDate).ToList();
            if (Session["UserName"] != null)
            {
                if (Year > 0 && Month > 0)
                {
                    // Rows are grouped by OrderNo and the one with the highest OrderPk is kept, so
                    // an order with several rows appears once.
                    List<View_OrderList> normal = o.Where(x => x.OrderStatus == orderStatus && x.OrderDate.Value.Year == Year && x.OrderDate.Value.Month == Month).GroupBy(x => x.OrderNo).Select(x => x.OrderByDescending(y => y.OrderPk).FirstOrDefault()).ToList();
                    ViewBag.PendingOrderList = normal;
                    List<VWBulkInvoiceMaster> bulk = b.Where(x => x.cDate.Value.Year == Year && x.cDate.Value.Month == Month).ToList();
                    ViewBag.bulk = bulk;
                }

                // If only one of Year and Month is set, or either is negative, no branch runs and
                // PendingOrderList and bulk stay unset.
                if (Year == 0 && Month == 0)
                {

                    List<View_OrderList> normal = o.Where(x => x.OrderStatus == orderStatus).GroupBy(x => x.OrderNo).Select(x => x.OrderByDescending(y => y.OrderPk).FirstOrDefault()).ToList();
                    ViewBag.PendingOrderList = normal;
                    ViewBag.bulk = b;
                }

                if (Year == null && Month == null)
                {

                    List<View_OrderList> normal = o.Where(x => x.OrderStatus == orderStatus).GroupBy(x => x.OrderNo).Select(x => x.OrderByDescending(y => y.OrderPk).FirstOrDefault()).ToList();
                    ViewBag.PendingOrderList = normal;
                    ViewBag.bulk = b;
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
