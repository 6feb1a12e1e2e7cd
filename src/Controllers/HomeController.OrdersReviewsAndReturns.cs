/*
 * Serves a signed-in customer's order pages and order-line actions: the order list, one order's
 * details with complaints, cancelling, star ratings, written reviews, return or exchange requests,
 * and the bulk-order product page. The page actions check Session["Email"] and send visitors
 * without it to Home/Login, while the JSON actions read Session["UID"] directly. Every order
 * lookup filters by that user id, so only rows whose UserFk matches the session user are read or
 * changed. All reads and writes go through the class's db context.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using CyveDex.Models;
using System.Net.Mail;

namespace CyveDex.Controllers
{
    public partial class HomeController : Controller
    {
        public ActionResult MyOrder()
        {
            if (Session["Email"] != null)
            {
                // The Email key only gates access; the numeric UID key supplies the user id that
                // filters every query below.
                int UserId = int.Parse(Session["UID"].ToString());
                // View_OrderList has one row per order line, so rows are grouped by OrderNo and
                // the row with the highest OrderPk is kept for each order. For example, OrderPk 5
                // and 6 under OrderNo 100 and OrderPk 7 under OrderNo 101 give two entries, 7 and
                // 6. NoOfOrders therefore counts orders, not lines. Grouping runs in memory after
                // the first ToList.
                var Orderlist = db.View_OrderList.Where(x => x.UserFk == UserId).OrderByDescending(x => x.OrderPk).ToList().GroupBy(x => x.OrderNo).Select(x => x.OrderByDescending(y => y.OrderPk).FirstOrDefault()).ToList();
                ViewBag.OrderList = Orderlist;
                ViewBag.NoOfOrders = Orderlist.Count();

                return View();
            }
            return RedirectToAction("Login", "Home");
        }
        public ActionResult Orders(int? OrderNo)
        {
            if (Session["Email"] != null)
            {

                int UserId = int.Parse(Session["UID"].ToString());
                var Orderlist = db.View_OrderList.Where(x => x.UserFk == UserId).OrderByDescending(x => x.OrderPk).ToList();

                // These are the lines of the requested order, newest first because the full list
                // was sorted by OrderPk descending.
                var OrderList1 = Orderlist.Where(x => x.OrderNo == OrderNo).ToList();
                ViewBag.OrderList = OrderList1;
                double Tol_amount = 0;
                foreach (var item in OrderList1)
                {
                    // Adds price times quantity for each line. For example, 250 × 2 plus 100 × 1
                    // gives 600.
                    Tol_amount = Convert.ToDouble(Tol_amount + item.ProductPrice * item.OrderQuantity);
                }
                ViewBag.TotalAmount = Tol_amount;
                // Details and data hold the same row: the first, newest line of the order, or null
                // when the order has no lines for this user.
                var Details = Orderlist.Where(x => x.OrderNo == OrderNo).FirstOrDefault();
                ViewBag.Details = Details;
                var data = Orderlist.Where(x => x.OrderNo == OrderNo).FirstOrDefault();
                ViewBag.data = data;
                // The view also gets every line of all the user's orders, not only this one.
                ViewBag.prod = Orderlist;
                var flt = db.Tbl_Add_Fault.Where(x => x.IsActive == true).ToList();
                ViewBag.flt = flt;
                // Only active complaints that belong to both this order number and this user are
                // shown.
                var comp = db.VWProductComplainMasters.Where(x => x.IsAsctive == true && x.ProOrderNO == OrderNo && x.userFk == UserId).ToList();
                ViewBag.comp = comp;
                return View();
            }
            return RedirectToAction("Login", "Home");
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult CancelOrder(int? OrderNo)
        {
            if (Session["Email"] != null)
            {
                int UserId = int.Parse(Session["UID"].ToString());
                // Cancelling covers every line of the order, and each line is saved as its status
                // changes.
                var Detail = db.Tbl_Order.Where(x => x.UserFk == UserId && x.OrderNo == OrderNo).ToList();
                foreach (var item in Detail)
                {
                    item.OrderStatus = "Cancel";
                    db.SaveChanges();
                }
                // Replies with a script that shows an alert and then moves the browser to MyOrder,
                // not with a view or a redirect.
                return Content("<script>alert('Your Order Canceled Successfully');window.location.href='/Home/MyOrder'</script>");
            }
            return RedirectToAction("Login", "Home");
        }
        public JsonResult StarRating(string Rating, string ProductFk, string OrderNo)
        {
            // The string arguments are parsed to integers, and the rating is stored on the first
            // order line that matches the user, product and order.
            int UserId = int.Parse(Session["UID"].ToString());
            int ProductId = int.Parse(ProductFk.ToString());
            int OrderId = int.Parse(OrderNo.ToString());
            int rat = int.Parse(Rating.ToString());
            var Detail = db.Tbl_Order.Where(x => x.UserFk == UserId && x.ProductFk == ProductId && x.OrderNo == OrderId).FirstOrDefault();
            if (Detail != null)
            {
                Detail.Rating = rat;
                db.SaveChanges();
                var isSuccess = new
                {
                    msg = "Thanks for the rating!"
                };
                return Json(isSuccess, JsonRequestBehavior.AllowGet);
            }
            else
            {
                var isSuccess = new
                {
                    msg = "Your rating not submited, Please try agin"
                };
                return Json(isSuccess, JsonRequestBehavior.AllowGet);
            }
        }
        public JsonResult Review(string OrderId, string ProductId, string Feedback)
        {
            int UserId = int.Parse(Session["UID"].ToString());
            int OrderNo = int.Parse(OrderId.ToString());
            int ProId = int.Parse(ProductId.ToString());
            // The feedback text is written to the same order line that StarRating rates, so one
            // line holds both rating and review.
            var Detail = db.Tbl_Order.Where(x => x.UserFk == UserId && x.ProductFk == ProId && x.OrderNo == OrderNo).FirstOrDefault();
            if (Detail != null)
            {
                Detail.Feedback = Feedback;
                db.SaveChanges();
                var isSuccess = new
                {
                    msg = "Thanks for the review!"
                };
                return Json(isSuccess, JsonRequestBehavior.AllowGet);
            }
            else
            {
                var isSuccess = new
                {
                    msg = "Your review not submited, Please try agin"
                };
                return Json(isSuccess, JsonRequestBehavior.AllowGet);
            }
        }
        public JsonResult GetReview(string OrderId, string ProductId)
        {
            int UserId = int.Parse(Session["UID"].ToString());
            int OrderNo = int.Parse(OrderId.ToString());
            int ProId = int.Parse(ProductId.ToString());
            // On a match, msg carries the stored feedback and msg1 carries a fixed thank-you text.
            // With no match, only msg is sent, and it holds the failure text.
            var Detail = db.Tbl_Order.Where(x => x.UserFk == UserId && x.ProductFk == ProId && x.OrderNo == OrderNo).FirstOrDefault();
            if (Detail != null)
            {
               
                var msg = Detail.Feedback;
                var isSuccess = new
                {
                    msg1= "Thanks for the review!",
                    msg = msg
                };
                return Json(isSuccess, JsonRequestBehavior.AllowGet);
            }
            else
            {
                var isSuccess = new
                {
                    msg = "Your review not submited, Please try agin"
                };
                return Json(isSuccess, JsonRequestBehavior.AllowGet);
            }
        }
        public JsonResult ProductReturn(int OrderId, int ProductId, string Reasion, string returnp, string changep)
        {
            int UserId = int.Parse(Session["UID"].ToString());
            // A return record is added only when the user owns a matching order line.
            Tbl_RetunProduct td = new Tbl_RetunProduct();
            var Detail = db.Tbl_Order.Where(x => x.UserFk == UserId && x.ProductFk == ProductId && x.OrderNo == OrderId).FirstOrDefault();
            if (Detail != null)
            {
                td.OrderFk = OrderId;
                td.UserFk = UserId;
                td.ProductFk = ProductId;
                td.ReturnDate = Convert.ToDateTime(DateTime.Now, cult);
                // When both values are given, a non-empty changep wins because it is assigned
                // later. When neither applies, ReturnStatus stays unset.
                if (returnp != null)
                {
                    td.ReturnStatus = "Return";
                }
                if (changep != null && changep != "")
                {
                    td.ReturnStatus = "Change";
                }

                td.IsAvtive = true;
                db.Tbl_RetunProduct.Add(td);
                // The return record is saved first, and the order line is then updated and saved
                // on its own.
                db.SaveChanges();
                // The order status changes only when the client sends exactly these literal texts.
                // Any other non-null value still creates the return record but leaves OrderStatus
                // unchanged.
                if (returnp == "Retrun Product")
                {
                    Detail.OrderStatus = "Return";
                }
                if (changep == "Change Product")
                {
                    Detail.OrderStatus = "Change";
                }

                Detail.ReturnDate = Convert.ToDateTime(DateTime.Now, cult);
                // Whatever was requested, the line's ReturnStatus starts as Pending, and the
                // reason is stored on the line.
                Detail.ReturnStatus = "Pending";
                Detail.ReturnAndChangeReasion = Reasion;
                db.SaveChanges();
                var isSuccess = new
                {
                    msg = "Your product will be returned in 24 hours!"
                };
                return Json(isSuccess, JsonRequestBehavior.AllowGet);
            }
            else
            {
                var isSuccess = new
                {
                    msg = "Your request not accepted!"
                };
                return Json(isSuccess, JsonRequestBehavior.AllowGet);
            }
        }


        //----Start Bulk Order
        public ActionResult BulkOrder()
        {
            if (Session["Email"] != null)
            {
                // Master() is called before the product list is loaded for the bulk-order view.
                Master();
                // Only active products are offered for bulk ordering.
                var prd = db.Tbl_Product.Where(x => x.IsActive == true).ToList();
                ViewBag.prd = prd;

                return View();
            }
            return RedirectToAction("Login", "Home");


        }
        //----End Bulk Order
    }
}
