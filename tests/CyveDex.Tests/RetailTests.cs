/*
 * Runs the customer, admin, inventory and delivery pages end to end over HTTP through the
 * RetailSteps helpers: cart and wish-list handling, checkout with promo codes, rating, review and
 * cancelling, delivery assignment, inventory release, delivery outcomes and delivery staff
 * passwords. Each test makes new customers, products and staff, so orders from different tests do
 * not mix. An order has to go through assignment (Assign), inventory release (Release) and
 * delivery (Deliver) in that order before it shows as completed on the delivery man's list. Cart
 * and wish-list line ids come from the database through Line, because the pages carry them only in
 * links.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static CyveDex.Tests.RetailSteps;

namespace CyveDex.Tests
{
    public class RetailTests
    {
        [Fact]
        public void CartAndWishList_MoveBothWays_AndChangeQuantity()
        {
            // Both products cost 100 and are in a new category.
            var (a, b) = TwoProducts(Site.Staff("Admin"));
            var c = AccountSteps.Customer();
            Assert.Equal("Item added to cart", Site.Alert(Cart(c.Site, a.Pk)));
            Assert.Equal("Item added to cart", Site.Alert(Cart(c.Site, b.Pk)));
            // The cart header counts lines, not units: two products give "Cart (2)".
            Assert.Contains("Cart (2)", c.Site.Get("/Home/Cart"));
            var line = Line(c.Uid, a.Pk);
            // The move keeps the line's pk, so the same id is used later to move it back.
            Assert.Equal("Record Added ...", c.Site.Says("/Home/MoveToWishlist?WishId=" + line));
            Assert.DoesNotContain(a.Name, c.Site.Get("/Home/Cart"));
            Assert.Contains(a.Name, c.Site.Get("/Home/WishList"));
            // Moving a line already in the wish list redirects to the cart; Follow loads that
            // page, which still shows b alone.
            Assert.Contains("Cart (1)", c.Site.Follow(c.Site.Get("/Home/MoveToWishlist?WishId=" + line))); // already there: back to /Home/cart
            Assert.Equal("Record Added ...", c.Site.Says("/Home/MoveTocart?WishId=" + line));
            Assert.DoesNotContain(a.Name, c.Site.Get("/Home/WishList"));
            // Starting at 1, Plus, Plus, Minus leaves the line at 2.
            foreach (var op in new[] { "Plus", "Plus", "Minus" })
                c.Site.Post("/Home/CartQuantity" + op, ("CartWishPk", line.ToString()));
            AccountSteps.Customer().Site.Post("/Home/CartQuantityPlus", ("CartWishPk", line.ToString())); // not another customer's line
            Assert.Contains("</button> 2 <button", Row(c.Site.Get("/Home/Cart"), a.Name));
            Assert.Equal("Item remove from the cart", c.Site.Says("/Home/RemoveCartItem?CartId=" + line));
            // Removing a leaves only b, so the cart shows one line.
            Assert.Contains("Cart (1)", c.Site.Get("/Home/Cart"));
        }

        [Fact]
        public void Cart_KeepsOneLineAProduct_WithinStock_AndOnlyTheOwnersLines()
        {
            // The stock of 1 is the limit the quantity steps below run into.
            var p = CatalogueSteps.NewProduct(quantity: 1);
            var c = AccountSteps.Customer();
            // "Buy Now" adds the line and answers with the payment page.
            Assert.Contains("Continue to payment", Cart(c.Site, p.Pk, "Buy Now"));
            Assert.Equal("Item already added to cart", Site.Alert(Cart(c.Site, p.Pk)));
            var line = Line(c.Uid, p.Pk).ToString();
            // Raising the quantity to 2 would exceed the stock of 1, so it is refused.
            Assert.Contains("Sorry! will have not increes", c.Site.Post("/Home/CartQuantityPlus", ("CartWishPk", line)));
            c.Site.Post("/Home/CartQuantityMinus", ("CartWishPk", line));
            // After Minus at quantity 1, the line still holds 1.
            Assert.Contains("</button> 1 <button", Row(c.Site.Get("/Home/Cart"), p.Name));
            // A wish-list entry for the same product is kept apart from the cart line, and only
            // one is allowed.
            Assert.Equal("Item added to wish list", Site.Alert(Cart(c.Site, p.Pk, "Wish List")));
            Assert.Equal("Item already added to wish list", Site.Alert(Cart(c.Site, p.Pk, "Wish List")));
            // A move to the cart is refused while the product is already in the cart.
            Assert.Equal(" Product already exist in your cart !!!", c.Site.Says("/Home/MoveTocart?WishId=" + line));
            var other = AccountSteps.Customer().Site;
            // Another customer cannot remove c's line.
            Assert.Equal("Item not remove from the cart", other.Says("/Home/RemoveCartItem?CartId=" + line));
            Assert.Equal("Item remove from the wish list", c.Site.Says("/Home/RemoveWishListItem?WishId=" + line));
            // A product with 0 stock cannot be bought at all.
            Assert.Equal("Item out of stock", Site.Alert(Cart(other, CatalogueSteps.NewProduct(quantity: 0).Pk, "Buy Now")));
        }

        [Fact]
        public void Checkout_WithAPromoCodeOncePerCustomer_ThenWithoutToANewAddress()
        {
            var admin = Site.Staff("Admin");
            var (a, b) = TwoProducts(admin);
            var promo = NewPromo(admin, 30);
            var c = AccountSteps.Customer();
            Cart(c.Site, a.Pk, quantity: 2);
            Cart(c.Site, b.Pk);
            Assert.Equal("Code is not valid!", Promo(c.Site, "NO" + promo));
            // Codes are compared without regard to case: the lower-cased name is accepted.
            Assert.Equal("Code is valid!", Promo(c.Site, promo.ToLower()));
            var first = Checkout(c.Site, promo);
            Assert.StartsWith("Thankyou for shopping", first.Alert);
            var page = c.Site.Get("/Home/Orders?OrderNo=" + first.OrderNo);
            Assert.Contains("Promo code " + promo + " (30 off)", page);
            // Two of a at 100 plus one b at 100 gives 300, shown beside the code's 30 off.
            Assert.Contains("Total: 300", page);
            Assert.Contains("<td>Pending</td>", Row(c.Site.Get("/Home/MyOrder"), ">" + first.OrderNo + "<"));
            // Once an order has used the code, this customer cannot apply it again, though a new
            // customer can.
            Assert.Equal("Sorry, you have already availed this offer!", Promo(c.Site, promo));
            Assert.Equal("Code is valid!", Promo(AccountSteps.Customer().Site, promo));
            // Checkout empties the cart, so the summary page has nothing to show.
            Assert.StartsWith("No product is available in your cart", c.Site.Says("/Home/OrderSummary"));
            Cart(c.Site, a.Pk);
            Cart(c.Site, b.Pk);
            Assert.Equal("Item remove from the checkout item", c.Site.Says("/Home/RemoveCheckoutItem?CartId=" + Line(c.Uid, a.Pk)));
            // Passing address fields makes Checkout send Addrs as "Others" with these fields
            // instead of the default address.
            var second = Checkout(c.Site, "", ("HouseNo", "7"), ("Locality", "Lake View"), ("District", "Thane"), ("City", "Mumbai"), ("Pincode", "400601"));
            page = c.Site.Get("/Home/Orders?OrderNo=" + second.OrderNo);
            // The order page joins the fields as "house, locality, district, city pincode".
            Assert.Contains("7, Lake View, Thane, Mumbai 400601", page);
            Assert.Contains("Promo code  (0 off)", page);
            // a was removed from the checkout, so only b was ordered.
            Assert.DoesNotContain(a.Name, page);
            Cart(c.Site, b.Pk); // the payment form sent again, without the checkout form's promo code
            // Posting the payment form again, without the checkout form, still places an order.
            Assert.StartsWith("Thankyou for shopping", Site.Alert(c.Site.Post("/Home/UserPayment", ("paymentType", "Cash on Delivery"))));
            Cart(c.Site, b.Pk);
            // Giving a used code at checkout gives 0 off instead of a refusal.
            Assert.Contains("(0 off)", c.Site.Get("/Home/Orders?OrderNo=" + Checkout(c.Site, promo).OrderNo)); // used before
            var d = AccountSteps.Customer().Site; // typed in, never applied: used all the same
            Cart(d, a.Pk);
            // A code never checked through Promo still applies at checkout, and using it counts as
            // availing it.
            Assert.Contains("(30 off)", d.Get("/Home/Orders?OrderNo=" + Checkout(d, promo).OrderNo));
            Assert.Equal("Sorry, you have already availed this offer!", Promo(d, promo));
        }

        [Fact]
        public void Customer_RatesAndReviewsADeliveredOrder_AndCancelsAnother()
        {
            var admin = Site.Staff("Admin");
            var d = Delivered(admin);
            var q = $"OrderId={d.OrderNo}&ProductId={d.ProductPk}";
            // A rating with a real product and order is accepted; with ProductFk 0 it is refused.
            Assert.Contains("Thanks for the rating!", d.Customer.Get($"/Home/StarRating?Rating=4&ProductFk={d.ProductPk}&OrderNo={d.OrderNo}"));
            Assert.Contains("Your rating not submited", d.Customer.Get($"/Home/StarRating?Rating=4&ProductFk=0&OrderNo={d.OrderNo}"));
            Assert.Contains("Thanks for the review!", d.Customer.Get("/Home/Review?Feedback=Fresh%20and%20fine&" + q));
            // GetReview answers JSON whose msg field is the review text.
            Assert.Contains("\"msg\":\"Fresh and fine\"", d.Customer.Get("/Home/GetReview?" + q));
            Assert.Contains("<td>4</td><td>Fresh and fine</td>", d.Customer.Get("/Home/Orders?OrderNo=" + d.OrderNo));
            Cart(d.Customer, CatalogueSteps.NewProduct().Pk);
            var other = Checkout(d.Customer).OrderNo;
            // A plain GET of the cancel link is answered 404; the order is cancelled only through
            // the form on the MyOrder page.
            Assert.Equal(System.Net.HttpStatusCode.NotFound, d.Customer.Client.GetAsync("/Home/CancelOrder?OrderNo=" + other).Result.StatusCode); // a link from elsewhere cancels nothing
            Assert.Contains("action=\"/Home/CancelOrder?OrderNo=" + other + "\"", d.Customer.Get("/Home/MyOrder"));
            Assert.Equal("Your Order Canceled Successfully", Site.Alert(d.Customer.Submit("/Home/MyOrder", "/Home/CancelOrder?OrderNo=" + other)));
            Assert.Contains("<td>Cancel</td>", Row(d.Customer.Get("/Home/MyOrder"), ">" + other + "<"));
            // The cancelled order reaches the admin's list of cancelled orders.
            Assert.Contains("ViewOrderNo=" + other + "\"", admin.Get("/Admin/CancelOrderList?orderStatus=Cancel"));
        }

        [Fact]
        public void Admin_AssignsADeliveryMan_CompletesAndBillsTheOrder()
        {
            var admin = Site.Staff("Admin");
            var o = PlacedOrder(quantity: 2);
            var man = DeliveryMan(admin);
            var key = "ViewOrderNo=" + o.OrderNo + "\"";
            // Without delPk, the assignment answers an error.
            Assert.Contains("Something Error", admin.Get($"/Admin/AddDeliveryMan?Order={o.OrderNo}&delDate={Day(0)}"));
            var anon = new Site(); // signed out: no delivery man, completion or bill
            Assert.Equal("\"Login First\"", anon.Get($"/Admin/AddDeliveryMan?Order={o.OrderNo}&delPk={man.Pk}&delDate={Day(0)}"));
            Assert.Contains("Delivery Man Assigned Success", Assign(admin, o.OrderNo, man.Pk));
            // The pending list's row for the order shows the assigned delivery man's email.
            Assert.Contains(man.Email, Row(admin.Get("/Admin/PendingOrderList?orderStatus=Pending"), key));
            // Completing is refused until the delivery man has delivered the order.
            Assert.Equal("Order Not Completes", admin.Says("/Admin/CompleteOrder?CompleteOrderNo=" + o.OrderNo)); // not delivered yet
            Release(o.OrderNo);
            Deliver(man.Site, o.OrderNo, "Complete");
            // Once delivered, the order's row on the delivered list links to its proof photo.
            Assert.Contains("/CompleteImage/", Row(admin.Get("/Admin/DeliverdList?orderStatus=Delivered"), key));
            Assert.Contains("name=\"Password\"", anon.Get("/Admin/CompleteOrder?CompleteOrderNo=" + o.OrderNo));
            var done = admin.Get("/Admin/CompleteOrder?CompleteOrderNo=" + o.OrderNo);
            Assert.Equal("Order Completed", Site.Alert(done));
            // The completion page's href leads to a list where the order's row now reads Complete.
            Assert.Contains("<td>Complete</td>", Row(admin.Get(Regex.Match(done, "href='([^']*)'").Groups[1].Value), key));
            Assert.Contains(key, admin.Get("/Admin/CompleteOrderList"));
            Assert.Contains("Total: 200", admin.Get("/Admin/ViewOrder?" + key.TrimEnd('"')));
            var bill = admin.Get("/Admin/Bill?" + key.TrimEnd('"'));
            Assert.Contains("<h3>Invoice DAS/22-23/", bill);
            // 18% of the 200 total is 36.
            Assert.Contains("<td>GST 18%</td><td colspan=\"3\">36</td>", bill);
            // The bill embeds a PNG image inline as base64 data.
            Assert.Contains("data:image/png;base64,iVBOR", bill);
            Assert.Contains("name=\"Password\"", anon.Get("/Admin/Bill?" + key.TrimEnd('"')));
        }

        [Fact]
        public void Inventory_ReleasesTheStockOfAnAssignedOrder()
        {
            var admin = Site.Staff("Admin");
            var o = PlacedOrder(quantity: 2);
            var inv = Site.Staff("Inventory Manager");
            // An order gets a release button on the inventory page only after a delivery man is
            // assigned.
            Assert.DoesNotContain("release(" + o.OrderNo + ")", inv.Get("/Inventory/ManageInventory"));
            Assign(admin, o.OrderNo, DeliveryMan(admin).Pk);
            Assert.Contains("release(" + o.OrderNo + ")", inv.Get("/Inventory/ManageInventory"));
            Assert.Equal("\"Please Login First ...\"", new Site().Get("/Inventory/CompleteOrderFromInventory?orderNo=" + o.OrderNo));
            Assert.Equal("\"Order Completed From Inventory ...\"", inv.Get("/Inventory/CompleteOrderFromInventory?orderNo=" + o.OrderNo));
            var row = Row(inv.Get("/Inventory/ManageInventory"), "<td>" + o.OrderNo + "</td>");
            // After release, the order's row shows an invoice number with the "DAS/22-23/" prefix
            // and "Yes".
            Assert.Contains("DAS/22-23/", row);
            Assert.Contains("<td>Yes</td>", row);
            // The product started at 50 and the order took 2, leaving 48.
            Assert.Contains(o.Product.Name + "</td><td>48</td>", inv.Get("/Inventory/Stock_In"));
            // A release without an order number answers an error.
            Assert.Equal("\"Something Error !!!\"", inv.Get("/Inventory/CompleteOrderFromInventory"));
        }

        [Fact]
        public void DeliveryMan_SeesTodaysTomorrowsAndOldDeliveries()
        {
            var admin = Site.Staff("Admin");
            var man = DeliveryMan(admin);
            // Offsets in days from today: today, tomorrow and 40 days back, one order each.
            var days = new[] { 0, 1, -40 };
            var orders = days.Select(x => PlacedOrder()).ToArray();
            for (int i = 0; i < 3; i++)
                Assign(admin, orders[i].OrderNo, man.Pk, days[i]);
            // Collects every all-digit cell of the page in order, so each list must hold its one
            // order number and nothing else numeric.
            string Listed(string page) => string.Join(",", Regex.Matches(man.Site.Get("/DeliveryMaster/" + page), @"<td>(\d+)</td>").Cast<Match>().Select(m => m.Groups[1].Value));
            Assert.Equal(orders[0].OrderNo + "", Listed("TodayDelvery"));
            Assert.Equal(orders[1].OrderNo + "", Listed("TomorrowDelivery"));
            Assert.Equal(orders[2].OrderNo + "", Listed("OldDelivery"));
            Assert.Contains(orders[0].Product.Name, man.Site.Get("/DeliveryMaster/ViewOrderDetail?order=" + orders[0].OrderNo));
            Assert.DoesNotContain(orders[0].Product.Name, new Site().Get("/DeliveryMaster/ViewOrderDetail?order=" + orders[0].OrderNo));
            // Another delivery man gets an empty JSON array for an order that isn't his.
            Assert.Equal("[]", DeliveryMan(admin).Site.Get("/DeliveryMaster/ViewOrderDetail?order=" + orders[0].OrderNo));
        }

        [Fact]
        public void DeliveryMan_CompletesWithAPhoto_Reschedules_AndCancels()
        {
            var admin = Site.Staff("Admin");
            var man = DeliveryMan(admin);
            var o = new[] { PlacedOrder(), PlacedOrder(), PlacedOrder() };
            foreach (var x in o)
                Assign(admin, x.OrderNo, man.Pk);
            // The form's placeholder status is refused.
            Assert.Equal("Something Error !!!", Deliver(man.Site, o[0].OrderNo, "Select Here**"));
            // Completing needs a photo: a missing one or a non-image file name is refused,
            // including through BulkSteps.Deliver.
            Assert.Equal("Please Select  Complete Image ", Deliver(man.Site, o[0].OrderNo, "Complete", photo: false));
            Assert.Equal("Please Select  Complete Image ", Deliver(man.Site, o[0].OrderNo, "Complete", file: "proof.txt"));
            Assert.Equal("Please Select  Complete Image ", BulkSteps.Deliver(man.Site, o[0].OrderNo, "Complete", file: "proof.txt"));
            Assert.Equal("Order Complete Success !!!", Deliver(man.Site, o[0].OrderNo, "Complete"));
            Assert.Equal("Order Update Success !!!", Deliver(man.Site, o[1].OrderNo, "Pending", Day(1)));
            Assert.Equal("Order Cancel Success !!!", Deliver(man.Site, o[2].OrderNo, "Cancelled"));
            Assert.Contains("note Pending", Row(man.Site.Get("/DeliveryMaster/TomorrowDelivery"), "<td>" + o[1].OrderNo + "</td>"));
            var photo = Regex.Match(man.Site.Get("/DeliveryMaster/ViewOrderDetail?order=" + o[0].OrderNo), "/CompleteImage/[^\"]+").Value;
            // The stored photo is fetched back and matches the uploaded bytes exactly.
            Assert.Equal(Site.Png(), man.Site.Client.GetByteArrayAsync(photo).Result);
            Assert.Contains("<td>Delivered</td>", Row(o[0].Customer.Site.Get("/Home/MyOrder"), ">" + o[0].OrderNo + "<"));
            // Delivered but not released from inventory, so the order is absent from the completed
            // list.
            Assert.DoesNotContain("<td>" + o[0].OrderNo + "</td>", man.Site.Get("/DeliveryMaster/Completed_Order")); // not released from inventory
            Assert.Contains("<td>Cancel</td>", Row(o[2].Customer.Site.Get("/Home/MyOrder"), ">" + o[2].OrderNo + "<"));
        }

        [Fact]
        public void CompletedList_ShowsTheDeliveredOrderWithItsPhoto()
        {
            var d = Delivered(Site.Staff("Admin"));
            // Delivered runs assign, release and delivery in order, so the order reaches the
            // completed list with its photo.
            Assert.Contains("/CompleteImage/", Row(d.Man.Get("/DeliveryMaster/Completed_Order"), "<td>" + d.OrderNo + "</td>"));
        }

        [Fact]
        public void DeliveryMan_ChangesPassword_AndLogsOut()
        {
            var (man, other) = (DeliveryMan(Site.Staff("Admin")), DeliveryMan(Site.Staff("Admin")));
            // The signed-in delivery man's own pk comes from a hidden field on his dashboard.
            var pk = Regex.Match(man.Site.Get("/DeliveryMaster/Dashboard"), "name=\"pk\" value=\"(\\d+)\"").Groups[1].Value;
            Assert.Contains("Staff login", new Site().Get($"/DeliveryMaster/ChangePassword?pk={other.Pk}&nPasswd=x"));
            Assert.Equal("Your Password Changed", man.Site.Says($"/DeliveryMaster/ChangePassword?pk={other.Pk}&nPasswd=new{pk}"));
            Assert.Equal(other.Password, Site.Scalar("SELECT delpass FROM Tbl_DeliveryManMaster WHERE DeliveryManPk=" + other.Pk));
            Assert.Equal("Invalid User id and password", Site.Alert(new Site().Post("/Home/AdminLogin", ("UserId", man.Email), ("Password", man.Password), ("user", "Delivery"))));
            var again = Site.StaffAs("Delivery", man.Email, "new" + pk);
            Assert.Contains(man.Email, again.Get("/DeliveryMaster/Dashboard"));
            Assert.Equal("Logout Successfully!", again.Says("/DeliveryMaster/Logout"));
            // After logout, the delivery pages answer with the staff login page.
            Assert.Contains("Staff login", again.Get("/DeliveryMaster/TodayDelvery"));
        }
    }
}
