using System;
using System.Text.RegularExpressions;

namespace CyveDex.Tests
{
    // Returns and complaints made through the site's own pages, starting from a delivered retail order.
    public static class ReturnsSteps
    {
        public class Order
        {
            public Site Customer, Man;
            public int Uid, OrderNo, ManPk;
            public int[] Products;
        }

        // A new customer's order of two new products, assigned for today to a new delivery man, its stock released and delivered;
        // with complete: true the admin also completes it (Admin/CompleteOrder), as the CRM manager's complaint form needs.
        public static Order Delivered(bool complete = false)
        {
            var admin = Site.Staff("Admin");
            var (a, b) = RetailSteps.TwoProducts(admin);
            var c = AccountSteps.Customer();
            RetailSteps.Cart(c.Site, a.Pk);
            RetailSteps.Cart(c.Site, b.Pk);
            var no = RetailSteps.Checkout(c.Site).OrderNo;
            var man = RetailSteps.DeliveryMan(admin);
            RetailSteps.Assign(admin, no, man.Pk);
            RetailSteps.Release(no);
            RetailSteps.Deliver(man.Site, no, "Complete");
            if (complete) admin.Get("/Admin/CompleteOrder?CompleteOrderNo=" + no);
            return new Order { Customer = c.Site, Man = man.Site, Uid = c.Uid, OrderNo = no, ManPk = man.Pk, Products = new[] { a.Pk, b.Pk } };
        }

        // Admin_CRM/SaveFault: a new fault type's name.
        public static string Fault(Site crm)
        {
            var name = Site.Unique("Fault");
            crm.Get("/Admin_CRM/SaveFault?faultDes=" + name);
            return name;
        }

        // The order line's OrderPk, as the complaint form looks it up (Home/EditBulkProduct).
        public static string OrderPk(Order o, int product) =>
            Regex.Match(o.Customer.Get($"/Home/EditBulkProduct?OrderNo={o.OrderNo}&blkPrd={product}&userFk={o.Uid}"), "\"OrderPk\":(\\d+)").Groups[1].Value;

        // Home/SaveCommonComplain as the complaint form sends it: the JSON answer.
        public static string CustomerComplaint(Order o, int product, string fault, int qty = 1) =>
            o.Customer.Post("/Home/SaveCommonComplain", ("fault", fault), ("desc", "seal open"), ("orderPk", OrderPk(o, product)), ("ReplaceQntt", qty.ToString()), ("orderNo", o.OrderNo.ToString())).Trim('"');

        // The newest complaint on an order line, and its OTP (shown on the customer's page).
        public static int Complaint(Order o, int product) =>
            Convert.ToInt32(Site.Scalar("SELECT MAX(Complain_Pk) FROM Tbl_Register_Complain_Master WHERE ProOrderNO=@o AND prodfk=@p", ("@o", o.OrderNo), ("@p", product)));
        public static string Otp(int complaint) => (string)Site.Scalar("SELECT OtpOfOrder FROM Tbl_Register_Complain_Master WHERE Complain_Pk=@c", ("@c", complaint));

        // The CRM manager assigns the order's delivery man for today, inventory releases the stock, the man completes it with a photo: his alert.
        public static string ThroughDelivery(Site crm, Order o, int complaint)
        {
            crm.Get($"/Admin_CRM/AddDeliveryMan?comPk={complaint}&delPk={o.ManPk}&delDate={RetailSteps.Day(0)}");
            Site.Staff("Inventory Manager").Get("/Inventory/CompleteComplainFromInventory?orderNo=" + complaint);
            return Update(o, complaint, "Complete");
        }

        // DeliveryMaster/UpdateComplainStatus form: the alert.
        public static string Update(Order o, int complaint, string status, string deldate = "", bool photo = true) =>
            Site.Alert(o.Man.PostFiles("/DeliveryMaster/UpdateComplainStatus", new[] { ("orderNo", complaint.ToString()), ("status", status), ("remark", "note " + status), ("deldate", deldate) },
                photo ? new[] { ("Image", "proof.png", Site.Png()) } : new (string, string, byte[])[0]));

        // The row of a complaint table (the CRM pages mark it id="c<pk>"); empty when the page doesn't list it.
        public static string Row(string page, int complaint) => Regex.Match(page, "<tr id=\"c" + complaint + "\">[\\s\\S]*?</tr>").Value;
    }
}
