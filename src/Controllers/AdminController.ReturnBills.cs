/*
 * Admin pages for reviewing a return or exchange order and the details of a bulk order. Each
 * action renders only when Session["UserName"] is set and otherwise redirects to the AdminLogin
 * action of Home. Rows are read from database views into a list and filtered in memory by the
 * route values. The results reach the views only through ViewBag entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using CyveDex.Models;

namespace CyveDex.Controllers
{
    public partial class AdminController : Controller
    {
        #region return and change product
        public ActionResult ViewReturnAndChangeProduct(int? OrderPk, int? OrderNo)
        {
            // Ordering by a boolean descending puts rows whose OrderPk matches first; the later
            // filters narrow the list anyway.
            List<View_OrderList> OrderList = db.View_OrderList.OrderByDescending(x => x.OrderPk == OrderPk).ToList();
            if (Session["UserName"] != null)
            {
                var data3 = OrderList.Where(x => x.OrderPk == OrderPk && x.OrderNo == OrderNo).ToList();
                ViewBag.OrderList = data3;
                var total_amount = 0.0;
                // The total is the sum of price times quantity over the matching lines, e.g. 50×2
                // plus 10×3 gives 130.
                foreach (var item in data3)
                {
                    total_amount = Convert.ToDouble(total_amount + item.ProductPrice * item.OrderQuantity);
                }

                ViewBag.TotalAmount = total_amount;

                // Header details come from the first matching line, so they are null when no line
                // matches.
                var data4 = OrderList.Where(x => x.OrderPk == OrderPk && x.OrderNo == OrderNo).FirstOrDefault();
                ViewBag.Details = data4;

                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }
        #endregion

        #region return and cahnge bill
        public ActionResult ReturntAndChangeBill(int? OrderNo, int? OrderPk) 
        {
            List<View_OrderList> OrderList = db.View_OrderList.Where(x => x.OrderNo == OrderNo && x.OrderPk == OrderPk).ToList();
            if (Session["UserName"] != null)
            {
                // SingleOrDefault expects at most one row for this OrderNo and OrderPk pair, and
                // throws if there are more.
                var Details = OrderList.Where(x => x.OrderNo == OrderNo && x.OrderPk == OrderPk).SingleOrDefault();
                // UserFk is turned into an int through its string form and then used to look up
                // the address and the registration.
                int UserId = int.Parse((Details.UserFk).ToString());
                // The view's OrderDate entry is filled from ReturnDate, not from an order date.
                ViewBag.OrderDate = Details.ReturnDate;
                ViewBag.OrderNo = Details.OrderNo;
                ViewBag.OrderStatus = Details.OrderStatus;
                var data3 = OrderList.Where(x => x.OrderNo == OrderNo && x.OrderPk == OrderPk).ToList();
                ViewBag.OrderListByOrderNo = data3;
                // SingleOrDefault assumes the user has at most one active default address.
                var DeliveryAddress = db.Tbl_Address.Where(x => x.IsDefault == true && x.IsActive == true && x.UserFk == UserId).SingleOrDefault();
                ViewBag.DeliveryAddress = DeliveryAddress;
                var UserDetial = db.Tbl_Registration.Where(x => x.UID == UserId && x.IsActive == true).SingleOrDefault();
                ViewBag.UserDetial = UserDetial;
                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }
        #endregion

        public ActionResult BulkOrder_Detail(int? bulk, int? user, int? DistFk)
        {
            if (Session["UserName"] != null)
            {
                // All active bulk rows are loaded first and then filtered in memory for the chosen
                // bulk.
                List<VWBulkProdMaster> bulkProds = db.VWBulkProdMasters.Where(x => x.isaCative == true).ToList();
                List<VWBulkInvoiceMaster> Ls = db.VWBulkInvoiceMasters.Where(x => x.IsActive == true).ToList();
                // A user id takes precedence over DistFk when both are given.
                if (user  != null)
                {
                    var prods = bulkProds.Where(x => x.isaCative == true && x.bulkFk == bulk && x.userFk == user).ToList();
                    ViewBag.prod = prods;
                    var cont = Ls.Where(x => x.IsActive == true && x.BulkPk == bulk && x.UserPk == user).FirstOrDefault();
                    ViewBag.data = cont;
                    return View();
                }
                else if(DistFk != null)
                {
                    var prods = bulkProds.Where(x => x.isaCative == true && x.bulkFk == bulk && x.distFk == DistFk).ToList();
                    ViewBag.prod = prods;
                    var cont = Ls.Where(x => x.IsActive == true && x.BulkPk == bulk && x.DistFk == DistFk).FirstOrDefault();
                    ViewBag.data = cont;
                    return View();
                }
                // With neither user nor DistFk given, the view renders without ViewBag.prod or
                // ViewBag.data.
                return View();
                
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }

    }
}
