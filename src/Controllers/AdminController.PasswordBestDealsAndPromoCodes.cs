/*
 * Admin actions that change the signed-in admin's password and email, and that manage best-deal
 * banners, referral listings and promo codes. Each action first checks session keys and sends the
 * browser to the Home controller's AdminLogin page when those keys are missing. The password
 * actions accept any of four username keys, while the rest accept only "UserName". Changes go
 * through the shared db context and end with SaveChanges. Deletions only clear IsActive, and the
 * listing queries filter on IsActive, so deleted rows drop out of view. POST and delete actions
 * reply with a small script that shows an alert and then loads a listing or form page.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;

using CyveDex.Models;

using System.IO;

namespace CyveDex.Controllers
{
    public partial class AdminController : Controller
    {
        [HttpGet]
        public ActionResult ChangeAdminPassword()
        {
            if (Session["UserName"] != null || Session["UserName2"] != null || Session["UserName3"] != null || Session["UserName4"] != null)
            {
                // The view gets the session's own AdminId; the POST action later rejects any id
                // that differs from it.
                ViewBag.AdminId = Session["AdminId"];
                return View();
            }
            return RedirectToAction("AdminLogin", "Home");
        }

        /// <summary>
        /// Updates password and email only when the posted AdminId names an active admin and also
        /// equals the session's AdminId, so a changed form field cannot reach another admin's row.
        /// A null AdminId converts to 0, and non-numeric text throws FormatException.
        /// </summary>
        [HttpPost]
        public ActionResult ChangeAdminPassword(string Password2, string AdminId, string Email)
        {
            if (Session["UserName"] == null && Session["UserName2"] == null && Session["UserName3"] == null && Session["UserName4"] == null) return RedirectToAction("AdminLogin", "Home");
            int Id = Convert.ToInt32(AdminId);
            // SingleOrDefault throws if more than one active row has this key.
            var ext = db.Tbl_AdminLogin.Where(x => x.IsActive == true && x.AdminIdPk == Id).SingleOrDefault();

            if (ext != null && ext.AdminIdPk == Convert.ToInt32(Session["AdminId"]))
            {
                ext.Password = Password2;
                ext.Email = Email;
                db.SaveChanges();
                // Abandoning the session forces a new login with the new password, which the
                // alert's redirect leads to.
                Session.Abandon();
                return Content("<script>alert('Your Password Changed');window.location.href='/Home/AdminLogin'</script>");
            }
            return Content("<script>alert('Password Not Changed');window.location.href='/Admin/ChangeAdminPassword'</script>");
        }

        [HttpGet]
        public ActionResult BestDealBanner()
        {
            if (Session["UserName"] != null )
            {
                return View();
            }
            return RedirectToAction("AdminLogin", "Home");
        }

        [HttpPost]
        public ActionResult BestDealBanner(Tbl_BestDealBanner banner, HttpPostedFileBase BannerImage, string ActiveBanner)
        {
            if (Session["UserName"] == null) return RedirectToAction("AdminLogin", "Home");
            // The upload check runs before any write, so a rejected file leaves the current active
            // banner as it was.
            if (UploadType.AnyNotImage(BannerImage)) return Content("<script>alert('Best Deal Banner Not Added!');window.location.href='/Admin/GetAllBestDealBanner'</script>");
            Tbl_BestDealBanner newSalesBanner = new Tbl_BestDealBanner();

            // SingleOrDefault throws if two rows are both active and flagged ActiveBanner. When a
            // file arrives and ActiveBanner was posted with any value, the old flagged banner is
            // unflagged first, so the new row becomes the only one.
            var ext = db.Tbl_BestDealBanner.Where(x => x.IsActive == true && x.ActiveBanner == true).SingleOrDefault();
            if (ext != null && BannerImage != null && ActiveBanner != null)
            {
                ext.ActiveBanner = false;
                db.SaveChanges();
            }
            string NewUrl = "";
            // With no file, no row is added. A zero-length file still adds a row, but its image
            // path is empty because NewUrl stays "".
            if (BannerImage != null)
            {
                if (BannerImage != null && BannerImage.ContentLength > 0)
                {
                    // Path.GetFileName keeps only the last segment of the client's name, so
                    // "C:\pics\deal.png" is saved and referenced as /BestDealBannerImage/deal.png.
                    var fileName = Path.GetFileName(BannerImage.FileName);
                    var ImagePath = Path.Combine(Server.MapPath("/BestDealBannerImage/"), fileName);
                    NewUrl = "/BestDealBannerImage/" + fileName;
                    BannerImage.SaveAs(ImagePath);
                }

                newSalesBanner.Title = banner.Title;
                newSalesBanner.BannerImage = NewUrl.ToString();
                newSalesBanner.CreatedDate = Convert.ToDateTime(DateTime.Now, cult);
                newSalesBanner.IsActive = true;
                if (ActiveBanner != null)
                    newSalesBanner.ActiveBanner = true;
                else
                    newSalesBanner.ActiveBanner = false;

                db.Tbl_BestDealBanner.Add(newSalesBanner);
                db.SaveChanges();

                return Content("<script>alert('Best Deal Banner Added Successfully!');window.location.href='/Admin/GetAllBestDealBanner'</script>");
            }
            return Content("<script>alert('Best Deal Banner Not Added!');window.location.href='/Admin/GetAllBestDealBanner'</script>");
        }

        [HttpGet]
        public ActionResult GetAllBestDealBanner()
        {
            if (Session["UserName"] != null)
            {
                // Filtering happens before ToList. The descending sort by BDBPk then runs in
                // memory, so the highest key comes first.
                var banner = db.Tbl_BestDealBanner.Where(x => x.IsActive == true).ToList().OrderByDescending(x => x.BDBPk);
                ViewBag.BannerLst = banner;
                return View();
            }
            return RedirectToAction("AdminLogin", "Home");
        }

        public ActionResult DeleteBestDealBanner(int? BannerId)
        {
            if (Session["UserName"] != null)
            {
                // Deleting the only banner flagged ActiveBanner is refused. For example, if
                // banners 5 and 7 are active and only 7 is flagged, deleting 7 is refused and
                // deleting 5 goes ahead.
                var activeBanners = db.Tbl_BestDealBanner.Where(x => x.ActiveBanner == true && x.IsActive == true).ToList();
                if(activeBanners.Count == 1 && activeBanners[0].BDBPk == BannerId)
                    return Content("<script>alert('Please active other banner before then after detete this banner.');window.location.href='/Admin/GetAllBestDealBanner'</script>");

                // A null, unknown or already deleted id matches no row and reports "Banner Not
                // Deleted!".
                var ext = db.Tbl_BestDealBanner.Where(x => x.BDBPk == BannerId && x.IsActive == true).SingleOrDefault();
                if (ext != null)
                {
                    ext.IsActive = false;
                    db.SaveChanges();
                    return Content("<script>alert('Banner Deleted!');window.location.href='/Admin/GetAllBestDealBanner'</script>");
                }
                else
                    return Content("<script>alert('Banner Not Deleted!');window.location.href='/Admin/GetAllBestDealBanner'</script>");
            }
            return RedirectToAction("AdminLogin", "Home");
        }

        public ActionResult EditBestDealBanner(int? BannerId)
        {
            if (Session["UserName"] != null)
            {
                // ViewBag.data is null when the id is missing or the banner is deleted, and the
                // view gets no other signal for that case.
                var record = db.Tbl_BestDealBanner.Where(x => x.BDBPk == BannerId && x.IsActive == true).SingleOrDefault();
                ViewBag.data = record;
                return View();
            }

            return RedirectToAction("AdminLogin", "Home");
        }

        /// <summary>
        /// Edits the title, the image (optional) and the ActiveBanner flag of an existing active
        /// banner. BDBPk arrives as text, so an absent value becomes 0.
        /// </summary>
        [HttpPost]
        public ActionResult EditBestDealBanner(Tbl_BestDealBanner banner, HttpPostedFileBase BannerImage, string BDBPk, string ActiveBanner)
        {
            if (Session["UserName"] == null) return RedirectToAction("AdminLogin", "Home");
            if (UploadType.AnyNotImage(BannerImage)) return Content("<script>alert('Banner Not Updated!');window.location.href='/Admin/GetAllBestDealBanner'</script>");
            int BannerId = Convert.ToInt32(BDBPk);

            var data = db.Tbl_BestDealBanner.Where(x => x.IsActive == true && x.BDBPk == BannerId).SingleOrDefault();
            // ext may be the banner being edited. Unflagging it here and setting data.ActiveBanner
            // below still ends flagged, because the context returns one tracked instance per key.
            var ext = db.Tbl_BestDealBanner.Where(x => x.IsActive == true && x.ActiveBanner == true).SingleOrDefault();
            if (ext != null && data != null && ActiveBanner != null)
            {
                ext.ActiveBanner = false;
                db.SaveChanges();
            }

            if (data != null)
            {
                string NewUrl = "";
                if (BannerImage != null && BannerImage.ContentLength > 0)
                {
                    var fileName = Path.GetFileName(BannerImage.FileName);
                    var ImagePath = Path.Combine(Server.MapPath("/BestDealBannerImage/"), fileName);
                    NewUrl = "/BestDealBannerImage/" + fileName;
                    BannerImage.SaveAs(ImagePath);
                }

                data.Title = banner.Title;
                // An empty NewUrl means no usable file came in, so the stored image path is kept.
                if (NewUrl != "")
                {
                    data.BannerImage = NewUrl.ToString();
                }
                // The flag is rewritten on every save, so leaving the box unticked clears it even
                // on the current active banner.
                if (ActiveBanner != null)
                    data.ActiveBanner = true;
                else
                    data.ActiveBanner = false;

                db.SaveChanges();
                return Content("<script>alert('Banner Updated Successfully!');window.location.href='/Admin/GetAllBestDealBanner'</script>");
            }
            else
                return Content("<script>alert('Banner Not Updated!');window.location.href='/Admin/GetAllBestDealBanner'</script>");
        }

        /// <summary>
        /// Chooses the list from the query values. When both are positive, it filters by that year
        /// and month of CreatedDate. When both are 0 or both are absent, it lists all active
        /// referrals. Any other mix, such as a positive Year with Month omitted, leaves
        /// ViewBag.data unset. Nullable comparisons like Year &gt; 0 are false when the value is
        /// null.
        /// </summary>
        public ActionResult Referrals(int? Year, int? Month)
        {
            if (Session["UserName"] != null)
            {
                if (Year > 0 && Month > 0)
                {
                    // ToList loads the rows, and the sort by RefPk, highest first, then runs in
                    // memory.
                    var referrals = db.View_Referrals.Where(x=>x.IsActive == true && x.CreatedDate.Value.Year == Year && x.CreatedDate.Value.Month == Month).ToList().OrderByDescending(x => x.RefPk);
                    ViewBag.data = referrals;
                }
                if (Year == 0 && Month == 0)
                {
                    var referrals = db.View_Referrals.Where(x => x.IsActive == true).ToList().OrderByDescending(x => x.RefPk);
                    ViewBag.data = referrals;
                }
                if (Year == null && Month == null)
                {
                    var referrals = db.View_Referrals.Where(x => x.IsActive == true).ToList().OrderByDescending(x => x.RefPk);
                    ViewBag.data = referrals;
                }

                return View();
            }
            return RedirectToAction("AdminLogin", "Home");
        }

        [HttpGet]
        public ActionResult PromoCode()
        {
            if (Session["UserName"] != null)
            {
                return View();
            }
            return RedirectToAction("AdminLogin", "Home");
        }

        /// <summary>
        /// Adds a code only when a name is given and no active code already has that name. Deleted
        /// codes do not block reuse of their names. The duplicate check uses the name as typed,
        /// while the stored name is upper-cased. So whether "save10" matches an existing "SAVE10"
        /// depends on how the database compares strings.
        /// </summary>
        [HttpPost]
        public ActionResult PromoCode(Tbl_PromoCode promo)
        {
            if (Session["UserName"] == null) return RedirectToAction("AdminLogin", "Home");
            Tbl_PromoCode newCode = new Tbl_PromoCode();
            if (promo.PromoName != null && db.Tbl_PromoCode.Where(x => x.PromoName == promo.PromoName && x.IsActive == true).ToList().Count == 0)
            {
                newCode.PromoName = promo.PromoName.ToUpper();
                // Price and description are copied as posted; no range or empty check is made
                // here.
                newCode.PromoPrice = promo.PromoPrice;
                newCode.PromoDescription = promo.PromoDescription;
                newCode.CreatedDate = Convert.ToDateTime(DateTime.Now, cult);
                newCode.IsActive = true;
                db.Tbl_PromoCode.Add(newCode);
                db.SaveChanges();
                return Content("<script>alert('Promo code added');window.location.href='/Admin/GetAllPromoCode'</script>");
            }
            return Content("<script>alert('Promo code not added');window.location.href='/Admin/GetAllPromoCode'</script>");
        }

        [HttpGet]
        public ActionResult GetAllPromoCode()
        {
            if (Session["UserName"] != null)
            {
                // Listing sorts in memory after ToList, highest PromoPk first.
                var promo = db.Tbl_PromoCode.Where(x => x.IsActive == true).ToList().OrderByDescending(x => x.PromoPk);
                ViewBag.data = promo;
                return View();
            }
            return RedirectToAction("AdminLogin", "Home");
        }

        public ActionResult DeletePromoCode(int? PromoId)
        {
            if (Session["UserName"] != null)
            {
                // A null, unknown or already deleted id finds no row and reports "Promo Code Not
                // Deleted!". SingleOrDefault would throw if two active rows shared the key.
                var promo = db.Tbl_PromoCode.Where(x => x.PromoPk == PromoId && x.IsActive == true).SingleOrDefault();
                if (promo != null)
                {
                    promo.IsActive = false;
                    db.SaveChanges();
                    return Content("<script>alert('Promo Code Deleted!');window.location.href='/Admin/GetAllPromoCode'</script>");
                }
                else
                    return Content("<script>alert('Promo Code Not Deleted!');window.location.href='/Admin/GetAllPromoCode'</script>");
            }
            return RedirectToAction("AdminLogin", "Home");
        }

    }
}
