/*
 * Lists orders of one status for admin users, optionally narrowed to a single year and month, and
 * passes them to the view through ViewBag.CancelOrderList; a session without UserName is
 * redirected to the admin login.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using CyveDex.Models;
using System.Data.Entity;

namespace CyveDex.Controllers
{
    public partial class AdminController : Controller
    {
        public ActionResult CancelOrderList(string orderStatus, int? Year, int? Month)
        {
            // The whole view is read into memory, highest OrderPk first, so every filter below
            // runs in memory.
            var orderlist = db.View_OrderList.OrderByDescending(x => x.OrderPk).ToList();

            if (Session["UserName"] != null)
            {

                orderlist.GroupBy(x => x.OrderNo).Select(x => x.OrderByDescending(y => y.OrderPk).FirstOrDefault()).ToList();

                // A null Year or Month makes this comparison false.
                if (Year > 0 && Month > 0)
                {
                    // Each order number keeps only its row with the largest OrderPk, so rows 7 and
                    // 9 of one order yield row 9.
                    List<View_OrderList> orders = orderlist.Where(x => x.OrderStatus == orderStatus && x.OrderDate.Value.Year == Year && x.OrderDate.Value.Month == Month).GroupBy(x => x.OrderNo).Select(x => x.OrderByDescending(y => y.OrderPk).FirstOrDefault()).ToList();
                    ViewBag.CancelOrderList = orders;
                }
                else if (Year == 0 && Month == 0)
                {
                    List<View_OrderList> orders = orderlist.Where(x => x.OrderStatus == orderStatus).GroupBy(x => x.OrderNo).Select(x => x.OrderByDescending(y => y.OrderPk).FirstOrDefault()).ToList();
                    ViewBag.CancelOrderList = orders;
                }

                // True only when both are null; a mix such as Year set and Month null matches no
                // branch and leaves ViewBag.CancelOrderList unset.
                if (!(Year != null || Month != null))
                {
                    List<View_OrderList> orders = orderlist.Where(x => x.OrderStatus == orderStatus).GroupBy(x => x.OrderNo).Select(x => x.OrderByDescending(y => y.OrderPk).FirstOrDefault()).ToList();
                    ViewBag.CancelOrderList = orders;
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
