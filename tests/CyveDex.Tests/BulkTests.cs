using System;
using System.Text.RegularExpressions;
using Xunit;

namespace CyveDex.Tests
{
    public class BulkTests
    {
        static string J(string json) => json.Trim('"');

        [Fact] // H11
        public void CustomerBuildsSubmitsAndSeesBulkOrder()
        {
            var p = BulkSteps.Products(3);
            var (site, uid, _) = AccountSteps.Customer();
            Assert.Contains(p[2].Name, site.Get("/Home/BulkOrder"));
            foreach (var x in p)
                Assert.Equal("Record Added", J(site.Post("/Home/SaveBulkOrder", ("prodFk", x.Pk.ToString()), ("orderQntt", "10"))));
            Assert.Equal("Record Already Exist !!!", J(site.Post("/Home/SaveBulkOrder", ("prodFk", p[0].Pk.ToString()), ("orderQntt", "5"))));
            var line = Regex.Match(site.Get("/Home/All_BulkRecord"), "\"BukProd_Pk\":(\\d+),\"prodFk\":" + p[2].Pk).Groups[1].Value;
            site.Post("/Home/DeleteBulk?delPk=" + line);
            var cart = site.Get("/Home/All_BulkRecord");
            Assert.Contains(p[1].Name, cart);
            Assert.DoesNotContain(p[2].Name, cart);
            Assert.Equal("Thanks For Your Bulk Order. We will connect You soon... ", Site.Alert(site.Get("/Home/FinalBulkRecord")));
            Assert.Equal("true", site.Get("/Home/All_BulkRecord"));
            var order = BulkSteps.Last(uid);
            Assert.Matches($"<td>{order.OrderNo}</td>.*<td>Pending</td>", site.Get("/Home/MyBulkOrders"));
            var detail = site.Get("/Home/BulkOrder_Detail?bulk=" + order.Bulk);
            Assert.Contains(p[0].Name, detail);
            Assert.DoesNotContain(p[2].Name, detail);
        }

        [Fact] // A10: build, price, invoice, advance and instalment, delivery man, close
        public void AdminBuildsPricesInvoicesAndClosesBulkOrder()
        {
            var p = BulkSteps.Products(2);
            var (_, uid, email) = AccountSteps.Customer();
            var admin = Site.Staff("Admin");
            Assert.Contains(email, admin.Get("/Admin/BulkOrderByAdmin?UserId=" + uid));
            Assert.Equal("Record Added", J(admin.Post("/Admin/SaveBulkOrder", ("userFk", uid.ToString()), ("prodFk", p[0].Pk.ToString()), ("orderQntt", "4"))));
            Assert.Equal("Record Added", J(admin.Post("/Admin/SaveBulkOrder", ("userFk", uid.ToString()), ("prodFk", p[1].Pk.ToString()), ("orderQntt", "6"))));
            Assert.Contains(p[1].Name, admin.Get("/Admin/All_BulkRecord?UserId=" + uid));
            Assert.Equal("Order Created... ", Site.Alert(admin.Get("/Admin/FinalBulkRecord?user=" + uid)));
            var (bulk, no) = BulkSteps.Last(uid);
            var detailUrl = $"/Admin/BulkOrder_Detail?bulk={bulk}&user={uid}";
            Assert.Contains(detailUrl.Replace("&", "&amp;"), admin.Get("/Admin/BulkOrderByAdmin?UserId=" + uid).Replace("&amp;", "&").Replace("&", "&amp;"));

            (string, string)[] Prices(string tax) => new[] { ("BulkPk", bulk.ToString()), ("pkss", p[0].Pk.ToString()), ("Pricess", "45"), ("pkss", p[1].Pk.ToString()), ("Pricess", "120.5"), ("taxType", tax), ("taxercent", "5") };
            Assert.Equal("Something Error", Site.Alert(admin.Post("/Admin/UpdatePriceOfBUlkOder", Prices("Select Here**"))));
            Assert.Equal("Prodcu Price Has Been Updated ", Site.Alert(admin.Post("/Admin/UpdatePriceOfBUlkOder", Prices("GST"))));
            Assert.Contains("\"TotalPrice\":903", admin.Get("/Admin/EditBulkInvoice?blkPk=" + bulk));

            (string, string)[] Invoice(string pay) => new[] { ("BulkPk", bulk.ToString()), ("TotalPrice", "903"), ("advancePay", "300"), ("RemainPay", "603"), ("paytype", pay) };
            Assert.Equal("Please Select Payment Type !!!", Site.Alert(admin.Post("/Admin/SaveBulkInvoiceData", Invoice("-- Select Here --"))));
            Assert.Equal("Record Updated ...", Site.Alert(admin.Post("/Admin/SaveBulkInvoiceData", Invoice("Cash"))));
            Assert.Equal("Record Added", J(admin.Post("/Admin/SaverInstallAmount", ("bulkFk", bulk.ToString()), ("userFk", uid.ToString()), ("amount", "200"), ("payType", "Online"))));
            Assert.Equal(500.0, Convert.ToDouble(Site.Scalar("SELECT SUM(amount) FROM Tbl_BulkInstallmentAmount WHERE bulkFk=@b", ("@b", bulk))));

            BulkSteps.Assigned(no);
            var detail = admin.Get(detailUrl);
            Assert.Contains("total 903, tax GST 5, advance 300, remaining 603", detail);
            Assert.Matches("invoice STVB/2223/\\d{5}", detail);
            Assert.Contains("@test.local", Regex.Match(detail, "delivery man [^,]*").Value);

            // closing needs every line sent in full
            Assert.Equal("This order is not completed yet !!!", J(admin.Post("/Admin/CompleteBulkProduct", ("bulk", bulk.ToString()), ("user", uid.ToString()))));
            Site.Staff("Inventory Manager").Post("/Inventory/BulkPrductUpdateForInventory", ("userfk", uid.ToString()), ("bulkFk", bulk.ToString()),
                ("prodPks", p[0].Pk.ToString()), ("sendQ", "4"), ("prodPks", p[1].Pk.ToString()), ("sendQ", "6"));
            Assert.Equal("Order Completed ...", J(admin.Post("/Admin/CompleteBulkProduct", ("bulk", bulk.ToString()), ("user", uid.ToString()))));
            Assert.Contains("status Complete", admin.Get(detailUrl));
        }

        [Fact] // A10: an order handed to a distributor
        public void AdminFindsAndAssignsDistributor()
        {
            var p = BulkSteps.Products(2);
            var (site, uid, _) = AccountSteps.Customer();
            var order = BulkSteps.Order(site, uid, (p[0].Pk, 3), (p[1].Pk, 2));
            var admin = Site.Staff("Admin");
            var dist = AccountSteps.Distributor(admin);
            Assert.Contains(dist.Email, admin.Get("/Admin/Distributor?search=Pune"));
            Assert.Equal("Distributor Assign Success ....", J(admin.Post("/Admin/AssignDistributor", ("bulk", order.Bulk.ToString()), ("dist", dist.Pk.ToString()))));
            Assert.Contains("distributor " + dist.Email, admin.Get($"/Admin/BulkOrder_Detail?bulk={order.Bulk}&user={uid}"));
            var distributor = new Site();
            distributor.Post("/Home/Distributor_Login", ("UserId", dist.Email), ("Password", dist.Password));
            Assert.Contains($"<td>{order.OrderNo}</td>", distributor.Get("/Distributor/PendingOrderList"));
        }

        [Fact] // J22
        public void InventoryReleasesBulkStockInPartAndInFull()
        {
            var p = BulkSteps.Products(2);
            var (site, uid, _) = AccountSteps.Customer();
            var part = BulkSteps.Order(site, uid, (p[0].Pk, 4), (p[1].Pk, 6));
            BulkSteps.Assigned(part.OrderNo);
            var inv = Site.Staff("Inventory Manager");
            Assert.Contains($"/Inventory/ViewBUlkOrderDetail?bulk={part.Bulk}&amp;UserFk={uid}", inv.Get("/Inventory/BulkOrder_ByCutomer"));
            Assert.Contains(p[1].Name, inv.Get($"/Inventory/ViewBUlkOrderDetail?bulk={part.Bulk}&UserFk={uid}"));
            Assert.Equal("Something Error !!! ", Site.Alert(inv.Post("/Inventory/BulkPrductUpdateForInventory", ("bulkFk", part.Bulk.ToString()))));
            Assert.Equal("Prodcu Quantity Has Been Updated ...", Site.Alert(inv.Post("/Inventory/BulkPrductUpdateForInventory", ("userfk", uid.ToString()), ("bulkFk", part.Bulk.ToString()),
                ("prodPks", p[0].Pk.ToString()), ("sendQ", "4"), ("prodPks", p[1].Pk.ToString()), ("sendQ", "3"))));
            Assert.Contains("\"sendQntt\":3", inv.Get($"/Inventory/ChckQuantiy?blkPrd={p[1].Pk}&userfk={uid}&bulk={part.Bulk}"));
            Assert.Equal((96, 97), (BulkSteps.Stock(p[0].Pk), BulkSteps.Stock(p[1].Pk)));

            var full = BulkSteps.Order(site, uid, (p[0].Pk, 5), (p[1].Pk, 10));
            BulkSteps.Assigned(full.OrderNo);
            Assert.Equal("Order Completed From Inventory ...", J(inv.Post("/Inventory/CompleteBulkProductFromInventory", ("bulk", full.Bulk.ToString()), ("user", uid.ToString()))));
            Assert.Equal((91, 87), (BulkSteps.Stock(p[0].Pk), BulkSteps.Stock(p[1].Pk)));
            Assert.Matches($"<td>{full.OrderNo}</td>.*<td>Pending</td><td>Yes</td>", inv.Get("/Inventory/BulkOrder_ByCutomer"));
            Assert.Equal("Something Error ...", J(inv.Post("/Inventory/CompleteBulkProductFromInventory", ("bulk", full.Bulk.ToString()))));
        }

        [Fact] // J27
        public void DeliveryManCompletesReschedulesAndCancelsBulkOrders()
        {
            var p = BulkSteps.Products(2);
            var (site, uid, _) = AccountSteps.Customer();
            var done = BulkSteps.Order(site, uid, (p[0].Pk, 2), (p[1].Pk, 3));
            var man = BulkSteps.Assigned(done.OrderNo);
            Site.Staff("Inventory Manager").Post("/Inventory/CompleteBulkProductFromInventory", ("bulk", done.Bulk.ToString()), ("user", uid.ToString()));
            Assert.Contains($"bulkItems({done.Bulk}, this)", man.Get("/DeliveryMaster/TodayDelvery"));
            Assert.Contains(p[1].Name, man.Get("/DeliveryMaster/ViewBulkOrderDetail?bulk=" + done.Bulk));
            Assert.Equal("Something Error !!!", BulkSteps.Deliver(man, done.OrderNo, "Select Here**"));
            Assert.Equal("Please Select  Complete Image ", BulkSteps.Deliver(man, done.OrderNo, "Complete", photo: false));
            Assert.Equal("Order Completed...", BulkSteps.Deliver(man, done.OrderNo, "Complete"));
            Assert.Matches($"<td>{done.OrderNo}</td>.*<td>Delivered</td>\\s*<td>.*\\s*<img src=\"/CompleteImage/", man.Get("/DeliveryMaster/Completed_Order"));

            var later = BulkSteps.Order(site, uid, (p[0].Pk, 1));
            man = BulkSteps.Assigned(later.OrderNo);
            Assert.Equal("Order Updated...", BulkSteps.Deliver(man, later.OrderNo, "Pending", RetailSteps.Day(1)));
            Assert.Contains($"bulkItems({later.Bulk}, this)", man.Get("/DeliveryMaster/TomorrowDelivery"));
            Assert.Equal("Order Cancelled...", BulkSteps.Deliver(man, later.OrderNo, "Cancelled"));
            Assert.Matches($"<td>{later.OrderNo}</td>.*<td>Cancelled</td><td>Return To Inventory</td>", Site.Staff("Inventory Manager").Get("/Inventory/BulkOrder_ByCutomer"));
        }

        [Fact] // H12
        public void CustomerReportsDamageAndCompletesBulkOrder()
        {
            var p = BulkSteps.Products(2);
            var (site, uid, _) = AccountSteps.Customer();
            var order = BulkSteps.Order(site, uid, (p[0].Pk, 4), (p[1].Pk, 6));
            Assert.Equal("Order Completed...", BulkSteps.Delivered(order, uid));
            var lines = BulkSteps.Lines(site, order.Bulk);
            string Update(int line, string recv, string remain, string damaged) => J(site.Post("/Home/BulkProduct_Update", ("BukProd_Pk", line.ToString()),
                ("recieveQntt", recv), ("remailQntt", remain), ("ReplaceQntt", damaged), ("fault", "Broken seal"), ("fault", "Leak"), ("desc", "two leaking")));
            Assert.Equal("Record Update", Update(lines[0], "4", "0", "0"));
            Assert.Equal("Record Update", Update(lines[1], "6", "1", "2"));
            Assert.Equal("Return Record Added", J(site.Post("/Home/ReturnBulkOrder", ("bulkProdFK", lines[1].ToString()), ("retquantities", "2"))));
            Assert.Contains($"<td>{p[1].Name}</td><td>6</td><td></td><td>6</td><td>6</td><td>1</td><td>2</td>", site.Get("/Home/BulkOrder_Detail?bulk=" + order.Bulk));
            Assert.Equal(" Broken seal Leak", Site.Scalar("SELECT AllFaults FROM Tbl_Register_Complain_Master WHERE userFk=@u AND ProOrderNO=@o AND damageQntt=2", ("@u", uid), ("@o", order.OrderNo)));

            var complete = ("bulk", order.Bulk.ToString());
            Assert.Equal("This order is not completed yet !!!", J(site.Post("/Home/CompleteBulkProduct", complete)));
            Update(lines[1], "6", "0", "2");
            Assert.Equal("Order Completed ...", J(site.Post("/Home/CompleteBulkProduct", complete)));
            Assert.Matches($"<td>{order.OrderNo}</td>.*<td>Complete</td>", site.Get("/Home/MyBulkOrders"));
        }

        [Fact]
        public void BulkActionsAskForLogin()
        {
            var anon = new Site();
            Assert.Contains("action=\"/Home/UserLogin\"", anon.Get("/Home/BulkOrder"));
            Assert.Equal("PLease Login First !!!", J(anon.Post("/Home/BulkProduct_Update", ("BukProd_Pk", "1"))));
            Assert.Equal("Please Login First ...", J(anon.Post("/Home/CompleteBulkProduct", ("bulk", "1"))));
            Assert.Equal("PLease Login First !!!", J(anon.Post("/Admin/SaveBulkOrder", ("userFk", "1"))));
            Assert.Equal("Login First", J(anon.Post("/Admin/AssignDistributor", ("bulk", "1"))));
            Assert.Equal("Please Login First ...", J(anon.Post("/Inventory/CompleteBulkProductFromInventory", ("bulk", "1"))));
        }
    }
}
