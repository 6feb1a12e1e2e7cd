/*
 * Manages a signed-in shopper's wish list, cart and checkout. Each item is one Tbl_CartAndWishList
 * row with IsWish and IsCart flags, and moving an item means flipping those flags on the same row
 * and saving. Pages read from View_CartAndWishList. The change actions take the user id from
 * session UID, not from the request, and reply with a script that shows an alert and sends the
 * browser to a page. Checkout runs from the OrderSummary GET (in-stock cart items and addresses)
 * to the OrderSummary overload (default address and coupon), then to UserPayment, with the coupon
 * passed in TempData.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using CyveDex.Models;
using ZXing;
using System.Drawing.Imaging;


namespace CyveDex.Controllers
{
    public partial class HomeController : Controller
    {
        //WISH lIST ,CART LIST
        [HttpGet]
        public ActionResult WishList()
        {
            // An Email session value counts as logged in, and UID is then read as the user id.
            if (Session["Email"] != null)
            {
                int UserId = Convert.ToInt32(Session["UID"].ToString());
                // Rows are materialised first and then sorted in memory, highest CartWishPk first;
                // Count below runs over that same sorted sequence.
                var WishListData = db.View_CartAndWishList.Where(x => x.IsWish == true && x.UserFk == UserId).ToList().OrderByDescending(x => x.CartWishPk);
                ViewBag.WishListData = WishListData;
                ViewBag.NoOfWishListProduct = WishListData.Count();
                
                return View();
            }
            else
            {
                return RedirectToAction("Login", "Home");
            }
        }

        /// <summary>
        /// Gives null when the session holds no UID, otherwise the stored value converted to int.
        /// </summary>
        private int? SessionUserId()
        {
            var uid = Session["UID"];
            return uid != null ? Convert.ToInt32(uid.ToString()) : (int?)null;
        }

        public ActionResult RemoveWishListItem(int? WishId, int? UserId)
        {
            // The UserId argument is replaced by the session user, so a row only matches if it
            // belongs to the current user.
            UserId = SessionUserId();
            // A null WishId already fails the lifted "> 0" comparison.
            if (WishId > 0 && WishId != null)
            {
                var item = db.Tbl_CartAndWishList.Where(x => x.CartWishPk == WishId && x.IsWish == true && x.UserFk == UserId).FirstOrDefault();
                if (item != null)
                {
                    // Only the wish flag is cleared; the row stays in the table.
                    item.IsWish = false;
                    db.SaveChanges();
                    return Content("<script>alert('Item remove from the wish list');window.location.href='/Home/WishList';</script>");
                }
                else
                {
                    return Content("<script>alert('Item not remove from the wish list');window.location.href='/Home/WishList';</script>");
                }
            }
            else
            {
                return Content("<script>alert('Item not found!');window.location.href='/Home/WishList';</script>");
            }
        }

        public ActionResult MoveTocart(int? WishId, int? UserId)
        {
            UserId = SessionUserId();
            if (WishId > 0 && WishId != null)
            {
               
                // Loads the whole table into memory; the entities are still tracked, so the flag
                // changes below are written by SaveChanges.
                var EntryCheck = db.Tbl_CartAndWishList.ToList();

                // Tests the same row the wish entry lives on, so it only reports a duplicate when
                // that row already has IsCart set, for example row 7 with both flags true.
                if (EntryCheck.Where(x => x.IsCart == true && x.UserFk == UserId && x.CartWishPk == WishId).ToList().Count == 0)
                {
                    var item = EntryCheck.Where(x => x.CartWishPk == WishId && x.IsWish == true && x.UserFk == UserId).FirstOrDefault();

                    if (item != null)
                    {
                        // Clearing IsWish and setting IsCart together moves the item rather than
                        // copying it.
                        item.IsWish = false;
                        item.IsCart = true;
                        db.SaveChanges();
                        return Content("<script>alert('Record Added ...');window.location.href='/Home/WishList';</script>");
                    }
                    else
                    {
                        return Content("<script>alert('Item not remove from the wish list');window.location.href='/Home/WishList';</script>");
                    }
                }
                else
                {
                    return Content("<script>alert(' Product already exist in your cart !!!');window.location.href='/Home/WishList';</script>");
                }
            }
            else
            {
                return Content("<script>alert('Item not found !!!');window.location.href='/Home/WishList';</script>");
            }
        }



        /// <summary>
        /// Mirror of MoveTocart: it checks the row is not already wished, then turns a cart row
        /// into a wish row.
        /// </summary>
        public ActionResult MoveToWishlist(int? WishId, int? UserId)
        {
            UserId = SessionUserId();
            if (WishId > 0 && WishId != null)
            {
                var EntryCheck = db.Tbl_CartAndWishList.ToList();

                // Same-row check: a cart row that also has IsWish true is reported as already in
                // the wishlist.
                if (EntryCheck.Where(x => x.IsWish == true && x.UserFk == UserId && x.CartWishPk == WishId).ToList().Count == 0)
                {
                    var item = EntryCheck.Where(x => x.CartWishPk == WishId && x.IsCart == true && x.UserFk == UserId).FirstOrDefault();

                    if (item != null)
                    {
                        item.IsWish = true;
                        item.IsCart = false;
                        db.SaveChanges();
                        return Content("<script>alert('Record Added ...');window.location.href='/Home/WishList';</script>");
                    }
                    else
                    {
                        return Content("<script>alert('Item not remove from the wish list');window.location.href='/Home/cart';</script>");
                    }
                }
                else
                {
                    return Content("<script>alert(' Product already exist in your Wishlist !!!');window.location.href='/Home/cart';</script>");
                }
            }
            else
            {
                return Content("<script>alert('Item not found !!!');window.location.href='/Home/cart';</script>");
            }
        }
        /// <summary>
        /// Clears IsCart on the current user's cart row; an invalid CartId sends the browser to the
        /// wish list page instead of the cart.
        /// </summary>
        public ActionResult RemoveCartItem(int? CartId, int? UserId)
        {
            UserId = SessionUserId();
            if (CartId > 0 && CartId != null)
            {

                var item = db.Tbl_CartAndWishList.Where(x => x.CartWishPk == CartId && x.IsCart == true && x.UserFk == UserId).FirstOrDefault();
                if (item != null)
                {
                    item.IsCart = false;
                    db.SaveChanges();
                    return Content("<script>alert('Item remove from the cart');window.location.href='/Home/Cart';</script>");
                }
                else
                {
                    return Content("<script>alert('Item not remove from the cart');window.location.href='/Home/Cart';</script>");
                }
            }
            else
            {
                return Content("<script>alert('Item not found!');window.location.href='/Home/WishList';</script>");
            }
        }



        [HttpGet]
        public ActionResult OrderSummary()
        {
            if (Session["Email"] != null)
            {
                int UserId = Convert.ToInt32(Session["UID"].ToString());
                // Only cart items with stock left are shown: with Quantity 3 and TotalNoOfProduct
                // 2 the item is left out, so the count below can be lower than the cart's size.
                var CartData = db.View_CartAndWishList.Where(x => x.IsCart == true && x.UserFk == UserId && x.TotalNoOfProduct > 0 && x.Quantity <= x.TotalNoOfProduct).ToList().OrderByDescending(x => x.CartWishPk);
                ViewBag.CartData = CartData;
                ViewBag.NoOfCardProduct = CartData.Count();
                int NoOfCardProduct = CartData.Count();
                    // Active addresses of the user, newest first, for the delivery choice on the
                    // page.
                    ViewBag.DeliveryAddressList = db.Tbl_Address.Where(x => x.IsActive == true && x.UserFk == UserId).ToList().OrderByDescending(x => x.AddPk);
                
                // With nothing orderable, the view is not rendered and the shopper is sent back to
                // the cart.
                if (NoOfCardProduct == 0)
                {
                    return Content("<script>alert('No product is available in your cart. Add product from wishlist ...');window.location.href='/Home/Cart'</script>");
                }
                return View();
            }
            else
            {
                return RedirectToAction("Login", "Home");
            }
        }

        /// <summary>
        /// Addrs is either "Others", meaning a new address from the bound fields, or an AddPk as
        /// text, which Convert.ToInt32 must be able to parse.
        /// </summary>
        public ActionResult OrderSummary(Tbl_Address add, string Addrs,string CouponName)
        {
            if (Session["Email"] != null)
            {
                int UserId = Convert.ToInt32(Session["UID"].ToString());


                // The current default is cleared first, so at most one active address stays
                // default.
                var GetDefaultaddress = db.Tbl_Address.Where(x => x.IsDefault == true && x.IsActive == true && x.UserFk == UserId).FirstOrDefault();

                if (GetDefaultaddress != null)
                {
                    GetDefaultaddress.IsDefault = false;
                    db.SaveChanges();
                }
                // Because the old default was cleared above, picking the address that was already
                // default still matches the IsDefault == false filter here.
                if (Addrs != "Others")
                {
                    int AddPk = Convert.ToInt32(Addrs);
                    var GetAddress = db.Tbl_Address.Where(x => x.IsActive == true && x.IsDefault == false && x.UserFk == UserId && x.AddPk == AddPk).FirstOrDefault();

                    // If the chosen AddPk is not found, the user is left with no default address.
                    if(GetAddress != null)
                    {
                        GetAddress.IsDefault = true;
                        db.SaveChanges();
                    }
                }
                else
                {
                    // Only the address fields are copied from the bound model; the owner comes
                    // from the session and the flags are set here.
                    Tbl_Address add2 = new Tbl_Address();
                    add2.UserFk = UserId;
                    add2.HouseNo = add.HouseNo;
                    add2.Locality = add.Locality;
                    add2.District = add.District;
                    add2.City = add.City;
                    add2.Pincode = add.Pincode;
                    add2.IsDefault = true;
                    add2.IsActive = true;
                    // The timestamp is converted using the controller's cult culture.
                    add2.CreatedDate = Convert.ToDateTime(DateTime.Now,cult);
                    db.Tbl_Address.Add(add2);
                    db.SaveChanges();
                }
                // TempData carries the coupon name across the redirect to UserPayment.
                TempData["Coupon"] = CouponName;
                return RedirectToAction("UserPayment", "Home");
            }
            else
            {
                return RedirectToAction("Login", "Home");
            }
        }

        /// <summary>
        /// Same as RemoveCartItem, but every reply returns the shopper to the order summary.
        /// </summary>
        public ActionResult RemoveCheckoutItem(int? CartId, int? UserId)
        {
            UserId = SessionUserId();
            if (CartId > 0 && CartId != null)
            {

                var item = db.Tbl_CartAndWishList.Where(x => x.CartWishPk == CartId && x.IsCart == true && x.UserFk == UserId).FirstOrDefault();
                if (item != null)
                {
                    item.IsCart = false;
                    db.SaveChanges();
                    return Content("<script>alert('Item remove from the checkout item');window.location.href='/Home/OrderSummary';</script>");
                }
                else
                {
                    return Content("<script>alert('Item not remove from checkout item');window.location.href='/Home/OrderSummary';</script>");
                }
            }
            else
            {
                return Content("<script>alert('Item not found!');window.location.href='/Home/OrderSummary';</script>");
            }
        }

        [HttpGet]
        public ActionResult UserPayment()
        {
            if (Session["Email"] != null)
            {
                // Reading TempData marks the entry for removal; writing it back keeps the coupon
                // for the next request.
                var Coupon = TempData["Coupon"];
                TempData["Coupon"] = Coupon;
                return View();
            }
            else
            {
                return RedirectToAction("Login", "Home");
            }
        }

    }
}
