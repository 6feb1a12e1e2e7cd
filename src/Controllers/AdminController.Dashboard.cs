/*
 * Serves the admin dashboard pages of an MVC controller. Each action first checks that
 * Session["UserName"] is set and otherwise redirects to the AdminLogin action of Home. The
 * dashboard and order-management actions query the controller's db context for counts of orders,
 * bulk invoices, returns and low-stock products, and hand them to their views through ViewBag. The
 * other actions render their views with no data, except the registered-user list. Orders are
 * counted per OrderNo, keeping the row with the highest OrderPk, so an order stored as several
 * rows counts once.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using CyveDex.Models;
using ZXing;
using System.Data.OleDb;
using System.Net.Mail;

namespace CyveDex.Controllers
{
    public partial class AdminController : Controller
    {

        public ActionResult DashBoard()
        {
            if (Session["UserName"] != null)
            {
                var AdminId = Convert.ToInt32(Session["AdminId"]);
               
                // Unseen order rows are grouped by OrderNo and one row is kept per group, so the
                // count equals the number of distinct order numbers; three unseen rows for one
                // order add 1, not 3.
                int OrderCount = db.Tbl_Order.Where(x => x.IsSeen == false).GroupBy(x => x.OrderNo).Select(x => x.OrderByDescending(y => y.OrderPk).FirstOrDefault()).Count();
                int NewBulkOrderCount = db.Tbl_BulkInvoiceMaster.Where(x => x.isSeen == false && x.IsActive == true).Count();
                // The badge total adds single orders to active, unseen bulk invoices.
                ViewBag.NewOrder = NewBulkOrderCount + OrderCount;
                // Lists active products ordered by "Admin" whose available quantity has fallen
                // below their minimum quantity.
                var req = db.VWAvialProducts.Where(x => x.IsActive == true && x.availQntt < x.minQntt && x.orderBy== "Admin").ToList();
                ViewBag.req = req;
                return View(); 
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }

        }
        public ActionResult OrderManagment()
        {
            if (Session["UserName"] != null)
            {
                if (Session["UserName"] != null)
                {
                    // All order rows are loaded into memory once, and the four status counts below
                    // filter this list rather than querying again.
                    List<View_OrderList> AllOrder = db.View_OrderList.OrderByDescending(x => x.OrderPk).ToList();
                    List<VWBulkInvoiceMaster> allBulkInvoices = db.VWBulkInvoiceMasters.Where(x => x.IsActive == true).ToList();
                    // Status is filtered before grouping, so an order whose rows hold different
                    // statuses is counted under each status it has; rows with one Pending and one
                    // Delivered line add 1 to both counts.
                    List<View_OrderList> PendingOrders = AllOrder.Where(x => x.OrderStatus == "Pending").GroupBy(x => x.OrderNo).Select(x => x.OrderByDescending(y => y.OrderPk).FirstOrDefault()).ToList();
                    ViewBag.PendingOrderList = PendingOrders.Count();
                    List<View_OrderList> DeliverOrders = AllOrder.Where(x => x.OrderStatus == "Delivered").GroupBy(x => x.OrderNo).Select(x => x.OrderByDescending(y => y.OrderPk).FirstOrDefault()).ToList();
                    ViewBag.deliver = DeliverOrders.Count();
                    List<View_OrderList> CompletedOrders = AllOrder.Where(x => x.OrderStatus == "Complete").GroupBy(x => x.OrderNo).Select(x => x.OrderByDescending(y => y.OrderPk).FirstOrDefault()).ToList();
                    ViewBag.CompleteOrderList = CompletedOrders.Count();
                    List<View_OrderList> CancelOrders = AllOrder.Where(x => x.OrderStatus == "Cancel").GroupBy(x => x.OrderNo).Select(x => x.OrderByDescending(y => y.OrderPk).FirstOrDefault()).ToList();
                    ViewBag.CancelOrderList = CancelOrders.Count();
                    var ReturnProductList = (from queue in db.Tbl_RetunProduct
                                             where queue.IsAvtive == false && queue.ReturnStatus == "Change" || queue.ReturnStatus == "Return"
                                             select queue).ToList().OrderByDescending(x => x.ReturnOrderPk);
                    ViewBag.ReturnProductList = ReturnProductList.Count();

                    // These counts run on the in-memory list, so "Delivered" and "Pending" must
                    // match the stored Status exactly, including case.
                    var pbdel = allBulkInvoices
                        .Where(x => x.IsActive == true && x.Status=="Delivered")
                        .Count();
                    var pb = allBulkInvoices
                        .Where(x => x.IsActive == true && x.Status=="Pending")
                        .Count();
                    ViewBag.pbdel = pbdel;
                    ViewBag.pb = pb;
                    
                    return View();
                }
                else
                {
                    return RedirectToAction("AdminLogin", "Home");
                }
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }

        }

        public ActionResult Website()
        {
            if (Session["UserName"] != null)
            {
                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }

        }

        public ActionResult Product_Manage()
        {
            if (Session["UserName"] != null)
            {
                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }


        }
        public ActionResult Offer_Manage()
        {
            if (Session["UserName"] != null)
            {
                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }


        }
        public ActionResult Banner_Manage()
        {
            if (Session["UserName"] != null)
            {
                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }


        }
        public ActionResult RegisterUserList()
        {
            if (Session["UserName"] != null)
            {

                // Only active registrations are shown, and they are passed through ViewBag rather
                // than as the view's model.
                var data = db.Tbl_Registration.Where(x => x.IsActive == true).ToList();
                ViewBag.data = data;
                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }


        }

    }
}
