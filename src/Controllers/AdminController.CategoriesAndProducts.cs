/*
 * Serves the admin screens for product categories and products, plus the page for placing bulk
 * orders for a customer, reading and writing through the shared db context. Most actions first
 * check Session["UserName"] and send the browser to Home/AdminLogin when it is missing. Categories
 * are never removed from the database: deleting clears IsActive, and every list here filters on
 * IsActive == true. Creating a product writes three rows in order: the product, then a stock row
 * and an extra-images row, which both point at the new product's key. Write actions answer with a
 * small script that shows an alert and then moves the browser to another admin page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using CyveDex.Models;
using ZXing.Common;
using ZXing;
using ZXing.QrCode;
using System.Drawing.Imaging;
using Spire.Xls;

namespace CyveDex.Controllers
{
    public partial class AdminController : Controller
    {
        /// <summary>
        /// Puts everything the bulk-order view needs into ViewBag: active products, the customer's
        /// active registration, their payment records and their active bulk invoices.
        /// FirstOrDefault gives null when no active registration matches UserId, so ViewBag.data
        /// can be null.
        /// </summary>
        public ActionResult BulkOrderByAdmin(int? UserId)
        {
            if (Session["UserName"] != null)
            {
                List<Tbl_Product> objTBl_Prod = db.Tbl_Product.Where(x => x.IsActive == true).ToList();
                ViewBag.prd = objTBl_Prod;
                ViewBag.user = UserId;
                Tbl_Registration objRg = db.Tbl_Registration.Where(x => x.IsActive == true && x.UID == UserId).FirstOrDefault();
                ViewBag.data = objRg;
                List<PaymentMaster> inst = db.PaymentMasters.Where(x => x.cust_FK == UserId).ToList();
                ViewBag.inst = inst;
                List<Tbl_BulkInvoiceMaster> inv = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && x.UserPk == UserId).ToList();
                ViewBag.inv = inv;
                return View();

            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }

        }

        [HttpGet]
        public ActionResult ProductCategory()
        {
            if(Session["UserName"] != null)
            {
                List<Tbl_ProductCategory> Category = db.Tbl_ProductCategory.Where(x => x.IsActive == true).ToList();
                ViewBag.data = Category;
                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
           
        }
        /// <summary>
        /// One POST serves two forms. When btn is "submit" it creates a category and returns at
        /// once. Otherwise it applies a Year/Month filter to the list and shows the same view.
        /// </summary>
        [HttpPost]
        public ActionResult ProductCategory(Tbl_ProductCategory category,string btn, int? Year, int? Month)
        {
            if (Session["UserName"] == null) return RedirectToAction("AdminLogin", "Home");
            Tbl_ProductCategory objtbl = new Tbl_ProductCategory();
            if(btn == "submit")
            {
                // A missing name creates nothing, though the description may still be null on a
                // created row.
                if (category.CategoryName != null)
                {
                    objtbl.CategoryName = category.CategoryName;
                    objtbl.Description = category.Description;
                    objtbl.CreatedDate = Convert.ToDateTime(DateTime.Now, cult);
                    objtbl.IsActive = true;
                    db.Tbl_ProductCategory.Add(objtbl);
                    db.SaveChanges();
                    return Content("<script>alert('Product Category Created Successfully');window.location.href='/Admin/ProductCategory'</script>");
                }
                else
                {
                    return Content("<script>alert('Product Category Not Created!');window.location.href='/Admin/ProductCategory'</script>");
                }
                
            }

            // Nullable comparisons with null are false, so a null Year or Month never enters this
            // branch. Example: Year 2024 with Month 3 lists active categories created in March
            // 2024.
            if(Year > 0 && Month > 0)
            {
                List<Tbl_ProductCategory> Category = db.Tbl_ProductCategory.Where(x => x.IsActive == true && x.CreatedDate.Value.Year == Year && x.CreatedDate.Value.Month == Month).ToList();
                ViewBag.data = Category;
            }
            // Zero for both values means no date filter. Any mixed input, such as Year 0 with
            // Month 5 or Year null with Month 3, matches none of the three branches and leaves
            // ViewBag.data unset.
            if(Year == 0 && Month == 0)
            {
                List<Tbl_ProductCategory> Category = db.Tbl_ProductCategory.Where(x => x.IsActive == true).ToList();
                ViewBag.data = Category;
            }
            // With no filter posted, the list defaults to the current month by the server clock,
            // not to all categories.
            if(Year == null && Month == null)
            {
                List<Tbl_ProductCategory> Category = db.Tbl_ProductCategory.Where(x => x.IsActive == true && x.CreatedDate.Value.Year == DateTime.Now.Year && x.CreatedDate.Value.Month == DateTime.Now.Month).ToList();
                ViewBag.data = Category;
            }
            
            return View();
        }

        /// <summary>
        /// Soft delete. The row stays, and products that refer to it through CateFk are not
        /// touched.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteCategory(int? CategoryId)
        {
            if (Session["UserName"] == null) return RedirectToAction("AdminLogin", "Home");
            // A null CategoryId compares false here and ends in the "Item not found" reply.
            if(CategoryId > 0)
            {
                // Only active rows match, so deleting an already-inactive category gives "Not
                // Deleted". SingleOrDefault throws if two active rows share the key.
                Tbl_ProductCategory cat = db.Tbl_ProductCategory.Where(x => x.CatePk == CategoryId && x.IsActive == true).SingleOrDefault();
                if(cat != null)
                {
                    cat.IsActive = false;
                    db.SaveChanges();
                    return Content("<script>alert('Product Category Deleted!');window.location.href='/Admin/ProductCategory';</script>");
                }
                else
                {
                    return Content("<script>alert('Product Category Not Deleted!');window.location.href='/Admin/ProductCategory';</script>");
                }
            }
            else
            {
                return Content("<script>alert('Item not found!');window.location.href='/Admin/ProductCategory';</script>");
            }
            
        }
        [HttpGet]
        public ActionResult EditProductCategory(int? CategoryId)
        {
            // Inactive or unknown ids give a null Editdata for the view.
            Tbl_ProductCategory Edit = db.Tbl_ProductCategory.Where(x => x.CatePk == CategoryId && x.IsActive == true).SingleOrDefault();
            ViewBag.Editdata = Edit;
            return View();
        }
        [HttpPost]
        public ActionResult EditProductCategory(Tbl_ProductCategory category, string CatePk)
        {
            if (Session["UserName"] == null) return RedirectToAction("AdminLogin", "Home");
            // The key comes in as a string. Convert.ToInt32 turns null into 0 and throws
            // FormatException on non-numeric text.
            int catpk = Convert.ToInt32(CatePk);
            Tbl_ProductCategory objtC = db.Tbl_ProductCategory.Where(x => x.IsActive == true && x.CatePk == catpk).SingleOrDefault();
            if (objtC != null)
            {
                // Unlike creation, there is no null check here, so a blank name from the form is
                // written as is.
                objtC.CategoryName = category.CategoryName;
                objtC.Description = category.Description;
                db.SaveChanges();
                return Content("<script>alert('Product Category Updated!');window.location.href='/Admin/ProductCategory'</script>");
            }
            else
            {
                return Content("<script>alert('Product Category Not Updated!');window.location.href='/Admin/ProductCategory'</script>");
            }

        }

        [HttpGet]
        public ActionResult Product()
        {
            if(Session["UserName"] != null)
            {
                List<Tbl_ProductCategory> objCat = db.Tbl_ProductCategory.Where(x => x.IsActive == true).ToList();
                ViewBag.CatLst = objCat;
                return View();
            }
            else
            {
              return RedirectToAction("AdminLogin", "Home");
            }
            
        }

        /// <summary>
        /// The main image goes on the product row, and up to four extra images go on a separate
        /// Tbl_ProductMultipleImages row. The bound PMImages argument is not read.
        /// </summary>
        [HttpPost]
        public ActionResult Product(Tbl_Product product, HttpPostedFileBase ProductImage, Tbl_ProductMultipleImages PMImages, HttpPostedFileBase ProductImage1, HttpPostedFileBase ProductImage2, HttpPostedFileBase ProductImage3, HttpPostedFileBase ProductImage4)
        {
            if (Session["UserName"] == null) return RedirectToAction("AdminLogin", "Home");
            // All five uploads are checked before anything is written, so a rejected request
            // leaves no files on disk and no rows.
            if (UploadType.AnyNotImage(ProductImage, ProductImage1, ProductImage2, ProductImage3, ProductImage4)) return Content("<script>alert('Product Not Added!');window.location.href='/Admin/Product'</script>");
            Tbl_Product objtbl = new Tbl_Product();
            // An empty path means that image was not uploaded. Later steps test for "" to decide
            // whether to fill a column.
            string path = "";
            string path1 = "";
            string path2 = "";
            string path3 = "";
            string path4 = "";


            // Convert.ToInt32 of a missing session value gives 0, which then lands in
            // orderMasterFk.
            int id = Convert.ToInt32(Session["AdminId"]);
            if (product.ProductName != null)
            {
                if (ProductImage != null && ProductImage.ContentLength > 0)
                {
                    // Only the client's file name is kept, so the file is stored under that name.
                    // Example: "C:\pics\mug.png" is saved as ProductImages\mug.png and recorded as
                    // "/ProductImages/mug.png".
                    string fn = System.IO.Path.GetFileName(ProductImage.FileName);
                    string savefilename = System.IO.Path.Combine(Server.MapPath("/ProductImages/"), fn);
                    path = "/ProductImages/" + fn;
                    ProductImage.SaveAs(savefilename);

                }

                objtbl.ProductName = product.ProductName;
                objtbl.Price = product.Price;
                objtbl.CateFk = product.CateFk;
                objtbl.Quantity = product.Quantity;
                objtbl.Discount = product.Discount;
                objtbl.Description = product.Description;
                // With no main image uploaded, this stores an empty string.
                objtbl.ProductImage = path.ToString();
                objtbl.CreatedDate = Convert.ToDateTime(DateTime.Now, cult);
                objtbl.IsActive = true;
                db.Tbl_Product.Add(objtbl);
                // This save assigns ProductPk, which the stock row and the images row below both
                // need. Moving their creation above this call would link them to key 0.
                db.SaveChanges();

                // The stock record starts with the product's quantity as available stock, a fixed
                // minimum of 10, and the admin's id as the order reference.
                Tbl_AvailableProdQntt availQtty = new Tbl_AvailableProdQntt();
                availQtty.productFk = objtbl.ProductPk;
                availQtty.availQntt = objtbl.Quantity;
                availQtty.minQntt = 10;
                availQtty.orderBy = "Admin";
                availQtty.orderMasterFk = id;
                availQtty.IsActive = true;
                availQtty.cdate = Convert.ToDateTime(DateTime.Now, cult);
                db.Tbl_AvailableProdQntt.Add(availQtty);
                db.SaveChanges();

                // One images row is created per product even when no extra image was uploaded.
                // Unused slots keep their default values.
                Tbl_ProductMultipleImages objPr = new Tbl_ProductMultipleImages();

                if (ProductImage1 != null && ProductImage1.ContentLength > 0)
                {
                    string fn = System.IO.Path.GetFileName(ProductImage1.FileName);
                    string savefilename = System.IO.Path.Combine(Server.MapPath("/ProductImages/"), fn);
                    path1 = "/ProductImages/" + fn;
                    ProductImage1.SaveAs(savefilename);
                }

                if (ProductImage2 != null && ProductImage2.ContentLength > 0)
                {
                    string fn = System.IO.Path.GetFileName(ProductImage2.FileName);
                    string savefilename = System.IO.Path.Combine(Server.MapPath("/ProductImages/"), fn);
                    path2 = "/ProductImages/" + fn;
                    ProductImage2.SaveAs(savefilename);
                }

                if (ProductImage3 != null && ProductImage3.ContentLength > 0)
                {
                    string fn = System.IO.Path.GetFileName(ProductImage3.FileName);
                    string savefilename = System.IO.Path.Combine(Server.MapPath("/ProductImages/"), fn);
                    path3 = "/ProductImages/" + fn;
                    ProductImage3.SaveAs(savefilename);
                }

                if (ProductImage4 != null && ProductImage4.ContentLength > 0)
                {
                    string fn = System.IO.Path.GetFileName(ProductImage4.FileName);
                    string savefilename = System.IO.Path.Combine(Server.MapPath("/ProductImages/"), fn);
                    path4 = "/ProductImages/" + fn;
                    ProductImage4.SaveAs(savefilename);
                }

                objPr.ProductFk = objtbl.ProductPk;

                // Only slots whose upload was saved get a path. For example, uploading just images
                // 1 and 3 fills Image1 and Image3.
                if (path1 != "")
                {
                    objPr.Image1 = path1.ToString();
                }

                if (path2 != "")
                {
                    objPr.Image2 = path2.ToString();
                }

                if (path3 != "")
                {
                    objPr.Image3 = path3.ToString();
                }

                if (path4 != "")
                {
                    objPr.Image4 = path4.ToString();
                }

                objPr.CreatedDate = Convert.ToDateTime(DateTime.Now, cult);
                objPr.IsActive = true;

                db.Tbl_ProductMultipleImages.Add(objPr);
                db.SaveChanges();
                // The three SaveChanges calls are separate. If a later one throws, the earlier
                // rows and the files already saved remain.
                return Content("<script>alert('Product Added!');window.location.href='/Admin/GetAllProduct'</script>");
            }
            // Reached only when ProductName is null. In that case no file is saved and no row is
            // written.
            return Content("<script>alert('Product Not Added!');window.location.href='/Admin/Product'</script>");
        }

       
        
    }
}
