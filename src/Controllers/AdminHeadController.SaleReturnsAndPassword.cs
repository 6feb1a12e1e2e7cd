/*
 * Two admin actions, both sending the user to Home's AdminLogin page when the UserName5 session
 * key is missing. The sale-return report loads active complaint records newest first and narrows
 * them by month and year. The password change overwrites the signed-in admin's login row, then
 * ends the session.
 */
using System.Linq;
using System.Web;
using System.Web.Mvc;
using CyveDex.Models;

namespace CyveDex.Controllers
{
    public partial class AdminHeadController : Controller
    {
        private System.Globalization.CultureInfo cult = new System.Globalization.CultureInfo("hi-IN");
        private MisaroEntities2 db = new MisaroEntities2();

        public ActionResult SaleReturnReport(int? Month, int? Year)
        {
            if (Session["UserName5"] != null)
            {
                var al = db.VWProductComplainMasters.Where(x => x.IsAsctive == true).OrderByDescending(x => x.ComplainDate).ToList();
                ViewBag.lst = al;
                // With both Month and Year set, only Admin rows from that month are kept. With
                // Month 0, the whole year's Admin rows are kept. With no parameters, every active
                // row is shown. Any other combination leaves ViewBag.data unset.
                if (Year > 0 && Month > 0)
                {
                    var listByYear = al.Where(x =>x.MasterType=="Admin" && x.ComplainDate.Value.Month == Month && x.ComplainDate.Value.Year == Year).ToList();
                    ViewBag.data = listByYear;
                }
                if (Year > 0 && Month == 0)
                {
                    var listByYear2 = al.Where(x =>x.MasterType=="Admin" && x.ComplainDate.Value.Year == Year).ToList();
                    ViewBag.data = listByYear2;
                }
                if (Year == null && Month == null)
                {
                    ViewBag.data = al;
                }
                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }

        public ActionResult ChangePassword(int? pk,string Email,string nPasswd)
        {
            // The pk must equal the AdminId stored in session, so an admin can only change their
            // own row.
            if (Session["UserName5"] == null || pk != (Session["AdminId"] as int?)) return RedirectToAction("AdminLogin", "Home");
            var ds = db.Tbl_AdminLogin.Where(x => x.AdminIdPk == pk).FirstOrDefault();
            ds.Password = nPasswd;
            ds.Email = Email;
            db.SaveChanges();
            // Ending the session makes the admin log in again with the new password.
            Session.Abandon();
            return Content("<script>alert('Your Password Changed');window.location.href='/Home/AdminLogin'</script>");
        }
    }
}
