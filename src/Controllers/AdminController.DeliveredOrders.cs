/*
 * Backs the admin's delivered-order screens. One action fills the view bag with delivered single
 * orders and bulk invoices, optionally narrowed to a year and month. Another marks every unseen
 * order and active bulk invoice as seen. A third moves cash orders of a delivered order number to
 * Complete. DeliverdList and CompleteOrder need a "UserName" session value and otherwise redirect
 * to the admin login, and all three use the shared db context.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using CyveDex.Models;

namespace CyveDex.Controllers
{
    public partial class AdminController : Controller
    {
        [HttpGet]
        public ActionResult DeliverdList(string orderStatus, int? Year, int? Month)
        {


            // Active delivery men go to ViewBag.del whatever filter is chosen.
            List<Tbl_DeliveryManMaster> del = db.Tbl_DeliveryManMaster.Where(x => x.IsActive == true).ToList() ;
            ViewBag.del = del;

            List<View_OrderList> AllOrderList = db.View_OrderList.OrderByDescending(x => x.OrderPk).ToList();

            // Bulk invoices from distributors are left out, and the newest creation date comes
            // first.
            List<VWBulkInvoiceMaster> DeliveredBulkList = db.VWBulkInvoiceMasters.Where(x => x.IsActive == true && x.Status == "Delivered" && x.Status != "" && x.IsOrderByDistributor != true).OrderByDescending(x => x.cDate).ToList();

            if (Session["UserName"] != null)
                {

                // Only a year and month both above zero filter by date; other mixes such as a year
                // with a null month leave both lists unset.
                if(Year > 0)
                {
                    if(Month > 0)
                    {
                   
                        // Order lines are grouped by OrderNo and only the one with the highest
                        // OrderPk is kept, so rows with OrderPk 5 and 9 under OrderNo 100 show as
                        // the single row 9.
                        List<View_OrderList> FilterBy = AllOrderList.Where(x => x.OrderStatus==orderStatus && x.OrderDate.Value.Year == Year && x.OrderDate.Value.Month == Month).GroupBy(x => x.OrderNo).Select(x => x.OrderByDescending(y => y.OrderPk).FirstOrDefault()).ToList();
                        ViewBag.PendingOrderList = FilterBy;

                        // Bulk invoices are filtered by creation date only, since the status
                        // filter was already applied when the list was loaded.
                        List<VWBulkInvoiceMaster> FilterByBulk = DeliveredBulkList.Where(x => x.cDate.Value.Year == Year && x.cDate.Value.Month == Month).ToList();
                        ViewBag.bulk = FilterByBulk;

                    


                    }
                }          
                // Year and month both zero mean no date filter, just like both null below.
                if (Year==0)
                {
                    if (Month == 0)
                    {
                        List<View_OrderList> FilterBy = AllOrderList.Where(x => x.OrderStatus== orderStatus ).GroupBy(x => x.OrderNo).Select(x => x.OrderByDescending(y => y.OrderPk).FirstOrDefault()).ToList();

                        ViewBag.PendingOrderList = FilterBy;

                        ViewBag.bulk = DeliveredBulkList;


                    }
                }
                if (Year == null)
                {
                    if (Month == null)
                    {
                        List<View_OrderList> FilterBy = AllOrderList.Where(x => x.OrderStatus ==orderStatus).GroupBy(x => x.OrderNo).Select(x => x.OrderByDescending(y => y.OrderPk).FirstOrDefault()).ToList();

                        ViewBag.PendingOrderList = FilterBy;

                        ViewBag.bulk = DeliveredBulkList;




                    }
                }

                return View();
                }

            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }
        public JsonResult
        CloseRecentOrder()
        {
            //get All New Order List

            List<Tbl_Order> NewOrderList = db.Tbl_Order.Where(x => x.IsSeen != true).ToList();

            // Changes are saved once per item, so each row is written as soon as it is updated.
            foreach (var item in NewOrderList)
            {
                item.IsSeen = true;
                db.SaveChanges();
            }

            //get All Bulk Invoice List

            List<Tbl_BulkInvoiceMaster> NewBulkList = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && x.isSeen != true).ToList();

            foreach (var item in NewBulkList)
            {
                item.isSeen = true;
                db.SaveChanges();
            }

            // The caller receives the JSON string "close" as its signal.
            string msg = "close";
            return Json(msg, JsonRequestBehavior.AllowGet);
        }

        public ActionResult CompleteOrder(int? CompleteOrderNo)
        {
            if (Session["UserName"] == null) return RedirectToAction("AdminLogin", "Home");
            // Only lines still marked Delivered match, so running this again on a completed order
            // takes the not-completed branch.
            List<Tbl_Order> AllOrderList = db.Tbl_Order.Where(x => x.OrderStatus == "Delivered" && x.OrderNo == CompleteOrderNo).ToList();

            if (AllOrderList.Count > 0)
            {
                foreach (var item in AllOrderList)
                {
                    // Lines with other payment methods stay Delivered, yet the success alert still
                    // shows because some delivered line was found.
                    if (item.PaymentMethod == "Cash")
                    {
                        item.OrderStatus = "Complete";
                        db.SaveChanges();
                    }
                }
                return Content("<script>alert('Order Completed');window.location.href='/Admin/OrderList?orderStatus=Complete'</script>");
            }

            else
            {
                return Content("<script>alert('Order Not Completes');window.location.href='/Admin/OrderList?orderStatus=Complete'</script>");
            }
    }
}
}
