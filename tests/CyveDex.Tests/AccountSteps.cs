/*
 * Test helpers that create accounts by posting the site's forms, then read the new row's key back
 * from the database with a parameterized scalar query on the unique value they just sent. Names
 * and e-mails come from Site.Unique and phones from Phone, so repeated runs against one database
 * do not trip the pages' duplicate checks. Customer returns its own signed-in Site; the staff
 * helpers post through a Site the caller has already signed in as admin.
 */
using System;

namespace CyveDex.Tests
{
    // Accounts made through the site's own pages.
    public static class AccountSteps
    {
        /// <summary>
        /// Ten digits starting with 9: the hash's absolute value is padded to ten digits and its
        /// first nine are kept. Hash 12345 gives "0000012345", then "000001234", then 9000001234.
        /// </summary>
        public static string Phone() => "9" + Math.Abs(Guid.NewGuid().GetHashCode()).ToString("D10").Substring(0, 9);

        // Home/LoginAndSignUp, then Home/UserLogin: the signed-in customer, its UID and e-mail.
        public static (Site Site, int Uid, string Email) Customer(string password = "pass123")
        {
            var site = new Site();
            var email = Site.Unique("cust") + "@test.local";
            site.Post("/Home/LoginAndSignUp", ("Name", "Test"), ("mName", "Q"), ("lName", "User"), ("PhoneNo", Phone()), ("Email", email), ("Password", password),
                ("HouseNo", "12"), ("Locality", "Main Road"), ("City", "Pune"), ("District", "Pune"), ("PinCode", "411001"));
            // The sign-up reply is not checked; a failed registration surfaces here as a refused
            // login, and the exception carries the alert text.
            var answer = Site.Alert(site.Post("/Home/UserLogin", ("Email", email), ("Password", password)));
            if (answer != "Welcome to user zone") throw new Exception("customer login: " + answer);
            return (site, Pk("SELECT UID FROM Tbl_Registration WHERE Email=@v", email), email);
        }

        // Admin/Add_Distributor: e-mail, password (its contact number) and dist_pk.
        public static (string Email, string Password, int Pk) Distributor(Site admin)
        {
            var (email, phone) = (Site.Unique("dist") + "@test.local", Phone());
            admin.PostFiles("/Admin/Add_Distributor", new[] { ("nameOfDist", email), ("emailOfDist", email), ("contactNoofDist", phone), ("AddressofDist", "Pune") }, ("profile", "d.png", Site.Png()));
            return (email, phone, Pk("SELECT dist_pk FROM Tbl_Distributor WHERE emailOfDist=@v", email));
        }

        // Admin/Add_Delivery_Man: e-mail, password (his phone) and DeliveryManPk.
        public static (string Email, string Password, int Pk) DeliveryMan(Site admin)
        {
            var (email, phone) = (Site.Unique("del") + "@test.local", Phone());
            admin.PostFiles("/Admin/Add_Delivery_Man", new[] { ("DeliveryManPk", "0"), ("DeliveryManName", email), ("delEmail", email), ("DelPhone", phone), ("DelAddrs", "Pune") }, ("profile", "d.png", Site.Png()));
            return (email, phone, Pk("SELECT DeliveryManPk FROM Tbl_DeliveryManMaster WHERE delEmail=@v", email));
        }

        // Admin/AddSupplier: name, mobile and supplierpk.
        public static (string Name, string Mobile, int Pk) Supplier(Site admin)
        {
            var (name, mobile) = (Site.Unique("Sup"), Phone());
            admin.Post("/Admin/AddSupplier", ("suppliername", name), ("suppliermobile", mobile), ("supplieraddress", "Pune"), ("supplierremark", "test"));
            return (name, mobile, Pk("SELECT supplierpk FROM SupplierMaster WHERE suppliername=@v", name));
        }

        /// <summary>
        /// Turns the first column of the lookup into an int; Convert.ToInt32 maps a null result to
        /// 0 instead of throwing.
        /// </summary>
        static int Pk(string sql, string value) => Convert.ToInt32(Site.Scalar(sql, ("@v", value)));
    }
}
