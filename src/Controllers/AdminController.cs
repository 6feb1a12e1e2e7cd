/*
 * Admin pages for managing products and banners. Every action first checks that
 * Session["UserName"] is set; if it is not, the action redirects to the AdminLogin action of Home.
 * Reads go through db with IsActive == true filters and pass their results to views through
 * ViewBag. Deletes never remove rows: they set IsActive to false, so later queries skip those
 * rows. Adds and edits save uploaded files under /ProductImages/ or /BannerImage/ and store the
 * matching site-relative path on the row, then reply with a small script that shows an alert and
 * sends the browser back to the list page.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using CyveDex.Models;

namespace CyveDex.Controllers
{
    public partial class AdminController : Controller
    {
        #region Products
        /// <summary>
        /// Year and Month must both be positive, both zero or both null for ViewBag.ProductList to
        /// be set; mixed input such as Year=0, Month=5 matches none of the three branches.
        /// </summary>
        public ActionResult GetAllProduct(int? Year, int? Month)
        {
            if (Session["UserName"] != null)
            {
                // Comparisons on int? are lifted, so a null Year or Month makes this false rather
                // than throwing.
                if (Year > 0 && Month > 0)
                {
                    // The filter runs in the database, while the descending ordering by ProductPk
                    // is done in memory on the loaded list, so the highest keys come first.
                    var proList = (from x in db.ProductLists where x.IsActive == true && x.CreatedDate.Value.Year == Year && x.CreatedDate.Value.Month == Month select x).ToList().OrderByDescending(x => x.ProductPk);
                    ViewBag.ProductList = proList;
                }
                // Zero for both acts as "no period filter" and gives every active product, the
                // same list as the null case below.
                if (Year == 0 && Month == 0)
                {
                    var proList = (from x in db.ProductLists where x.IsActive == true select x).ToList().OrderByDescending(x => x.ProductPk);
                    ViewBag.ProductList = proList;
                }
                if (Year == null && Month == null)
                {
                    var proList = (from x in db.ProductLists where x.IsActive == true select x).ToList().OrderByDescending(x => x.ProductPk);
                    ViewBag.ProductList = proList;
                }
                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteProduct(int? ProductId)
        {
            if (Session["UserName"] != null)
            {
                // A null ProductId matches no row. SingleOrDefault throws if two active rows share
                // the key.
                var data = (from x in db.Tbl_Product where x.ProductPk == ProductId && x.IsActive == true select x).SingleOrDefault();
                if (data != null)
                {
                    // This is a soft delete: the row stays, but every IsActive == true query in
                    // this controller now skips it.
                    data.IsActive = false;
                    db.SaveChanges();
                    return Content("<script>alert('Product Deleted!');window.location.href='/Admin/GetAllProduct'</script>");
                }
                else
                {
                    // This message is also returned when the product was already deactivated.
                    return Content("<script>alert('Product Not Deleted!');window.location.href='/Admin/GetAllProduct'</script>");
                }
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }
        [HttpGet]
        public ActionResult EditProduct(int? ProductId)
        {
            if (Session["UserName"] != null)
            {
                // Only active categories are offered to the edit view.
                var catList = (from x in db.Tbl_ProductCategory where x.IsActive == true select x).ToList();
                ViewBag.CatLst = catList;

                var data = (from x in db.Tbl_Product where x.ProductPk == ProductId && x.IsActive == true select x).SingleOrDefault();
                ViewBag.data = data;

                // An inactive category yields null here, so the view can receive a product with no
                // matching category.
                var category = (from x in db.Tbl_ProductCategory where x.CatePk == data.CateFk && x.IsActive == true select x).SingleOrDefault();
                ViewBag.category = category;

                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }
        [HttpPost]
        public ActionResult EditProduct(Tbl_Product product, HttpPostedFileBase ProductImage, string ProductPk, string IsHotProduct, string IsTopProduct, string IsBestDealProduct, HttpPostedFileBase ProductImage1, HttpPostedFileBase ProductImage2, HttpPostedFileBase ProductImage3, HttpPostedFileBase ProductImage4)
        {
            if (Session["UserName"] == null) return RedirectToAction("AdminLogin", "Home");
            // The file check runs before anything is written, so a rejected upload leaves both
            // disk and database unchanged.
            if (UploadType.AnyNotImage(ProductImage, ProductImage1, ProductImage2, ProductImage3, ProductImage4)) return Content("<script>alert('Product Not Updated!');window.location.href='/Admin/GetAllProduct'</script>");
            // Convert.ToInt32 turns a null ProductPk into 0, which matches no product; non-numeric
            // text throws FormatException.
            var ProductId = Convert.ToInt32(ProductPk);
            var pd = (from x in db.Tbl_Product where x.IsActive == true && x.ProductPk == ProductId select x).SingleOrDefault();
            if (pd != null)
            {
                string fileName = "";
                #region Edit ImageOne
                if (ProductImage != null && ProductImage.ContentLength > 0)
                {
                    // Path.GetFileName keeps only the client's file name, e.g. "shoe.jpg", which
                    // is saved to the mapped /ProductImages/shoe.jpg and stored as
                    // "/ProductImages/shoe.jpg".
                    var fName = System.IO.Path.GetFileName(ProductImage.FileName);
                    string path = System.IO.Path.Combine(Server.MapPath("/ProductImages/"), fName);
                    fileName = "/ProductImages/" + fName;
                    ProductImage.SaveAs(path);
                }
                #endregion

                // These fields are always overwritten from the bound form model, even when they
                // were left blank. The image fields change only when a new file arrives.
                pd.ProductName = product.ProductName;
                pd.CateFk = product.CateFk;
                pd.Price = product.Price;
                pd.Quantity = product.Quantity;
                pd.Discount = product.Discount;
                pd.Description = product.Description;

                // An empty fileName means no non-empty main image was posted, so the existing
                // image path is kept.
                if (fileName != "")
                {
                    pd.ProductImage = fileName.ToString();
                }

                // A browser posts a checkbox only when it is ticked, so a non-null value means
                // checked and null means unchecked.
                if (IsHotProduct != null)
                {
                    pd.IsHotProduct = true;
                }
                else
                {
                    pd.IsHotProduct = false;
                }

                if (IsTopProduct != null)
                {
                    pd.IsTopProduct = true;
                }
                else
                {
                    pd.IsTopProduct = false;
                }
                if (IsBestDealProduct != null)
                {
                    pd.IsBestDealProduct = true;
                }
                else
                {
                    pd.IsBestDealProduct = false;
                }
                // Product fields are committed here, before the extra images are handled, so they
                // stay saved even if that later part finds no row.
                db.SaveChanges();

                #region Multiple Images
                string fileName1 = "";
                string fileName2 = "";
                string fileName3 = "";
                string fileName4 = "";

                // The four extra images live in a separate row keyed by ProductFk. If there is no
                // active row, the posted extra files are neither saved to disk nor recorded.
                var data = (from x in db.Tbl_ProductMultipleImages where x.IsActive == true && x.ProductFk == ProductId select x).SingleOrDefault();
                if (data != null)
                {
                    #region Image1
                    if (ProductImage1 != null && ProductImage1.ContentLength > 0)
                    {
                        var fName = System.IO.Path.GetFileName(ProductImage1.FileName);
                        string path = System.IO.Path.Combine(Server.MapPath("/ProductImages/"), fName);
                        fileName1 = "/ProductImages/" + fName;
                        ProductImage1.SaveAs(path);
                    }
                    #endregion
                    #region Image2
                    if (ProductImage2 != null && ProductImage2.ContentLength > 0)
                    {
                        var fName = System.IO.Path.GetFileName(ProductImage2.FileName);
                        string path = System.IO.Path.Combine(Server.MapPath("/ProductImages/"), fName);
                        fileName2 = "/ProductImages/" + fName;
                        ProductImage2.SaveAs(path);
                    }
                    #endregion
                    #region Image3
                    if (ProductImage3 != null && ProductImage3.ContentLength > 0)
                    {
                        var fName = System.IO.Path.GetFileName(ProductImage3.FileName);
                        string path = System.IO.Path.Combine(Server.MapPath("/ProductImages/"), fName);
                        fileName3 = "/ProductImages/" + fName;
                        ProductImage3.SaveAs(path);
                    }
                    #endregion
                    #region Image4
                    if (ProductImage4 != null && ProductImage4.ContentLength > 0)
                    {
                        var fName = System.IO.Path.GetFileName(ProductImage4.FileName);
                        string path = System.IO.Path.Combine(Server.MapPath("/ProductImages/"), fName);
                        fileName4 = "/ProductImages/" + fName;
                        ProductImage4.SaveAs(path);
                    }
                    #endregion
                    // Each slot is replaced only when its own file was uploaded, so posting just
                    // ProductImage3 leaves Image1, Image2 and Image4 as they were.
                    if (fileName1 != "")
                    {
                        data.Image1 = fileName1.ToString();
                    }
                    if (fileName2 != "")
                    {
                        data.Image2 = fileName2.ToString();
                    }
                    if (fileName3 != "")
                    {
                        data.Image3 = fileName3.ToString();
                    }
                    if (fileName4 != "")
                    {
                        data.Image4 = fileName4.ToString();
                    }
                    // This second save commits only the image-row changes.
                    db.SaveChanges();
                }
                #endregion
                return Content("<script>alert('Product Updated!');window.location.href='/Admin/GetAllProduct'</script>");
            }
            else
            {
                return Content("<script>alert('Product Not Updated!');window.location.href='/Admin/GetAllProduct'</script>");
            }
        }
        [HttpGet]
        public ActionResult GetAllMultipleProductImage(int? ProductId)
        {
            if (Session["UserName"] != null)
            {
                // Returns null to the view when the product has no active multiple-images row.
                var data = (from x in db.Tbl_ProductMultipleImages where x.ProductFk == ProductId && x.IsActive == true select x).SingleOrDefault();
                ViewBag.data = data;
                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }
        #endregion

        #region Banner
        [HttpGet]
        public ActionResult Banner()
        {
            if (Session["UserName"] != null)
            {
                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }
        [HttpPost]
        public ActionResult Banner(Tbl_Banner banner, HttpPostedFileBase BannerImage, string BannerActive)
        {
            if (Session["UserName"] == null) return RedirectToAction("AdminLogin", "Home");
            // A rejected file type stops the request before a banner row is created.
            if (UploadType.AnyNotImage(BannerImage)) return Content("<script>alert('Banner Not Added!');window.location.href='/Admin/GetAllBanner'</script>");
            Tbl_Banner bb = new Tbl_Banner();
            string fileName = "";
            // A missing file reports "Not Added". A file part with zero length still reaches the
            // code below and adds a banner with an empty image path.
            if (BannerImage != null)
            {
                #region Edit BannerImage
                if (BannerImage != null && BannerImage.ContentLength > 0)
                {
                    var fName = System.IO.Path.GetFileName(BannerImage.FileName);
                    string path = System.IO.Path.Combine(Server.MapPath("/BannerImage/"), fName);
                    fileName = "/BannerImage/" + fName;
                    BannerImage.SaveAs(path);
                }
                #endregion
                bb.Title = banner.Title;
                bb.Description = banner.Description;
                bb.BannerImage = fileName.ToString();
                // Stamps the creation time from the server's local clock.
                bb.CreatedDate = Convert.ToDateTime(DateTime.Now, cult);
                // IsActive is the soft-delete flag, while BannerActive is a separate flag taken
                // from the checkbox below.
                bb.IsActive = true;
                if (BannerActive != null)
                {
                    bb.BannerActive = true;
                }
                else
                {
                    bb.BannerActive = false;
                }
                // Add followed by SaveChanges inserts the row and lets the database assign
                // BannerPk.
                db.Tbl_Banner.Add(bb);
                db.SaveChanges();
                return Content("<script>alert('Banner Added Successfully!');window.location.href='/Admin/GetAllBanner'</script>");
            }
            else
            {
                return Content("<script>alert('Banner Not Added!');window.location.href='/Admin/GetAllBanner'</script>");
            }
        }
        [HttpGet]
        public ActionResult GetAllBanner()
        {
            if (Session["UserName"] != null)
            {
                // Soft-deleted banners are excluded. The list is sorted in memory with the highest
                // BannerPk first.
                var data = (from x in db.Tbl_Banner where x.IsActive == true select x).ToList().OrderByDescending(x => x.BannerPk);
                ViewBag.BannerLst = data;
                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }
        /// <summary>
        /// This action has no HTTP verb attribute, so it answers GET as well as POST.
        /// </summary>
        public ActionResult DeleteBanner(int? BannerId)
        {
            if (Session["UserName"] != null)
            {
                // Only active banners qualify, so deleting the same id twice gives "Banner Not
                // Deleted!" the second time.
                var data = (from x in db.Tbl_Banner where x.BannerPk == BannerId && x.IsActive == true select x).SingleOrDefault();
                if (data != null)
                {
                    data.IsActive = false;
                    db.SaveChanges();
                    return Content("<script>alert('Banner Deleted!');window.location.href='/Admin/GetAllBanner'</script>");
                }
                else
                {
                    return Content("<script>alert('Banner Not Deleted!');window.location.href='/Admin/GetAllBanner'</script>");
                }
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }

        [HttpGet]
        public ActionResult EditBanner(int? BannerId)
        {
            if (Session["UserName"] != null)
            {
                // A missing or inactive banner leaves ViewBag.data null for the view.
                var data = (from x in db.Tbl_Banner where x.BannerPk == BannerId && x.IsActive == true select x).SingleOrDefault();
                ViewBag.data = data;
                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }
        #endregion
	}
}
