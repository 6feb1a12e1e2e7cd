using System;

namespace CyveDex.Tests
{
    // A signed-in distributor (made by the admin), its stock from the company, its customers and the orders assigned to it, all through the site's pages.
    public static class DistributorSteps
    {
        // AccountSteps.Distributor, then Home/Distributor_Login: the signed-in site, dist_pk, e-mail and password.
        public static (Site Site, int Pk, string Email, string Password) Distributor()
        {
            // The admin creates the distributor; the test then signs in on a fresh Site that keeps
            // its own cookie.
            var d = AccountSteps.Distributor(Site.Staff("Admin"));
            var site = new Site();
            // The login answer is not checked. A failed sign-in shows up only in later page
            // checks.
            site.Post("/Home/Distributor_Login", ("UserId", d.Email), ("Password", d.Password));
            return (site, d.Pk, d.Email, d.Password);
        }

        // Distributor/SaveUserRecord: the answer.
        public static string Register(Site dist, string name, string email, string city = "Pune", string district = "Pune") =>
            dist.Post("/Distributor/SaveUserRecord", ("Name", name), ("mName", "M"), ("lName", "L"), ("Email", email), ("PhoneNo", AccountSteps.Phone()), ("Password", "pw123"),
                ("City", city), ("District", district), ("PinCode", "411001"), ("HouseNo", "1"), ("Locality", "Camp"));

        // A customer the distributor registers: UID, name and e-mail (password pw123).
        public static (int Uid, string Name, string Email) Customer(Site dist)
        {
            var name = Site.Unique("Cust");
            Register(dist, name, name + "@test.local");
            // The unique name makes the e-mail unique, so the UID lookup finds one row.
            return (Convert.ToInt32(Site.Scalar("SELECT UID FROM Tbl_Registration WHERE Email=@e", ("@e", name + "@test.local"))), name, name + "@test.local");
        }

        // Dis_Inventory/SaveBulkOrder and FinalBulkRecord: the new company order's BulkPk.
        public static int Order(Site dist, int distPk, int prodPk, int qty)
        {
            // The line goes into the distributor's cart first; FinalBulkRecord then turns the cart
            // into a single order.
            dist.Get($"/Dis_Inventory/SaveBulkOrder?prodFk={prodPk}&orderQntt={qty}");
            dist.Get("/Dis_Inventory/FinalBulkRecord");
            // MAX picks the newest order of this distributor, which is the one just placed.
            return Convert.ToInt32(Site.Scalar("SELECT MAX(BulkPk) FROM Tbl_BulkInvoiceMaster WHERE DistFk=@d", ("@d", distPk)));
        }

        // The admin assigns a new delivery man to the bulk order, who delivers it (DeliveryMaster/DeliverBulkOrder, status Complete with a photo).
        public static void Deliver(int bulk)
        {
            var admin = Site.Staff("Admin");
            var man = RetailSteps.DeliveryMan(admin);
            // The delivery steps take the order number, not BulkPk.
            var no = Convert.ToInt32(Site.Scalar("SELECT OrderNo FROM Tbl_BulkInvoiceMaster WHERE BulkPk=@b", ("@b", bulk)));
            RetailSteps.Assign(admin, no, man.Pk);
            man.Site.PostFiles("/DeliveryMaster/DeliverBulkOrder", new[] { ("orderNo", no.ToString()), ("status", "Complete"), ("remark", "ok") }, ("Image", "done.png", Site.Png()));
        }

        // Orders qty from the company, has it delivered and receives it into stock.
        public static void Stock(Site dist, int distPk, int prodPk, int qty)
        {
            var bulk = Order(dist, distPk, prodPk, qty);
            Deliver(bulk);
            // Only the ordering distributor's receipt moves the goods into his stock. Another
            // distributor's attempt changes nothing (see OrdersStockFromTheCompany).
            dist.Get("/Dis_Inventory/BulkPrductUpdateForDis_Inventory?bulkFk=" + bulk);
        }

        // A signed-in distributor with qty of a new product in stock.
        public static (Site Site, int Pk, int Prod, string ProdName) Stocked(int qty)
        {
            var d = Distributor();
            // 1000 company units cover whatever qty the distributor then orders.
            var p = CatalogueSteps.NewProduct(quantity: 1000);
            Stock(d.Site, d.Pk, p.Pk, qty);
            return (d.Site, d.Pk, p.Pk, p.Name);
        }

        // The admin's bulk order of qty of prod for the customer (Admin/SaveBulkOrder, FinalBulkRecord), assigned to the distributor (AssignDistributor): its BulkPk.
        public static int Assigned(int distPk, int uid, int prod, int qty)
        {
            var admin = Site.Staff("Admin");
            admin.Get($"/Admin/SaveBulkOrder?userFk={uid}&prodFk={prod}&orderQntt={qty}");
            admin.Get("/Admin/FinalBulkRecord?user=" + uid);
            // The newest bulk order of this customer; customers are new per test, so no other
            // order interferes.
            var bulk = Convert.ToInt32(Site.Scalar("SELECT MAX(BulkPk) FROM Tbl_BulkInvoiceMaster WHERE UserPk=@u", ("@u", uid)));
            admin.Get($"/Admin/AssignDistributor?bulk={bulk}&dist={distPk}");
            return bulk;
        }
        // A stocked distributor, a customer he registered and the admin's order of qty for that customer assigned to him.
        public static ((Site Site, int Pk, int Prod, string ProdName) d, (int Uid, string Name, string Email) c, int bulk) AssignedOrder(int stock, int qty)
        {
            var d = Stocked(stock);
            var c = Customer(d.Site);
            // The customer is registered by the same distributor the order is assigned to.
            return (d, c, Assigned(d.Pk, c.Uid, d.Prod, qty));
        }

        // The detail page's "Save prices and send" form for one line: the alert.
        public static string Price(Site d, int bulk, int prod, int send, string price) =>
            Site.Alert(d.Post("/Distributor/SaveBUlkCustomerRecord", ("bulkFk", bulk.ToString()), ("prodPks", prod.ToString()), ("sendQ", send.ToString()), ("price", price)));

        // The detail page's invoice form: the alert.
        public static string Invoice(Site d, int bulk, string total, string advance, string remain, string paytype = "Cash") =>
            Site.Alert(d.Post("/Distributor/SaveBulkInvoiceData", ("BulkPk", bulk.ToString()), ("TotalPrice", total), ("advancePay", advance), ("RemainPay", remain), ("paytype", paytype)));

        // The customer signed in on Home/UserLogin (customers registered here have password pw123).
        public static Site Shopper(string email)
        {
            var c = new Site();
            c.Post("/Home/UserLogin", ("Email", email), ("Password", "pw123"));
            return c;
        }
    }
}
