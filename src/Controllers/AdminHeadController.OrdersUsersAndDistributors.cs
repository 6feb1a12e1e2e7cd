/*
 * Admin-side MVC actions that list cancelled orders, active registered users and active
 * distributors, and gather the data for a bulk order for one user. Every action first requires
 * Session["UserName5"] to be set and otherwise redirects to the AdminLogin action of Home. Results
 * reach the views through ViewBag rather than a model.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using CyveDex.Models;

namespace CyveDex.Controllers
{
    public partial class AdminHeadController : Controller
    {
        public ActionResult CancelOrderList(int? Year , int? Month)
        {
           // The whole order view is loaded into memory, newest OrderPk first, before the session
           // check, so all filtering below runs in memory.
           List<View_OrderList> lst = db.View_OrderList.OrderByDescending(x => x.OrderPk).ToList();
            if (Session["UserName5"] != null)
            {
                // Only when both Year and Month are positive is the list narrowed to that month; a
                // null value compares false here.
                if (Year > 0 && Month > 0)
                {
                    // Grouping by OrderNo keeps one row per order, the one with the highest
                    // OrderPk; rows 7 and 9 for the same order yield row 9.
                    var cancelled = lst.Where(x => x.OrderStatus == "Cancel" && x.OrderDate.Value.Year == Year && x.OrderDate.Value.Month == Month).GroupBy(x => x.OrderNo).Select(x => x.OrderByDescending(y => y.OrderPk).FirstOrDefault()).ToList();
                    ViewBag.CancelOrderList = cancelled;
                }
                if (Year == 0 && Month == 0)
                {
                    var cancelled = lst.Where(x => x.OrderStatus == "Cancel").GroupBy(x => x.OrderNo).Select(x => x.OrderByDescending(y => y.OrderPk).FirstOrDefault()).ToList();
                    ViewBag.CancelOrderList = cancelled;
                }
                // Both null behaves like both zero; a mixed pair, such as Year 5 with Month null,
                // matches no branch and leaves ViewBag.CancelOrderList unset.
                if (Year == null && Month == null)
                {
                    var cancelled = lst.Where(x => x.OrderStatus == "Cancel").GroupBy(x => x.OrderNo).Select(x => x.OrderByDescending(y => y.OrderPk).FirstOrDefault()).ToList();
                    ViewBag.CancelOrderList = cancelled;
                }
               

                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }

        public ActionResult RegisterUserList()
        {
            if (Session["UserName5"] != null)
            {
                var data = db.Tbl_Registration.Where(x => x.IsActive == true).ToList();
                ViewBag.data = data;
                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
          
        }
        public ActionResult BulkOrderByAdmin(int? UserId)
        {
            if (Session["UserName5"] != null)
            {
                var prd = db.Tbl_Product.Where(x => x.IsActive == true).ToList();
                ViewBag.prd = prd;

                ViewBag.user = UserId;
                // This is null when UserId matches no active registration, yet payments and
                // invoices are still looked up by the same UserId.
                var data = db.Tbl_Registration.Where(x => x.IsActive == true && x.UID == UserId).FirstOrDefault();
                ViewBag.data = data;
                var inst = db.PaymentMasters.Where(x => x.cust_FK == UserId).ToList();
                ViewBag.inst = inst;

                var inv = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && x.UserPk == UserId).ToList();
                ViewBag.inv = inv;
                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }        
        }
        public ActionResult DistributorList()
        {
            if (Session["UserName5"] != null)
            {
                var lst = db.Tbl_Distributor.Where(x => x.IsActive == true).ToList();
                ViewBag.lst = lst;
                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
      
        }


    }
}
