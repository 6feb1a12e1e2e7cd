/*
 * Admin pages for fund transfers, supplier payments, stock levels and received orders, each shown
 * only while Session["UserName5"] is set and otherwise redirected to the admin login. Each action
 * queries an entity view on the shared db context, filters or groups the rows, and passes them to
 * its view through ViewBag. The date-filtered actions load every matching row first and then
 * narrow it in memory by the day, month and year query values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using CyveDex.Models;

namespace CyveDex.Controllers
{
    public partial class AdminHeadController : Controller
    {
        public ActionResult TotalSaleRecord(int? day, int? month, int? year)
        {
            if (Session["UserName5"] != null)
            {
                // All rows are loaded newest first; the blocks below choose one subset, so the
                // order stays the same after filtering.
                List<vw_Fund2_master> data = db.vw_Fund2_master.OrderByDescending(x => x.transferdate).ToList();
                if (year > 0)
                {
                    // Example: day=5, month=3 and a positive year keep only transfers on that
                    // exact date.
                    if (month > 0 && day > 0)
                    {
                        var dataa = data.Where(x => x.transferdate.Value.Day == day && x.transferdate.Value.Month == month && x.transferdate.Value.Year == year).ToList();
                        ViewBag.data = dataa; //data only on selected day

                    }
                }
                if (year > 0)
                {
                    // A month with no day, or day 0, selects the whole month.
                    if (month > 0 && (day == null || day == 0))
                    {
                        var data1 = data.Where(x => x.transferdate.Value.Month == month && x.transferdate.Value.Year == year).ToList();
                        ViewBag.data = data1;

                    }
                    // With month and day both absent or 0, the whole year is shown.
                    if ((month ?? 0) == 0 && (day ?? 0) == 0)
                    {
                        ViewBag.data = data.Where(x => x.transferdate.Value.Year == year).ToList();
                    }
                }
                // Mixed values, such as a year with a day but no month, or a month without a year,
                // match none of these blocks and leave ViewBag.data unset.
                if (year == 0 && month == 0 && day == 0)
                {
                    ViewBag.data = data;
                }
                if (year == null && month == null && day == null)
                {
                    ViewBag.data = data;
                }


                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }
        public ActionResult PaidPayToSupplierList()
        {
            if (Session["UserName5"] != null)
            {
                // Groups active payments by supplier and keeps the row with the latest PayDate, so
                // each supplier appears once with its most recent payment.
                var sup = db.VWSupplierPayMasters.Where(x => x.IsActive == true).GroupBy(x => x.SuppliearFk).Select(x => x.OrderByDescending(y => y.PayDate).FirstOrDefault()).ToList();
                ViewBag.sup = sup;
                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }
        public ActionResult totalPaidToSupplier(int? SupPk)
        {
            if (Session["UserName5"] != null)
            {
                // Full payment history for one supplier, newest first, shown next to that
                // supplier's active ordered products.
                var sup = db.VWSupplierPayMasters.Where(x => x.IsActive == true && x.SuppliearFk == SupPk).OrderByDescending(x => x.PayDate).ToList();
                ViewBag.sup = sup;


                var order = db.tbl_OrderProduct.Where(x => x.IsActive == true && x.Supp_fk == SupPk).ToList();
                ViewBag.order = order;
                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }
        public ActionResult InventoryDashboard()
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

        public ActionResult Stock_In(int? prd)
        {
            if (Session["UserName5"] != null)
            {
                var ID = Convert.ToInt32(Session["AdminId"]);
                // Stock-in lists admin-ordered products whose available quantity has reached the
                // minimum; Stock_Out uses the opposite test, so a product appears in exactly one
                // of the two lists.
                var req = db.VWAvialProducts.Where(x => x.IsActive == true && x.availQntt >= x.minQntt && x.orderBy=="Admin").OrderByDescending(x => x.cdate).ToList();
                ViewBag.req = req;
                return View();
            }
            else
            {
                // Unlike the other actions, this returns a script that shows an alert and then
                // navigates to the login page.
                return Content("<script>alert('Please Login...');window.location.href='/Home/AdminLogin'</script>");
            }
        }
    
    public ActionResult Stock_Out(int? prd)
        {
            if (Session["UserName5"] != null)
            {
                var ID = Convert.ToInt32(Session["AdminId"]);
                var req = db.VWAvialProducts.Where(x => x.IsActive == true && x.availQntt < x.minQntt && x.orderBy== "Admin").ToList();
                ViewBag.req = req;
                if(prd != null)
                {
                    // The product is looked up only within the below-minimum list, so uData is
                    // null when prd names a product that is not short.
                    var uData = req.Where(x => (x.IsActive == true && x.productFk == prd)).FirstOrDefault();
                    ViewBag.uData = uData;
                }
                return View();
            }
            else
            {
                return Content("<script>alert('Please Login...');window.location.href='/Home/AdminLogin'</script>");
            }
        }

        public ActionResult RecieveOrder(int? Month, int? Year)
        {
            if (Session["UserName5"] != null)
            {
                var ID = Convert.ToInt32(Session["AdminId"]);
                // Only admin orders with a non-null Amount count as received.
                var req = db.VWOrderProductMasters.Where(x => x.IsActive == true && x.Amount != null && x.OrderBY == "Admin").ToList();
               
                if (Year > 0)
                {
                    if (Month > 0)
                    {
                        var data1 = req.Where(x => x.Order_date.Value.Month == Month && x.Order_date.Value.Year == Year).ToList();
                        ViewBag.req = data1;

                    }
                }
                if (Year > 0)
                {
                    // Month must be exactly 0 to get the whole year; a year with no Month at all
                    // matches no block and leaves ViewBag.req unset.
                    if (Month == 0)
                    {
                        
                        ViewBag.req = req.Where(x => x.Order_date.Value.Year == Year).ToList();

                    }
                }
                if (Year == null && Month == null)
                {
                    ViewBag.req = req;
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
