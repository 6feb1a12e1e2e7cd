/*
 * Serves the public storefront pages and the sign-in flows for customers, distributors and staff
 * roles. GET actions mostly call Master(), put query results into ViewBag and return a view. POST
 * actions check or store rows and then answer with a short script that shows an alert and sends
 * the browser to another URL, rather than returning a view or redirect result. Logins match the
 * submitted email and password against active rows and write identifying values into Session.
 * ChangePassword later reads the customer keys back, and logout and password change end the
 * session.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using CyveDex.Models;

namespace CyveDex.Controllers
{
    public partial class HomeController : Controller
    {
        // GET: /Home/ 
        #region Index
        public ActionResult Index()
        {
            Master();
            // Only products flagged both hot and active are listed; ToList runs the query now, so
            // the view receives a list rather than a deferred query.
            var hot = db.Tbl_Product.Where(x => x.IsHotProduct == true && x.IsActive == true).ToList();
            ViewBag.HotOffers = hot;
            var top = db.Tbl_Product.Where(x => x.IsTopProduct == true && x.IsActive == true).ToList();
            ViewBag.TopProducts = top;
            // The filter runs in the query, but ToList loads every matching banner before the
            // ordering and Take run in memory. For example, active keys 3, 7 and 9 yield banners 9
            // and 7, and a single match yields one banner.
            var banner = db.Tbl_Banner.Where(x => x.BannerActive == true && x.IsActive == true).ToList().OrderByDescending(x => x.BannerPk).Take(2);
            ViewBag.banner = banner;
            // FirstOrDefault leaves ViewBag.DiscountBanner null when no banner is both active and
            // enabled. With several matches there is no ordering, so the query does not fix which
            // one is shown.
            var dis = db.Tbl_DiscountBanner.Where(x => x.BannerActive == true && x.IsActive == true).FirstOrDefault();
            ViewBag.DiscountBanner = dis;
            return View();
        }
        #endregion

        #region AboutUs
        public ActionResult AboutUs()
        {
            Master();
            return View();
        }
        #endregion

        #region ContactUs
        [HttpGet]
        public ActionResult ContactUs()
        {
            Master();
            return View();
        }
        [HttpPost]
        public ActionResult ContactUs(Tbl_ContactUs con)
        {
            // A new entity is filled field by field, so only these five posted values are stored.
            Tbl_ContactUs contact = new Tbl_ContactUs();
            if (con != null)
            {
                contact.Name = con.Name;
                contact.PhoneNo = con.PhoneNo;
                contact.Email = con.Email;
                contact.Subject = con.Subject;
                contact.Message = con.Message;
                // The creation time and active flag are set on the server and are not taken from
                // the form.
                contact.CreatedDate = Convert.ToDateTime(DateTime.Now, cult);
                contact.IsActive = true;
                db.Tbl_ContactUs.Add(contact);
                db.SaveChanges();
                // The response is script text: the alert shows, then the browser reloads the
                // contact form.
                return Content("<script>alert('Thanks for Contact Us as soon as we contact you ');window.location.href='/Home/ContactUs'</script>");
            }
            else { return Content("<script>alert('Contact failed! Please Contact Try Again... ');window.location.href='/Home/ContactUs'</script>"); }
        }
        #endregion

        #region LoginAndSignUp
        #region Registration
        [HttpGet]
        public ActionResult LoginAndSignUp()
        {
            Master();
            return View();
        }

        [HttpPost]
        public ActionResult LoginAndSignUp(Tbl_Registration user, Tbl_Address add, string lName, string mName)
        {
            Tbl_Registration reg = new Tbl_Registration();
            // An email is treated as taken only when an active registration already uses it, so an
            // inactive row with the same email does not block sign-up.
            var a = db.Tbl_Registration.Where(x => x.Email == user.Email && x.IsActive == true).ToList();
            if (a.Count > 0)
            {
                return Content("<script>alert('Account! Allready existed');window.location.href='/Home/LoginAndSignUp';</script>");
            }
            else
            {
                // Only Name and Email are checked here. mName and lName must also be non-empty,
                // because their first characters are taken just below.
                if ((user.Name != null) && (user.Email != null))
                {
                    Random r = new Random();
                    // Next's upper bound is exclusive, so o is a five-digit number from 10000 to
                    // 99998.
                    int o = r.Next(10000, 99999);
                    string s = user.Name.Substring(0, 1);
                    string m = mName.Substring(0, 1);
                    string l = lName.Substring(0, 1);
                    // The stored Name joins the first, middle and last names with single spaces.
                    reg.Name = user.Name + " " + mName + " " + lName;
                    // The id is the three initials followed by the number, upper-cased. For
                    // example, "alex", "bo" and "cruz" with o = 48213 give "ABC48213". Nothing
                    // here checks the id against existing ones.
                    reg.uniqId = (Convert.ToString(s + m + l + o)).ToUpper();
                    reg.PhoneNo = user.PhoneNo;
                    reg.Email = user.Email;
                    reg.Password = user.Password;
                    reg.District = user.District;
                    reg.City = user.City;
                    reg.PinCode = user.PinCode;
                    reg.HouseNo = user.HouseNo;
                    reg.Locality = user.Locality;
                    reg.CreatedDate = Convert.ToDateTime(DateTime.Now, cult);
                    reg.IsActive = true;
                    db.Tbl_Registration.Add(reg);
                    // The registration is saved first, and reg.UID is read after this save so that
                    // the address row points at the key of the saved registration.
                    db.SaveChanges();

                    // A separate address row is built from the bound Tbl_Address values and marked
                    // as the user's default. The registration row above also keeps its own copy of
                    // the address fields.
                    Tbl_Address add1 = new Tbl_Address();
                    add1.UserFk = reg.UID;
                    add1.HouseNo = add.HouseNo;
                    add1.District = add.District;
                    add1.City = add.City;
                    add1.Pincode = add.Pincode;
                    add1.Locality = add.Locality;
                    add1.IsDefault = true;
                    add1.CreatedDate = Convert.ToDateTime(DateTime.Now, cult);
                    add1.IsActive = true;
                    db.Tbl_Address.Add(add1);
                    // This is a second save. If it fails, the registration saved above remains
                    // without its address row.
                    db.SaveChanges();
                    return Content("<script>alert('Congratulation! Your registration success');window.location.href='/Home/LoginAndSignUp';</script>");
                }
                else {
                    return Content("<script>alert('Your registration failed!');window.location.href='/Home/LoginAndSignUp';</script>");
                }
            }

        }
        #endregion

        #region User Login
        [HttpGet]
        public ActionResult Login()
        {
            Master();
            return View();
        }
        #endregion

        public ActionResult Distributor_Login()
        {
            return View();
        }
        [HttpPost]
        public ActionResult Distributor_Login(string UserId, string Password)
        {
            // The distributor must be active and match both the email and the password exactly.
            // Otherwise login is null and the failure alert is returned.
            var login = db.Tbl_Distributor.Where(x => x.IsActive == true && x.emailOfDist == UserId && x.passwordOfDist == Password).FirstOrDefault();
            if (login != null)
            {
                // The distributor's name and key are kept under the keys "dist" and "dpk" for the
                // pages behind /Distributor.
                Session["dist"] = login.nameOfDist;
                Session["dpk"] = login.dist_pk;
                return Content("<script>alert('Welcome to Distributor Zone');window.location.href='/Distributor/DashBoard'</script>");
            }
            else
            {
                return Content("<script>alert('Invalid User id and password');window.location.href='/Home/Distributor_Login'</script>");
            }
        }
        [HttpPost]
        public ActionResult UserLogin(string Email, string Password)
        {
            // The same pattern applies to customers: an exact email and password match among
            // active registrations.
            var login = db.Tbl_Registration.Where(x => x.Email == Email && x.Password == Password && x.IsActive == true).FirstOrDefault();
            if (login != null)
            {
                // ChangePassword's GET checks Session["Email"] as its sign-in test, and its POST
                // compares against Session["UID"].
                Session["Email"] = login.Email;
                Session["Name"] = login.Name;
                Session["UID"] = login.UID;
                return Content("<script>alert('Welcome to user zone');window.location.href='/Home/Index';</script>");
            }
            else
            {
                return Content("<script>alert('Please check your Email and Password!');window.location.href='/Home/Login';</script>");
            }
        }
        #region User Logout
        public ActionResult UserLogout() {
            // Abandon discards every key in the session, including any staff keys set by
            // AdminLogin in the same browser session.
            Session.Abandon();

            return Content("<script>alert('Logout Successfully!');window.location.href='/Home/Index'</script>");
        }
        #endregion

        #region Change Password
        [HttpGet]
        public ActionResult ChangePassword()
        {
            Master();
            // Without a signed-in customer the action returns to Index instead of showing the
            // form.
            if (Session["Email"] != null)
            {
                // The view gets the current UID, which the form posts back as UserId.
                ViewBag.UserId = Session["UID"];
                return View();
            }
            else {
                return RedirectToAction("Index", "Home");
            }
        }

        [HttpPost]
        public ActionResult ChangePassword(string Password2, string UserId)
        {
            // Convert.ToInt32 turns a null UserId or a missing Session["UID"] into 0, and it
            // throws on text that is not numeric.
            int Id = Convert.ToInt32(UserId);
            int SessionId = Convert.ToInt32(Session["UID"]);
            // The row must match both the posted id and the session id. A form that posts someone
            // else's UserId therefore finds nothing and reaches the failure branch.
            var Details = db.Tbl_Registration.Where(x => x.IsActive == true && x.UID == Id && x.UID == SessionId).FirstOrDefault();
            if (Details != null)
            {
                // Password2 is stored exactly as posted. The session is then abandoned, so the
                // user has to log in again with the new password.
                Details.Password = Password2;
                db.SaveChanges();
                Session.Abandon();
                return Content("<script>alert('Your Password Changed');window.location.href='/Home/Login'</script>");
            }
            else
            {
                return Content("<script>alert('Password Not Changed');window.location.href='/Home/ChangePassword'</script>");
            }
        }
        #endregion
        #endregion

        #region AdminLogin
        [HttpGet]
        public ActionResult AdminLogin()
        {
            Master();
            return View();
        }
        [HttpPost]
        public ActionResult AdminLogin(string UserId, string Password, string user)
        {
            // The posted role chooses the lookup. Four of the roles query Tbl_AdminLogin filtered
            // by a matching AdminType, while "Delivery" queries Tbl_DeliveryManMaster.
            if (user == "Admin")
            {
                var login = db.Tbl_AdminLogin.Where(x => x.Email == UserId && x.Password == Password && x.IsActive == true && x.AdminType == "Admin").FirstOrDefault();
                if (login != null)
                {
                    Session["UserName"] = login.Name;
                    // Every Tbl_AdminLogin branch writes AdminId and AdEmail. The name goes to a
                    // key that depends on the role: UserName, UserName2, UserName3, UserName4 or
                    // UserName5.
                    Session["AdminId"] = login.AdminIdPk;
                    Session["AdEmail"] = login.Email;
                    return Content("<script>alert('Welcome to Admin Zone');window.location.href='/Admin/DashBoard'</script>");
                }
                else
                {
                    return Content("<script>alert('Invalid User id and password');window.location.href='/Home/AdminLogin'</script>");
                }
            }
            else if (user == "Delivery")
            {
                var login = db.Tbl_DeliveryManMaster.Where(x => x.IsActive == true && x.delEmail == UserId && x.delpass == Password).FirstOrDefault();
                if (login != null)
                {
                    // dlName is filled with the delivery man's email, not a name field, and dlpk
                    // holds the row key.
                    Session["dlName"] = login.delEmail;
                    Session["dlpk"] = login.DeliveryManPk;
                    return Content("<script>alert('Welcome to Delivery Zone');window.location.href='/DeliveryMaster/DashBoard'</script>");
                }
                else
                {
                    return Content("<script>alert('Invalid User id and password');window.location.href='/Home/AdminLogin'</script>");
                }
            }
            else if (user == "Finance Manager")
            {
                // The branches differ only in the AdminType filter, the name session key and the
                // dashboard URL, so a correct password under the wrong role still fails.
                var login = db.Tbl_AdminLogin.Where(x => x.Email == UserId && x.Password == Password && x.IsActive == true && x.AdminType == "Finance Manager").FirstOrDefault();
                if (login != null)
                {
                    Session["UserName2"] = login.Name;
                    Session["AdEmail"] = login.Email;
                    Session["AdminId"] = login.AdminIdPk;
                    return Content("<script>alert('Welcome to Finance Zone');window.location.href='/Admin_Finance/DashBoard'</script>");
                }
                else
                {
                    return Content("<script>alert('Invalid User id and password');window.location.href='/Home/AdminLogin'</script>");
                }
            }
            else if (user == "Inventory Manager")
            {
                var login = db.Tbl_AdminLogin.Where(x => x.Email == UserId && x.Password == Password && x.IsActive == true && x.AdminType == "Inventory Manager").FirstOrDefault();
                if (login != null)
                {
                    Session["AdEmail"] = login.Email;
                    Session["UserName3"] = login.Name;
                    Session["AdminId"] = login.AdminIdPk;
                    return Content("<script>alert('Welcome to Inventory Zone');window.location.href='/Inventory/In_DashBoard'</script>");
                }
                else
                {
                    return Content("<script>alert('Invalid User id and password');window.location.href='/Home/AdminLogin'</script>");
                }
            }
            else if (user == "CRM Manager")
            {
                var login = db.Tbl_AdminLogin.Where(x => x.Email == UserId && x.Password == Password && x.IsActive == true && x.AdminType == "CRM Manager").FirstOrDefault();
                if (login != null)
                {
                    Session["UserName4"] = login.Name;
                    Session["AdEmail"] = login.Email;
                    Session["AdminId"] = login.AdminIdPk;
                    return Content("<script>alert('Welcome to CRM Zone');window.location.href='/Admin_CRM/DashBoard'</script>");
                }
                else
                {
                    return Content("<script>alert('Invalid User id and password');window.location.href='/Home/AdminLogin'</script>");
                }
            }
            else if (user == "Admin Head")
            {
                var login = db.Tbl_AdminLogin.Where(x => x.Email == UserId && x.Password == Password && x.IsActive == true && x.AdminType == "Admin Head").FirstOrDefault();
                if (login != null)
                {
                    Session["UserName5"] = login.Name;
                    Session["AdEmail"] = login.Email;
                    Session["AdminId"] = login.AdminIdPk;
                    return Content("<script>alert('Welcome to Admin Head  Zone');window.location.href='/AdminHead/DashBoard'</script>");
                }
                else
                {
                    return Content("<script>alert('Invalid User id and password');window.location.href='/Home/AdminLogin'</script>");
                }
            }
            // Any role value outside the five listed here gets the same invalid-credentials alert
            // as a failed match.
            return Content("<script>alert('Invalid User id and password');window.location.href='/Home/AdminLogin'</script>");
        }
        #endregion

        #region Best Deals
        [HttpGet]
        public ActionResult BestDeals()
        {
            Master();
            // BestDealBanner is null when no active, enabled banner exists, and with several
            // matches the query does not fix which one is picked.
            var banner = db.Tbl_BestDealBanner.Where(x => x.IsActive == true && x.ActiveBanner == true).FirstOrDefault();
            ViewBag.BestDealBanner = banner;
            // Best-deal products need both IsActive and IsBestDealProduct set, and ToList hands
            // the view a fully loaded list.
            var products = db.Tbl_Product.Where(x => x.IsActive == true && x.IsBestDealProduct == true).ToList();
            ViewBag.BestDealProducts = products;
            return View();
        }
        #endregion
    }
}
