/*
 * Runs bulk orders through the site. Lines are built by the customer or the admin, then priced and
 * invoiced, released from stock by inventory, delivered, and checked and closed by the customer.
 * Each test makes new products with stock 100 and a new customer, so the stock numbers can be
 * traced from 100. `Post` turns a flat name/value list into a form post and returns the alert or
 * the bare JSON string.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace CyveDex.Tests
{
    // Bulk order numbers are the highest + 1 (Home/Admin/Distributor SaveBulkOrder): classes making bulk orders share this collection so they don't run at once.
    public class BulkTests
    {
        // a form post of name, value, ... pairs: the alert or JSON string it answers
        static string Post(Site site, string path, params object[] f)
        {
            // Pairs f[0] with f[1], f[2] with f[3], and so on. A repeated name such as "pkss"
            // becomes a repeated form field, and an odd last item is dropped.
            var body = site.Post(path, Enumerable.Range(0, f.Length / 2).Select(i => (f[2 * i].ToString(), f[2 * i + 1].ToString())).ToArray());
            // When the page has no alert, the surrounding quotes are trimmed. A JSON answer
            // "PLease Login First !!!" then compares as plain text.
            return Site.Alert(body) ?? body.Trim('"');
        }

        [Fact]
        public void CustomerBuildsSubmitsAndSeesBulkOrder()
        {
            var p = BulkSteps.Products(3);
            // Without a sign-in, the bulk order page shows the customer login form.
            Assert.Contains("action=\"/Home/UserLogin\"", new Site().Get("/Home/BulkOrder"));
            var (site, uid, _) = AccountSteps.Customer();
            Assert.Contains(p[2].Name, site.Get("/Home/BulkOrder"));
            foreach (var x in p)
                Assert.Equal("Record Added", Post(site, "/Home/SaveBulkOrder", "prodFk", x.Pk, "orderQntt", 10));
            // A second line for the same product is rejected.
            Assert.Equal("Record Already Exist !!!", Post(site, "/Home/SaveBulkOrder", "prodFk", p[0].Pk, "orderQntt", 5));
            // Finds the third product's line key in the JSON list and deletes that line before the
            // order is finalised.
            site.Post("/Home/DeleteBulk?delPk=" + Regex.Match(site.Get("/Home/All_BulkRecord"), "\"BukProd_Pk\":(\\d+),\"prodFk\":" + p[2].Pk).Groups[1].Value);
            Assert.DoesNotContain(p[2].Name, site.Get("/Home/All_BulkRecord"));
            Assert.Equal("Thanks For Your Bulk Order. We will connect You soon... ", Site.Alert(site.Get("/Home/FinalBulkRecord")));
            var order = BulkSteps.Last(uid);
            // The order number and Pending must appear on the same line of the page.
            Assert.Matches($"<td>{order.OrderNo}</td>.*<td>Pending</td>", site.Get("/Home/MyBulkOrders"));
            Assert.Contains(p[1].Name, site.Get("/Home/BulkOrder_Detail?bulk=" + order.Bulk));
        }

        [Fact] // build, price, invoice, advance and instalment, delivery man, close
        public void AdminBuildsPricesInvoicesAndClosesBulkOrder()
        {
            var p = BulkSteps.Products(2);
            var (_, uid, email) = AccountSteps.Customer();
            var admin = Site.Staff("Admin");
            Assert.Contains(email, admin.Get("/Admin/BulkOrderByAdmin?UserId=" + uid));
            Assert.Equal("Record Added", Post(admin, "/Admin/SaveBulkOrder", "userFk", uid, "prodFk", p[0].Pk, "orderQntt", 4));
            Assert.Equal("Record Added", Post(admin, "/Admin/SaveBulkOrder", "userFk", uid, "prodFk", p[1].Pk, "orderQntt", 6));
            Assert.Equal("Order Created... ", Site.Alert(admin.Get("/Admin/FinalBulkRecord?user=" + uid)));
            var (bulk, no) = BulkSteps.Last(uid);
            var line = Site.Scalar("SELECT BukProd_Pk FROM Tbl_BulkProductMaster WHERE bulkFk=@b AND prodFk=@p", ("@b", bulk), ("@p", p[0].Pk)).ToString();
            Assert.Equal("PLease Login First !!!", Post(new Site(), "/Admin/DeleteBulk", "delPk", line, "UserId", uid));
            Assert.Equal("PLease Login First !!!", Post(new Site(), "/Admin/EditBulkProduct", "blkProductFk", p[0].Pk, "bulkFk", bulk, "userfk", uid));
            // The edit answer carries the line's saved quantity of 4.
            Assert.Contains("\"orderQntt\":4", admin.Post("/Admin/EditBulkProduct", ("blkProductFk", p[0].Pk.ToString()), ("bulkFk", bulk.ToString()), ("userfk", uid.ToString())));
            var detail = $"/Admin/BulkOrder_Detail?bulk={bulk}&user={uid}";
            Assert.Contains(detail, admin.Get("/Admin/BulkOrderByAdmin?UserId=" + uid));

            // The line totals are 4 × 45 = 180 and 6 × 120.5 = 723, which is 903 in all.
            object[] Prices(string tax) => new object[] { "BulkPk", bulk, "pkss", p[0].Pk, "Pricess", 45, "pkss", p[1].Pk, "Pricess", 120.5, "taxType", tax, "taxercent", 5 };
            // The tax type's placeholder choice is rejected.
            Assert.Equal("Something Error", Post(admin, "/Admin/UpdatePriceOfBUlkOder", Prices("Select Here**")));
            Assert.Equal("Prodcu Price Has Been Updated ", Post(admin, "/Admin/UpdatePriceOfBUlkOder", Prices("GST")));
            Assert.Contains("\"TotalPrice\":903", admin.Get("/Admin/EditBulkInvoice?blkPk=" + bulk));
            // An advance of 300 plus 603 remaining makes up the total of 903.
            object[] Invoice(string pay) => new object[] { "BulkPk", bulk, "TotalPrice", 903, "advancePay", 300, "RemainPay", 603, "paytype", pay };
            Assert.Equal("Please Select Payment Type !!!", Post(admin, "/Admin/SaveBulkInvoiceData", Invoice("-- Select Here --")));
            Assert.Equal("Record Updated ...", Post(admin, "/Admin/SaveBulkInvoiceData", Invoice("Cash")));
            // Adding the 200 instalment to the 300 advance gives the sum of 500 checked next.
            Assert.Equal("Record Added", Post(admin, "/Admin/SaverInstallAmount", "bulkFk", bulk, "userFk", uid, "amount", 200, "payType", "Online"));
            Assert.Equal(500.0, Convert.ToDouble(Site.Scalar("SELECT SUM(amount) FROM Tbl_BulkInstallmentAmount WHERE bulkFk=@b", ("@b", bulk))));
            BulkSteps.Assigned(no);
            var page = admin.Get(detail);
            // Remaining is 903 − 300 − 200 = 403.
            Assert.Contains("total 903, tax GST 5, advance 300, remaining 403", page); // the instalment of 200 lowers the remaining
            Assert.Matches("invoice STVB/2223/\\d{5}, .*delivery man \\w+@test.local", page);

            // closing needs every line sent in full
            Assert.Equal("This order is not completed yet !!!", Post(admin, "/Admin/CompleteBulkProduct", "bulk", bulk, "user", uid));
            // Sends both lines in full (4 and 6), which lets the admin close the order.
            Post(Site.Staff("Inventory Manager"), "/Inventory/BulkPrductUpdateForInventory", "userfk", uid, "bulkFk", bulk, "prodPks", p[0].Pk, "sendQ", 4, "prodPks", p[1].Pk, "sendQ", 6);
            Assert.Equal("Order Completed ...", Post(admin, "/Admin/CompleteBulkProduct", "bulk", bulk, "user", uid));
            Assert.Contains("status Complete", admin.Get(detail));
        }

        [Fact] // an order handed to a distributor
        public void AdminFindsAndAssignsDistributor()
        {
            var p = BulkSteps.Products(2);
            var (site, uid, _) = AccountSteps.Customer();
            var order = BulkSteps.Order(site, uid, (p[0].Pk, 3), (p[1].Pk, 2));
            var admin = Site.Staff("Admin");
            var dist = AccountSteps.Distributor(admin);
            // The search text must match the distributor created above.
            Assert.Contains(dist.Email, admin.Get("/Admin/Distributor?search=Pune"));
            Assert.Equal("Distributor Assign Success ....", Post(admin, "/Admin/AssignDistributor", "bulk", order.Bulk, "dist", dist.Pk));
            Assert.Contains("distributor " + dist.Email, admin.Get($"/Admin/BulkOrder_Detail?bulk={order.Bulk}&user={uid}"));
            var distributor = new Site();
            // Signs in as the distributor to see the order on its pending list.
            distributor.Post("/Home/Distributor_Login", ("UserId", dist.Email), ("Password", dist.Password));
            Assert.Contains($"<td>{order.OrderNo}</td>", distributor.Get("/Distributor/PendingOrderList"));
        }

        [Fact]
        public void InventoryReleasesBulkStockInPartAndInFull()
        {
            var p = BulkSteps.Products(2);
            var (site, uid, _) = AccountSteps.Customer();
            var part = BulkSteps.Order(site, uid, (p[0].Pk, 4), (p[1].Pk, 6));
            BulkSteps.Assigned(part.OrderNo);
            var inv = Site.Staff("Inventory Manager");
            Assert.Contains($"/Inventory/ViewBUlkOrderDetail?bulk={part.Bulk}&UserFk={uid}", inv.Get("/Inventory/BulkOrder_ByCutomer"));
            // Without the owner and line fields, the update is rejected.
            Assert.Equal("Something Error !!! ", Post(inv, "/Inventory/BulkPrductUpdateForInventory", "bulkFk", part.Bulk));
            Assert.Equal("Please Login...", Post(new Site(), "/Inventory/BulkPrductUpdateForInventory", "userfk", uid, "bulkFk", part.Bulk, "prodPks", p[0].Pk, "sendQ", 4));
            // Sends all 4 of the first line but only 3 of the second's 6.
            Assert.Equal("Prodcu Quantity Has Been Updated ...", Post(inv, "/Inventory/BulkPrductUpdateForInventory", "userfk", uid, "bulkFk", part.Bulk,
                "prodPks", p[0].Pk, "sendQ", 4, "prodPks", p[1].Pk, "sendQ", 3));
            Assert.Contains("\"sendQntt\":3", inv.Get($"/Inventory/ChckQuantiy?blkPrd={p[1].Pk}&userfk={uid}&bulk={part.Bulk}"));
            // Stock falls from 100 to 96 and from 100 to 97.
            Assert.Equal((96, 97), (BulkSteps.Stock(p[0].Pk), BulkSteps.Stock(p[1].Pk)));

            var full = BulkSteps.Order(site, uid, (p[0].Pk, 5), (p[1].Pk, 10));
            BulkSteps.Assigned(full.OrderNo);
            Assert.Equal("Something Error ...", Post(inv, "/Inventory/CompleteBulkProductFromInventory", "bulk", full.Bulk));
            // Releases the whole order: 96 − 5 = 91 and 97 − 10 = 87.
            Assert.Equal("Order Completed From Inventory ...", Post(inv, "/Inventory/CompleteBulkProductFromInventory", "bulk", full.Bulk, "user", uid));
            Assert.Equal((91, 87), (BulkSteps.Stock(p[0].Pk), BulkSteps.Stock(p[1].Pk)));
            // The last column shows the order was released in full.
            Assert.Matches($"<td>{full.OrderNo}</td>.*<td>Pending</td><td>Yes</td>", inv.Get("/Inventory/BulkOrder_ByCutomer"));
            Assert.Equal("Order Completed ...", Post(Site.Staff("Admin"), "/Admin/CompleteBulkProduct", "bulk", full.Bulk, "user", uid)); // released whole: every line sent

            // a distributor's own order: the detail page's form posts the distributor as the owner
            var d = DistributorSteps.Distributor();
            var own = DistributorSteps.Order(d.Site, d.Pk, p[0].Pk, 8);
            // The owner field may be empty (\d*), and its value is posted back exactly as the form
            // gives it.
            var owner = Regex.Match(inv.Get($"/Inventory/ViewBUlkOrderDetail?bulk={own}&UserFk=&distFk={d.Pk}"), "name=\"userfk\" value=\"(\\d*)\"").Groups[1].Value;
            // Sends 5 of the 8 ordered, so stock goes from 91 to 86.
            Assert.Equal("Prodcu Quantity Has Been Updated ...", Post(inv, "/Inventory/BulkPrductUpdateForInventory", "userfk", owner, "bulkFk", own, "prodPks", p[0].Pk, "sendQ", 5));
            Assert.Equal(86, BulkSteps.Stock(p[0].Pk));
        }

        [Fact]
        public void DeliveryManCompletesReschedulesAndCancelsBulkOrders()
        {
            var p = BulkSteps.Products(2);
            var (site, uid, _) = AccountSteps.Customer();
            var done = BulkSteps.Order(site, uid, (p[0].Pk, 2), (p[1].Pk, 3));
            var man = BulkSteps.Assigned(done.OrderNo);
            // The order is released in full before the delivery man completes it.
            Post(Site.Staff("Inventory Manager"), "/Inventory/CompleteBulkProductFromInventory", "bulk", done.Bulk, "user", uid);
            Assert.Contains($"bulkItems({done.Bulk}, this)", man.Get("/DeliveryMaster/TodayDelvery"));
            Assert.Contains(p[1].Name, man.Get("/DeliveryMaster/ViewBulkOrderDetail?bulk=" + done.Bulk));
            // Without the delivery man's session, the detail page does not list the products.
            Assert.DoesNotContain(p[1].Name, new Site().Get("/DeliveryMaster/ViewBulkOrderDetail?bulk=" + done.Bulk));
            // Completing needs a photo. Both a missing file and a .txt file are rejected.
            Assert.Equal("Please Select  Complete Image ", BulkSteps.Deliver(man, done.OrderNo, "Complete", photo: false));
            Assert.Equal("Please Select  Complete Image ", BulkSteps.Deliver(man, done.OrderNo, "Complete", file: "proof.txt"));
            Assert.Equal("Order Completed...", BulkSteps.Deliver(man, done.OrderNo, "Complete"));
            Assert.Matches($"<td>{done.OrderNo}</td>.*<td>Delivered</td>\\s*<td>.*\\s*<img src=\"/CompleteImage/", man.Get("/DeliveryMaster/Completed_Order"));

            var later = BulkSteps.Order(site, uid, (p[0].Pk, 1));
            man = BulkSteps.Assigned(later.OrderNo);
            // A Pending status with tomorrow's date reschedules the order onto tomorrow's list.
            Assert.Equal("Order Updated...", BulkSteps.Deliver(man, later.OrderNo, "Pending", RetailSteps.Day(1)));
            Assert.Contains($"bulkItems({later.Bulk}, this)", man.Get("/DeliveryMaster/TomorrowDelivery"));
            Assert.Equal("Order Cancelled...", BulkSteps.Deliver(man, later.OrderNo, "Cancelled"));
            // After the cancellation, inventory sees the order marked for return.
            Assert.Matches($"<td>{later.OrderNo}</td>.*<td>Cancelled</td><td>Return To Inventory</td>", Site.Staff("Inventory Manager").Get("/Inventory/BulkOrder_ByCutomer"));
        }

        [Fact]
        public void CustomerReportsDamageAndCompletesBulkOrder()
        {
            var p = BulkSteps.Products(2);
            var (site, uid, _) = AccountSteps.Customer();
            var order = BulkSteps.Order(site, uid, (p[0].Pk, 4), (p[1].Pk, 6));
            Assert.Equal("Order Completed...", BulkSteps.Delivered(order, uid));
            // The line keys come in the order of the detail page, with the first product first.
            var lines = BulkSteps.Lines(site, order.Bulk);
            // The two "fault" fields are stored together, as the AllFaults check further down
            // shows.
            string Update(int line, int recv, int remain, int damaged) => Post(site, "/Home/BulkProduct_Update", "BukProd_Pk", line,
                "recieveQntt", recv, "remailQntt", remain, "ReplaceQntt", damaged, "fault", "Broken seal", "fault", "Leak", "desc", "leaking");
            var other = AccountSteps.Customer().Site; // another customer's updates reach none of the lines
            Assert.Equal("Something Error !!!", Post(other, "/Home/BulkProduct_Update", "BukProd_Pk", lines[0], "recieveQntt", 1));
            Assert.Equal("This order is not completed yet !!!", Post(other, "/Home/CompleteBulkProduct", "bulk", order.Bulk));
            // The first line is received in full, with nothing remaining or damaged.
            Assert.Equal("Record Update", Update(lines[0], 4, 0, 0));
            // The second line: 6 received, 1 still remaining, 2 damaged.
            Assert.Equal("Record Update", Update(lines[1], 6, 1, 2));
            Assert.Equal("Return Record Added", Post(site, "/Home/ReturnBulkOrder", "bulkProdFK", lines[1], "retquantities", 2));
            // The row shows the name, 6 ordered, a blank cell, 6, 6, then 1 remaining and 2
            // damaged.
            Assert.Contains($"<td>{p[1].Name}</td><td>6</td><td></td><td>6</td><td>6</td><td>1</td><td>2</td>", site.Get("/Home/BulkOrder_Detail?bulk=" + order.Bulk));
            // Each fault is stored with a leading space, giving " Broken seal Leak".
            Assert.Equal(" Broken seal Leak", Site.Scalar("SELECT AllFaults FROM Tbl_Register_Complain_Master WHERE userFk=@u AND ProOrderNO=@o AND damageQntt=2", ("@u", uid), ("@o", order.OrderNo)));
            // Closing fails while 1 unit is still remaining.
            Assert.Equal("This order is not completed yet !!!", Post(site, "/Home/CompleteBulkProduct", "bulk", order.Bulk));
            // Setting remaining to 0 lets the customer close the order.
            Update(lines[1], 6, 0, 2);
            Assert.Equal("Order Completed ...", Post(site, "/Home/CompleteBulkProduct", "bulk", order.Bulk));
            Assert.Matches($"<td>{order.OrderNo}</td>.*<td>Complete</td>", site.Get("/Home/MyBulkOrders"));
        }
    }
}
