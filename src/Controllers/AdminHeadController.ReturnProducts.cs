/*
 * Lists returned, active orders placed by "Admin" for a session holding UserName5. Month and Year
 * can narrow the list by receive date, and the result reaches the view through ViewBag.req.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using CyveDex.Models;
using System.Data;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Net.Mail;
using Spire.Xls;
using System.Security.Cryptography;

namespace CyveDex.Controllers
{
    public partial class AdminHeadController : Controller
    {
        public ActionResult ReturnProductList(int? Month, int? Year)
        {
            // Without this session key, a script alerts and sends the browser to the admin login
            // page.
            if (Session["UserName5"] != null)
            {
                int AdminId = Convert.ToInt32(Session["AdminId"]);


                var returnedPurchases = db.VWOrderProductMasters.Where(x => x.Return_date != null && x.IsActive == true && x.OrderBY== "Admin").ToList();
                if (Year > 0 && Month > 0)
                {


                    // This filter runs in memory on the receive date, so Month 3 keeps only March
                    // rows of that Year.
                    var monthReturnedPurchases = returnedPurchases.Where(x => x.Recieve_date.Value.Month == Month && x.Recieve_date.Value.Year == Year).ToList();
                    ViewBag.req = monthReturnedPurchases;
                }
                // If only one of Month or Year is given, no branch sets ViewBag.req.
                if (Year == 0 && Month == 0)
                {

                    ViewBag.req = returnedPurchases;
                }
                if (Year == null && Month == null)
                {

                    ViewBag.req = returnedPurchases;
                }
                return View();
            }
            return Content("<script>alert('Please Login...');window.location.href='/Home/AdminLogin'</script>");
        }
    }
}
