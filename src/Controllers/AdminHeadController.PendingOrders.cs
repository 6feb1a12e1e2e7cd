using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using CyveDex.Models;

namespace CyveDex.Controllers
{
    public partial class AdminHeadController : Controller
    {
        // GET: AdminHead
        public ActionResult PendingOrderLis(int? Year, int? Month)
        {
            // Active delivery men are loaded and placed in ViewBag before the session check, so
            // this query runs even when the request is then redirected.
            var del = db.Tbl_DeliveryManMaster.Where(x => x.IsActive == true).ToList();
            ViewBag.del = del;
            
            // All orders are read into memory, newest first, and every later filter and grouping
            // runs over this list.
            var or = db.View_OrderList.OrderByDescending(x => x.OrderPk).ToList();
            // Because && binds tighter than ||, this keeps active bulk invoices whose status is
            // Pending or Distributor, newest cDate first.
            var bulkcheck = db.VWBulkInvoiceMasters.Where(x => x.IsActive == true && (x.Status == "Pending" || x.Status == "Distributor" && x.Status != "")).OrderByDescending(x => x.cDate).ToList();

            if (Session["UserName5"] != null)
            {
                var listorder = or.GroupBy(x => x.OrderNo).Select(x => x.OrderByDescending(y => y.OrderPk).FirstOrDefault()).ToList();
                if (Year>0 && Month>0)
                {
                    // Grouping by OrderNo keeps one row per order, the one with the highest
                    // OrderPk; rows with OrderPk 7 and 9 for the same OrderNo yield row 9.
                    var pendingOrders = or.Where(x => x.OrderStatus == "Pending" && x.OrderDate.Value.Year == Year && x.OrderDate.Value.Month == Month).GroupBy(x => x.OrderNo).Select(x => x.OrderByDescending(y => y.OrderPk).FirstOrDefault()).ToList();
                    ViewBag.PendingOrderList = pendingOrders;
                    var monthBulkInvoices = bulkcheck.Where(x => x.cDate.Value.Year == Year && x.cDate.Value.Month == Month).ToList();
                    ViewBag.bulk = monthBulkInvoices;
                }

                // Zero for both shows every pending order and bulk invoice; mixed values, such as
                // Year 3 with Month 0, match no branch and leave both ViewBag entries unset.
                if (Year == 0 && Month == 0)
                {
                    var pendingOrders = or.Where(x => x.OrderStatus == "Pending").GroupBy(x => x.OrderNo).Select(x => x.OrderByDescending(y => y.OrderPk).FirstOrDefault()).ToList();
                    ViewBag.PendingOrderList = pendingOrders;
                    ViewBag.bulk = bulkcheck;
                }

                // No filter given behaves exactly like Year and Month both zero.
                if (Year == null &&  Month == null)
                {
                    var listorders = or.Where(x => x.OrderStatus == "Pending").GroupBy(x => x.OrderNo).Select(x => x.OrderByDescending(y => y.OrderPk).FirstOrDefault()).ToList();
                    ViewBag.PendingOrderList = listorders;
                    ViewBag.bulk = bulkcheck;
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
