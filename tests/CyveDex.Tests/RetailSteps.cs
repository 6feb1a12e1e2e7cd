using System;
using System.Text.RegularExpressions;

namespace CyveDex.Tests
{
    // Retail orders made through the site's own pages: cart lines, checkout, and an order's way through admin, inventory and delivery.
    public static class RetailSteps
    {
        /// <summary>
        /// Lock for Checkout's payment step. It only serialises checkouts among the tests in this
        /// process.
        /// </summary>
        static readonly object Orders = new object();

        /// <summary>
        /// Dates use the yyyy-MM-dd form the delivery pages take and count from today, so Day(1) is
        /// tomorrow and Day(-40) is forty days back.
        /// </summary>
        public static string Day(int offset) => DateTime.Today.AddDays(offset).ToString("yyyy-MM-dd");

        // Home/Cart POST (the product page's form; button "Add to cart", "Wish List" or "Buy Now"): the page or alert it answers.
        public static string Cart(Site customer, int productPk, string button = "Add to cart", int quantity = 1) =>
            customer.Post("/Home/Cart", ("ProductFk", productPk.ToString()), ("Quantity", quantity.ToString()), ("submitBtn", button));

        // Two new products (price 100) in a new category.
        public static ((string Name, int Pk), (string Name, int Pk)) TwoProducts(Site admin)
        {
            var cat = CatalogueSteps.Category(admin).Pk;
            // Each call makes a new product priced 100, so one of each in a cart comes to 200.
            return (CatalogueSteps.Product(admin, cat), CatalogueSteps.Product(admin, cat));
        }

        // The alert that a GET of `path` answers.
        public static string Says(this Site site, string path) => Site.Alert(site.Get(path));

        // The customer's latest cart/wish-list line for a product (the pages carry it only in their links).
        public static int Line(int uid, int productPk) =>
            Convert.ToInt32(Site.Scalar("SELECT MAX(CartWishPk) FROM Tbl_CartAndWishList WHERE UserFk=@u AND ProductFk=@p", ("@u", uid), ("@p", productPk)));

        // Home/ApplyPromoCode as the checkout page calls it (POST): the "code" it answers.
        public static string Promo(Site customer, string name) =>
            Regex.Match(customer.Post("/Home/ApplyPromoCode", ("PromoName", name)), "\"code\":\"([^\"]*)\"").Groups[1].Value;

        // Admin/PromoCode: a new promo code worth `price`; its (upper-case) name.
        public static string NewPromo(Site admin, int price)
        {
            // The name is upper-cased here, yet the tests apply it lower-cased too, so the site
            // has to match it regardless of case.
            var name = Site.Unique("PR").ToUpper();
            admin.Post("/Admin/PromoCode", ("PromoName", name), ("PromoPrice", price.ToString()), ("PromoDescription", "test"));
            return name;
        }

        // OrderSummary form (the default address unless fields are given, the promo code), the payment page, cash on delivery:
        // the payment answer's alert and the customer's newest order number from Home/MyOrder.
        public static (string Alert, int OrderNo) Checkout(Site customer, string coupon = "", params (string, string)[] address)
        {
            // The first Addrs radio value on the summary page is taken as the default address. It
            // is empty when there is no match.
            var addr = Regex.Match(customer.Get("/Home/OrderSummary"), "name=\"Addrs\" value=\"(\\d+)\"").Groups[1].Value;
            // Passing any address fields switches Addrs to "Others", and those fields are then
            // sent with the form. An empty coupon means no promo code.
            var fields = new System.Collections.Generic.List<(string, string)> { ("Addrs", address.Length > 0 ? "Others" : addr), ("CouponName", coupon) };
            fields.AddRange(address);
            customer.Post("/Home/OrderSummary", fields.ToArray());
            string alert;
            lock (Orders) // the site numbers an order MAX(OrderNo)+1: two checkouts at once would share a number
                alert = Site.Alert(customer.Post("/Home/UserPayment", ("paymentType", "Cash on Delivery")));
            // The first OrderNo= on MyOrder is taken as the newest order.
            return (alert, int.Parse(Regex.Match(customer.Get("/Home/MyOrder"), @"OrderNo=(\d+)").Groups[1].Value));
        }

        // A new customer who ordered `quantity` of a new product (stock `stock`).
        public static ((Site Site, int Uid, string Email) Customer, (string Name, int Pk) Product, int OrderNo) PlacedOrder(int quantity = 1, int stock = 50)
        {
            // Each order gets its own new product, so stock figures such as 50 - 2 = 48 depend on
            // this order alone.
            var product = CatalogueSteps.NewProduct(stock);
            var customer = AccountSteps.Customer();
            Cart(customer.Site, product.Pk, quantity: quantity);
            return (customer, product, Checkout(customer.Site).OrderNo);
        }

        // A new delivery man (Admin/Add_Delivery_Man), signed in on Home/AdminLogin.
        public static (Site Site, int Pk, string Email, string Password) DeliveryMan(Site admin)
        {
            var d = AccountSteps.DeliveryMan(admin);
            // Signs in under the "Delivery" staff role with the new man's own credentials.
            return (Site.StaffAs("Delivery", d.Email, d.Password), d.Pk, d.Email, d.Password);
        }

        // Admin/AddDeliveryMan as the pending list calls it: the JSON answer.
        public static string Assign(Site admin, int orderNo, int delPk, int dayOffset = 0) =>
            admin.Get($"/Admin/AddDeliveryMan?Order={orderNo}&delPk={delPk}&delDate={Day(dayOffset)}");

        // Inventory/CompleteOrderFromInventory as the inventory page calls it: the JSON answer.
        public static string Release(int orderNo) => Site.Staff("Inventory Manager").Get("/Inventory/CompleteOrderFromInventory?orderNo=" + orderNo);

        // A new customer's order, assigned (for today) to a new delivery man, its stock released and delivered with a photo.
        public static (Site Customer, int ProductPk, int OrderNo, Site Man) Delivered(Site admin)
        {
            var o = PlacedOrder();
            var man = DeliveryMan(admin);
            // The order must be assigned before release, because the inventory page offers release
            // only for assigned orders. It must be released before delivery, because an unreleased
            // delivered order stays off the man's completed list.
            Assign(admin, o.OrderNo, man.Pk);
            Release(o.OrderNo);
            Deliver(man.Site, o.OrderNo, "Complete");
            return (o.Customer.Site, o.Product.Pk, o.OrderNo, man.Site);
        }

        // The table row of a page that holds `text`.
        public static string Row(string page, string text) => Regex.Match(page, "<tr>(?:(?!<tr>)[\\s\\S])*?" + Regex.Escape(text) + "[\\s\\S]*?</tr>").Value;

        // DeliveryMaster/DeliverCommonOrder form: the alert.
        public static string Deliver(Site man, int orderNo, string status, string deldate = "", bool photo = true, string file = "proof.png") =>
            Site.Alert(man.PostFiles("/DeliveryMaster/DeliverCommonOrder", new[] { ("orderNo", orderNo.ToString()), ("status", status), ("deldate", deldate), ("remark", "note " + status) },
                photo ? new[] { ("Image", file, Site.Png()) } : new (string, string, byte[])[0]));
    }
}
