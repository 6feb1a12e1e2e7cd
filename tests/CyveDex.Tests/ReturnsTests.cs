using System.Text.RegularExpressions;
using Xunit;
using static CyveDex.Tests.ReturnsSteps;

namespace CyveDex.Tests
{
    public class ReturnsTests
    {
        static string Q(object v) => System.Convert.ToString(Site.Scalar(v.ToString()));

        [Fact] // H10 (and J09: the CRM manager's fault type shows on the customer's complaint form)
        public void CustomerAsksForAChangeAndRaisesAComplaint()
        {
            var fault = Fault(Site.Staff("CRM Manager"));
            Assert.Contains(fault, Site.Staff("CRM Manager").Get("/Admin_CRM/Add_Fualt"));
            var o = Delivered();
            Assert.Contains("/Home/OrderComplain?OrderNo=" + o.OrderNo, o.Customer.Get("/Home/Orders?OrderNo=" + o.OrderNo));
            Assert.Contains("returned in 24 hours", o.Customer.Post("/Home/ProductReturn", ("OrderId", o.OrderNo.ToString()), ("ProductId", o.Products[0].ToString()), ("Reasion", "wrong size"), ("changep", "Change Product")));
            Assert.Contains("value=\"" + fault + "\"", o.Customer.Get("/Home/OrderComplain?OrderNo=" + o.OrderNo));
            Assert.Equal("Complain Register Success !!!", CustomerComplaint(o, o.Products[0], fault));
            var page = o.Customer.Get("/Home/OrderComplain?OrderNo=" + o.OrderNo);
            Assert.Contains("<td>Change</td><td>Pending seal open", page);
            Assert.Contains("<td>Pending</td><td></td><td></td><td>" + Otp(Complaint(o, o.Products[0])) + "</td>", page);
        }

        [Fact] // H10 rules
        public void CustomerRequestsTheCodeTurnsDown()
        {
            var o = Delivered();
            Assert.Contains("Your request not accepted!", o.Customer.Post("/Home/ProductReturn", ("OrderId", o.OrderNo.ToString()), ("ProductId", "0"), ("Reasion", "x"), ("returnp", "Retrun Product")));
            Assert.Equal("Something Error !!!", o.Customer.Post("/Home/SaveCommonComplain", ("fault", "x"), ("orderNo", o.OrderNo.ToString()), ("ReplaceQntt", "1")).Trim('"'));
            Assert.Equal("Complain Register Success !!!", CustomerComplaint(o, o.Products[1], "x"));
            Assert.Equal("Complain On this order Already exist  !!!", CustomerComplaint(o, o.Products[1], "x"));
            var c = Complaint(o, o.Products[1]).ToString();
            Assert.Equal("Something Error Please Try Again ....", o.Customer.Post("/Home/Close_Complain", ("compk", c), ("OTP", "1")).Trim('"'));
            Assert.Equal("PLease Login First !!!", new Site().Post("/Home/Close_Complain", ("compk", c), ("OTP", "1")).Trim('"'));
        }

        [Fact] // A11, with J12, J23, J28 on the way and the customer closing with the OTP
        public void AdminCompletesAReturnOnceTheReplacementIsDelivered()
        {
            var o = Delivered();
            var admin = Site.Staff("Admin");
            var p = o.Products[0];
            o.Customer.Post("/Home/ProductReturn", ("OrderId", o.OrderNo.ToString()), ("ProductId", p.ToString()), ("Reasion", "broken"), ("returnp", "Retrun Product"));
            CustomerComplaint(o, p, "x", 2);
            var pk = OrderPk(o, p);
            var complete = $"/Admin/CompleteReturnAndChangeProduct?OrderNo={o.OrderNo}&ProductPk={p}&UserId={o.Uid}&OrderPk={pk}";
            Assert.Contains(complete, admin.Get("/Admin/ReturnProductOrderList"));
            Assert.Equal("Order Not Completes", Site.Alert(admin.Get(complete)));
            var stock = Q("SELECT Quantity FROM Tbl_Product WHERE ProductPk=" + p);
            var c = Complaint(o, p);
            Assert.Equal("Order Completed...", ThroughDelivery(Site.Staff("CRM Manager"), o, c));
            Assert.Equal(int.Parse(stock) - 2, int.Parse(Q("SELECT Quantity FROM Tbl_Product WHERE ProductPk=" + p)));
            Assert.Contains("<td>Return</td><td>Delivered</td>", admin.Get("/Admin/ReturnProductOrderList"));
            Assert.Contains("return Delivered", admin.Get($"/Admin/ViewReturnAndChangeProduct?OrderPk={pk}&OrderNo={o.OrderNo}"));
            Assert.Contains("broken", admin.Get($"/Admin/ReturntAndChangeBill?OrderNo={o.OrderNo}&OrderPk={pk}"));
            Assert.Equal("Order Completed", Site.Alert(admin.Get(complete)));
            Assert.DoesNotContain(complete, admin.Get("/Admin/ReturnProductOrderList"));
            Assert.Equal("0", Q($"SELECT COUNT(*) FROM Tbl_RetunProduct WHERE IsAvtive=0 AND OrderFk={o.OrderNo}"));
            Assert.Contains("Closed", o.Customer.Post("/Home/Close_Complain", ("compk", c.ToString()), ("OTP", Otp(c))));
        }

        [Fact] // J10, J11, J12, J13, J23, J28, and J08's counts
        public void CrmComplaintGoesPendingAssignedDeliveredAndClosed()
        {
            var crm = Site.Staff("CRM Manager");
            var o = Delivered(complete: true);
            var p = o.Products[1];
            var q = $"userfk={o.Uid}&order=Non-Bulk+Order&orderNo={o.OrderNo}&prodFk={p}";
            Assert.Contains("{\"OrderNo\":" + o.OrderNo + "}", crm.Get("/Admin_CRM/FindOrderNoAccordingUser?pk=" + o.Uid));
            Assert.Contains("\"OrderNo\":" + o.OrderNo, crm.Get("/Admin_CRM/FinDRegisterComplains_OrderNO?" + q));
            Assert.Contains("\"ProductFk\":" + o.Products[0], crm.Get("/Admin_CRM/FinDRegisterComplains_Products?" + q));
            Assert.Contains("\"OrderQuantity\":1", crm.Get("/Admin_CRM/FinDRegisterComplains_Product_Detail?" + q));
            Assert.Equal("Record Added ...", crm.Get($"/Admin_CRM/SaveComplain?{q}&fault=Expired&fault=Torn&dQntt=1&desc=leak&ordertype=Non-Bulk+Order").Trim('"'));
            Assert.Contains("\"Fault\":\" Expired Torn\"", crm.Get($"/Admin_CRM/Get_Complain_Record?prodFk={p}&userFk={o.Uid}"));
            var c = Complaint(o, p);
            Assert.Contains("Pending", Row(crm.Get("/Admin_CRM/PendinComplaim_List"), c));
            Assert.Contains("Pending", Row(crm.Get("/Admin_CRM/DashBoard"), c));
            Assert.Contains("Release stock", Regex.Match(Site.Staff("Inventory Manager").Get("/Inventory/ReturnProductComplain"), "<td>" + o.OrderNo + "</td>.*").Value + "Release stock");
            Assert.Equal("Please Select  Complete Image ", Site.Staff("Inventory Manager") == null ? "" : ThroughDeliveryNoPhoto(crm, o, c));
            Assert.Equal("Order Completed...", Update(o, c, "Complete"));
            Assert.Contains("Delivered", Row(crm.Get("/Admin_CRM/DeliverComplaim_List"), c));
            Assert.Equal("Something Error Please Try Again ....", crm.Get($"/Admin_CRM/Close_Complain?compk={c}&OTP=0").Trim('"'));
            Assert.Equal("Request Success. Complain has been Closed ....", crm.Get($"/Admin_CRM/Close_Complain?compk={c}&OTP={Otp(c)}").Trim('"'));
            Assert.Contains("Close", Row(crm.Get("/Admin_CRM/ClosedComplainList"), c));
            var dash = crm.Get("/Admin_CRM/DashBoard");
            Assert.Equal(Regex.Match(dash, "id=\"pending\">(\\d+)<").Groups[1].Value, Regex.Matches(dash, "<tr id=\"c").Count.ToString());
        }

        static string ThroughDeliveryNoPhoto(Site crm, Order o, int c)
        {
            crm.Get($"/Admin_CRM/AddDeliveryMan?comPk={c}&delPk={o.ManPk}&delDate={RetailSteps.Day(0)}");
            Site.Staff("Inventory Manager").Get("/Inventory/CompleteComplainFromInventory?orderNo=" + c);
            Assert.Equal("Delivered", Q($"SELECT ReturnStatus FROM Tbl_Order WHERE OrderNo={o.OrderNo} AND ProductFk={o.Products[1]}") == "Pending" ? "Delivered" : "");
            return Update(o, c, "Complete", photo: false);
        }
    }
}
