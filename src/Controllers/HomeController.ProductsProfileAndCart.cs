/*
 * Serves the storefront's category and product pages, the signed-in user's profile and the cart,
 * along with the posted actions that edit the profile and add a product to the cart, the wish list
 * or a direct purchase. Each page action first calls Master so the layout's category list is in
 * ViewBag before its own data loads. The session keys Email and UID carry the signed-in user:
 * Email decides whether someone is logged in, and UID is parsed to an int to scope queries to that
 * user. Cart and wish-list entries share one table, where the IsCart, IsWish and IsOrdered flags
 * on a user-and-product row decide which list shows it. Posted actions reply either with a
 * redirect or with a small script that shows an alert and moves the browser to another page.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using CyveDex.Models;
using System.IO;

namespace CyveDex.Controllers
{
    public partial class HomeController : Controller
    {
        /// <summary>
        /// Lists the active products whose CateFk equals catePk, and puts the matching active
        /// category's name in ViewBag for the page heading.
        /// </summary>
        [HttpGet]
        public ActionResult AllCategoryProducProductDetail(int? catePk)
        {
            Master();
            var data = db.Tbl_Product.Where(x => x.IsActive == true && x.CateFk == catePk).ToList();
            ViewBag.data = data;
            var category = db.Tbl_ProductCategory.Where(x => x.IsActive == true && x.CatePk == catePk).FirstOrDefault();
            ViewBag.category = category.CategoryName;
            return View();
        }
        /// <summary>
        /// Loads every active category, newest CreatedDate first, into ViewBag.catlst for the
        /// shared layout. Other actions call it only for that side effect and discard the View it
        /// returns.
        /// </summary>
        public ActionResult Master()
        {
            var catlst = db.Tbl_ProductCategory.Where(x => x.IsActive == true).OrderByDescending(x => x.CreatedDate).ToList();
            ViewBag.catlst = catlst;
            return View();
        }
        /// <summary>
        /// Reads the product from ProductLists rather than Tbl_Product. Only the first active row
        /// of its images table is taken, so the view gets one image record, not a list.
        /// </summary>
        public ActionResult ProductDetails(int? ProductId)
        {
            Master();
            var data = db.ProductLists.Where(x => x.IsActive == true && x.ProductPk == ProductId).FirstOrDefault();
            ViewBag.data = data;
            var PMIList = db.Tbl_ProductMultipleImages.Where(x => x.ProductFk == ProductId && x.IsActive == true).FirstOrDefault();
            ViewBag.PMIList = PMIList;
            return View();

        }
        [HttpGet]
        public ActionResult UserProfile()
        {
            Master();
            if (Session["Email"] != null)
            {
                // Email is the login check, but the user id comes from UID, so both session keys
                // must be present for this line to succeed.
                int UserId = Convert.ToInt32(Session["UID"].ToString());
                var UserData = db.Tbl_Registration.Where(x => x.IsActive == true && x.UID == UserId).FirstOrDefault();
                ViewBag.UserData = UserData;
                return View();
            }
            else
            {
                return RedirectToAction("Index", "Home");
            }
        }


        /// <summary>
        /// Updates the signed-in user's profile fields, stores an optional uploaded picture, and
        /// records the posted address as a new address row.
        /// </summary>
        [HttpPost]
        public ActionResult UserProfile(Tbl_Registration user, HttpPostedFileBase Profile, string UserId, Tbl_Address add)
        {
            if (Session["Email"] == null) return RedirectToAction("Index", "Home");
            int Id = Convert.ToInt32(UserId);
            int SessionId = Convert.ToInt32(Session["UID"]);
            // A row is found only when the posted UserId and the session UID name the same user,
            // for example UserId "7" with UID 7. A form posting any other id gets data null and
            // the 'Profile Not Updated' reply.
            var data = db.Tbl_Registration.Where(x => x.IsActive == true && x.UID == Id && x.UID == SessionId).FirstOrDefault();
            // Every registration holding the submitted email is fetched, active or not, so the
            // next check can refuse an email owned by someone else.
            var emailCheck = db.Tbl_Registration.Where(x => x.Email == user.Email).ToList();
            if (data != null)
            {
                // Keeping one's own email passes, because a list holding only UID 7's row has no
                // other UID. If user 9 already has that email, the request ends here before
                // anything is saved.
                if (emailCheck.Any(x => x.UID != Id))
                {
                    return Content("<script>alert('Email Id! Allready existed');window.location.href='/Home/UserProfile'</script>");
                }
                else
                {
                    // pic stays empty when no file is posted, and that later leaves the stored
                    // Profile path unchanged.
                    var pic = "";
                    if (Profile != null && Profile.ContentLength > 0)
                    {
                        // A rejected upload ends the request before any profile field is changed.
                        if (!UploadType.IsImage(Profile)) return Content("<script>alert('Profile Not Updated!');window.location.href='/Home/UserProfile'</script>");
                        string fileName = Path.GetFileName(Profile.FileName);
                        // The file is saved under the site's /UserProfileImages/ folder with the
                        // client's file name, and the matching relative path is what gets stored
                        // on the user.
                        string path = Path.Combine(Server.MapPath("/UserProfileImages/"), fileName);
                        pic = "/UserProfileImages/" + fileName;
                        Profile.SaveAs(path);
                    }
                    data.Name = user.Name;
                    data.PhoneNo = user.PhoneNo;
                    data.Email = user.Email;
                    data.District = user.District;
                    data.City = user.City;
                    data.PinCode = user.PinCode;
                    data.HouseNo = user.HouseNo;
                    data.Locality = user.Locality;


                    if (pic != "")
                    {
                        data.Profile = pic;
                    }
                    // The profile is saved here, before the address insert and its own
                    // SaveChanges. If that second save fails, the profile changes are already
                    // stored.
                    db.SaveChanges();
                    // Each successful post inserts a fresh address with IsDefault false instead of
                    // editing an existing one, so repeated saves add more addresses for the user.
                    Tbl_Address ads = new Tbl_Address();
                    ads.UserFk = Id;
                    ads.HouseNo = add.HouseNo;
                    ads.District = add.District;
                    ads.City = add.City;
                    ads.Pincode = add.Pincode;
                    ads.Locality = add.Locality;
                    ads.IsDefault = false;
                    ads.CreatedDate = Convert.ToDateTime(DateTime.Now, cult);
                    ads.IsActive = true;
                    db.Tbl_Address.Add(ads);
                    db.SaveChanges();
                    return Content("<script>alert('Profile Updated!');window.location.href='/Home/UserProfile'</script>");
                }
            }
            return Content("<script>alert('Profile Not Updated!');window.location.href='/Home/UserProfile'</script>");

        }
        [HttpGet]
        public ActionResult Cart()
        {
            if (Session["Email"] != null)
            {
                int UserId = Convert.ToInt32(Session["UID"].ToString());
                // Rows are materialised with ToList and then sorted in memory, highest CartWishPk
                // first. The count stored next is taken from that same sorted sequence.
                var CartData = db.View_CartAndWishList.Where(x => x.IsCart == true && x.UserFk == UserId).ToList().OrderByDescending(x=>x.CartWishPk);
                ViewBag.CartData = CartData;
                ViewBag.NoOfCardProduct= CartData.Count();
                return View();
            }
            else
            {
                // Anonymous visitors are sent to Login here, whereas the profile page sends them
                // to Index.
                return RedirectToAction("Login", "Home");
            }

        }
        /// <summary>
        /// Dispatches on the text of the pressed button, and any unrecognised text redirects to
        /// Index. Each branch reuses an existing row for this user and product where one exists,
        /// and inserts a row otherwise.
        /// </summary>
        [HttpPost]
        public ActionResult Cart(string submitBtn, Tbl_CartAndWishList CAWList)
        {
            if (Session["Email"] != null)
            {
                Tbl_CartAndWishList CAW = new Tbl_CartAndWishList();
                int UserId = Convert.ToInt32(Session["UID"].ToString());
                if (submitBtn == "Add to cart")
                {
                    // cartItem is any not-yet-ordered row for the product, which can be one that
                    // is only on the wish list. itempresent is a row already flagged as in the
                    // cart.
                    var cartItem = db.Tbl_CartAndWishList.Where(x => x.ProductFk == CAWList.ProductFk && x.UserFk == UserId && x.IsOrdered == false).FirstOrDefault();
                    var itempresent = db.Tbl_CartAndWishList.Where(x => x.ProductFk == CAWList.ProductFk && x.UserFk == UserId && x.IsCart == true).FirstOrDefault();
                    // Example: a product wish-listed earlier has a row with IsWish true, IsOrdered
                    // false and no IsCart flag. itempresent is null and cartItem is that row, so
                    // the else branch sets IsCart on the same row instead of inserting a second
                    // one.
                    if (itempresent == null)
                    {
                        if (cartItem == null)
                        {
                            CAW.UserFk = UserId;
                            CAW.ProductFk = CAWList.ProductFk;
                            CAW.Quantity = CAWList.Quantity;
                            CAW.IsCart = true;
                            CAW.IsOrdered = false;
                            CAW.CartDate = Convert.ToDateTime(DateTime.Now, cult);
                            db.Tbl_CartAndWishList.Add(CAW);
                            db.SaveChanges();
                            return Content("<script>alert('Item added to cart');window.location.href='/Home/Cart'</script>");
                        }
                        else
                        {
                            cartItem.IsCart = true;
                            CAW.IsOrdered = false;
                            cartItem.CartDate = Convert.ToDateTime(DateTime.Now, cult);
                            db.SaveChanges();
                            return Content("<script>alert('Item added to cart');window.location.href='/Home/Cart'</script>");
                        }
                    }
                    else
                    {
                        return Content("<script>alert('Item already added to cart');window.location.href='/Home/Cart'</script>");
                    }

                }
                else if (submitBtn == "Wish List")
                {
                    // Unlike the cart branch, this search ignores IsOrdered, so any existing row
                    // for the user and product is reused and gets IsWish set.
                    var wlistItem = db.Tbl_CartAndWishList.Where(x => x.ProductFk == CAWList.ProductFk && x.UserFk == UserId).FirstOrDefault();
                    var itempresent = db.Tbl_CartAndWishList.Where(x => x.ProductFk == CAWList.ProductFk && x.UserFk == UserId && x.IsWish == true).FirstOrDefault();
                    if (itempresent == null)
                    {
                        if (wlistItem == null)
                        {
                            CAW.UserFk = UserId;
                            CAW.ProductFk = CAWList.ProductFk;
                            CAW.Quantity = CAWList.Quantity;
                            // A new wish-list row sets neither IsCart nor IsOrdered on the entity.
                            CAW.IsWish = true;
                            CAW.WishDate = Convert.ToDateTime(DateTime.Now, cult);
                            db.Tbl_CartAndWishList.Add(CAW);
                            db.SaveChanges();
                            return Content("<script>alert('Item added to wish list');window.location.href='/Home/WishList'</script>");
                        }
                        else
                        {
                            wlistItem.IsWish = true;
                            wlistItem.WishDate = Convert.ToDateTime(DateTime.Now, cult);
                            db.SaveChanges();
                            return Content("<script>alert('Item added to wish list');window.location.href='/Home/WishList'</script>");
                        }
                    }
                    else
                    {
                        return Content("<script>alert('Item already added to wish list');window.location.href='/Home/WishList'</script>");
                    }
                }
                else if (submitBtn == "Buy Now")
                {
                    // ProductFk is nullable, so it is turned into a plain int through its string
                    // form. A null ProductFk gives an empty string, which int.Parse rejects with
                    // an exception.
                    int? PId = CAWList.ProductFk;
                    int PrdtFk = int.Parse(PId.ToString());
                    var cartItem = db.Tbl_CartAndWishList.Where(x => x.ProductFk == PrdtFk && x.UserFk == UserId && x.IsCart == true).FirstOrDefault();
                    var itempresent = db.Tbl_CartAndWishList.Where(x => x.ProductFk == PrdtFk && x.UserFk == UserId && x.IsCart == true).FirstOrDefault();
                    // Stock is read from the Quantity of the active product with this id.
                    var quantity = db.Tbl_Product.Where(x => x.IsActive == true && x.ProductPk == PrdtFk).FirstOrDefault().Quantity;
                    // With zero stock, the product is still put in the cart unless it is already
                    // there. The user stays on the Cart page with an out-of-stock alert instead of
                    // going to checkout.
                    if (quantity==0)
                    {
                        if (itempresent == null)
                        {
                            if (cartItem == null)
                            {
                                CAW.UserFk = UserId;
                                CAW.ProductFk = CAWList.ProductFk;
                                CAW.Quantity = CAWList.Quantity;
                                CAW.IsCart = true;
                                CAW.IsOrdered = false;
                                CAW.CartDate = Convert.ToDateTime(DateTime.Now, cult);
                                db.Tbl_CartAndWishList.Add(CAW);
                                db.SaveChanges();
                                return Content("<script>alert('Item out of stock');window.location.href='/Home/Cart'</script>");
                            }
                            else
                            {
                                cartItem.IsCart = true;
                                CAW.IsOrdered = false;
                                cartItem.CartDate = Convert.ToDateTime(DateTime.Now, cult);
                                db.SaveChanges();
                                return Content("<script>alert('Item out of stock');window.location.href='/Home/Cart'</script>");
                            }
                        }
                        else
                        {
                            return Content("<script>alert('Item out of stock');window.location.href='/Home/Cart'</script>");
                        }
                    }
                    else
                    {
                        // With stock available, a product not yet in the cart is added and the
                        // user goes straight to OrderSummary. A product already in the cart gets
                        // the 'already added' alert instead of checkout.
                        if (itempresent == null)
                        {
                            if (cartItem == null)
                            {
                                CAW.UserFk = UserId;
                                CAW.ProductFk = CAWList.ProductFk;
                                CAW.Quantity = CAWList.Quantity;
                                CAW.IsCart = true;
                                CAW.CartDate = Convert.ToDateTime(DateTime.Now, cult);
                                db.Tbl_CartAndWishList.Add(CAW);
                                db.SaveChanges();
                                return RedirectToAction("OrderSummary", "Home");
                            }
                            else
                            {
                                cartItem.IsCart = true;
                                cartItem.CartDate = Convert.ToDateTime(DateTime.Now, cult);
                                db.SaveChanges();
                                return RedirectToAction("OrderSummary", "Home");
                            }
                        }
                        else
                        {
                            return Content("<script>alert('Item already added to cart');window.location.href='/Home/Cart'</script>");
                        }
                    }

                }
                else
                {
                    return RedirectToAction("Index", "Home");
                }

            }
            else
            {
                return RedirectToAction("Login", "Home");
            }

        }
    }
}
