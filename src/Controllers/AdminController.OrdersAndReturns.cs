/*
 * Admin pages for viewing an order, listing completed orders and returns, and closing a delivered
 * return or change. Each action checks Session["UserName"] and redirects to the admin login page
 * when it is null. The list actions read View_OrderList newest OrderPk first and hand filtered
 * rows to the view through ViewBag. The completion action updates a Tbl_Order row and its
 * Tbl_RetunProduct request, then replies with a script that alerts and goes back to
 * ReturnProductOrderList.
 */
using Spire.Xls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using CyveDex.Models;

namespace CyveDex.Controllers
{
    public partial class AdminController : Controller
    {
        public ActionResult ViewOrder(int? ViewOrderNo)
        {

            var OrderList = db.View_OrderList.OrderByDescending(x => x.OrderPk).ToList();
            if (Session["UserName"] != null)
            {
                // An order number can span several rows, one per product line; all of them are
                // kept for the view.
                var OrderList4 = OrderList.Where(x => x.OrderNo == ViewOrderNo).ToList();
                ViewBag.OrderList = OrderList4;
                double OrderTotal = 0;
                foreach (var x in OrderList4)
                {
                    // Running total of price times quantity, e.g. rows 100×2 and 50×1 give 250; no
                    // rows leave it at 0.
                    OrderTotal = Convert.ToDouble(OrderTotal + x.ProductPrice * x.OrderQuantity);
                }
                ViewBag.TotalAmount = OrderTotal;
                // Because the list is sorted descending, this is the row with the highest OrderPk,
                // or null when nothing matches.
                var Details = OrderList.Where(x => x.OrderNo == ViewOrderNo).FirstOrDefault();
                ViewBag.Details = Details;
                return View();
            }
            return RedirectToAction("AdminLogin", "Home");
        }
        public ActionResult CompleteOrderList()
        {
            var OrderList = db.View_OrderList.Where(x => x.OrderStatus == "Complete").OrderByDescending(x => x.OrderPk).ToList();
            if (Session["UserName"] != null)
            {
                // Keeps one row per order number, the one with the highest OrderPk.
                var OrderList4 = OrderList.GroupBy(x => x.OrderNo).Select(x => x.OrderByDescending(y => y.OrderPk).FirstOrDefault()).ToList();
                ViewBag.OrderList = OrderList4;
                return View();
            }
            return RedirectToAction("AdminLogin", "Home");
        }
        public ActionResult ReturnProductOrderList(int? Year, int? Month)
        {
            var OrderList = db.View_OrderList.OrderByDescending(x => x.OrderPk).ToList();
            var List = db.VwReturnBukProducts.ToList();

            if (Session["UserName"] != null)
            {
                // The three checks are independent: both values positive filter by return month,
                // both zero or both null show everything, and any other mix sets neither ViewBag
                // entry.
                if (Year > 0 && Month > 0)
                {
                    var OrderList2 = OrderList.Where(x => (x.ReturnStatus == "Pending" || x.ReturnStatus == "Delivered") && x.ReturnDate.Value.Year == Year && x.ReturnDate.Value.Month == Month).ToList();
                    ViewBag.ReturnProductList = OrderList2;

                    // Only the month-filtered bulk list is limited to rows ordered by "Admin"; the
                    // unfiltered branches pass every row.
                    var rt = List.Where(x => x.retrunDate.Value.Year == Year && x.retrunDate.Value.Month == Month && x.OrderBY=="Admin").ToList();
                    ViewBag.rt = rt;

                }
                if (Year == 0 && Month == 0)
                {
                    var OrderList2 = OrderList.Where(x => (x.ReturnStatus == "Pending" || x.ReturnStatus == "Delivered")).ToList();
                    ViewBag.ReturnProductList = OrderList2;

                    ViewBag.rt = List;
                }
                if (Year == null && Month == null)
                {
                    var OrderList2 = OrderList.Where(x => (x.ReturnStatus == "Pending" || x.ReturnStatus == "Delivered")).ToList();
                    ViewBag.ReturnProductList = OrderList2;

                    ViewBag.rt = List;

                }

                return View();
            }
            return RedirectToAction("AdminLogin", "Home");
        }

        public ActionResult CompleteReturnAndChangeProduct(int? OrderNo, int? ProductPk, int? UserId, int? OrderPk)
        {
            if (Session["UserName"] == null) return RedirectToAction("AdminLogin", "Home");
            // Loads the order's rows, then filters in memory; SingleOrDefault throws if more than
            // one row matches.
            var returnOrder = db.Tbl_Order.Where(x => x.OrderNo == OrderNo).ToList().Where(x => (x.OrderStatus == "Change" || x.OrderStatus == "Return") && x.OrderNo == OrderNo && x.ProductFk == ProductPk && x.UserFk == UserId && x.ReturnStatus == "Delivered" && x.OrderPk == OrderPk).SingleOrDefault();

            // The request must still be inactive, so a second call for the same product finds none
            // and reports failure.
            var returnRequest = db.Tbl_RetunProduct.Where(x => x.IsAvtive == false && x.OrderFk == OrderNo && x.ProductFk == ProductPk && x.UserFk == UserId).SingleOrDefault();

            if (returnOrder != null && returnRequest != null)
            {
                returnOrder.OrderStatus = "Complete";
                returnOrder.ReturnStatus = "Complete";
                returnOrder.CompleteOrderDate = Convert.ToDateTime(DateTime.Now, cult);
                // For 15:40 this stores 15.
                returnOrder.TomorrowCompleteDateHours = Convert.ToInt32(DateTime.Now.TimeOfDay.ToString("hh"));
                db.SaveChanges();

                returnRequest.IsAvtive = true;
                // Saved separately, so the order stays Complete even if this second save fails.
                db.SaveChanges();

                return Content("<script>alert('Order Completed');window.location.href='/Admin/ReturnProductOrderList'</script>");

            }

            // Reached when either the delivered order row or the open request is missing.
            return Content("<script>alert('Order Not Completes');window.location.href='/Admin/ReturnProductOrderList'</script>");
        }

    }
}
