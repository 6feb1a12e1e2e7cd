/*
 * Serves the bulk user list view only while the session holds a user name, and otherwise redirects
 * to the admin login page.
 */
using System.Web;
using System.Web.Mvc;
using CyveDex.Models;
using System.Security.Cryptography.X509Certificates;
using Spire.Xls;
using System.Net.Mail;
using System.Globalization;

namespace CyveDex.Controllers
{
    public class BulkMasterController : Controller
    {
        CultureInfo cult = new CultureInfo("hi-IN");
        MisaroEntities2 db = new MisaroEntities2();
        // GET: BulkMaster
        public ActionResult BulkUserList()
        {
            // Only the presence of a UserName session entry is checked, so any non-null value
            // counts as signed in.
            if (Session["UserName"] != null)
                return View();
            else
                return RedirectToAction("AdminLogin", "Home");
        }
    }
}
