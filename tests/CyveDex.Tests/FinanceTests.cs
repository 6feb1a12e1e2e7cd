using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text.RegularExpressions;
using Xunit;
using static CyveDex.Tests.FinanceSteps;

namespace CyveDex.Tests
{
    public class FinanceTests
    {
        readonly Site fin = Site.Staff("Finance Manager");
        static readonly int Y = DateTime.Now.Year, M = DateTime.Now.Month, D = DateTime.Now.Day;
        const string Bulks = "FROM Tbl_BulkInvoiceMaster WHERE IsActive=1 AND Status IN ('Delivered','Complete') AND YEAR(recieveDate)=";

        static string J(string json) => json.Trim('"');
        static string Row(string page, object first) => Regex.Match(page, $"<tr><td>{first}</td>[\\s\\S]*?</tr>").Value;
        static string Amount(string json, int month) => Regex.Match(Regex.Match(json, "\\{[^}]*\"month\":" + month + "[,}][^}]*").Value, "\"Amount\":([^,}]+)").Groups[1].Value;

        // a figure on a page against the same figure summed in MariaDB, read again when another test changed the data meanwhile
        static void Same(string sql, Func<string> page)
        {
            for (var i = 0; ; i++)
            {
                double a = Convert.ToDouble(Site.Scalar(sql)), p = double.Parse(page(), CultureInfo.InvariantCulture), b = Convert.ToDouble(Site.Scalar(sql));
                if (a == b || i == 5) { Assert.Equal(a, p, 2); return; }
            }
        }

        string Fund(object no, object cust, string amount, string type, params (string, string)[] more)
        {
            var f = new System.Collections.Generic.List<(string, string)> { ("order_no", no + ""), ("cust_FK", cust + ""), ("fund_type", type), ("PayMode", "Full"), ("amount", amount), ("transferdate", RetailSteps.Day(0)) };
            f.AddRange(more);
            return J(fin.Post("/Admin_Finance/SaveAddFund", f.ToArray()));
        }

        [Fact] // J31: completed bulk invoices still count, each month has its own sales, the tax is the chosen year's
        public void DashboardAndYearlyChartsAddUpTheData()
        {
            Bulk(true);
            string Chart(string action, int year) => fin.Post($"/Admin_Finance/{action}?year={year}");
            Same("SELECT IFNULL(SUM(Amount),0) FROM VWOrderProductMaster WHERE IsActive=1", () => Regex.Match(fin.Get("/Admin_Finance/DashBoard"), "id=\"pur\">([^<]*)").Groups[1].Value);
            Same($"SELECT IFNULL(SUM(Amount),0) FROM VWOrderProductMaster WHERE YEAR(Recieve_date)={Y} AND MONTH(Recieve_date)={M}", () => Amount(Chart("GetPurchasePaymentDetailsByYear", Y), M));
            Same($"SELECT 1.18*((SELECT IFNULL(SUM(ProductPrice*OrderQuantity),0) FROM Tbl_Order WHERE YEAR(CompleteOrderDate)={Y} AND MONTH(CompleteOrderDate)={M}) + (SELECT IFNULL(SUM(TotalPrice),0) {Bulks}{Y} AND MONTH(recieveDate)={M}))",
                () => Amount(Chart("GetSalePaymentDetailsByYear", Y), M));
            Same($"SELECT (SELECT IFNULL(SUM(TotalPrice*percentage/100),0) {Bulks}{Y}) + (SELECT IFNULL(SUM(OrderQuantity*ProductPrice*TaxPersent/100),0) FROM Tbl_Order WHERE OrderStatus IN ('Delivered','Complete') AND YEAR(CompleteOrderDate)={Y})",
                () => Chart("GetTaxsAmountByYear", Y));
            Assert.Equal("0", Chart("GetTaxsAmountByYear", 1999));
            Assert.Equal("[]", Chart("GetSalePaymentDetailsByYear", 1999));
        }

        [Fact] // J32
        public void RecordsASupplierInvoiceWithItsDocument()
        {
            var po = ReceivedPo();
            Assert.Contains($"<td>{po.No}</td><td>{po.Sup}</td><td>Recieved</td>", fin.Get("/Admin_Finance/PurchasePayment"));
            Assert.Contains($"\"suppliername\":\"{po.Sup}\"", fin.Get("/Admin_Finance/purchasePayDetail?orderNo=" + po.No));
            Assert.Contains($"\"recieveQntt\":5,", fin.Get("/Admin_Finance/purchasePayDetail?orderPK=" + po.Pk));
            Assert.Equal("Something Error !!!", Invoice(fin, po.Pk, "INV" + po.No, "", "18"));
            Assert.Equal("Record Update ....", Invoice(fin, po.Pk, "INV" + po.No, "1000", "18"));
            var row = Row(fin.Get($"/Admin_Finance/PurchasePayment?day={D}&month={M}&year={Y}"), po.No);
            Assert.Contains($"<td>INV{po.No}</td><td>1000</td><td>18</td>", row);
            Assert.Equal("scanned bill", fin.Get(Regex.Match(row, $"/CompleteImage/Invoice_Of{po.No}_[^\"]+\\.pdf").Value));
            Assert.Equal("", Row(fin.Get($"/Admin_Finance/PurchasePayment?month={M}&year=1999"), po.No));
        }

        [Fact] // J33
        public void SalesReceivedListDeliveredOrdersAndBulkCustomers()
        {
            var o = ReturnsSteps.Delivered();
            var b = Bulk(false);
            var page = fin.Get("/Admin_Finance/PurchaseRecieved");
            Assert.Matches("<td>Delivered</td><td>Paid</td>", Row(page, o.No));
            Assert.Matches($"STVB/2223/\\d+</td><td>400</td><td>Delivered</td>.*UserId={b.Uid}\"", Row(page, b.No));
        }

        [Fact] // J34
        public void ReturnsListPendingReturnsByMonth()
        {
            var o = ReturnsSteps.Delivered();
            o.Customer.Post("/Home/ProductReturn", ("OrderId", o.No + ""), ("ProductId", o.Products[0] + ""), ("Reasion", "torn bag"), ("changep", "Change Product"));
            foreach (var page in new[] { "PurchaseReturn", "SaleReturn" })
            {
                Assert.Contains("torn bag", Row(fin.Get("/Admin_Finance/" + page), o.No));
                Assert.Contains("torn bag", Row(fin.Get($"/Admin_Finance/{page}?Year={Y}&Month={M}"), o.No));
                Assert.Equal("", Row(fin.Get($"/Admin_Finance/{page}?Year=1999&Month={M}"), o.No));
            }
        }

        [Fact] // J35, J40
        public void RecordsACustomerPaymentOncePerOrder()
        {
            var o = ReturnsSteps.Delivered();
            Assert.Equal("Payment detail successfully added", Fund(o.No, o.Uid, "750", "Online Transaction", ("transactid", "TX" + o.No)));
            Assert.Equal("This Order No. Already Exist. ! Please Add Another Order No.", Fund(o.No, o.Uid, "750", "Cash"));
            Assert.Equal("An order No. Or User  Does Not Exist.", Fund(5, 0, "1", "Cash", ("DistFk", "0")));
            Assert.Contains("<td>Online Transaction</td><td>Full</td><td>750</td>", Row(fin.Get("/Admin_Finance/AddFund"), o.No));
            Assert.Contains($"\"order_no\":{o.No},\"cust_FK\":{o.Uid}", fin.Get("/Admin_Finance/PaymentDetail?UserId=" + o.Uid));
            Assert.Contains("<td>750</td>", Row(fin.Get($"/Admin_Finance/TotalSaleRecord?day={D}&month={M}&year={Y}"), o.No));
            Assert.Equal("", Row(fin.Get($"/Admin_Finance/TotalSaleRecord?day={D}&month={M}&year=1999"), o.No));
        }

        [Fact] // J36: the order has two lines
        public void RecordsEditsAndDeletesAPurchaseExpense()
        {
            var o = ReturnsSteps.Delivered();
            var sup = AccountSteps.Supplier(Site.Staff("Admin"));
            string Save(object pk, object no, int amount) => J(fin.Get($"/Admin_Finance/SavePurchaseExpense?PurchaseExpensePk={pk}&orderNo={no}&supllierFk={sup.Pk}&ExpenseType=Freight&ExAmount={amount}&Remark=truck"));
            Assert.Equal("Expense Record Saved ...", Save(0, o.No, 120));
            Assert.Equal("This Order No. Already Exist. ! Please Add Another Order No ...", Save(0, o.No, 90));
            Assert.Equal("An Order No Does Not Exist...", Save(0, 999999, 90));
            var pk = Regex.Match(Row(fin.Get("/Admin_Finance/PurchaseExpense"), o.No), @"edit\((\d+)\)").Groups[1].Value;
            Assert.Contains("\"ExAmount\":120,", fin.Get("/Admin_Finance/PurchaseExpense?pk=" + pk));
            Assert.Equal("Expense Record Saved ...", Save(pk, o.No, 150));
            Assert.Contains($"<td>{sup.Name}</td><td>Freight</td><td>150</td>", Row(fin.Get("/Admin_Finance/PurchaseExpense"), o.No));
            Assert.Equal("Record Deleted ...", J(fin.Get("/Admin_Finance/Delete?purchaseExpense=" + pk)));
            Assert.Equal("", Row(fin.Get("/Admin_Finance/PurchaseExpense"), o.No));
            Assert.Equal("Something Error !!!", J(fin.Get("/Admin_Finance/Delete")));
        }

        [Fact] // J37: a two-line order of its own customer, and a completed bulk order
        public void RecordsEditsAndDeletesASaleExpense()
        {
            var o = ReturnsSteps.Delivered();
            var b = Bulk(true);
            string Save(object pk, object no, int cust, int amount) => J(fin.Get($"/Admin_Finance/SaveSaleExpense?SaleExPk={pk}&OrderNos={no}&customerFk={cust}&ExpenseType=Packing&ExAmounts={amount}&Remark=box"));
            Assert.Equal("An Order No Does Not Exist...", Save(0, o.No, b.Uid, 40));
            Assert.Equal("Expense Record Saved ...", Save(0, o.No, o.Uid, 40));
            Assert.Equal("Expense Record Saved ...", Save(0, b.No, b.Uid, 25));
            Assert.Equal("This Order No. Already Exist. ! Please Add Another Order No ...", Save(0, b.No, b.Uid, 25));
            var pk = Regex.Match(Row(fin.Get("/Admin_Finance/SaleExpense"), o.No), @"edit\((\d+)\)").Groups[1].Value;
            Assert.Contains("\"ExAmounts\":40,", fin.Get("/Admin_Finance/SaleExpense?pk=" + pk));
            Assert.Equal("Expense Record Updated ...", Save(pk, o.No, o.Uid, 45));
            Assert.Contains("<td>Packing</td><td>45</td>", Row(fin.Get("/Admin_Finance/SaleExpense"), o.No));
            Assert.Equal("Record Deleted ...", J(fin.Get("/Admin_Finance/Delete?SaleExpsense=" + pk)));
            var page = fin.Get("/Admin_Finance/SaleExpense");
            Assert.Equal("", Row(page, o.No));
            Assert.Contains("<td>Packing</td><td>25</td>", Row(page, b.No));
        }

        [Fact] // J38
        public void PaysASupplierAndListsThePayments()
        {
            var po = ReceivedPo();
            Invoice(fin, po.Pk, "INV" + po.No, "800", "5");
            string Pay(string amount) => J(fin.Get($"/Admin_Finance/SavePaidSuppAmount?supfk={po.SupPk}&amn={amount}&payMode=Cash&Desc=part"));
            Assert.Equal("Something Error ...", Pay(""));
            Assert.Equal("Record Added ...", Pay("500"));
            Assert.Equal("Record Added ...", Pay("300"));
            var link = $"SupPk={po.SupPk}\">{po.Sup}</a></td><td>";
            Assert.Contains(link + "300</td>", fin.Get("/Admin_Finance/PaidToSupplier"));
            var account = fin.Get("/Admin_Finance/totalPaidToSupplier?SupPk=" + po.SupPk);
            Assert.Contains($"<td>{po.Sup}</td><td>500</td>", account);
            Assert.Contains($"<td>{po.Sup}</td><td>300</td>", account);
            Assert.Contains($"<td>{po.No}</td><td>Recieved</td><td>INV{po.No}</td><td>800</td><td>5</td>", account);
            Assert.Contains(link, fin.Get("/Admin_Finance/SuplierPaidRecord"));
            Assert.Contains(link + "500</td>", fin.Get($"/Admin_Finance/TotalPurchaseRecord?day={D}&month={M}&year={Y}"));
            Assert.DoesNotContain(link, fin.Get($"/Admin_Finance/TotalPurchaseRecord?day={D}&month={M}&year=1999"));
        }

        [Fact] // J39
        public void ShowsABulkCustomersInvoicesAndPayments()
        {
            var b = Bulk(false);
            Assert.Equal("Payment detail successfully added", Fund(b.No, b.Uid, "200", "By Cheque", ("chequeno", "CQ" + b.No)));
            var page = fin.Get("/Admin_Finance/BulkOrderUserPayDetail?UserId=" + b.Uid);
            Assert.Contains("<h3>Account of Test Q User</h3>", page);
            Assert.Matches($"<td>{b.No}</td><td>STVB/2223/\\d+</td><td>400</td><td>5</td>", page);
            Assert.Contains($"<td>{b.No}</td><td>By Cheque</td><td>Full</td><td>200</td>", page);
            Assert.Contains("\"chequeno\":\"CQ" + b.No, fin.Get("/Admin_Finance/PaymentDetail?UserId=" + b.Uid));
        }

        [Fact] // J02-J07: reports and the three exports of this month
        public void ReportsAndExportsShowThisMonthsPurchasesAndSales()
        {
            var po = ReceivedPo();
            var o = ReturnsSteps.Delivered();
            ReturnsSteps.CustomerComplaint(o, o.Products[0], "Leak");
            Invoice(fin, po.Pk, "INV" + po.No, "1000", "18");
            Assert.Contains("/Admin_Report/Export\"", fin.Get("/Admin_Report/DashBoard"));
            Assert.Contains($"<td>{po.Prod}</td><td>5</td><td>10</td>", fin.Get($"/Admin_Report/Product_Report?Year={Y}&Month={M}"));
            var invoiced = $"<td>{po.No}</td><td>{po.Sup}</td><td>INV{po.No}</td><td>1000</td><td>18</td>";
            Assert.Contains(invoiced, fin.Get($"/Admin_Report/Purchase_Product_Report?Year={Y}&Month={M}"));
            Assert.Contains($"\"Invoice\":\"INV{po.No}\"", fin.Get($"/Admin_Report/PurchaseFilter?Year={Y}&Month={M}"));
            Assert.DoesNotContain($"INV{po.No}", fin.Get($"/Admin_Report/PurchaseFilter?Year=1999&Month={M}"));
            Assert.Contains("<td>Delivered</td>", Row(fin.Get("/Admin_Report/SaleProductReport"), o.No));
            Assert.Contains($"<td>{o.No}</td><td>Test Q User</td>", fin.Get("/Admin_Report/SaleReturnReport"));

            var anyone = new Site();
            Assert.Contains($"<td>{o.No}</td>", anyone.Get($"/Admin_Report/ExportExcel?Month={M}&Year={Y}"));
            Assert.Matches($"<td>INV{po.No}</td>(<td>[^<]*</td>)*?<td>1180</td>", anyone.Get($"/Admin_Report/ExportExcelOfPurchase?Month={M}&Year={Y}"));
            Assert.Equal("", anyone.Get("/Admin_Report/ExportExcel?Month=" + M));
            var xlsx = anyone.Client.GetByteArrayAsync($"/Admin_Report/Export?Month={M}&Year={Y}").Result;
            Assert.Equal("PK", System.Text.Encoding.ASCII.GetString(xlsx, 0, 2));
            using (var zip = new ZipArchive(new MemoryStream(xlsx)))
            using (var sheet = new StreamReader(zip.GetEntry("xl/worksheets/sheet1.xml").Open()))
                Assert.Matches($"<x:t>{po.No}</x:t>.*?<x:t>INV{po.No}</x:t>.*?<x:t>1000</x:t>.*?<x:t>180</x:t>.*?<x:t>1180</x:t>.*?<x:t>{po.Sup}</x:t>", sheet.ReadToEnd());
        }

        [Fact] // J01
        public void LegacyPurchasePaymentPageFiltersByMonth()
        {
            var po = ReceivedPo();
            Invoice(fin, po.Pk, "INV" + po.No, "300", "12");
            var q = "/Finance/Purchase_Payment?filter=1&date=0&month=";
            Assert.Contains($"<td>INV{po.No}</td><td>300</td><td>12</td>", Row(fin.Get($"{q}{M}&year={Y}"), po.No));
            Assert.Equal("", Row(fin.Get($"{q}{M}&year=1999"), po.No));
            var wrong = fin.Get($"{q}-- Select Here --&year={Y}");
            Assert.Equal("Please Select Month And Year...", Site.Alert(wrong));
            Assert.Contains("href='/Finance/Purchase_Payment'", wrong);
            Assert.Contains("href='/Home/Login'", new Site().Get("/Finance/Purchase_Payment"));
        }
    }
}
