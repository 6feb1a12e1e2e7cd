/*
 * Admin pages for editing banners, curating the top, hot and best-deal product lists, managing
 * discount banners and listing contact messages. Every action except Logout first checks
 * Session["UserName"] and sends the browser to Home/AdminLogin when it is missing. Changes answer
 * with a small script that shows an alert and loads the matching list page, so each edit or delete
 * lands back on its listing view. Nothing is removed from storage: deletes clear a flag or set
 * IsActive to false, and each listing, lookup and delete filters on IsActive being true.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using CyveDex.Models;
using Spire.Xls;
using System.Data.OleDb;
using System.Data;
using System.IO;
using System.Web.SessionState;

namespace CyveDex.Controllers
{
    public partial class AdminController : Controller
    {
        /// <summary>
        /// Updates an active banner. When UploadType.AnyNotImage returns true for the upload, the
        /// action stops before any lookup or file write.
        /// </summary>
        [HttpPost]
        public ActionResult EditBanner(Tbl_Banner banner, HttpPostedFileBase BannerImage, string BannerPk, string BannerActive)
        {
            
            if (this.Session["UserName"] == null) return RedirectToAction("AdminLogin", "Home");
            if (UploadType.AnyNotImage(BannerImage)) return Content("<script>alert('Banner Not Updated!');window.location.href='/Admin/GetAllBanner'</script>");
            // Convert.ToInt32 turns a null BannerPk into 0, which is then looked up like any other
            // id; a non-numeric string throws FormatException.
            int BannerId = Convert.ToInt32(BannerPk);
            // SingleOrDefault yields null when no active row matches, which leads to the
            // not-updated alert, and throws if more than one matches.
            var BList = (from x in db.Tbl_Banner
                         where x.IsActive == true && x.BannerPk == BannerId
                         select x).SingleOrDefault();
            if (BList != null)
            {
                // Stays empty unless a non-empty file arrives, so an edit without a new image
                // keeps the stored BannerImage.
                string BImage = "";
                if (BannerImage != null && BannerImage.ContentLength > 0)
                {

                    // GetFileName keeps only the name part of the client's file name, so the saved
                    // file and the stored path use the uploaded name as given rather than a
                    // generated one.
                    var file = Path.GetFileName(BannerImage.FileName);
                    string path = Path.Combine(Server.MapPath("/BannerImage/"), file);

                    BImage = "/BannerImage/" + file;

                    BannerImage.SaveAs(path);
                }

                BList.Title = banner.Title;
                BList.Description = banner.Description;
                if (BImage != "")
                {
                    BList.BannerImage = BImage.ToString();
                }
                // Any posted BannerActive value, even an empty string, sets the flag; only its
                // absence clears it.
                if (BannerActive != null)
                {
                    BList.BannerActive = true;
                }
                else
                {
                    BList.BannerActive = false;
                }
                db.SaveChanges();
                return Content("<script>alert('Banner Updated Successfully!');window.location.href='/Admin/GetAllBanner'</script>");
            }
            return Content("<script>alert('Banner Not Updated!');window.location.href='/Admin/GetAllBanner'</script>");
        }

        [HttpGet]
        public ActionResult TopProducts()
        {
            if (this.Session["UserName"] != null)
            {
                // Reads from ProductLists, while the delete action below changes Tbl_Product, so
                // both must refer to the same products for the list to show a removal. ToList runs
                // the query first, and the ordering by ProductPk is then done in memory.
                var data = (from x in db.ProductLists
                            where x.IsTopProduct == true && x.IsActive == true
                            select x).ToList().OrderBy(x => x.ProductPk);

                ViewBag.data = data;

                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }

        [HttpGet]
        public ActionResult HotProducts()
        {
            if (this.Session["UserName"] != null)
            {
                var data = (from x in db.ProductLists
                            where x.IsHotProduct == true && x.IsActive == true
                            select x).ToList().OrderBy(x => x.ProductPk);

                ViewBag.data = data;

                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }

        /// <summary>
        /// Removes a product from the top list by clearing IsTopProduct only; the product stays
        /// active. A null ProductId or a product already off the list matches nothing and gives the
        /// not-deleted alert, so calling it twice reports failure the second time.
        /// </summary>
        public ActionResult DeleteTopProduct(int? ProductId)
        {
            if (this.Session["UserName"] != null)
            {
                var data = (from x in db.Tbl_Product
                            where x.ProductPk == ProductId && x.IsTopProduct == true && x.IsActive == true
                            select x).SingleOrDefault();
                if (data != null)
                {
                    data.IsTopProduct = false;
                    db.SaveChanges();
                    return Content("<script>alert('Top Product Deleted!');window.location.href='/Admin/TopProducts'</script>");
                }
                else
                {
                    return Content("<script>alert('Top Product Not Deleted!');window.location.href='/Admin/TopProducts'</script>");
                }
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }

        /// <summary>
        /// Same pattern as DeleteTopProduct, clearing IsHotProduct and returning to HotProducts.
        /// </summary>
        public ActionResult DeleteHotProduct(int? ProductId)
        {
            if (this.Session["UserName"] != null)
            {
                var data = (from x in db.Tbl_Product
                            where x.ProductPk == ProductId && x.IsHotProduct == true && x.IsActive == true
                            select x).SingleOrDefault();
                if (data != null)
                {
                    data.IsHotProduct = false;
                    db.SaveChanges();
                    return Content("<script>alert('Hot Offer Deleted!');window.location.href='/Admin/HotProducts'</script>");
                }
                else
                {
                    return Content("<script>alert('Hot Offer Not Deleted!');window.location.href='/Admin/HotProducts'</script>");
                }
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }

        /// <summary>
        /// Lists active best-deal products, loaded in full and then sorted by ProductPk in memory.
        /// </summary>
        [HttpGet]
        public ActionResult BestDealsProduct()
        {
            if (this.Session["UserName"] != null)
            {
                var data = (from x in db.ProductLists
                            where x.IsBestDealProduct == true && x.IsActive == true
                            select x).ToList().OrderBy(x => x.ProductPk);

                ViewBag.data = data;

                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }

        /// <summary>
        /// Clears IsBestDealProduct on a matching active product; an unmatched or already-cleared
        /// id gives the not-deleted alert.
        /// </summary>
        public ActionResult DeleteBestDealsProductProduct(int? ProductId)
        {
            if (this.Session["UserName"] != null)
            {
                var data = (from x in db.Tbl_Product
                            where x.ProductPk == ProductId && x.IsBestDealProduct == true && x.IsActive == true
                            select x).SingleOrDefault();
                if (data != null)
                {
                    data.IsBestDealProduct = false;
                    db.SaveChanges();
                    return Content("<script>alert('Best Deal Product Deleted!');window.location.href='/Admin/BestDealsProduct'</script>");
                }
                else
                {
                    return Content("<script>alert('Best Deal Product Not Deleted!');window.location.href='/Admin/BestDealsProduct'</script>");
                }
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }

        /// <summary>
        /// Ends the whole session, which removes UserName so every other action here redirects to
        /// the login page afterwards.
        /// </summary>
        public ActionResult Logout()
        {
            Session.Abandon();
            return Content("<script>alert('Logout Successfully!');window.location.href='/Home/AdminLogin'</script>");
        }

        [HttpGet]
        public ActionResult DiscountBanner()
        {
            if (this.Session["UserName"] != null)
            {
                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }

        /// <summary>
        /// Creates a discount banner. A null BannerImage skips creation entirely and reports not
        /// added, while a zero-length file still creates the row, only without an image path.
        /// </summary>
        [HttpPost]
        public ActionResult DiscountBanner(Tbl_DiscountBanner banner, HttpPostedFileBase BannerImage, string BannerActive)
        {
            if (this.Session["UserName"] == null) return RedirectToAction("AdminLogin", "Home");
            if (UploadType.AnyNotImage(BannerImage)) return Content("<script>alert('Discount Banner Not Added!');window.location.href='/Admin/GetAllDiscountBanner'</script>");
            var DList = new Tbl_DiscountBanner();

            if (BannerImage != null)
            {
                if (BannerImage != null && BannerImage.ContentLength > 0)
                {
                    // A fresh GUID names the file, so uploads with the same client name never
                    // collide; for example a ".png" upload is saved as Discount_Banner followed by
                    // the GUID and ".png" under /DiscountBanner/.
                    var uniqueName = Guid.NewGuid();
                    var file ="Discount_Banner" + uniqueName.ToString() + System.IO.Path.GetExtension(BannerImage.FileName);
                    string path = System.IO.Path.Combine(Server.MapPath("/DiscountBanner/"), file);
                    string BImage = "/DiscountBanner/" + file;

                    BannerImage.SaveAs(path);
                    DList.BannerImage = BImage.ToString();
                }

                DList.Title = banner.Title;
                DList.Discount = banner.Discount;
                DList.Description = banner.Description;
                // Stamps creation time from the server clock, passing cult as the format provider.
                DList.CreatedDate = Convert.ToDateTime(DateTime.Now,cult);
                // New banners start active so GetAllDiscountBanner and the edit and delete lookups
                // can find them; BannerActive is a separate flag set from the form just below.
                DList.IsActive = true;

                if (BannerActive != null)
                {
                    DList.BannerActive = true;
                }
                else
                {
                    DList.BannerActive = false;
                }

                db.Tbl_DiscountBanner.Add(DList);
                db.SaveChanges();
                return Content("<script>alert('Discount Banner Added Successfully!');window.location.href='/Admin/GetAllDiscountBanner'</script>");
            }
            return Content("<script>alert('Discount Banner Not Added!');window.location.href='/Admin/GetAllDiscountBanner'</script>");

        }

        [HttpGet]
        public ActionResult GetAllDiscountBanner()
        {
            if (this.Session["UserName"] != null)
            {
                // Newest first: rows are loaded, then ordered by DBannerPk descending in memory.
                var BannerLst = (from x in db.Tbl_DiscountBanner
                                 where x.IsActive == true
                                 select x).ToList().OrderByDescending(x => x.DBannerPk);
                ViewBag.BannerLst = BannerLst;
                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }

        [HttpGet]
        public ActionResult EditDiscountBanner(int? BannerId)
        {
            if (this.Session["UserName"] != null)
            {
                // A missing, inactive or null id leaves ViewBag.data null, and the view is still
                // returned.
                var BList = (from x in db.Tbl_DiscountBanner
                             where x.DBannerPk == BannerId && x.IsActive == true
                             select x).SingleOrDefault();
                ViewBag.data = BList;
                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }

        /// <summary>
        /// Mirrors EditBanner for discount banners, also copying Discount. The id comes from the
        /// DBannerPk string, so null becomes 0 and non-numeric text throws.
        /// </summary>
        [HttpPost]
        public ActionResult EditDiscountBanner(Tbl_DiscountBanner banner, HttpPostedFileBase BannerImage, string DBannerPk, string BannerActive)
        {

            if (this.Session["UserName"] == null) return RedirectToAction("AdminLogin", "Home");
            if (UploadType.AnyNotImage(BannerImage)) return Content("<script>alert('Discount Banner Not Updated!');window.location.href='/Admin/GetAllDiscountBanner'</script>");
            int BannerId = Convert.ToInt32(DBannerPk);
            var BList = (from x in db.Tbl_DiscountBanner
                         where x.IsActive == true && x.DBannerPk == BannerId
                         select x).SingleOrDefault();
            if (BList != null)
            {
                string BImage = "";
                if (BannerImage != null && BannerImage.ContentLength > 0)
                {

                    // Unlike the create action, the edit keeps the uploaded file's own name
                    // instead of a GUID name.
                    var file = Path.GetFileName(BannerImage.FileName);
                    string path = Path.Combine(Server.MapPath("/DiscountBanner/"), file);

                    BImage = "/DiscountBanner/" + file;

                    BannerImage.SaveAs(path);
                }

                BList.Title = banner.Title;
                BList.Discount = banner.Discount;
                BList.Description = banner.Description;
                if (BImage != "")
                {
                    BList.BannerImage = BImage.ToString();
                }
                if (BannerActive != null)
                {
                    BList.BannerActive = true;
                }
                else
                {
                    BList.BannerActive = false;
                }
                db.SaveChanges();
                return Content("<script>alert('Discount Banner Updated Successfully!');window.location.href='/Admin/GetAllDiscountBanner'</script>");
            }
            return Content("<script>alert('Discount Banner Not Updated!');window.location.href='/Admin/GetAllDiscountBanner'</script>");
        }

        /// <summary>
        /// Soft delete: IsActive becomes false, which hides the banner from the list, from editing
        /// and from a repeat delete, whose lookup then fails with the not-deleted alert.
        /// </summary>
        public ActionResult DeleteDiscountBanner(int? BannerId)
        {
            if (this.Session["UserName"] != null)
            {
                var BList = (from x in db.Tbl_DiscountBanner
                             where x.DBannerPk == BannerId && x.IsActive == true
                             select x).SingleOrDefault();
                if (BList != null)
                {
                    BList.IsActive = false;
                    db.SaveChanges();
                    return Content("<script>alert('Discount Banner Deleted!');window.location.href='/Admin/GetAllDiscountBanner'</script>");
                }
                else
                {
                    return Content("<script>alert('Discount Banner Not Deleted!');window.location.href='/Admin/GetAllDiscountBanner'</script>");
                }
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }

        /// <summary>
        /// Lists contact messages, optionally limited to one year and month of CreatedDate. The
        /// three checks are independent, and a combination none of them matches, such as Year given
        /// with Month null, or only one of them zero, leaves ViewBag.ContactList unset.
        /// </summary>
        public ActionResult ContactUs(int? Year,int? Month)
        {
            if (this.Session["UserName"] == null) return RedirectToAction("AdminLogin", "Home");
            // Comparisons with a null int? are false, so this branch needs both values present and
            // positive; rows are then filtered by CreatedDate.Value's year and month.
            if (Year > 0 && Month > 0)
            {
                var ContactList = (from x in db.Tbl_ContactUs
                                   where x.IsActive == true && x.CreatedDate.Value.Year == Year && x.CreatedDate.Value.Month == Month
                                   select x).ToList().OrderByDescending(x => x.ContactPk);
                ViewBag.ContactList = ContactList;
            }
            // Year=0 and Month=0 is taken as a request for all active messages.
            if (Year == 0 && Month == 0)
            {
                var ContactList = (from x in db.Tbl_ContactUs
                                   where x.IsActive == true
                                   select x).ToList().OrderByDescending(x => x.ContactPk);
                ViewBag.ContactList = ContactList;
            }
            // With neither parameter supplied, for example on a plain first visit, all active
            // messages are shown, newest ContactPk first.
            if(!Year.HasValue && !Month.HasValue)
            {
                var ContactList = (from x in db.Tbl_ContactUs
                                   where x.IsActive == true
                                   select x).ToList().OrderByDescending(x => x.ContactPk);
                ViewBag.ContactList = ContactList;
            }
            return View();

        }
    }
}
