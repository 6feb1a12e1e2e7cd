/*
 * Checks the admin head's read-only pages against data that other roles' pages, the step helpers
 * and direct SQL create. Each test builds fresh rows, then fetches /AdminHead pages with the
 * `head` session and looks for table rows or figures. `Lists`, `ByYear` and the `Now`/`Other`
 * queries test the date filters, so results depend on today's date. `Fig`, `Tr` and `RowOf` pick
 * values out of the returned HTML.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static CyveDex.Tests.RetailSteps;

namespace CyveDex.Tests
{
    // The admin head reads what the other roles wrote; filters by this day, month and year, and by another month.
    public class AdminHeadTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test signs in its own admin head.
        /// </summary>
        readonly Site head = Site.Staff("Admin Head");
        /// <summary>
        /// Read once, so every filter query in a run uses the same date.
        /// </summary>
        static readonly int Y = DateTime.Now.Year, M = DateTime.Now.Month, D = DateTime.Now.Day;
        /// <summary>
        /// `Other` is next month in the same year, with no day. For M = 12 it is month 1, and for M
        /// = 3 it is month 4.
        /// </summary>
        static readonly string Now = $"?year={Y}&month={M}&day={D}", Other = $"?year={Y}&month={M % 12 + 1}";

        /// <summary>
        /// The query must start with "?" because it is appended straight after the action.
        /// </summary>
        string Page(string action, string query = "") => head.Get("/AdminHead/" + action + query);
        /// <summary>
        /// Asserts that the text appears under today's filter (or unfiltered) and is absent for
        /// another month. With byYear it also checks a year-only filter against this year and last
        /// year.
        /// </summary>
        void Lists(string text, string action, bool filtered = true, bool byYear = false)
        {
            Assert.Contains(text, Page(action, filtered ? Now : ""));
            if (filtered) Assert.DoesNotContain(text, Page(action, Other));
            if (!byYear) return;
            Assert.Contains(text, ByYear(action, Y));
            Assert.DoesNotContain(text, ByYear(action, Y - 1));
            // Only forms with a day field get the two extra checks, which show that a day of 0 and
            // a blank month still match the whole year.
            if (!Page(action).Contains("name=\"day\"")) return;
            Assert.Contains(text, Page(action, $"?year={Y}&month={M}&day=0")); // sent without the form's script: day left at 0
            Assert.Contains(text, Page(action, $"?year={Y}&month=&day=0")); // month box cleared
        }
        // the page's filter form with only the year typed in: its day and month keep their defaults
        string ByYear(string action, int year) =>
            Page(action, "?year=" + year + string.Concat(Regex.Matches(Page(action), "name=\"(day|month)\" value=\"(\\d*)\"").Cast<Match>().Select(m => $"&{m.Groups[1]}={m.Groups[2]}")));
        /// <summary>
        /// Takes the text between the element's opening tag and the next "&lt;". For `&lt;b
        /// id="pending"&gt;3&lt;/b&gt;` that is "3", and a missing id gives "".
        /// </summary>
        static string Fig(string page, string id) => Regex.Match(page, $"id=\"{id}\">([^<]*)<").Groups[1].Value;
        /// <summary>
        /// Tr(1005) gives "&lt;tr&gt;&lt;td&gt;1005&lt;/td&gt;", the start of a row whose first
        /// cell is that value.
        /// </summary>
        static string Tr(object first) => $"<tr><td>{first}</td>";
        /// <summary>
        /// Takes the row from its start up to the first "&lt;/tr&gt;" and can span line breaks. It
        /// gives "" when there is no such row, which later asserts rely on.
        /// </summary>
        static string RowOf(string page, object first) => Regex.Match(page, Regex.Escape(Tr(first)) + ".*?</tr>", RegexOptions.Singleline).Value;

        [Fact] // the admin's low stock and every unseen order count
        public void DashboardsShowLowStockNewOrdersAndOrderCounts()
        {
            // Stock 4 is below the minimum of 10, so the product counts as low stock.
            var low = CatalogueSteps.NewProduct(quantity: 4);
            PlacedOrder();
            // Counts unseen retail order numbers plus unseen active bulk invoices.
            const string sql = "SELECT (SELECT COUNT(DISTINCT OrderNo) FROM Tbl_Order WHERE NOT IFNULL(IsSeen,0)) + (SELECT COUNT(*) FROM Tbl_BulkInvoiceMaster WHERE NOT IFNULL(isSeen,0) AND IsActive=1)";
            // The count is read before and after the page. Other activity can change it in
            // between, so the shown figure only has to lie between the two readings.
            long before = Convert.ToInt64(Site.Scalar(sql)), shown = long.Parse(Fig(Page("DashBoard"), "new-order")), after = Convert.ToInt64(Site.Scalar(sql));
            Assert.InRange(shown, Math.Min(before, after), Math.Max(before, after));
            Assert.Contains(low.Name + "</td><td>4</td><td>10</td>", Page("DashBoard"));
            var orders = Page("OrderManagment");
            Assert.True(int.Parse(Fig(orders, "pending")) > 0);
            // The closing quote pins each link to that exact action name.
            foreach (var a in new[] { "PendingOrderLis", "DeliverdList", "CancelOrderList" }) Assert.Contains("/AdminHead/" + a + "\"", orders);
            Assert.Contains("/AdminHead/DistributorList\"", Page("Admin_DashBoard"));
        }

        [Fact]
        public void OrderPipelineListsPendingDeliveredAndCancelledOrders()
        {
            // The delivered order's customer is reused, so the new checkout below stays pending.
            var d = Delivered(Site.Staff("Admin"));
            Assert.Contains(Tr(d.OrderNo), Page("DeliverdList"));
            Cart(d.Customer, CatalogueSteps.NewProduct().Pk);
            var no = Checkout(d.Customer).OrderNo;
            Lists(Tr(no), "PendingOrderLis");
            var b = FinanceSteps.Bulk(false);
            // A bulk invoice with status 'Distributor' counts as pending on this page.
            Site.Scalar("UPDATE Tbl_BulkInvoiceMaster SET Status='Distributor' WHERE BulkPk=" + b.Bulk);
            Assert.Contains(Tr(b.No), Page("PendingOrderLis"));
            // Once IsActive is 0, the same invoice must leave the list.
            Site.Scalar("UPDATE Tbl_BulkInvoiceMaster SET IsActive=0 WHERE BulkPk=" + b.Bulk);
            Assert.DoesNotContain(Tr(b.No), Page("PendingOrderLis")); // inactive
            // The customer cancels the pending order. It must then appear, date-filtered, among
            // the cancelled orders and disappear from the pending ones.
            d.Customer.Submit("/Home/MyOrder", "/Home/CancelOrder?OrderNo=" + no);
            Lists(Tr(no), "CancelOrderList");
            Assert.DoesNotContain(Tr(no), Page("PendingOrderLis"));
        }

        [Fact]
        public void MasterDataListsWhatTheAdminAdded()
        {
            var admin = Site.Staff("Admin");
            var prod = CatalogueSteps.Product(admin, CatalogueSteps.Category(admin).Pk);
            Lists(prod.Name, "ProductList");
            Lists(NewPromo(admin, 30), "PromoCode");
            var title = Site.Unique("Ban");
            // Posts the banner with an image file so the admin's form accepts it.
            admin.PostFiles("/Admin/Banner", new[] { ("Title", title), ("BannerActive", "on") }, ("BannerImage", title + ".png", Site.Png()));
            Assert.Contains(title, Page("BannerList"));
            Assert.Contains(AccountSteps.DeliveryMan(admin).Email, Page("DeliveryManList"));
            Assert.Contains(AccountSteps.Supplier(admin).Name, Page("SupplierList"));
            var c = AccountSteps.Customer();
            // A customer's row links to its payment detail by UserId, and a distributor's row
            // links by Disfk.
            Assert.Contains($"BulkOrderUserPayDetail?UserId={c.Uid}\"", Row(Page("RegisterUserList"), c.Email));
            var dist = AccountSteps.Distributor(admin);
            Assert.Contains($"BulkOrderUserPayDetail?Disfk={dist.Pk}\"", Row(Page("DistributorList"), dist.Email));
        }

        [Fact] // purchases, supplier payments, customer payments, bulk accounts and the totals the finance manager sees
        public void FinanceListsPurchasesPaymentsAndTotals()
        {
            var fin = Site.Staff("Finance Manager");
            var po = FinanceSteps.ReceivedPo();
            // The row must show the order number, the supplier and the received status in that
            // order.
            Lists($"{Tr(po.No)}<td>{po.Sup}</td><td>Recieved</td>", "purchaseList", byYear: true);
            // Filtering by next year must hide this year's purchase.
            Assert.DoesNotContain(Tr(po.No), Page("purchaseList", $"?year={Y + 1}&month={M}&day={D}"));
            // Records a cash payment of 321 to the supplier through the finance manager's page.
            fin.Get($"/Admin_Finance/SavePaidSuppAmount?supfk={po.SupPk}&amn=321&payMode=Cash&Desc=part");
            Assert.Contains("<td>321</td><td>Cash</td>", Row(Page("TotalPurchaseRecord", Now), po.Sup));
            Assert.Contains("<td>321</td><td>Cash</td>", Row(ByYear("TotalPurchaseRecord", Y), po.Sup));
            Assert.Contains($"/AdminHead/totalPaidToSupplier?SupPk={po.SupPk}\"", Page("PaidPayToSupplierList"));
            var acc = Page("totalPaidToSupplier", "?SupPk=" + po.SupPk);
            Assert.Contains("<td>321</td>", acc);
            Assert.Contains(Tr(po.No) + "<td>Recieved</td>", acc);
            var o = PlacedOrder();
            // Adds a full cash payment of 77 against the placed order, dated today.
            fin.Post("/Admin_Finance/SaveAddFund", ("order_no", o.OrderNo + ""), ("cust_FK", o.Customer.Uid + ""), ("fund_type", "Cash"), ("PayMode", "Full"), ("amount", "77"), ("transferdate", Day(0)));
            Assert.Contains("<td>77</td>", RowOf(Page("TotalSaleRecord", Now), o.OrderNo));
            Assert.Contains("<td>77</td>", RowOf(ByYear("TotalSaleRecord", Y), o.OrderNo));
            // Last year's filter gives no row, so `RowOf` returns "".
            Assert.Equal("", RowOf(ByYear("TotalSaleRecord", Y - 1), o.OrderNo));
            Lists(Tr(o.OrderNo), "SaleList");
            Assert.Contains("<td>77</td><td>Cash</td><td>Full</td>", Page("BulkOrderUserPayDetail", "?UserId=" + o.Customer.Uid));
            var bulk = FinanceSteps.Bulk(true);
            Assert.Contains("<td>Complete</td>", RowOf(Page("BulkOrderByAdmin", "?UserId=" + bulk.Uid), bulk.No));
            // Compares each finance figure with the head's copy.
            foreach (var id in new[] { "pur", "sales" })
                for (var i = 0; ; i++)
                {
                    // The finance dashboard is read before and after the head's page. When they
                    // differ, another test changed the totals in between.
                    string a = Fig(fin.Get("/Admin_Finance/DashBoard"), id), h = Fig(Page("FinanceDashboard"), id), b = Fig(fin.Get("/Admin_Finance/DashBoard"), id);
                    // Retries until the two finance readings agree, or asserts anyway on the sixth
                    // try (i = 5).
                    if (a == b || i == 5) { Assert.Equal(a, h); break; }
                }
        }

        [Fact]
        public void StockPagesShowLevelsReceiptsReturnsAndDeliveries()
        {
            // Stock 4 falls below the minimum of 10 and stock 40 does not, so each product lands
            // on a different page.
            var (low, ok) = (CatalogueSteps.NewProduct(quantity: 4), CatalogueSteps.NewProduct(quantity: 40));
            Assert.Contains(low.Name, Page("Stock_Out"));
            Assert.Contains(low.Name + ": 4 available, minimum 10", Page("Stock_Out", "?prd=" + low.Pk));
            Assert.Contains(ok.Name + "</td><td>40</td>", Page("Stock_In"));
            var po = FinanceSteps.ReceivedPo(20);
            Lists($"{Tr(po.No)}<td>{po.Sup}</td><td>Recieved</td>", "RecieveOrder", byYear: true);
            var inv = Site.Staff("Inventory Manager");
            // Takes the order line's key from the inventory manager's edit form.
            var line = Regex.Match(inv.Get("/Inventory/EditOrder?OrderPk=" + po.Pk), "name=\"ordprodPk\" value=\"(\\d+)\"").Groups[1].Value;
            // Returns 5 of that line today, so the order shows up in the return list.
            inv.Post("/Inventory/Return_product", ("ret", po.Pk + ""), ("ordprodPk", line), ("ReturnQuantity", "5"), ("Returndate", Day(0)));
            Lists(Tr(po.No), "ReturnProductList");
            Lists(Tr(Delivered(Site.Staff("Admin")).OrderNo), "ManageInventory", byYear: true);
        }

        [Fact] // a complaint while pending and once delivered; the purchase and sale reports
        public void ComplaintsAndReportsFollowTheirData()
        {
            var o = ReturnsSteps.Delivered(complete: true);
            var crm = Site.Staff("CRM Manager");
            // The CRM complaint comes first. `c` is the customer's own complaint, and the later
            // checks follow only that one.
            ReturnsSteps.CrmComplaint(crm, o, o.Products[0]);
            var c = ReturnsSteps.Complaint(o, o.Products[0]);
            string Has(string action, string query = "") => ReturnsSteps.Row(Page(action, query), c);
            Assert.Contains("Pending", Has("CRMDashboard"));
            // Each of these pages filters complaints by date.
            foreach (var a in new[] { "PendinComplaim_List", "All_Complain_List", "SaleReturnReport" })
            {
                Assert.Contains("Pending", Has(a, Now));
                Assert.Equal("", Has(a, Other));
            }
            Assert.Contains("Pending", ReturnsSteps.Row(ByYear("All_Complain_List", Y), c));
            // Assigning, releasing and completing moves the complaint from the pending list to the
            // delivered list.
            ReturnsSteps.Assign(crm, o, c);
            ReturnsSteps.Release(c);
            ReturnsSteps.Update(o, c, "Complete");
            Assert.Contains("Delivered", Has("DeliverComplaim_List", Now));
            Assert.Equal("", Has("PendinComplaim_List"));
            Assert.Contains(Tr(o.No), Page("SaleProductReport"));
            var b = FinanceSteps.Bulk(false);
            var bulk = Tr(b.No);
            Assert.Contains(bulk, ByYear("SaleProductReport", Y));
            Assert.DoesNotContain(bulk, ByYear("SaleProductReport", Y - 1));
            // A deactivated bulk invoice must leave the sale report on both the head's page and
            // the finance manager's page.
            Site.Scalar("UPDATE Tbl_BulkInvoiceMaster SET IsActive=0 WHERE BulkPk=" + b.Bulk);
            Assert.DoesNotContain(bulk, Page("SaleProductReport")); // inactive
            Assert.DoesNotContain(bulk, Site.Staff("Finance Manager").Get("/Admin_Report/SaleProductReport"));
            var po = FinanceSteps.ReceivedPo();
            Lists($"{Tr(po.No)}<td>{po.Sup}</td><td>Recieved</td>", "Purchase_Product_Report", byYear: true);
            // An order received only in half is deleted by the inventory manager and must leave
            // the purchase report.
            var gone = FinanceSteps.ReceivedPo(status: "Half Recieve");
            Site.Staff("Inventory Manager").Get("/Inventory/Delete?orderPk=" + gone.Pk);
            Assert.DoesNotContain(Tr(gone.No), Page("Purchase_Product_Report")); // deleted
            Assert.Contains("/AdminHead/Purchase_Product_Report\"", Page("ReportDashboard"));
        }

        [Fact]
        public void ChangesItsOwnPassword()
        {
            var email = Site.Unique("head") + "@test.local"; // no page creates staff logins
            // The account starts with password old123.
            Site.Scalar("INSERT INTO Tbl_AdminLogin (AdminType, Email, IsActive, Name, Password) VALUES ('Admin Head', @e, 1, 'Head', 'old123')", ("@e", email));
            var me = Site.StaffAs("Admin Head", email, "old123");
            // The dashboard's form carries the signed-in head's key in a field named "pk".
            var pk = Regex.Match(me.Get("/AdminHead/Admin_DashBoard"), "name=\"pk\" value=\"(\\d+)\"").Groups[1].Value;
            // A post without the owner's session must get no alert. The unchanged login on the
            // next line shows the password stayed the same.
            foreach (var other in new[] { new Site(), head }) // not signed in; another admin head
                Assert.Null(Site.Alert(other.Post("/AdminHead/ChangePassword", ("pk", pk), ("Email", email), ("nPasswd", "x"))));
            Assert.Equal("Welcome to Admin Head  Zone", Login("old123"));
            Assert.Equal("Your Password Changed", Site.Alert(me.Post("/AdminHead/ChangePassword", ("pk", pk), ("Email", email), ("nPasswd", "new123"))));
            // Signs in from a fresh session and returns the login alert.
            string Login(string pw) => Site.Alert(new Site().Post("/Home/AdminLogin", ("UserId", email), ("Password", pw), ("user", "Admin Head")));
            Assert.Equal("Invalid User id and password", Login("old123"));
            Assert.Equal("Welcome to Admin Head  Zone", Login("new123"));
        }

        [Fact] // each month of the yearly sales chart has its own sales (two lines moved to January and February of an unused year)
        public void SalesChartGivesEachMonthItsOwnSales()
        {
            var o = ReturnsSteps.Delivered();
            // A year from 1000 to 1899 holds no other sales, so each month's total comes only from
            // the rows moved here.
            var y = new Random().Next(1000, 1900);
            for (var m = 1; m <= 2; m++)
                Site.Scalar($"UPDATE Tbl_Order SET CompleteOrderDate='{y}-0{m}-15' WHERE OrderNo=@o AND ProductFk=@p", ("@o", o.No), ("@p", o.Products[m - 1]));
            Site.Scalar($"UPDATE Tbl_BulkInvoiceMaster SET recieveDate='{y}-03-15' WHERE BulkPk=" + FinanceSteps.Bulk(false).Bulk); // a month of bulk sales only
            // The head's chart and the finance manager's chart must both match, for January,
            // February and March. Each month's Amount must equal 1.18 × (retail price × quantity +
            // active delivered or complete bulk totals), to 2 decimal places.
            foreach (var chart in new[] { head.Post("/AdminHead/GetSalePaymentDetailsByYear?year=" + y), Site.Staff("Finance Manager").Post("/Admin_Finance/GetSalePaymentDetailsByYear?year=" + y) })
                for (var m = 1; m <= 3; m++)
                    Assert.Equal(Convert.ToDouble(Site.Scalar($"SELECT 1.18*((SELECT IFNULL(SUM(ProductPrice*OrderQuantity),0) FROM Tbl_Order WHERE YEAR(CompleteOrderDate)={y} AND MONTH(CompleteOrderDate)={m}) + (SELECT IFNULL(SUM(TotalPrice),0) FROM Tbl_BulkInvoiceMaster WHERE IsActive=1 AND Status IN ('Delivered','Complete') AND YEAR(recieveDate)={y} AND MONTH(recieveDate)={m}))")),
                        double.Parse(Regex.Match(Regex.Match(chart, "{[^}]*\"month\":" + m + "[,}][^}]*").Value, "\"Amount\":([^,}]+)").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture), 2);
            // Year 999 lies below the random range, so its chart is an empty JSON array.
            Assert.Equal("[]", head.Post("/AdminHead/GetSalePaymentDetailsByYear?year=999"));
        }

        [Fact] // the first retail order, number 1000, counts as a sale
        public void SaleListIncludesOrder1000()
        {
            var o = PlacedOrder();
            // Records a payment of 5 against order number 1000 with this customer's id.
            Site.Staff("Finance Manager").Post("/Admin_Finance/SaveAddFund", ("order_no", "1000"), ("cust_FK", o.Customer.Uid + ""), ("fund_type", "Cash"), ("PayMode", "Full"), ("amount", "5"), ("transferdate", Day(0)));
            Assert.Contains(Tr(1000), Page("SaleList"));
        }

        [Fact] // only the admin head gets in; four stock pages answer with an alert
        public void PagesNeedTheAdminHeadSignIn()
        {
            // Without a sign-in, or with another role's sign-in, these pages show the login form.
            Assert.Contains("action=\"/Home/AdminLogin\"", new Site().Get("/AdminHead/FinanceDashboard"));
            Assert.Contains("action=\"/Home/AdminLogin\"", Site.Staff("Finance Manager").Get("/AdminHead/DashBoard"));
            Assert.Equal("Please Login...", Site.Alert(new Site().Get("/AdminHead/Stock_In")));
            foreach (var a in new[] { "GetPurchasePaymentDetailsByYear", "GetSalePaymentDetailsByYear" })
                Assert.Equal("\"PLease Login First !!!\"", new Site().Post($"/AdminHead/{a}?year={Y}"));
        }
    }
}
