/*
 * Handles the signed-in shopper's checkout, cart quantity steps, saved addresses, referrals and
 * promo-code checks for the home controller. Each action reads the user id from Session["UID"],
 * most of them first require Session["Email"] and otherwise redirect to Login, and rows are
 * matched by both key and user. Promo codes work in two steps: ApplyPromoCode validates a code and
 * may record an unused Tbl_UsePromoCode row, and UserPayment later reads the coupon name from
 * TempData["Coupon"] and marks that code used once the order is placed. Addresses are soft-deleted
 * through IsActive, and checkout copies the fields of the user's default address into each order
 * row. Results are script alerts that redirect the browser, or JSON for the cart and promo calls.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using CyveDex.Models;
using System.Web.Security;
using System.Net.Mail;

namespace CyveDex.Controllers
{
    public partial class HomeController : Controller
    {
        /// <summary>
        /// Places the order for the user's cart when paymentType is "Cash on Delivery"; any other
        /// value skips all writes and just returns the view.
        /// </summary>
        [HttpPost]
        public ActionResult UserPayment(string paymentType,Tbl_Order order)
        {
            var UserId = int.Parse(Session["UID"].ToString());
            string CouponName = Convert.ToString(TempData["Coupon"]);
            Tbl_Order data= new Tbl_Order();


            // Only cart rows with stock left and a quantity within that stock are ordered, newest
            // first; rows that exceed stock are skipped and stay in the cart.
            var CartOrder = db.View_CartAndWishList.Where(x => x.IsCart == true && x.UserFk == UserId && x.TotalNoOfProduct > 0 &&x.Quantity<= x.TotalNoOfProduct).ToList().OrderByDescending(x=>x.CartWishPk);
            // Every user's cart rows are loaded here and filtered per item later, so the tracked
            // entities can be flipped to ordered.
            var GetOrderList = db.Tbl_CartAndWishList.Where(x => x.IsCart == true).ToList();
            var ProductList = db.Tbl_Product.Where(x => x.IsActive == true).ToList();
            var usePromo = db.Tbl_UsePromoCode.Where(x => x.IsActive == true).ToList();
            var Address = db.Tbl_Address.Where(x => x.IsDefault == true && x.UserFk == UserId).FirstOrDefault();
            var Coupon = db.Tbl_PromoCode.Where(x => x.IsActive == true && x.PromoName == CouponName).FirstOrDefault();
            int PromoDiscount = 0;
            int PromoPk = 0;

            // The discount applies only if this user has no used row for the coupon; otherwise
            // PromoDiscount and PromoPk stay 0 and the promo-marking step below is skipped.
            if (Coupon != null && !usePromo.Any(x => x.IsUsePromo == true && x.PromoFk == Coupon.PromoPk && x.UserFk == UserId))
            {
                // The promo price is taken as a whole flat amount, for example "50" gives 50, and
                // the same value is stored on every order row of this checkout.
                PromoDiscount = int.Parse(Coupon.PromoPrice.ToString());
                PromoPk = Coupon.PromoPk;
            }

            var Max = db.Tbl_Order.Max(x => x.OrderNo);
            // The next order number is the current maximum plus one, or 1000 when the table has no
            // order numbers yet; all rows of one checkout share it.
            int NewOrderNo = Max != null ? Convert.ToInt32(db.Tbl_Order.Max(x => x.OrderNo)) + 1 : 1000;
            
            if (paymentType == "Cash on Delivery")
            {
                    foreach (var item in CartOrder)
                    {
                        // Line total after the percentage discount, for example price 500,
                        // discount 10 and quantity 2 give (500 - 50) * 2 = 900.
                        double? TaxAll = ((item.Price)-((item.Price*item.Discount)/100)) * item.Quantity;
                        // Tax is 18 percent of that line total, so 900 gives 162, matching the
                        // TaxPersent of 18 stored below.
                        double TaxOrder = Convert.ToDouble(TaxAll) * 0.18;

                        data.UserFk = UserId;
                        data.OrderNo = NewOrderNo;
                        data.ProductFk = item.ProductFk;
                        data.ProductPrice = item.Price;
                        data.ProductTaxPrice = TaxOrder;
                        data.CouponCodeName = CouponName;
                        data.CouponDiscountPrice = PromoDiscount;
                        data.PaymentStatus = "Pending";
                        data.PaymentMethod = "Cash";
                        data.OrderDate = Convert.ToDateTime(DateTime.Now, cult);
                        data.HouseNo = Address.HouseNo;
                        data.Locality = Address.Locality;
                        data.Disctrict = Address.District;
                        data.City = Address.City;
                        data.Pincode = Address.Pincode;
                        data.OrderStatus = "Pending";
                        data.TaxPersent = 18;
                        data.TaxtType = "GST";
                        data.IsSeen = false;
                        data.OrderQuantity = item.Quantity;

                        db.Tbl_Order.Add(data);
                        // Each product line is saved as it is built, before the matching cart row
                        // is updated.
                        db.SaveChanges();

                    // The cart row is moved from cart to ordered so it no longer appears in the
                    // cart.
                    var GetAllOrder = GetOrderList.Where(x => x.IsCart == true && x.UserFk == UserId && x.CartWishPk == item.CartWishPk).FirstOrDefault();
                    if(GetAllOrder!=null)
                    {
                        GetAllOrder.IsCart = false;
                        GetAllOrder.IsOrdered = true;
                        db.SaveChanges();
                    }
                }

                    // Marks the coupon as used for this user, flipping an unused row if one exists
                    // (such as one made by ApplyPromoCode) or adding a new used row.
                    if (PromoPk > 0)
                    {
                        var UsedPromo = usePromo.Where(x => x.IsActive == true && x.IsUsePromo == false && x.PromoFk == PromoPk && x.UserFk == UserId).FirstOrDefault();
                        if (UsedPromo != null)
                        {
                            UsedPromo.IsUsePromo = true;
                            db.SaveChanges();
                        }
                        else
                        {
                            db.Tbl_UsePromoCode.Add(new Tbl_UsePromoCode { UserFk = UserId, PromoFk = PromoPk, IsUsePromo = true, CreatedDate = Convert.ToDateTime(DateTime.Now, cult), IsActive = true });
                            db.SaveChanges();
                        }
                    }

                // The alert script is written straight into the response, so the browser shows it
                // and navigates to the home page.
                Response.Write("<script>alert('Thankyou for shopping with us you product will be delivered withen 24 hours.');window.location.href='/Home/Index'</script>");
            }

            return View();


        }

        /// <summary>
        /// Adds one to a cart row's quantity only while it is below the stock shown in the cart
        /// view; the posted object is echoed back as JSON, not the new quantity.
        /// </summary>
        [HttpPost]
        public ActionResult CartQuantityPlus(Tbl_CartAndWishList obj)
        {
            if (Session["Email"] == null) return RedirectToAction("Login", "Home");
            var UserId = int.Parse(Session["UID"].ToString());
            var CheckData = db.Tbl_CartAndWishList.Where(x => x.CartWishPk == obj.CartWishPk && x.IsCart == true && x.UserFk == UserId).FirstOrDefault();
            // Stock is null when the view has no matching row, and then the comparison below is
            // false, so the user gets the alert instead of an increase.
            var Stock = db.View_CartAndWishList.Where(x => x.IsCart == true && x.CartWishPk == obj.CartWishPk && x.UserFk == UserId).FirstOrDefault()?.TotalNoOfProduct;
            if(CheckData!=null)
            {
                if (CheckData.Quantity < Stock)
                {
                    CheckData.Quantity = CheckData.Quantity + 1;
                    db.SaveChanges();
                }
                else
                {
                    // Quantity already equals or exceeds stock, so nothing is saved and the
                    // browser is sent back to the order summary.
                    return Content("<script>alert('Sorry! will have not increes this product');window.location.href='/Home/OrderSummary'</script>");
                }

            }
            return Json(obj);
        }

        [HttpPost]
        public ActionResult CartQuantityMinus(Tbl_CartAndWishList obj)
        {
            // Lowers a cart row's quantity by one for the signed-in user.
            if (Session["Email"] == null) return RedirectToAction("Login", "Home");
            var UserId = int.Parse(Session["UID"].ToString());
            var CheckData = db.Tbl_CartAndWishList.Where(x => x.CartWishPk == obj.CartWishPk && x.IsCart == true && x.UserFk == UserId).FirstOrDefault();

            // The quantity never drops below 1 here; a row at 1 is left unchanged.
            if (CheckData != null && CheckData.Quantity > 1)
            {
                CheckData.Quantity = CheckData.Quantity - 1;
                db.SaveChanges();
            }

            return Json(obj);
        }



        public ActionResult AllUserAddress()
        {
            if (Session["Email"] != null)
            {
                var UserId = int.Parse(Session["UID"].ToString());
                // Lists the user's active addresses, newest key first.
                ViewBag.Addresses = db.Tbl_Address.Where(x => x.IsActive == true && x.UserFk == UserId).ToList().OrderByDescending(x => x.AddPk);
                return View();
            }
            return RedirectToAction("Login", "Home");

        }

        /// <summary>
        /// Soft-deletes one of the user's addresses.
        /// </summary>
        public ActionResult DeleteUserAddress(int? AddId)
        {
            if (Session["Email"] != null)
            {
                var UserId = int.Parse(Session["UID"].ToString());
                // A null AddId makes this comparison false, so it falls to the not-found alert.
                if (AddId > 0)
                {
                    var removeAddress = db.Tbl_Address.Where(x => x.AddPk == AddId && x.IsActive == true && x.UserFk == UserId).FirstOrDefault();

                    if(removeAddress!=null)
                    { 
                        // Clearing IsDefault as well keeps checkout, which picks the address by
                        // IsDefault only, from using a removed address.
                        removeAddress.IsActive = false;
                        removeAddress.IsDefault = false;
                        db.SaveChanges();

                        return Content("<script>alert('Address Remove');window.location.href='/Home/AllUserAddress';</script>");
                    }
                    else
                    {
                        return Content("<script>alert('Address not remove');window.location.href='/Home/AllUserAddress';</script>");

                    }

                }
                else
                {
                    return Content("<script>alert('Item not found!');window.location.href='/Home/OrderSummary';</script>");
                }
            }
            return RedirectToAction("Login", "Home");



        }

        [HttpGet]
        public ActionResult AddNewAddress()
        {
            if (Session["Email"] != null)
            {
                var UserId = int.Parse(Session["UID"].ToString());
                return View();
            }
            return RedirectToAction("Login", "Home");

        }

        /// <summary>
        /// Saves a new active address for the user; it is never set as default here.
        /// </summary>
        public ActionResult AddNewAddress(Tbl_Address add)
        {
            if (Session["Email"] != null)
            {
                var UserId = int.Parse(Session["UID"].ToString());

                Tbl_Address data = new Tbl_Address();

                if (UserId > 0)
                {
                    data.UserFk = UserId;
                    data.District = add.District;
                    data.City = add.City;
                    data.Pincode = add.Pincode;
                    data.HouseNo = add.HouseNo;
                    data.Locality = add.Locality;
                    data.IsActive = true;
                    data.IsDefault = false;
                    data.CreatedDate = Convert.ToDateTime(DateTime.Now, cult);

                    db.Tbl_Address.Add(data);
                    db.SaveChanges();

                    return Content("<script>alert('Addrees Added');window.location.href='/Home/AllUserAddress';</script>");

                }
                else
                {
                    return Content("<script>alert('Addrees Not Added');window.location.href='/Home/AllUserAddress';</script>");

                }

            }
            return RedirectToAction("Login", "Home");
        }

        [HttpGet]
        public ActionResult UpdateUserAddress(int? AddId)
        {
            if (Session["Email"] != null)
            {
                var UserId = int.Parse(Session["UID"].ToString());
                // Null when the id is missing, inactive or belongs to another user, and the view
                // receives that null.
                ViewBag.UserAddress = db.Tbl_Address.Where(x => x.AddPk == AddId && x.IsActive == true && x.UserFk == UserId).FirstOrDefault();
                return View();
            }
            return RedirectToAction("Login", "Home");
        }

        [HttpPost]
        public ActionResult UpdateUserAddress(String AddPk, Tbl_Address add)
        {
            if (Session["Email"] == null) return RedirectToAction("Login", "Home");
            var UserId = int.Parse(Session["UID"].ToString());
            // A null AddPk converts to 0 rather than throwing.
            int AddressId = Convert.ToInt32(AddPk);
            var Data = db.Tbl_Address.Where(x => x.AddPk == AddressId && x.IsActive == true && x.UserFk == UserId).FirstOrDefault();
            // Only the five address fields are copied; IsActive, IsDefault and the owner stay as
            // stored.
            if(Data!=null)
            {
                Data.District = add.District;
                Data.City = add.City;
                Data.Pincode = add.Pincode;
                Data.HouseNo = add.HouseNo;
                Data.Locality = add.Locality;
                db.SaveChanges();
                return Content("<script>alert('Address updated');window.location.href='/Home/AllUserAddress'</script>");
            }
            return Content("<script>alert('Address not updated');window.location.href='/Home/AllUserAddress'</script>");
        }




        [HttpGet]
        public ActionResult Referral()
        {
            if(Session["Email"]!=null)
            { 
                return View();
            }
            return RedirectToAction("Login", "Home");
        }

        /// <summary>
        /// Stores a referral of a name and phone number for the current user.
        /// </summary>
        [HttpPost]
        public ActionResult Referral(Tbl_Referral re)
        {
            Tbl_Referral data = new Tbl_Referral();
            var UserId = int.Parse(Session["UID"].ToString());

            // Both values must be non-null; empty strings still pass this check.
            if (re.Name != null && re.PhoneNo != null)
            {
                data.UserFk = UserId;
                data.Name = re.Name;
                data.PhoneNo = re.PhoneNo;
                data.CreatedDate = Convert.ToDateTime(DateTime.Now, cult);
                data.IsActive = true;
                db.Tbl_Referral.Add(data);
                db.SaveChanges();
                return Content("<script>alert('Your referal successfully send!');window.location.href='/Home/Index'</script>");

            }
            else
            {
                return Content("<script>alert('Your referal not send!');window.location.href='/Home/Index'</script>");

            }
        }

        /// <summary>
        /// Checks a promo code for the current user and returns a status message with the matched
        /// code in JSON.
        /// </summary>
        public JsonResult ApplyPromoCode(string PromoName)
        {
            var UserId = int.Parse(Session["UID"].ToString());
            var list = db.Tbl_PromoCode.Where(x => x.IsActive == true).ToList();

            // The entered name is uppercased before comparing, so only stored names in upper case
            // can match.
            var Promo = list.Where(x => x.IsActive == true && x.PromoName == PromoName.ToUpper()).FirstOrDefault();
            var PromoCode = Promo;
            if (Promo != null)
            {
                // Any existing use row counts here, whether or not it is active.
                var CheckInUsePromo = db.Tbl_UsePromoCode.Where(x => x.PromoFk == Promo.PromoPk && x.UserFk == UserId).FirstOrDefault();

                if (CheckInUsePromo != null)
                {
                    if (CheckInUsePromo.IsUsePromo == true)
                    {
                        return Json(new {code="Sorry, you have already availed this offer!",PromoCode });
                    }
                    else
                    {
                        return Json(new {code= "Code is valid!",PromoCode });
                    }
                }
                else
                {
                    // The first application stores an unused row, which UserPayment later flips to
                    // used when the order is placed.
                    Tbl_UsePromoCode ObjdbPromo = new Tbl_UsePromoCode();
                    ObjdbPromo.UserFk = UserId;
                    ObjdbPromo.PromoFk = Promo.PromoPk;
                    ObjdbPromo.IsUsePromo = false;
                    ObjdbPromo.CreatedDate = Convert.ToDateTime(DateTime.Now, cult);
                    ObjdbPromo.IsActive = true;
                    db.Tbl_UsePromoCode.Add(ObjdbPromo);
                    db.SaveChanges();
                    return Json(new {code="Code is valid!",PromoCode });

                }
            }
            // An unknown or inactive code returns only the message, with no PromoCode field.
            return Json(new { code = "Code is not valid!" });
        }









    }
}
