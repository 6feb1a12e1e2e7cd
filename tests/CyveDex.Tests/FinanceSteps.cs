using System;
using System.Text;
using System.Text.RegularExpressions;

namespace CyveDex.Tests
{
    // Finance data made through the site's pages: a received purchase order with its invoice, and a priced, delivered bulk order.
    public static class FinanceSteps
    {
        /// <summary>
        /// The uploaded invoice document is fetched back and compared with this exact text.
        /// </summary>
        public static readonly byte[] Doc = Encoding.ASCII.GetBytes("scanned bill");

        // A new supplier's order of qty of a new product, finalised and received in full by the inventory manager (with that status).
        public static (string Sup, int SupPk, int Pk, int No, string Prod) ReceivedPo(int qty = 5, string status = "Recieved")
        {
            var admin = Site.Staff("Admin");
            var sup = AccountSteps.Supplier(admin);
            var prod = CatalogueSteps.Product(admin, CatalogueSteps.Category(admin).Pk);
            var inv = Site.Staff("Inventory Manager");
            inv.Post("/Inventory/OrderProductFromSupplier", ("sup", sup.Pk + ""), ("prod", prod.Pk + ""), ("orderQntt", qty + ""));
            inv.Get("/Inventory/FinalSuplierOrder");
            // The supplier is new, so its highest order key is the order just finalised.
            var pk = Convert.ToInt32(Site.Scalar("SELECT MAX(Oerder_pk) FROM tbl_OrderProduct WHERE Supp_fk=@s", ("@s", sup.Pk)));
            // The key of the order's only line. It is empty if the edit page has no such input.
            var line = Regex.Match(inv.Get("/Inventory/EditOrder?OrderPk=" + pk), "name=\"ordprodPk\" value=\"(\\d+)\"").Groups[1].Value;
            inv.Post("/Inventory/EditOrder", ("ordprodPk", line), ("RecieveQuantity", qty + ""), ("RecieveDate", RetailSteps.Day(0)), ("Status", status));
            // The number the finance pages show is SupOrderNo, which is a different value from the
            // Oerder_pk key.
            return (sup.Name, sup.Pk, pk, Convert.ToInt32(Site.Scalar("SELECT SupOrderNo FROM tbl_OrderProduct WHERE Oerder_pk=" + pk)), prod.Name);
        }

        // Admin_Finance/SaveInvoiceDoc form with a scanned document: the alert.
        public static string Invoice(Site fin, int orderPk, string invoice, string amount, string tax) =>
            Site.Alert(fin.PostFiles("/Admin_Finance/SaveInvoiceDoc", new[] { ("OrderPk", orderPk + ""), ("Invoice", invoice), ("Amounts", amount), ("Taxs", tax) }, ("Docs", "bill.pdf", Doc)));

        // A new customer's bulk order of 4 x 50 and 2 x 100 (total 400, GST 5%) priced by the admin and delivered; complete: then received in full and completed by the customer.
        public static (int Uid, int Bulk, int No) Bulk(bool complete)
        {
            var p = BulkSteps.Products(2);
            var c = AccountSteps.Customer();
            var order = BulkSteps.Order(c.Site, c.Uid, (p[0].Pk, 4), (p[1].Pk, 2));
            var admin = Site.Staff("Admin");
            // Each pkss is paired with the Pricess at the same position, so the total is 4 × 50 +
            // 2 × 100 = 400.
            admin.Post("/Admin/UpdatePriceOfBUlkOder", ("BulkPk", order.Bulk + ""), ("pkss", p[0].Pk + ""), ("Pricess", "50"), ("pkss", p[1].Pk + ""), ("Pricess", "100"), ("taxType", "GST"), ("taxercent", "5"));
            BulkSteps.Delivered(order, c.Uid);
            // Without complete, the order stays Delivered.
            if (!complete) return (c.Uid, order.Bulk, order.OrderNo);
            var lines = BulkSteps.Lines(c.Site, order.Bulk);
            // The first line gets 4 and the second gets 2, which assumes the lines come back in
            // order; nothing is left to receive or replace.
            for (var i = 0; i < lines.Length; i++)
                c.Site.Post("/Home/BulkProduct_Update", ("BukProd_Pk", lines[i] + ""), ("recieveQntt", i == 0 ? "4" : "2"), ("remailQntt", "0"), ("ReplaceQntt", "0"));
            c.Site.Post("/Home/CompleteBulkProduct", ("bulk", order.Bulk + ""));
            return (c.Uid, order.Bulk, order.OrderNo);
        }
    }
}
