/*
 * Builds the delivery lists for an admin page. It loads delivered orders, active bulk invoices and
 * active product complaints, then narrows all three to a chosen day, month or year and hands them
 * to the view through ViewBag. The date filtering runs in memory after ToList, so every row that
 * passes the database filters is read on each request. A request without the session value gets a
 * script that alerts and redirects to the admin login.
 */
using System.Data;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Drawing.Imaging;
using System.IO.Compression;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.Mvc;
using ZXing;
using ZXing.QrCode;
using CyveDex.Models;
using System.Security.Cryptography;
using System.Net.Mail;
using System.Net.NetworkInformation;
using Spire.Xls;
using System.Reflection.Emit;
using System.Security.Policy;


namespace CyveDex.Controllers
{
    public partial class AdminHeadController : Controller
    {
        public ActionResult ManageInventory(int? day,int? month,int? year)
        {
            if (Session["UserName5"] != null)
            {
                // Rows without a delivery date or delivery key are dropped before grouping. Each
                // OrderNo then keeps only its row with the highest OrderPk, so an order with rows
                // 5 and 9 appears once, as row 9.
                var ord =( db.View_OrderList.Where(x => x.DeliveryDate != null && x.DeliveryFk!=null ).GroupBy(x => x.OrderNo, x => x, (key, value) => value.OrderByDescending(y => y.OrderPk).FirstOrDefault()).OrderByDescending(x=>x.DeliveryDate)).ToList();
                var bulk = (db.VWBulkInvoiceMasters.Where(x => x.IsActive == true && x.DeliveryFk!=null  && x.DeliverDate != null).OrderByDescending(x => x.DeliverDate)).ToList();
                var comp = (db.VWProductComplainMasters.Where(x => x.IsAsctive == true && x.DeliverDate != null && x.DeliverDate !=null).OrderByDescending(x => x.DeliverDate)).ToList();


                // A comparison with a null nullable int is false, so this branch needs all three
                // values given and positive.
                if (year > 0 && month > 0 && day>0)
                {
                 
                    // Value cannot throw here, because the queries above kept only rows that have
                    // a date.
                    var selectedYearMonthOrders = ord.Where(x => x.DeliveryDate.Value.Day == day && x.DeliveryDate.Value.Month == month && x.DeliveryDate.Value.Year == year ).ToList();
                    ViewBag.ord = selectedYearMonthOrders;

                    var selectedYearMonthBluk = bulk.Where(x => x.DeliverDate.Value.Day == day && x.DeliverDate.Value.Month == month && x.DeliverDate.Value.Year == year).ToList();
                    ViewBag.bulk = selectedYearMonthBluk;

                    var selectedYearMonthComp = comp.Where(x => x.DeliverDate.Value.Day == day && x.DeliverDate.Value.Month == month && x.DeliverDate.Value.Year == year ).ToList();
                    ViewBag.comp = selectedYearMonthComp;

                }
                else if (year > 0 && month > 0 && (day == null || day == 0))
                {
                    var selectedYearMonthOrders = ord.Where(x => x.DeliveryDate.Value.Month == month && x.DeliveryDate.Value.Year == year).ToList();
                    ViewBag.ord = selectedYearMonthOrders;

                    var selectedYearMonthBluk = bulk.Where(x => x.DeliverDate.Value.Month == month && x.DeliverDate.Value.Year == year).ToList();
                    ViewBag.bulk = selectedYearMonthBluk;

                    var selectedYearMonthComp = comp.Where(x => x.DeliverDate.Value.Month == month && x.DeliverDate.Value.Year == year).ToList();
                    ViewBag.comp = selectedYearMonthComp;
                }
                else if (year > 0 && (month ?? 0) == 0 && (day ?? 0) == 0)
                {

                    ViewBag.ord = ord.Where(x => x.DeliveryDate.Value.Year == year).ToList();
                    ViewBag.bulk = bulk.Where(x => x.DeliverDate.Value.Year == year).ToList();
                    ViewBag.comp = comp.Where(x => x.DeliverDate.Value.Year == year).ToList();
                }
                else if (year == 0 && month == 0 && day == 0)
                {

                    ViewBag.ord = ord;
                    ViewBag.bulk = bulk;
                    ViewBag.comp = comp;
                }
                else if (year == null && month == null && day == null)
                {
                    ViewBag.ord = ord;
                    ViewBag.bulk = bulk;
                    ViewBag.comp = comp;
                }
                return View();
            }
            else
            {
                // Content sends the script as the response body, and the browser runs it.
                return Content("<script>alert('Please Login...');window.location.href='/Home/AdminLogin'</script>");
            }
        }
    }
}
