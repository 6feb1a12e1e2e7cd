using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace CyveDex.Tests
{
    // Bulk orders through the site's pages: the customer's order and its way through admin, inventory and delivery.
    public static class BulkSteps
    {
        // n new products (stock 100) in a new category
        public static (string Name, int Pk)[] Products(int n)
        {
            var admin = Site.Staff("Admin");
            var cat = CatalogueSteps.Category(admin).Pk;
            // Each product gets stock 100, and later stock checks count down from that.
            return Enumerable.Range(0, n).Select(i => CatalogueSteps.Product(admin, cat, 100, 50)).ToArray();
        }

        // Home/SaveBulkOrder per line, Home/FinalBulkRecord: the order's BulkPk and OrderNo
        public static (int Bulk, int OrderNo) Order(Site customer, int uid, params (int Prod, int Qty)[] lines)
        {
            foreach (var l in lines)
                customer.Post("/Home/SaveBulkOrder", ("prodFk", l.Prod.ToString()), ("orderQntt", l.Qty.ToString()));
            // Turns the saved lines into one order.
            customer.Get("/Home/FinalBulkRecord");
            // Takes the user's highest BulkPk, so no other order for that user may be placed at
            // the same time.
            return Last(uid);
        }

        public static (int Bulk, int OrderNo) Last(int uid)
        {
            var bulk = Convert.ToInt32(Site.Scalar("SELECT MAX(BulkPk) FROM Tbl_BulkInvoiceMaster WHERE UserPk=@u", ("@u", uid)));
            return (bulk, Convert.ToInt32(Site.Scalar("SELECT OrderNo FROM Tbl_BulkInvoiceMaster WHERE BulkPk=@b", ("@b", bulk))));
        }

        // Admin/AddDeliveryMan for today on a new delivery man: he, signed in
        public static Site Assigned(int orderNo)
        {
            var admin = Site.Staff("Admin");
            var man = RetailSteps.DeliveryMan(admin);
            RetailSteps.Assign(admin, orderNo, man.Pk);
            return man.Site;
        }

        // Assigned, released in full by the inventory manager, completed with a photo: the alert
        public static string Delivered((int Bulk, int OrderNo) order, int uid)
        {
            var man = Assigned(order.OrderNo);
            // The order is released in full before delivery so that completing it is allowed.
            Site.Staff("Inventory Manager").Post("/Inventory/CompleteBulkProductFromInventory", ("bulk", order.Bulk.ToString()), ("user", uid.ToString()));
            return Deliver(man, order.OrderNo, "Complete");
        }

        // DeliveryMaster/DeliverBulkOrder form: the alert
        public static string Deliver(Site man, int orderNo, string status, string deldate = "", bool photo = true, string file = "proof.png") =>
            Site.Alert(man.PostFiles("/DeliveryMaster/DeliverBulkOrder", new[] { ("orderNo", orderNo.ToString()), ("status", status), ("deldate", deldate), ("remark", status) },
                photo ? new[] { ("Image", file, Site.Png()) } : new (string, string, byte[])[0]));

        // the BukProd_Pk of each line on the customer's detail page
        public static int[] Lines(Site customer, int bulk) =>
            Regex.Matches(customer.Get("/Home/BulkOrder_Detail?bulk=" + bulk), "BukProd_Pk\" value=\"(\\d+)").Cast<Match>().Select(m => int.Parse(m.Groups[1].Value)).ToArray();

        public static int Stock(int prod) => Convert.ToInt32(Site.Scalar("SELECT Quantity FROM Tbl_Product WHERE ProductPk=@p", ("@p", prod)));
    }
}
