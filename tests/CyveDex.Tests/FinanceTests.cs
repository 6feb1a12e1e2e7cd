/*
 * Checks the finance manager's pages against data made through the site: the dashboard and yearly
 * charts, supplier invoices with uploaded documents, sales received, pending returns, customer and
 * supplier payments, purchase and sale expenses, reports and exports, and the older Finance
 * purchase-payment page. Each test builds its own orders through FinanceSteps, ReturnsSteps,
 * BulkSteps and DistributorSteps, then reads pages through one signed-in Finance Manager session.
 * Totals are compared through Same with sums computed directly in MariaDB, retrying while the data
 * is changing. Row checks instead pick out the one table row that starts with this test's order
 * number, and a filter on the year 1999 serves as a period that holds none of it.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using static System.Globalization.CultureInfo;
using System.Text.RegularExpressions;
using Xunit;
using static CyveDex.Tests.FinanceSteps;

namespace CyveDex.Tests
{
    public class FinanceTests
    {
        /// <summary>
        /// xUnit makes a new class instance for each test, so each test signs in its own Finance
        /// Manager session.
        /// </summary>
        readonly Site fin = Site.Staff("Finance Manager");
        /// <summary>
        /// Today's year, month and day are read once, when the class loads, and are used to filter
        /// pages and SQL to the period the test data was made in.
        /// </summary>
        static readonly int Y = DateTime.Now.Year, M = DateTime.Now.Month, D = DateTime.Now.Day;
        /// <summary>
        /// A shared SQL prefix for active delivered or completed bulk invoices; callers append a
        /// year and, where needed, a month condition.
        /// </summary>
        const string Bulks = "FROM Tbl_BulkInvoiceMaster WHERE IsActive=1 AND Status IN ('Delivered','Complete') AND YEAR(recieveDate)=";

        string Get(string path) => fin.Get("/Admin_Finance/" + path);
        /// <summary>
        /// Finance actions answer a JSON string, so the surrounding double quotes are stripped
        /// before comparing messages.
        /// </summary>
        string Json(string path) => Get(path).Trim('"');
        /// <summary>
        /// Returns the first table row whose first cell is exactly first, matched non-greedily up
        /// to its closing tag. It gives an empty string when no such row exists, which tests
        /// compare with "" to prove a row is absent.
        /// </summary>
        static string Row(string page, object first) => Regex.Match(page, $"<tr><td>{first}</td>[\\s\\S]*?</tr>").Value;
        /// <summary>
        /// Finds the first JSON object whose month is this month and returns its Amount text; the
        /// [,}] stops month 1 from matching 11 or 12. For example, with M = 1 and
        /// [{"month":11,"Amount":5},{"month":1,"Amount":7}] it returns 7.
        /// </summary>
        static string Amount(string json) => Regex.Match(Regex.Match(json, $"{{[^}}]*\"month\":{M}[,}}][^}}]*").Value, "\"Amount\":([^,}]+)").Groups[1].Value;

        // a page's figure against the same sum in MariaDB, read again if another test changed the data meanwhile
        static void Same(string sql, Func<string> page)
        {
            for (var i = 0; ; i++)
            {
                // The sum is read before and after the page, and the page's figure is only checked
                // once both reads agree. After six attempts (i from 0 to 5) it is checked anyway,
                // and the comparison is to two decimal places.
                double a = Convert.ToDouble(Site.Scalar(sql)), p = double.Parse(page(), InvariantCulture), b = Convert.ToDouble(Site.Scalar(sql));
                if (a == b || i == 5) { Assert.Equal(a, p, 2); return; }
            }
        }

        string Fund(object no, object cust, string amount, string type, params (string, string)[] more)
        {
            // Every payment is a full one dated today; extra fields, such as a transaction or
            // cheque number, are appended through more.
            var f = new[] { ("order_no", no + ""), ("cust_FK", cust + ""), ("fund_type", type), ("PayMode", "Full"), ("amount", amount), ("transferdate", RetailSteps.Day(0)) };
            return fin.Post("/Admin_Finance/SaveAddFund", f.Concat(more).ToArray()).Trim('"');
        }

        [Fact] // completed bulk invoices still count, each month has its own sales, the tax is the chosen year's
        public void DashboardAndYearlyCharts()
        {
            // A completed bulk order and a received purchase order make sure this month has both
            // sales and purchases to sum.
            Bulk(true);
            ReceivedPo();
            string Chart(string action, int year) => fin.Post($"/Admin_Finance/{action}?year={year}");
            Same("SELECT SUM(Amount) FROM VWOrderProductMaster WHERE IsActive=1", () => Regex.Match(Get("DashBoard"), "id=\"pur\">([^<]*)").Groups[1].Value);
            Same($"SELECT SUM(Amount) FROM VWOrderProductMaster WHERE YEAR(Recieve_date)={Y} AND MONTH(Recieve_date)={M}", () => Amount(Chart("GetPurchasePaymentDetailsByYear", Y)));
            // The sales chart's month figure is expected to be 1.18 times the sum of this month's
            // completed retail order lines and delivered or completed bulk invoice totals.
            Same($"SELECT 1.18*((SELECT IFNULL(SUM(ProductPrice*OrderQuantity),0) FROM Tbl_Order WHERE YEAR(CompleteOrderDate)={Y} AND MONTH(CompleteOrderDate)={M}) + (SELECT SUM(TotalPrice) {Bulks}{Y} AND MONTH(recieveDate)={M}))",
                () => Amount(Chart("GetSalePaymentDetailsByYear", Y)));
            Same($"SELECT (SELECT SUM(TotalPrice*percentage/100) {Bulks}{Y}) + (SELECT IFNULL(SUM(OrderQuantity*ProductPrice*TaxPersent/100),0) FROM Tbl_Order WHERE OrderStatus IN ('Delivered','Complete') AND YEAR(CompleteOrderDate)={Y})",
                () => Chart("GetTaxsAmountByYear", Y));
            // A year with no data gives a tax of "0" and an empty sales array rather than an
            // error.
            Assert.Equal("0", Chart("GetTaxsAmountByYear", 1999));
            Assert.Equal("[]", Chart("GetSalePaymentDetailsByYear", 1999));
        }

        [Fact]
        public void SupplierInvoiceWithItsDocument()
        {
            var po = ReceivedPo();
            Assert.Contains($"<td>{po.No}</td><td>{po.Sup}</td><td>Recieved</td>", Get("PurchasePayment"));
            Assert.Contains($"\"suppliername\":\"{po.Sup}\"", Get("purchasePayDetail?orderNo=" + po.No));
            Assert.Contains("\"recieveQntt\":5,", Get("purchasePayDetail?orderPK=" + po.Pk));
            // An invoice is refused when its amount is empty, or when the uploaded document is a
            // .txt file instead of a PDF.
            Assert.Equal("Something Error !!!", Invoice(fin, po.Pk, "INV" + po.No, "", "18"));
            Assert.Equal("Something Error !!!", Site.Alert(fin.PostFiles("/Admin_Finance/SaveInvoiceDoc", new[] { ("OrderPk", po.Pk + ""), ("Invoice", "X"), ("Amounts", "1"), ("Taxs", "1") }, ("Docs", "bill.txt", Doc))));
            // A signed-out post is answered with the sign-in page, which carries no alert, so
            // Alert gives null.
            Assert.Null(Invoice(new Site(), po.Pk, "X", "1", "1")); // not signed in: the sign-in page
            Assert.Equal("Record Update ....", Invoice(fin, po.Pk, "INV" + po.No, "1000", "18"));
            var row = Row(Get($"PurchasePayment?day={D}&month={M}&year={Y}"), po.No);
            Assert.Contains($"<td>INV{po.No}</td><td>1000</td><td>18</td>", row);
            // The saved document's link, named after the order number, serves back exactly the
            // bytes that were uploaded.
            Assert.Equal("scanned bill", fin.Get(Regex.Match(row, $"/CompleteImage/Invoice_Of{po.No}_[^\"]+\\.pdf").Value));
            Assert.Equal("", Row(Get($"PurchasePayment?month={M}&year=1999"), po.No));
        }

        [Fact] // one row per bulk customer (here with two invoices of different statuses) and for the distributors' own orders
        public void SalesReceived()
        {
            var o = ReturnsSteps.Delivered();
            var b = Bulk(false);
            var prod = BulkSteps.Products(1)[0].Pk;
            var d = DistributorSteps.Distributor();
            // The customer's second bulk order and the distributor's own order give two kinds of
            // bulk rows, one linked by user and one by distributor.
            DistributorSteps.Assigned(d.Pk, b.Uid, prod, 3); // the customer's second bulk order, not yet priced
            DistributorSteps.Order(d.Site, d.Pk, prod, 2);
            var page = Get("PurchaseRecieved");
            Assert.Contains("<td>Delivered</td><td>Paid</td>", Row(page, o.No));
            // Each pair holds the link pattern of a row and the SQL condition for its owner: a
            // bulk customer matched by UserPk, or a distributor's order with no user. The row's
            // cells must equal the view's values for the same order number.
            foreach (var (link, owner) in new[] { ($"UserId={b.Uid}", $"UserPk={b.Uid}"), ("Disfk=\\d+", "UserPk IS NULL") })
            {
                var m = Regex.Match(page, $"<tr><td>(\\d+)</td><td>([^<]*)</td><td>([^<]*)</td><td>([^<]*)</td><td>([^<]*)</td>\\s*<td><a href=\"/Admin_Finance/BulkOrderUserPayDetail\\?{link}\"");
                // InvariantCulture keeps decimals such as 375.5 in the same form the page prints.
                string Db(string column) => Convert.ToString(Site.Scalar($"SELECT {column} FROM VWBulkInvoiceMaster WHERE IsActive=1 AND {owner} AND OrderNo=@n", ("@n", m.Groups[1].Value)), InvariantCulture);
                Assert.Equal(new[] { Db("IFNULL(Name, distCustname)"), Db("Invoice"), Db("TotalPrice"), Db("Status") }, new[] { m.Groups[2].Value, m.Groups[3].Value, m.Groups[4].Value, m.Groups[5].Value });
                Assert.NotEqual("", m.Groups[2].Value); // the customer's or the distributor's name
            }
        }

        [Fact]
        public void PendingReturnsByMonth()
        {
            var o = ReturnsSteps.Delivered();
            // A change-product return request has to appear, with its reason, on both the
            // purchase-return and the sale-return pages for this month.
            o.Customer.Post("/Home/ProductReturn", ("OrderId", o.No + ""), ("ProductId", o.Products[0] + ""), ("Reasion", "torn bag"), ("changep", "Change Product"));
            foreach (var page in new[] { "PurchaseReturn", "SaleReturn" })
            {
                Assert.Contains("torn bag", Row(Get($"{page}?Year={Y}&Month={M}"), o.No));
                Assert.Equal("", Row(Get($"{page}?Year=1999&Month={M}"), o.No));
            }
        }

        [Fact]
        public void CustomerPaymentOncePerOrder()
        {
            var o = ReturnsSteps.Delivered();
            // The signed-out answer is itself a JSON string, so the expected text keeps its
            // quotes.
            Assert.Equal("\"PLease Login First !!!\"", new Site().Post("/Admin_Finance/SaveAddFund", ("order_no", o.No + ""), ("cust_FK", o.Uid + ""), ("fund_type", "Cash"), ("amount", "1")));
            Assert.Equal("Payment detail successfully added", Fund(o.No, o.Uid, "750", "Online Transaction", ("transactid", "TX" + o.No)));
            // A second payment for the same order is refused. Order 5 with customer 0 fails as an
            // order or user that does not exist.
            Assert.Equal("This Order No. Already Exist. ! Please Add Another Order No.", Fund(o.No, o.Uid, "750", "Cash"));
            Assert.Equal("An order No. Or User  Does Not Exist.", Fund(5, 0, "1", "Cash", ("DistFk", "0")));
            Assert.Contains("<td>Online Transaction</td><td>Full</td><td>750</td>", Row(Get("AddFund"), o.No));
            Assert.Contains($"\"order_no\":{o.No},\"cust_FK\":{o.Uid}", Get("PaymentDetail?UserId=" + o.Uid));
            Assert.Contains("<td>750</td>", Row(Get($"TotalSaleRecord?day={D}&month={M}&year={Y}"), o.No));
            Assert.Equal("", Row(Get($"TotalSaleRecord?day={D}&month={M}&year=1999"), o.No));
        }

        [Fact] // the order has two lines
        public void PurchaseExpenseSavedEditedDeleted()
        {
            var o = ReturnsSteps.Delivered();
            var sup = AccountSteps.Supplier(Site.Staff("Admin"));
            // A key of 0 saves a new expense, and an existing key updates that record with the
            // same message.
            string Save(object pk, object no, int amount) => Json($"SavePurchaseExpense?PurchaseExpensePk={pk}&orderNo={no}&supllierFk={sup.Pk}&ExpenseType=Freight&ExAmount={amount}&Remark=truck");
            Assert.Equal("Expense Record Saved ...", Save(0, o.No, 120));
            Assert.Equal("\"PLease Login First !!!\"", new Site().Get($"/Admin_Finance/SavePurchaseExpense?PurchaseExpensePk=0&orderNo={o.No}&ExAmount=1"));
            // Only one purchase expense is allowed per order number, and an unknown order number
            // is refused.
            Assert.Equal("This Order No. Already Exist. ! Please Add Another Order No ...", Save(0, o.No, 90));
            Assert.Equal("An Order No Does Not Exist...", Save(0, 999999, 90));
            // The edit(n) call in the order's row gives the expense key, which is used to reload,
            // update and delete it.
            var pk = Regex.Match(Row(Get("PurchaseExpense"), o.No), @"edit\((\d+)\)").Groups[1].Value;
            Assert.Contains("\"ExAmount\":120,", Get("PurchaseExpense?pk=" + pk));
            Assert.Equal("Expense Record Saved ...", Save(pk, o.No, 150));
            Assert.Contains($"<td>{sup.Name}</td><td>Freight</td><td>150</td>", Row(Get("PurchaseExpense"), o.No));
            Assert.Equal("\"PLease Login First !!!\"", new Site().Get("/Admin_Finance/Delete?purchaseExpense=" + pk));
            Assert.Equal("Record Deleted ...", Json("Delete?purchaseExpense=" + pk));
            Assert.Equal("", Row(Get("PurchaseExpense"), o.No));
        }

        [Fact] // a two-line order of its own customer, and a completed bulk order
        public void SaleExpenseSavedEditedDeleted()
        {
            var o = ReturnsSteps.Delivered();
            var b = Bulk(true);
            string Save(object pk, object no, int cust, int amount) => Json($"SaveSaleExpense?SaleExPk={pk}&OrderNos={no}&customerFk={cust}&ExpenseType=Packing&ExAmounts={amount}&Remark=box");
            // The order number must belong to the given customer, so the retail order is refused
            // with the bulk customer's key. Both retail and bulk order numbers are accepted.
            Assert.Equal("An Order No Does Not Exist...", Save(0, o.No, b.Uid, 40));
            Assert.Equal("Expense Record Saved ...", Save(0, o.No, o.Uid, 40));
            Assert.Equal("Expense Record Saved ...", Save(0, b.No, b.Uid, 25));
            Assert.Equal("This Order No. Already Exist. ! Please Add Another Order No ...", Save(0, b.No, b.Uid, 25));
            var pk = Regex.Match(Row(Get("SaleExpense"), o.No), @"edit\((\d+)\)").Groups[1].Value;
            // Unlike purchase expenses, an update here answers Expense Record Updated.
            Assert.Equal("Expense Record Updated ...", Save(pk, o.No, o.Uid, 45));
            Assert.Contains("<td>Packing</td><td>45</td>", Row(Get("SaleExpense"), o.No));
            // Deleting the retail order's expense leaves the bulk order's expense of 25 listed.
            Assert.Equal("Record Deleted ...", Json("Delete?SaleExpsense=" + pk));
            Assert.Equal("", Row(Get("SaleExpense"), o.No));
            Assert.Contains("<td>Packing</td><td>25</td>", Row(Get("SaleExpense"), b.No));
        }

        [Fact]
        public void SupplierPaidAndListed()
        {
            var po = ReceivedPo();
            Invoice(fin, po.Pk, "INV" + po.No, "800", "5");
            string Pay(string amount) => Json($"SavePaidSuppAmount?supfk={po.SupPk}&amn={amount}&payMode=Cash&Desc=part");
            // An empty amount is refused. Two payments of 500 and 300 are then both recorded
            // today.
            Assert.Equal("Something Error ...", Pay(""));
            Assert.Equal("\"PLease Login First !!!\"", new Site().Get($"/Admin_Finance/SavePaidSuppAmount?supfk={po.SupPk}&amn=9&payMode=Cash"));
            Assert.Equal("Record Added ...", Pay("500"));
            Assert.Equal("Record Added ...", Pay("300"));
            var link = $"SupPk={po.SupPk}\">{po.Sup}</a></td><td>";
            // The paid list and the supplier's account show 300 beside the supplier, while today's
            // purchase record shows 500; the account also lists the invoice of 800 with a tax of
            // 5.
            Assert.Contains(link + "300</td>", Get("PaidToSupplier"));
            var account = Get("totalPaidToSupplier?SupPk=" + po.SupPk);
            Assert.Contains($"<td>{po.Sup}</td><td>300</td>", account);
            Assert.Contains($"<td>{po.No}</td><td>Recieved</td><td>INV{po.No}</td><td>800</td><td>5</td>", account);
            Assert.Contains(link, Get("SuplierPaidRecord"));
            Assert.Contains(link + "500</td>", Get($"TotalPurchaseRecord?day={D}&month={M}&year={Y}"));
            Assert.DoesNotContain(link, Get($"TotalPurchaseRecord?day={D}&month={M}&year=1999"));
        }

        [Fact]
        public void BulkCustomersInvoicesAndPayments()
        {
            var b = Bulk(false);
            // The bulk order from FinanceSteps totals 4 × 50 + 2 × 100 = 400 with 5% GST, and 200
            // of it is paid by cheque.
            Assert.Equal("Payment detail successfully added", Fund(b.No, b.Uid, "200", "By Cheque", ("chequeno", "CQ" + b.No)));
            var page = Get("BulkOrderUserPayDetail?UserId=" + b.Uid);
            Assert.Contains("<h3>Account of Test Q User</h3>", page);
            Assert.Matches($"<td>{b.No}</td><td>STVB/2223/\\d+</td><td>400</td><td>5</td>", page);
            Assert.Contains($"<td>{b.No}</td><td>By Cheque</td><td>Full</td><td>200</td>", page);
        }

        [Fact] // reports and the three exports of this month
        public void ReportsAndExports()
        {
            var po = ReceivedPo();
            var o = ReturnsSteps.Delivered(quantity: 2);
            // The retail order has quantity 2, and its complaint feeds the sale-return report; the
            // invoice gives 1000 with a tax of 18.
            ReturnsSteps.CustomerComplaint(o, o.Products[0], "Leak");
            Invoice(fin, po.Pk, "INV" + po.No, "1000", "18");
            string R(string path) => fin.Get("/Admin_Report/" + path);
            var ym = $"Year={Y}&Month={M}";
            Assert.Contains($"<td>{po.Prod}</td><td>55</td><td>10</td>", R("Product_Report?" + ym));
            Assert.Contains($"<td>{po.No}</td><td>{po.Sup}</td><td>INV{po.No}</td><td>1000</td><td>18</td>", R("Purchase_Product_Report?" + ym));
            Assert.Contains($"\"Invoice\":\"INV{po.No}\"", R("PurchaseFilter?" + ym));
            Assert.Contains("<td>Delivered</td>", Row(R("SaleProductReport"), o.No));
            Assert.Contains($"<td>{o.No}</td><td>Test Q User</td>", R("SaleReturnReport"));

            var anyone = fin;
            foreach (var a in new[] { "ExportExcel", "ExportExcelOfPurchase", "Export" })
                Assert.Contains("action=\"/Home/AdminLogin\"", new Site().Get($"/Admin_Report/{a}?" + ym));
            Assert.Matches($"<td>[^<]*{Y}[^<]*</td><td>{o.No}</td><td>[^<]*</td><td>200</td>", anyone.Get("/Admin_Report/ExportExcel?" + ym)); // date; 2 x 100
            // A tax of 18 on 1000 is 180, for a total of 1000 + 180 = 1180.
            Assert.Contains($"<td>{po.No}</td><td>INV{po.No}</td><td>1000</td><td>180</td><td>1180</td>", anyone.Get("/Admin_Report/ExportExcelOfPurchase?" + ym));
            // A month without a year gives an empty export.
            Assert.Equal("", anyone.Get("/Admin_Report/ExportExcel?Month=" + M));
            var xlsx = anyone.Client.GetByteArrayAsync("/Admin_Report/Export?" + ym).Result;
            // An xlsx file is a zip archive, so it starts with PK. The first sheet's XML must hold
            // the purchase cells in order, ending with the supplier's name.
            Assert.Equal("PK", System.Text.Encoding.ASCII.GetString(xlsx, 0, 2));
            using (var zip = new ZipArchive(new MemoryStream(xlsx)))
            using (var sheet = new StreamReader(zip.GetEntry("xl/worksheets/sheet1.xml").Open()))
                Assert.Matches($"<x:t>{po.No}</x:t>.*?<x:t>INV{po.No}</x:t>.*?<x:t>1000</x:t>.*?<x:t>180</x:t>.*?<x:t>1180</x:t>.*?<x:t>{po.Sup}</x:t>", sheet.ReadToEnd());
        }

        [Fact]
        public void LegacyPurchasePaymentsByMonth()
        {
            var po = ReceivedPo();
            Invoice(fin, po.Pk, "INV" + po.No, "300", "12");
            // The older page takes filter=1 and date=0 with a month and year; the month's
            // placeholder text raises an alert asking for both.
            var q = "/Finance/Purchase_Payment?filter=1&date=0&month=";
            Assert.Contains($"<td>INV{po.No}</td><td>300</td><td>12</td>", Row(fin.Get($"{q}{M}&year={Y}"), po.No));
            Assert.Equal("", Row(fin.Get($"{q}{M}&year=1999"), po.No));
            Assert.Equal("Please Select Month And Year...", Site.Alert(fin.Get($"{q}-- Select Here --&year={Y}")));
            // Signed out, the older page links to /Home/Login rather than to the admin sign-in.
            Assert.Contains("href='/Home/Login'", new Site().Get("/Finance/Purchase_Payment"));
        }
    }
}
