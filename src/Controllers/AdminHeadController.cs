/*
 * Provides the admin landing pages: a dashboard with counts of unseen orders and low-stock
 * products, and an order-management page with per-status totals. Each action first checks the
 * UserName5 session entry and redirects to the AdminLogin action of Home when it is missing.
 * Otherwise it queries db and passes counts or lists to the view through ViewBag.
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
        public ActionResult DashBoard()
        {
            if (Session["UserName5"] != null)
            {
                int pk = Convert.ToInt32(Session["AdminId"]);
                // Unseen order rows are grouped by OrderNo, so each order number counts once
                // however many rows it has. The total is added to the count of unseen active bulk
                // invoices to give the NewOrder figure.
                var unseenOrderCount = (from x in db.Tbl_Order where x.IsSeen != true group x by x.OrderNo into x select x.OrderByDescending(y => y.OrderPk).FirstOrDefault()).Count();
                var unseenBulkInvoiceCount = (from x in db.Tbl_BulkInvoiceMaster where x.isSeen != true && x.IsActive == true select x).Count();
                ViewBag.NewOrder = unseenBulkInvoiceCount + unseenOrderCount;
                // Lists active products ordered by Admin whose available quantity is below the
                // minimum, for example 3 available against a minimum of 5.
                var reqData = (from x in db.VWAvialProducts where x.IsActive == true && x.availQntt < x.minQntt && x.orderBy == "Admin" select x).ToList();
                ViewBag.req = reqData;
                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }
        public ActionResult Admin_DashBoard()
        {
            if (Session["UserName5"] != null)
            {
                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }
        public ActionResult OrderManagment()
        {
            if (Session["UserName5"] != null)
            {
                var OrderList = db.View_OrderList.OrderByDescending(x => x.OrderPk).ToList();
                var billReq = db.VWBulkInvoiceMasters.Where(x => x.IsActive == true).ToList();
                // The status filter runs before grouping, so an order number counts once in every
                // status that any of its rows carries.
                var PendingOrderList = OrderList.Where(x => x.OrderStatus == "Pending").GroupBy(x => x.OrderNo).Select(x => x.OrderByDescending(y => y.OrderPk).FirstOrDefault()).ToList();
                ViewBag.PendingOrderList = PendingOrderList.Count();

                var DeliverOrderList = OrderList.Where(x => x.OrderStatus == "Delivered").GroupBy(x => x.OrderNo).Select(x => x.OrderByDescending(y => y.OrderPk).FirstOrDefault()).ToList();
                ViewBag.deliver = DeliverOrderList.Count();

                var CompOrderList = OrderList.Where(x => x.OrderStatus == "Complete").GroupBy(x => x.OrderNo).Select(x => x.OrderByDescending(y => y.OrderPk).FirstOrDefault()).ToList();
                ViewBag.CompleteOrderList = CompOrderList.Count();

                var CanOrderList = OrderList.Where(x => x.OrderStatus == "Cancel").GroupBy(x => x.OrderNo).Select(x => x.OrderByDescending(y => y.OrderPk).FirstOrDefault()).ToList();
                ViewBag.CancelOrderList = CanOrderList.Count();

                // Counts return records that are not active and are marked either Change or
                // Return. The ordering does not change the count.
                var PendingreturnOrderList = db.Tbl_RetunProduct.Where(x => x.IsAvtive == false && (x.ReturnStatus == "Change" || x.ReturnStatus == "Return")).ToList().OrderByDescending(x => x.ReturnOrderPk);
                ViewBag.ReturnProductList = PendingreturnOrderList.Count();

                // Bulk invoices are counted per row, not grouped, and split into Pending and
                // Delivered totals.
                var tm = billReq.Where(x => x.IsActive == true && x.Status == "Pending").Count();

                var tm2 = billReq.Where(x => x.IsActive == true && x.Status == "Delivered").Count();
                ViewBag.pbdel = tm2;
                ViewBag.pb = tm;
                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }

    }
}
