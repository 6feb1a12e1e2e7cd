/*
 * Drives the distributor's side of the site over HTTP. It covers ordering stock from the company
 * and receiving it, stock levels against the minimum, registering customers and taking bulk orders
 * for them, pricing and dispatch, instalments, returns, forwarded complaints, password changes and
 * the leftover inventory pages. Each test builds its own data through the DistributorSteps,
 * CatalogueSteps and AccountSteps helpers, then sends page requests through a Site session. It
 * checks response text, alerts, or values read straight from the database with Site.Scalar. The
 * small helpers below pull keys out of page HTML or cart JSON, so later requests can point at rows
 * made earlier in the same test.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;
using static CyveDex.Tests.DistributorSteps;

namespace CyveDex.Tests
{
    public class DistributorTests
    {
        /// <summary>
        /// Builds the three stock-page cells for one product: name, available quantity and a fixed
        /// 100, the same minimum that CheckMinQntt reports. For example, Row("Tea", 40) gives
        /// &lt;td&gt;Tea&lt;/td&gt;&lt;td&gt;40&lt;/td&gt;&lt;td&gt;100&lt;/td&gt;.
        /// </summary>
        static string Row(string name, int avail) => "<td>" + name + "</td><td>" + avail + "</td><td>100</td>";

        /// <summary>
        /// Fetches one bulk order's product detail page for one customer; Line and the pricing and
        /// instalment checks all read this page.
        /// </summary>
        static string Detail(Site d, int bulk, int uid) => d.Get($"/Distributor/BulkInvoiceProductDetail?bulk={bulk}&user={uid}");

        /// <summary>
        /// Takes the first edit(n) call on the detail page as the order's line key, so it only
        /// suits single-line orders. A page without any edit(...) leaves the group empty and
        /// int.Parse throws.
        /// </summary>
        static int Line(Site d, int bulk, int uid) => int.Parse(Regex.Match(Detail(d, bulk, uid), @"edit\((\d+)\)").Groups[1].Value);

        /// <summary>
        /// Returns the BukProd_Pk written just before the given prodFk in the cart JSON, so it
        /// depends on those two fields being adjacent and in that order. It gives an empty string
        /// when the product has no cart line.
        /// </summary>
        static string CartLine(string json, int prod) => Regex.Match(json, "\"BukProd_Pk\":(\\d+),\"prodFk\":" + prod + ",").Groups[1].Value;

        [Fact]
        public void OrdersStockFromTheCompanyAndReceivesItOnceDelivered()
        {
            // The discarded parts of the tuple are the email and password, which only the password
            // test needs.
            var (s, pk, _, _) = Distributor();
            var p = CatalogueSteps.NewProduct(quantity: 1000);
            var other = CatalogueSteps.NewProduct(quantity: 1000);
            Assert.Contains("Record Added", s.Get($"/Dis_Inventory/SaveBulkOrder?prodFk={p.Pk}&orderQntt=40"));
            // A product can sit in the cart once: the second save of p is refused, and the receipt
            // checked further down still shows 40, not 45.
            Assert.Contains("Record Already Exist !!!", s.Get($"/Dis_Inventory/SaveBulkOrder?prodFk={p.Pk}&orderQntt=5"));
            s.Get($"/Dis_Inventory/SaveBulkOrder?prodFk={other.Pk}&orderQntt=7");
            // The second product is removed again by its cart key, so finalising creates an order
            // for p alone, which the pending and receipt checks count on.
            s.Get("/Dis_Inventory/DeleteBulk?delPk=" + CartLine(s.Get("/Dis_Inventory/All_BulkRecord"), other.Pk));
            Assert.DoesNotContain(other.Name, s.Get("/Dis_Inventory/All_BulkRecord"));
            Assert.Contains("\"minQntt\":100", s.Post("/Dis_Inventory/CheckMinQntt", ("prodFk", p.Pk.ToString())));
            Assert.Equal("Order Created ....", Site.Alert(s.Get("/Dis_Inventory/FinalBulkRecord")));

            // The new invoice's key is the highest BulkPk of this distributor, which holds only
            // while no other order of his is made between finalising and this query.
            var bulk = Convert.ToInt32(Site.Scalar("SELECT MAX(BulkPk) FROM Tbl_BulkInvoiceMaster WHERE DistFk=@d", ("@d", pk)));
            Assert.Contains("<td>Pending</td>", s.Get("/Dis_Inventory/OrderProduct"));
            // While the order is still pending, the receive list must not offer it.
            Assert.DoesNotContain("orderPk=" + bulk + "\"", s.Post("/Dis_Inventory/RecieveOrder"));

            Deliver(bulk);
            // A different distributor's session asks to receive the delivered order. The null
            // MAX(recieveQntt) afterwards proves that request received nothing.
            Distributor().Site.Get("/Dis_Inventory/BulkPrductUpdateForDis_Inventory?bulkFk=" + bulk);
            Assert.Null(Site.Scalar("SELECT MAX(recieveQntt) FROM Tbl_BulkProductMaster WHERE bulkFk=@b", ("@b", bulk)));
            Assert.Contains("RecieveingQuantity?orderPk=" + bulk + "\"", s.Post("/Dis_Inventory/RecieveOrder"));
            Assert.Contains(p.Name, s.Get("/Dis_Inventory/RecieveingQuantity?orderPk=" + bulk));
            Assert.Equal("Order Completed ...", Site.Alert(s.Get("/Dis_Inventory/BulkPrductUpdateForDis_Inventory?bulkFk=" + bulk)));
            // The order row reads ordered 40, an empty cell, then received 40.
            Assert.Contains("<td>" + p.Name + "</td><td>40</td><td></td><td>40</td>", s.Get("/Dis_Inventory/DetailOfOrderOfDistributor?orderPk=" + bulk));
            // Reads the active available quantity that this distributor holds of p, so the
            // comparison below can catch a repeat receipt adding the 40 a second time.
            Func<object> stock = () => Site.Scalar("SELECT availQntt FROM Tbl_AvailableProdQntt WHERE IsActive=1 AND productFk=@p AND orderBy='Distributor' AND orderMasterFk=@d", ("@p", p.Pk), ("@d", pk));
            var once = stock();
            s.Get("/Dis_Inventory/BulkPrductUpdateForDis_Inventory?bulkFk=" + bulk); // the list still offers Receive
            Assert.Equal(once, stock());
        }

        [Fact]
        public void StockBelowTheMinimumIsLowUntilMoreIsReceived()
        {
            // 40 is below the minimum of 100, so the product must show on Stock_Out and the
            // dashboard but not on Stock_In.
            var d = Stocked(40);
            Assert.Contains(Row(d.ProdName, 40), d.Site.Get("/Dis_Inventory/Stock_Out"));
            Assert.Contains(Row(d.ProdName, 40), d.Site.Get("/Distributor/Dashboard"));
            Assert.DoesNotContain(d.ProdName, d.Site.Get("/Dis_Inventory/Stock_In"));
            Assert.Contains("/Distributor/NewBUlkOrder", d.Site.Get("/Distributor/OrderManage"));

            // Receiving 80 more gives 40 + 80 = 120, above 100, so the product moves to Stock_In
            // and leaves both the low-stock page and the dashboard.
            Stock(d.Site, d.Pk, d.Prod, 80);
            Assert.Contains(Row(d.ProdName, 120), d.Site.Get("/Dis_Inventory/Stock_In"));
            Assert.DoesNotContain(d.ProdName, d.Site.Get("/Dis_Inventory/Stock_Out"));
            Assert.DoesNotContain(d.ProdName, d.Site.Get("/Distributor/Dashboard"));
        }

        [Fact]
        public void RegistersACustomerAndPlacesABulkOrderForThem()
        {
            var s = Distributor().Site;
            var name = Site.Unique("Cust");
            var answer = Register(s, name, name + "@test.local");
            Assert.Equal("Congratulation! registration success", Site.Alert(answer));
            Assert.Contains(name, s.Get("/Distributor/NewBUlkOrder"));
            // The customer search answers JSON. It must carry no password field, and its UID keys
            // the customer's cart below.
            var found = s.Get("/Distributor/SearchUser?search=" + name);
            Assert.DoesNotContain("Password", found);
            var uid = Regex.Match(found, "\"UID\":(\\d+)").Groups[1].Value;

            var (p1, p2) = (CatalogueSteps.NewProduct(), CatalogueSteps.NewProduct());
            Assert.Contains("Record Added", s.Get($"/Distributor/SaveBulkOrder?userFk={uid}&prodFk={p1.Pk}&orderQntt=5"));
            s.Get($"/Distributor/SaveBulkOrder?userFk={uid}&prodFk={p2.Pk}&orderQntt=6");
            // As with the company cart, a customer's cart holds one line per product; the repeat
            // of p1 is refused.
            Assert.Contains("Record Already Exist !!!", s.Get($"/Distributor/SaveBulkOrder?userFk={uid}&prodFk={p1.Pk}&orderQntt=1"));
            var delete = $"/Distributor/DeleteBulk?delPk={CartLine(s.Get("/Distributor/All_BulkRecord?UserId=" + uid), p2.Pk)}&UserId={uid}";
            // The delete URL is sent first by a fresh, signed-out Site, which must leave p2 in the
            // cart. The same URL from the distributor's own session then removes it.
            new Site().Get(delete);
            Assert.Contains(p2.Name, s.Get("/Distributor/All_BulkRecord?UserId=" + uid));
            s.Get(delete);
            Assert.DoesNotContain(p2.Name, s.Get("/Distributor/All_BulkRecord?UserId=" + uid));

            // Finalising with user=uid turns this customer's cart into a bulk order, which then
            // appears in the pending list under the customer's name.
            Assert.Contains("Thanks For Your Bulk Order", Site.Alert(s.Get("/Distributor/FinalBulkRecord?user=" + uid)));
            Assert.Contains("<td>" + name + " M L", s.Get("/Distributor/PendingOrderList"));
        }

        [Fact]
        public void RegistrationNeedsCityAndDistrictAndANewEmail()
        {
            var s = Distributor().Site;
            // An email already used by another customer is refused even under a new name, before
            // the city and district checks.
            Assert.Equal("This Record already Exist !!!", Site.Alert(Register(s, Site.Unique("Cust"), Customer(s).Email)));
            var name = Site.Unique("Cust");
            // The placeholder option text of the district or the city select counts as no choice
            // and raises the same alert.
            Assert.Equal("Please select City And District", Site.Alert(Register(s, name, name + "@test.local", district: "Select District*")));
            Assert.Equal("Please select City And District", Site.Alert(Register(s, name, name + "@test.local", city: "Select City*")));
        }

        [Fact]
        public void PricesAndDispatchesAnOrderTheAdminAssigned()
        {
            // The distributor holds 100 of a product, and a customer's order of 30 of it has been
            // assigned to him.
            var (d, c, bulk) = AssignedOrder(100, 30);
            Assert.Contains($"bulk={bulk}&user={c.Uid}", d.Site.Get("/Distributor/PendingOrderList"));
            // Pricing 30 at 12.5 gives the detail total 30 × 12.5 = 375, and the stock drops from
            // 100 to 100 − 30 = 70.
            Assert.Equal("Record Updated ...", Price(d.Site, bulk, d.Prod, 30, "12.5"));
            Assert.Contains("Total: 375.", Detail(d.Site, bulk, c.Uid));
            Assert.Contains(Row(d.ProdName, 70), d.Site.Get("/Dis_Inventory/Stock_Out"));
            // The invoice arguments are total, advance and remaining: 375 − 100 = 275, which the
            // detail page repeats along with a cash payment row for the advance.
            Assert.Equal("Record Updated ...", Invoice(d.Site, bulk, "375", "100", "275"));
            var page = Detail(d.Site, bulk, c.Uid);
            // The invoice number is matched only by its fixed prefix and five digits.
            Assert.Matches(@"Invoice: STVB/2223/\d{5}\. Total: 375\. Advance: 100\. Remaining: 275", page);
            Assert.Contains("<td>100</td><td>Cash</td>", page);
            Assert.Contains("\"TotalPrice\":375", d.Site.Get("/Distributor/EditBulkInvoice?blkPk=" + bulk));
        }

        [Fact]
        public void DispatchIsRefusedBeyondStockAndOrdersCanBeHandedBack()
        {
            // Here the distributor holds only 10 against an order of 30, so the full quantity
            // cannot be sent.
            var (d, c, bulk) = AssignedOrder(10, 30);
            var line = Line(d.Site, bulk, c.Uid);
            var other = Distributor().Site;
            // Another distributor can neither see this customer's order detail nor update its
            // line.
            Assert.DoesNotContain(c.Name, other.Get($"/Distributor/BulkInvoiceProductDetail?bulk={bulk}&user={c.Uid}"));
            Assert.Contains("Record Not Found....", other.Get($"/Distributor/BulkProduct_Update?BukProd_Pk={line}&sendQntt=4&PriceOfSingle=9"));
            Assert.Contains(d.ProdName, d.Site.Get("/Distributor/EditBulkProduct?blkPrd=" + line));
            // Sending 30 from a stock of 10 is refused. Sending 4 with 26 remaining is accepted
            // and leaves 10 − 4 = 6 in stock.
            Assert.Contains("Quantity Not Available", d.Site.Get($"/Distributor/BulkProduct_Update?BukProd_Pk={line}&sendQntt=30&PriceOfSingle=5"));
            Assert.Contains("Record Update", d.Site.Get($"/Distributor/BulkProduct_Update?BukProd_Pk={line}&sendQntt=4&remailQntt=26&PriceOfSingle=5"));
            Assert.Contains(Row(d.ProdName, 6), d.Site.Get("/Dis_Inventory/Stock_Out"));
            // The payment-type placeholder counts as no choice and the invoice is refused.
            Assert.Equal("Please Select Payment Type !!!", Invoice(d.Site, bulk, "150", "10", "140", "-- Select Here --"));

            // A second order for a product the distributor never stocked cannot be dispatched.
            // Cancelling it drops it from the pending list, while the first order stays.
            var bulk2 = Assigned(d.Pk, c.Uid, CatalogueSteps.NewProduct().Pk, 3);
            Assert.Contains("Product  Not Available In Your Stock", d.Site.Get($"/Distributor/BulkProduct_Update?BukProd_Pk={Line(d.Site, bulk2, c.Uid)}&sendQntt=1"));
            Assert.Equal("Order Cancelled", Site.Alert(d.Site.Get("/Distributor/CancelOrder?bulkPk=" + bulk2)));
            var list = d.Site.Get("/Distributor/PendingOrderList");
            Assert.DoesNotContain($"bulk={bulk2}&", list);
            Assert.Contains($"bulk={bulk}&", list);
        }

        [Fact]
        public void TakesInstalmentsAndCompletesOnceTheCustomerHasEverything()
        {
            // The order is 20 at 10 = 200. An advance of 50 leaves 150, and the accepted
            // instalment of 100 leaves the 50 checked below.
            var (d, c, bulk) = AssignedOrder(100, 20);
            Price(d.Site, bulk, d.Prod, 20, "10");
            Invoice(d.Site, bulk, "200", "50", "150");
            // Instalments are refused when sent by another distributor or for a bulk key of 0.
            Assert.Contains("Record Not Found....", Distributor().Site.Get($"/Distributor/SaverInstallAmount?bulkFk={bulk}&userFk={c.Uid}&amount=100&payType=Cash"));
            Assert.Contains("Record Not Found....", d.Site.Get($"/Distributor/SaverInstallAmount?bulkFk=0&userFk={c.Uid}&amount=1&payType=Cash"));
            Assert.Contains("Record Added", d.Site.Get($"/Distributor/SaverInstallAmount?bulkFk={bulk}&userFk={c.Uid}&amount=100&payType=Cheque"));
            Assert.Contains("Remaining: 50", Detail(d.Site, bulk, c.Uid));
            // Completion is refused while the customer has received nothing. After the customer
            // records all 20 with none remaining, it succeeds even though 50 is still unpaid, so
            // completion follows receipt rather than payment.
            Assert.Contains("This order is not completed yet !!!", d.Site.Get($"/Distributor/CompleteBulkProduct?bulk={bulk}&user={c.Uid}"));
            Assert.DoesNotContain($"bulk={bulk}&", d.Site.Get("/Distributor/CompleteOrderList"));

            Shopper(c.Email).Get($"/Home/BulkProduct_Update?BukProd_Pk={Line(d.Site, bulk, c.Uid)}&recieveQntt=20&remailQntt=0");
            Assert.Contains("Order Completed ...", d.Site.Get($"/Distributor/CompleteBulkProduct?bulk={bulk}&user={c.Uid}"));
            Assert.Contains($"bulk={bulk}&", d.Site.Get("/Distributor/CompleteOrderList"));
        }

        [Fact]
        public void SeesReturnsAndTheComplaintsForwardedToHim()
        {
            var (d, c, bulk) = AssignedOrder(100, 20);
            Price(d.Site, bulk, d.Prod, 20, "10");
            // The customer receives all 20 and asks to replace 2 as Broken with the description
            // cracked, which makes both a return and a complaint.
            Shopper(c.Email).Get($"/Home/BulkProduct_Update?BukProd_Pk={Line(d.Site, bulk, c.Uid)}&recieveQntt=20&remailQntt=0&ReplaceQntt=2&fault=Broken&desc=cracked");

            Assert.Contains("<td>" + d.ProdName + "</td><td>2</td>", d.Site.Get("/Distributor/ReturnProductOrderList"));
            // A filter for January 2000 must hide the return, so the list is filtered by the date
            // the return was made.
            Assert.DoesNotContain(d.ProdName, d.Site.Get("/Distributor/ReturnProductOrderList?Year=2000&Month=1"));

            // Keeps only the part of the complaint page before the All complaints heading, which
            // holds the complaints forwarded to this distributor.
            string Forwarded() => Regex.Split(d.Site.Get("/Distributor/Complain_List"), "All complaints")[0];
            Assert.DoesNotContain(d.ProdName, Forwarded());
            var pk = Site.Scalar("SELECT Complain_Pk FROM Tbl_Register_Complain_Master WHERE userFk=@u", ("@u", c.Uid));
            // The customer's complaint appears in the forwarded part only after the CRM Manager
            // forwards it by its key.
            Site.Staff("CRM Manager").Get("/Admin_CRM/ForwardDistributor?pk=" + pk);
            Assert.Contains(d.ProdName + "</td><td>2</td><td> Broken</td><td>cracked", Forwarded());
        }

        [Fact]
        public void ChangesThePasswordAndSignsOut()
        {
            var (s, _, email, password) = Distributor();
            // A confirmation that differs from the new password is refused, and a matching pair
            // updates it.
            Assert.Contains("Password Not Matched ...", s.Get("/Distributor/ChangePassword?nPasswd=new1&cPasswd=new2"));
            Assert.Contains("Password Upated ...", s.Get("/Distributor/ChangePassword?nPasswd=new1&cPasswd=new1"));
            Assert.Equal("Logout Successfully!", Site.Alert(s.Get("/Distributor/Logout")));
            // After logout, the dashboard answers with the sign-in form, identified by its UserId
            // field.
            Assert.Contains("name=\"UserId\"", s.Get("/Distributor/Dashboard"));
            // The old password now fails and the new one signs in, from fresh sessions so that the
            // signed-out s plays no part.
            Assert.Equal("Invalid User id and password", Site.Alert(new Site().Post("/Home/Distributor_Login", ("UserId", email), ("Password", password))));
            Assert.Equal("Welcome to Distributor Zone", Site.Alert(new Site().Post("/Home/Distributor_Login", ("UserId", email), ("Password", "new1"))));
        }

        [Fact]
        public void LeftoverStockPagesAnswer()
        {
            var s = Distributor().Site;
            var sup = AccountSteps.Supplier(Site.Staff("Admin"));
            var p = CatalogueSteps.NewProduct();
            // The Inventory Manager orders from a new supplier, so that order can be opened
            // through the distributor's EditOrder and Return_product pages.
            Site.Staff("Inventory Manager").Post("/Inventory/OrderProductFromSupplier", ("sup", sup.Pk.ToString()), ("prod", p.Pk.ToString()), ("orderQntt", "5"));
            var po = Site.Scalar("SELECT MAX(Oerder_pk) FROM tbl_OrderProduct WHERE Supp_fk=@s", ("@s", sup.Pk));
            Assert.Contains("Supplier: " + sup.Name, s.Get("/Dis_Inventory/EditOrder?OrderPk=" + po));
            Assert.Contains("Supplier: " + sup.Name, s.Get("/Dis_Inventory/Return_product?ret=" + po));
            // Without a ret key, Return_product sends the browser back to the OrderProduct list.
            Assert.Contains("/Dis_Inventory/OrderProduct'", s.Get("/Dis_Inventory/Return_product"));
            Assert.Contains("Send PDF", s.Get("/Dis_Inventory/SendPDf"));
            // A delete with no Prod field gives the error alert. A signed-out delete leaves the
            // product listed, and only the distributor's own delete removes it.
            Assert.Equal("Somthing Error Deleted....", Site.Alert(s.Post("/Dis_Inventory/Delete")));
            new Site().Post("/Dis_Inventory/Delete", ("Prod", p.Pk.ToString()));
            Assert.Contains(p.Name, s.Get("/Dis_Inventory/OrderProduct"));
            Assert.Contains("Product Deleted....');window.location.href='/Dis_Inventory/OrderProduct'", s.Post("/Dis_Inventory/Delete", ("Prod", p.Pk.ToString())));
            Assert.DoesNotContain(p.Name, s.Get("/Dis_Inventory/OrderProduct"));
        }
    }
}
