using System;
using System.Text.RegularExpressions;

namespace CyveDex.Tests
{
    // Returns and complaints made through the site's own pages, from a delivered retail order.
    public static class ReturnsSteps
    {
        /// <summary>
        /// No is writable because the bulk test points it at the bulk invoice's order. Products[0]
        /// is the product that gets the chosen quantity.
        /// </summary>
        public class Order { public Site Customer, Man; public int Uid, No, ManPk; public int[] Products; }

        // A new customer's order of two new products (quantity of the first), delivered today by a new delivery man; complete: the admin completes it too.
        public static Order Delivered(bool complete = false, int quantity = 1)
        {
            // The steps run in the same order as RetailSteps.Delivered: assign, release, deliver.
            var admin = Site.Staff("Admin");
            var (a, b) = RetailSteps.TwoProducts(admin);
            var c = AccountSteps.Customer();
            RetailSteps.Cart(c.Site, a.Pk, quantity: quantity);
            RetailSteps.Cart(c.Site, b.Pk);
            var no = RetailSteps.Checkout(c.Site).OrderNo;
            var man = RetailSteps.DeliveryMan(admin);
            RetailSteps.Assign(admin, no, man.Pk);
            RetailSteps.Release(no);
            RetailSteps.Deliver(man.Site, no, "Complete");
            // A completed order is what the CRM complaint tests start from.
            if (complete) admin.Get("/Admin/CompleteOrder?CompleteOrderNo=" + no);
            // Products[0] is a, ordered in `quantity`, and Products[1] is b, ordered once.
            return new Order { Customer = c.Site, Man = man.Site, Uid = c.Uid, No = no, ManPk = man.Pk, Products = new[] { a.Pk, b.Pk } };
        }

        // The order line's OrderPk, as the complaint form looks it up.
        public static string OrderPk(Order o, int product) =>
            Regex.Match(o.Customer.Get($"/Home/EditBulkProduct?OrderNo={o.No}&blkPrd={product}&userFk={o.Uid}"), "\"OrderPk\":(\\d+)").Groups[1].Value;

        // The customer's and the CRM manager's complaint forms: the JSON answer.
        public static string CustomerComplaint(Order o, int product, string fault, int qty = 1) =>
            o.Customer.Post("/Home/SaveCommonComplain", ("fault", fault), ("desc", "seal open"), ("orderPk", OrderPk(o, product)), ("ReplaceQntt", qty.ToString()), ("orderNo", o.No.ToString())).Trim('"');
        /// <summary>
        /// It sends two fault values, which the site stores joined as " Expired Torn". Trim strips
        /// the JSON string quotes.
        /// </summary>
        public static string CrmComplaint(Site crm, Order o, int product) =>
            crm.Get($"/Admin_CRM/SaveComplain?userfk={o.Uid}&orderNo={o.No}&prodFk={product}&fault=Expired&fault=Torn&dQntt=1&desc=leak&ordertype=Non-Bulk+Order").Trim('"');

        // The newest complaint on an order line, and its OTP.
        public static int Complaint(Order o, int product) =>
            Convert.ToInt32(Site.Scalar("SELECT MAX(Complain_Pk) FROM Tbl_Register_Complain_Master WHERE ProOrderNO=@o AND prodfk=@p", ("@o", o.No), ("@p", product)));
        /// <summary>
        /// The OTP the customer or the CRM needs to close the complaint.
        /// </summary>
        public static string Otp(int c) => (string)Site.Scalar("SELECT OtpOfOrder FROM Tbl_Register_Complain_Master WHERE Complain_Pk=" + c);

        // CRM assigns the order's delivery man for today; inventory releases the stock: the JSON answers.
        public static string Assign(Site crm, Order o, int c) => crm.Get($"/Admin_CRM/AddDeliveryMan?comPk={c}&delPk={o.ManPk}&delDate={RetailSteps.Day(0)}").Trim('"');
        /// <summary>
        /// The complaint's pk goes in the orderNo parameter.
        /// </summary>
        public static string Release(int c) => Site.Staff("Inventory Manager").Get("/Inventory/CompleteComplainFromInventory?orderNo=" + c).Trim('"');

        // The delivery man's complaint form (DeliveryMaster/UpdateComplainStatus): the alert.
        public static string Update(Order o, int c, string status, string deldate = "", bool photo = true, string file = "proof.png") =>
            Site.Alert(o.Man.PostFiles("/DeliveryMaster/UpdateComplainStatus", new[] { ("orderNo", c.ToString()), ("status", status), ("remark", "note"), ("deldate", deldate) },
                photo ? new[] { ("Image", file, Site.Png()) } : new (string, string, byte[])[0]));

        // A complaint's row on the CRM pages (id="c<pk>"); empty when not listed.
        public static string Row(string page, int c) => Regex.Match(page, "<tr id=\"c" + c + "\">[\\s\\S]*?</tr>").Value;
    }
}
