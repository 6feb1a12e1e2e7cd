/*
 * Exercises the returns and complaints flow end to end over HTTP, each test starting from a
 * freshly delivered order built by ReturnsSteps.Delivered. Separate browsers act as customer, CRM
 * manager, inventory manager, delivery man and admin, and Site.Scalar reads keys such as complaint
 * numbers and OTPs straight from the database, or moves a date back. A complaint must be assigned
 * to the order's delivery man and released by inventory before the delivery man can complete it,
 * and the OTP stored on it is what closes it.
 */
using System.Text.RegularExpressions;
using Xunit;
using static CyveDex.Tests.ReturnsSteps;

namespace CyveDex.Tests
{
    public class ReturnsTests
    {
        /// <summary>
        /// Convert.ToString turns a SQL NULL (which Scalar returns as null) into an empty string,
        /// so asserts compare plain text such as "0" or "True".
        /// </summary>
        static string Q(string sql) => System.Convert.ToString(Site.Scalar(sql));
        /// <summary>
        /// JSON string answers arrive wrapped in quotes, so "\"Error\"" becomes Error before
        /// comparing.
        /// </summary>
        static string J(string json) => json.Trim('"');
        /// <summary>
        /// Lazily matches from a cell holding first up to the next closing row tag, so only that
        /// row's remaining cells are returned; empty when no such cell is on the page.
        /// </summary>
        static string Line(string page, object first) => Regex.Match(page, $"<td>{first}</td>[\\s\\S]*?</tr>").Value;
        /// <summary>
        /// The button and value pair names the submit button pressed (returnp or changep in these
        /// tests); why is sent in the Reasion field.
        /// </summary>
        static string Return(Order o, object p, string button, string value, string why) =>
            o.Customer.Post("/Home/ProductReturn", ("OrderId", o.No.ToString()), ("ProductId", p.ToString()), ("Reasion", why), (button, value));
        /// <summary>
        /// Stock is read from the table rather than a page, so a change in the delivered quantity
        /// can be checked exactly.
        /// </summary>
        static string Stock(int p) => Q("SELECT Quantity FROM Tbl_Product WHERE ProductPk=" + p);

        [Fact] // a new fault type is offered on the customer's complaint form
        public void CustomerAsksForAChangeAndRaisesAComplaint()
        {
            var crm = Site.Staff("CRM Manager");
            // A unique fault name means the complaint form can only show it if it was added here.
            var fault = Site.Unique("Fault");
            Assert.Equal("Record Added ...", J(crm.Get("/Admin_CRM/SaveFault?faultDes=" + fault)));
            Assert.Contains(fault, crm.Get("/Admin_CRM/Add_Fualt"));
            var o = Delivered();
            var page = "/Home/OrderComplain?OrderNo=" + o.No;
            Assert.Contains(page, o.Customer.Get("/Home/Orders?OrderNo=" + o.No));
            // A change request on the first product is answered with the 24-hour notice.
            Assert.Contains("returned in 24 hours", Return(o, o.Products[0], "changep", "Change Product", "wrong size"));
            Assert.Contains("<td>Change</td><td>Pending wrong size", o.Customer.Get(page));
            Assert.Contains("value=\"" + fault + "\"", o.Customer.Get(page));
            Assert.Equal("Complain Register Success !!!", CustomerComplaint(o, o.Products[0], fault));
            // The new complaint row shows the fault, the description "seal open" sent by
            // CustomerComplaint, the status Pending, two empty cells, and the OTP of the newest
            // complaint on that line.
            Assert.Contains(fault + " seal open</td><td>Pending</td><td></td><td></td><td>" + Otp(Complaint(o, o.Products[0])), o.Customer.Get(page));
        }

        [Fact]
        public void CustomerRequestsTheCodeTurnsDown()
        {
            var o = Delivered();
            // Product 0 is on no order, so the return is refused.
            Assert.Contains("Your request not accepted!", Return(o, 0, "returnp", "Retrun Product", "x"));
            // Without an orderPk the complaint cannot be tied to an order line.
            Assert.Equal("Something Error !!!", J(o.Customer.Post("/Home/SaveCommonComplain", ("fault", "x"), ("orderNo", o.No.ToString()), ("ReplaceQntt", "1"))));
            var other = AccountSteps.Customer().Site; // another customer reaches none of the order's lines
            // Client is used directly so that an error status does not throw; the page just must
            // not offer the other customer's line.
            Assert.DoesNotContain("value=\"" + o.Products[1] + "\"", other.Client.GetAsync("/Home/OrderComplain?OrderNo=" + o.No).Result.Content.ReadAsStringAsync().Result);
            Assert.DoesNotContain("OrderPk", other.Get($"/Home/EditBulkProduct?OrderNo={o.No}&blkPrd={o.Products[1]}&userFk={o.Uid}"));
            // The OrderPk is looked up through the owner's session, yet the same post from another
            // customer is refused.
            Assert.Equal("Something Error !!!", J(other.Post("/Home/SaveCommonComplain", ("fault", "x"), ("orderPk", OrderPk(o, o.Products[1])), ("ReplaceQntt", "1"), ("orderNo", o.No.ToString()))));
            Assert.Equal("Complain Register Success !!!", CustomerComplaint(o, o.Products[1], "x"));
            // A second complaint on the same order line is refused as a duplicate.
            Assert.Equal("Complain On this order Already exist  !!!", CustomerComplaint(o, o.Products[1], "x"));
            var c = Complaint(o, o.Products[1]).ToString();
            Assert.Equal("Something Error Please Try Again ....", J(o.Customer.Post("/Home/Close_Complain", ("compk", c), ("OTP", "1"))));
            // A browser with no session gets the login message.
            Assert.Equal("PLease Login First !!!", J(new Site().Post("/Home/SaveCommonComplain", ("compk", c))));
        }

        [Fact] // a return with its complaint assigned, released, delivered, completed by the admin, closed by the customer
        public void AdminCompletesAReturnOnceItsComplaintIsDelivered()
        {
            // Two units of the first product are ordered, so the return and its replacement
            // quantity can both be 2.
            var o = Delivered(quantity: 2);
            var admin = Site.Staff("Admin");
            var p = o.Products[0];
            Return(o, p, "returnp", "Retrun Product", "broken");
            CustomerComplaint(o, p, "x", 2);
            var pk = OrderPk(o, p);
            var complete = $"/Admin/CompleteReturnAndChangeProduct?OrderNo={o.No}&ProductPk={p}&UserId={o.Uid}&OrderPk={pk}";
            Assert.Contains(complete, admin.Get("/Admin/ReturnProductOrderList"));
            // The admin cannot complete the return before its complaint is delivered.
            Assert.Equal("Order Not Completes", Site.Alert(admin.Get(complete)));
            // Stock is captured here so the drop caused by delivering the replacement can be
            // measured afterwards.
            var stock = int.Parse(Stock(p));
            var c = Complaint(o, p);
            Assign(Site.Staff("CRM Manager"), o, c);
            Release(c);
            Assert.Equal("Order Completed...", Update(o, c, "Complete"));
            // Delivering the complaint takes its replacement quantity off stock; for example, 50
            // becomes 48.
            Assert.Equal((stock - 2).ToString(), Stock(p));
            Assert.Contains("<td>Return</td><td>Delivered</td>", Line(admin.Get("/Admin/ReturnProductOrderList"), o.No));
            var view = admin.Get($"/Admin/ViewReturnAndChangeProduct?OrderPk={pk}&OrderNo={o.No}");
            Assert.Contains("return Delivered", view);
            Assert.Contains("Total: 200", view); // 2 x 100
            // The bill's cell joins the complaint description "seal open" with the fault "x".
            Assert.Contains("<td>seal open x</td>", admin.Get($"/Admin/ReturntAndChangeBill?OrderNo={o.No}&OrderPk={pk}"));
            // An anonymous browser is sent to the login form instead of completing the return.
            Assert.Contains("name=\"Password\"", new Site().Get(complete));
            Assert.Equal("Order Completed", Site.Alert(admin.Get(complete)));
            // Once completed, the return no longer appears in the admin's list.
            Assert.DoesNotContain(complete, admin.Get("/Admin/ReturnProductOrderList"));
            Assert.Contains("Closed", o.Customer.Post("/Home/Close_Complain", ("compk", c.ToString()), ("OTP", Otp(c))));
        }

        [Fact] // with its error answers
        public void CrmRegistersAComplaintOnACompletedOrder()
        {
            var o = Delivered(complete: true);
            var crm = Site.Staff("CRM Manager");
            // q names a non-bulk order line; the lookups below share it.
            var q = $"userfk={o.Uid}&order=Non-Bulk+Order&orderNo={o.No}&prodFk={o.Products[1]}";
            Assert.Contains("\"UID\":" + o.Uid, crm.Get("/Admin_CRM/SearchUser?pk=" + o.Uid));
            Assert.Contains("{\"OrderNo\":" + o.No + "}", crm.Get("/Admin_CRM/FindOrderNoAccordingUser?pk=" + o.Uid));
            Assert.Contains("\"OrderNo\":" + o.No, crm.Get("/Admin_CRM/FinDRegisterComplains_OrderNO?" + q));
            Assert.Contains("\"ProductFk\":" + o.Products[0], crm.Get("/Admin_CRM/FinDRegisterComplains_Products?" + q));
            Assert.Contains("\"OrderQuantity\":1", crm.Get("/Admin_CRM/FinDRegisterComplains_Product_Detail?" + q));
            // pk and q are sent as well, so the missing session is the only reason for the
            // refusal.
            foreach (var a in new[] { "FinDRegisterComplains_OrderNO", "FinDRegisterComplains_Products", "FinDRegisterComplains_Product_Detail", "FindOrderNoAccordingUser", "Get_Complain_Record" })
                Assert.Equal("Please Login first !!!", J(new Site().Get($"/Admin_CRM/{a}?pk={o.Uid}&" + q)));
            Assert.Equal("Record Added ...", CrmComplaint(crm, o, o.Products[1]));
            // Both fault values are stored joined, each with a leading space, giving " Expired
            // Torn".
            Assert.Contains("\"Fault\":\" Expired Torn\",\"Description\":\"leak\"", crm.Get($"/Admin_CRM/Get_Complain_Record?prodFk={o.Products[1]}&userFk={o.Uid}"));
            // The admin's return list shows the order as Complete and its complaint as Pending.
            Assert.Contains("<td>Complete</td><td>Pending</td>", Line(Site.Staff("Admin").Get("/Admin/ReturnProductOrderList"), o.No));
            Assert.Equal("Error", J(crm.Get("/Admin_CRM/SearchUser")));
            Assert.Equal("Record Not Found !!!", J(crm.Get("/Admin_CRM/FinDRegisterComplains_OrderNO?order=Bulk+Order")));
            Assert.Equal("Please Login first !!!", CrmComplaint(new Site(), o, o.Products[0]));
        }

        [Fact] // assigned, released, delivered, closed with the OTP; the pending count
        public void CrmComplaintIsAssignedReleasedDeliveredAndClosed()
        {
            var o = Delivered(complete: true);
            var crm = Site.Staff("CRM Manager");
            CrmComplaint(crm, o, o.Products[0]);
            var c = Complaint(o, o.Products[0]);
            Assert.Contains("Pending", Row(crm.Get("/Admin_CRM/PendinComplaim_List"), c));
            Assert.Equal("Please Login first !!!", Assign(new Site(), o, c));
            Assert.Equal("Delivery Man Assigned Success ....", Assign(crm, o, c));
            Assert.Contains("Release stock", Line(Site.Staff("Inventory Manager").Get("/Inventory/ReturnProductComplain"), o.No));
            // Get is used directly here, so the answer keeps its surrounding quotes.
            Assert.Equal("\"Please Login First ...\"", new Site().Get("/Inventory/CompleteComplainFromInventory?orderNo=" + c));
            Assert.Equal("Order Completed From Inventory ...", Release(c));
            // After release, the complaint row shows Yes in its release column.
            Assert.Contains("<td>Yes</td>", Row(crm.Get("/Admin_CRM/All_Complain_List"), c));
            // Assign uses today's date, so the complaint is on the delivery man's list for today.
            Assert.Contains($"value=\"{c}\"", o.Man.Get("/DeliveryMaster/TodayDelvery"));
            Assert.Equal("Please Select  Complete Image ", Update(o, c, "Complete", photo: false));
            // A .txt file name is refused even though the bytes are the same PNG.
            Assert.Equal("Please Select  Complete Image ", Update(o, c, "Complete", file: "proof.txt"));
            Assert.Equal("Order Completed...", Update(o, c, "Complete"));
            Assert.Contains("Delivered", Row(crm.Get("/Admin_CRM/DeliverComplaim_List"), c));
            // Closing fails with a wrong OTP, and succeeds on the next line with the stored one.
            Assert.Equal("Something Error Please Try Again ....", J(crm.Get($"/Admin_CRM/Close_Complain?compk={c}&OTP=0")));
            Assert.Contains("Closed", crm.Get($"/Admin_CRM/Close_Complain?compk={c}&OTP={Otp(c)}"));
            Assert.Contains("Close", Row(crm.Get("/Admin_CRM/ClosedComplainList"), c));
            var dash = crm.Get("/Admin_CRM/DashBoard");
            // The dashboard's pending count must equal the number of complaint rows it lists.
            Assert.Equal(Regex.Match(dash, "id=\"pending\">(\\d+)<").Groups[1].Value, Regex.Matches(dash, "<tr id=\"c").Count.ToString());
        }

        [Fact] // with the 48-hour list
        public void ComplaintsRescheduledCancelledForwardedDeletedOrOverdue()
        {
            var o = Delivered(complete: true);
            var crm = Site.Staff("CRM Manager");
            CrmComplaint(crm, o, o.Products[0]);
            CrmComplaint(crm, o, o.Products[1]);
            int a = Complaint(o, o.Products[0]), b = Complaint(o, o.Products[1]);
            Assign(crm, o, a);
            // The placeholder status of the select box is rejected.
            Assert.Equal("Something Error Please Try Again..", Update(o, a, "Select Here**"));
            // Pending with tomorrow's date reschedules the complaint, which takes it off today's
            // list.
            Assert.Equal("Order Updated..", Update(o, a, "Pending", RetailSteps.Day(1)));
            Assert.DoesNotContain($"value=\"{a}\"", o.Man.Get("/DeliveryMaster/TodayDelvery"));
            Assert.Equal("Order Updated..", Update(o, a, "Cancelled"));
            Assert.Contains("Cancelled", Row(crm.Get("/Admin_CRM/All_Complain_List"), a));
            // Moving the complaint date back three days makes it old enough for the 48-hour list.
            Site.Scalar($"UPDATE Tbl_Register_Complain_Master SET ComplainDate = ComplainDate - INTERVAL 3 DAY WHERE Complain_Pk={b}");
            Assert.Contains("Pending", Row(crm.Get("/Admin_CRM/Pendingmore48Hour"), b));
            Assert.Contains("name=\"Password\"", new Site().Get("/Admin_CRM/ForwardDistributor?pk=" + b));
            Assert.Contains("name=\"Password\"", new Site().Get("/Admin_CRM/DeleteComplain?pk=" + b));
            Assert.Equal("Complain Forwarded ...", Site.Alert(crm.Get("/Admin_CRM/ForwardDistributor?pk=" + b)));
            Assert.Equal("True", Q($"SELECT IsForward FROM Tbl_Register_Complain_Master WHERE Complain_Pk={b}"));
            Assert.Equal("Complain Deleted!", Site.Alert(crm.Get("/Admin_CRM/DeleteComplain?pk=" + b)));
            Assert.Equal("", Row(crm.Get("/Admin_CRM/All_Complain_List"), b));
            // Without a pk the delete answers with an error alert.
            Assert.Equal("Something Error !!!", Site.Alert(crm.Get("/Admin_CRM/DeleteComplain")));
            Assert.Equal("Logout Successfully!", Site.Alert(crm.Get("/Admin_CRM/Logout")));
            // After logout the same browser's cookies no longer open the dashboard.
            Assert.Contains("name=\"Password\"", crm.Get("/Admin_CRM/DashBoard"));
        }

        [Fact] // bulk: the CRM's return row keys the bulk line; the replacement comes off the line once, on delivery
        public void BulkComplaintKeysItsLineAndTakesTheReplacementOffOnce()
        {
            // The order is not completed by the admin, so only the bulk order built below is
            // checked.
            var o = Delivered();
            var p = o.Products[0];
            o.Customer.Get($"/Home/SaveBulkOrder?prodFk={p}&orderQntt=5");
            o.Customer.Get("/Home/FinalBulkRecord");
            // The newest bulk invoice of this customer is the one just finalized; it holds a
            // single line.
            var bulk = Q($"SELECT MAX(BulkPk) FROM Tbl_BulkInvoiceMaster WHERE UserPk={o.Uid}");
            var line = Q($"SELECT BukProd_Pk FROM Tbl_BulkProductMaster WHERE bulkFk={bulk}");
            // The customer records 5 received, 2 remaining and 2 to replace with the fault Torn,
            // which registers the complaint that the next step reads.
            o.Customer.Post("/Home/BulkProduct_Update", ("BukProd_Pk", line), ("remailQntt", "2"), ("ReplaceQntt", "2"), ("recieveQntt", "5"), ("fault", "Torn"), ("desc", "bulk"));
            // From here on, Complaint, CrmComplaint and Update target the bulk invoice's order
            // number.
            o.No = int.Parse(Q($"SELECT OrderNo FROM Tbl_BulkInvoiceMaster WHERE BulkPk={bulk}"));
            var c = Complaint(o, p);
            Assert.Equal("Record Added ...", CrmComplaint(Site.Staff("CRM Manager"), o, p));
            // The CRM complaint must add return rows for this bulk line only.
            Assert.Equal("0", Q($"SELECT COUNT(*) FROM Tbl_ReturnBulkProductQuantity WHERE bulkFk={bulk} AND bulkProdFK<>{line}"));
            Assign(Site.Staff("CRM Manager"), o, c);
            Release(c);
            Assert.Contains("<td>2</td><td>2</td></tr>", o.Customer.Get("/Home/BulkOrder_Detail?bulk=" + bulk));
            Assert.Equal("Order Completed...", Update(o, c, "Complete"));
            // Delivery clears both quantities on the line, which were 2 and 2 before.
            Assert.Contains("<td>0</td><td>0</td></tr>", o.Customer.Get("/Home/BulkOrder_Detail?bulk=" + bulk));
        }
    }
}
