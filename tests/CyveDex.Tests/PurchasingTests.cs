/*
 * Drives the inventory manager's purchasing pages over HTTP and checks their answers: raising
 * supplier order lines, finalising them into orders, receiving stock, returning goods, watching
 * low stock and deleting orders, suppliers and products. Each test makes its own suppliers and
 * products, so tests do not share rows. The helpers chain together: AddLine posts an open line,
 * Order finalises it, and Row then reads the order's pk and status back from the order page. Line
 * pulls the ordprodPk that Receive and the return posts need, and Stock builds the dashboard row
 * text that stock assertions look for.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;
using static CyveDex.Tests.CatalogueSteps;

namespace CyveDex.Tests
{
    public class PurchasingTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own signed-in
        /// inventory manager and admin sites.
        /// </summary>
        readonly Site inv = Site.Staff("Inventory Manager");
        readonly Site admin = Site.Staff("Admin");
        /// <summary>
        /// Set once, when the class is first used; every receive and return date in these tests is
        /// this day.
        /// </summary>
        static readonly string Today = DateTime.Now.ToString("yyyy-MM-dd");

        (string Name, int Pk) NewSupplier() { var s = AccountSteps.Supplier(admin); return (s.Name, s.Pk); }

        /// <summary>
        /// The endpoint answers with a JSON string, so the expected values keep their quotes, for
        /// example "\"Record Added\"".
        /// </summary>
        string AddLine((string, int Pk) sup, (string, int Pk) prod, string qty) =>
            inv.Post("/Inventory/OrderProductFromSupplier", ("sup", sup.Pk.ToString()), ("prod", prod.Pk.ToString()), ("orderQntt", qty));

        // the supplier's purchase order row on the order page: (Oerder_pk, status)
        (string Pk, string Status) Row((string Name, int) sup)
        {
            // Singleline lets .*? run across line breaks, from the supplier's name cell and the
            // status cell after it to the first orderPk link that follows.
            var m = Regex.Match(inv.Get("/Inventory/OrderProduct"), "<td>" + sup.Name + "</td><td>([^<]*)</td>.*?orderPk=(\\d+)", RegexOptions.Singleline);
            // The groups come back swapped into (pk, status) order; if the supplier has no row,
            // both come back empty.
            return (m.Groups[2].Value, m.Groups[1].Value);
        }

        // one line ordered from the supplier and the order finalised; its Oerder_pk
        string Order((string, int) sup, (string, int) prod, int qty)
        {
            // Finalising turns the supplier's open lines into an order, so the line has to be
            // added first or Row finds nothing.
            Assert.Equal("\"Record Added\"", AddLine(sup, prod, qty.ToString()));
            Assert.Equal("Order Record Added...", Site.Alert(inv.Get("/Inventory/FinalSuplierOrder")));
            return Row(sup).Pk;
        }

        // the ordprodPk of the product's line on a receive or return page
        static string Line(string page, string prod) =>
            Regex.Match(page, prod + "<input type=\"hidden\" name=\"ordprodPk\" value=\"(\\d+)\"").Groups[1].Value;

        /// <summary>
        /// The row text is name, available quantity and minimum; the minimum cell is always 10
        /// here, matching "minimum 10" in the low-stock test.
        /// </summary>
        static string Stock(string name, int avail) => "<td>" + name + "</td><td>" + avail + "</td><td>10</td>";

        /// <summary>
        /// The post is made as the signed-in inventory manager, with Today as the receive date; the
        /// page's alert text is returned.
        /// </summary>
        string Receive(string line, int qty, string status) =>
            Site.Alert(inv.Post("/Inventory/EditOrder", ("ordprodPk", line), ("RecieveQuantity", qty.ToString()), ("RecieveDate", Today), ("Status", status)));

        [Fact]
        public void RaisesAndFinalisesAPurchaseOrder()
        {
            var (sup, p1, p2) = (NewSupplier(), NewProduct(50), NewProduct(50));
            // Adding the same product for the same supplier a second time is refused, not merged.
            Assert.Equal("\"Record Added\"", AddLine(sup, p1, "6"));
            Assert.Equal("\"Record Already Exist\"", AddLine(sup, p1, "6"));
            Assert.Equal("\"Record Added\"", AddLine(sup, p2, "4"));
            var open = inv.Get("/Inventory/All_ProductSupRecord");
            Assert.Contains(p1.Name, open);
            // [^}]* keeps the match inside one JSON object, so the pk found belongs to p2's line
            // and not to p1's.
            var p2Line = Regex.Match(open, "\"OrderSuplierProPK\":(\\d+)[^}]*\"ProductName\":\"" + p2.Name + "\"").Groups[1].Value;
            inv.Get("/Inventory/DeletOrder?pk=" + p2Line);
            Assert.DoesNotContain(p2.Name, inv.Get("/Inventory/All_ProductSupRecord"));
            // Only p1 is left to finalise, since p2's line was deleted first.
            Assert.Equal("Order Record Added...", Site.Alert(inv.Get("/Inventory/FinalSuplierOrder")));
            var (pk, status) = Row(sup);
            Assert.Equal("Pending", status);
            var page = inv.Get("/Inventory/OrderProduct?orderPk=" + pk);
            // The order page's heading carries an order number that differs from the pk, and
            // AllProdOrderData is looked up by that number.
            var no = Regex.Match(page, "<h4>Order (\\d+) \\(" + sup.Name + ", Pending\\)").Groups[1].Value;
            var lines = inv.Get("/Inventory/AllProdOrderData?OrderNO=" + no);
            Assert.Contains(p1.Name, lines);
            Assert.DoesNotContain(p2.Name, lines);
        }

        [Fact]
        public void EachSupplierGetsItsOwnOrderAndAQuantityIsNeeded()
        {
            var (a, b, p) = (NewSupplier(), NewSupplier(), NewProduct(50));
            // An empty quantity is refused with an error and no line is added.
            Assert.Equal("\"Something Error !!!\"", AddLine(a, p, ""));
            Assert.Equal("\"Please Login First ...\"", new Site().Post("/Inventory/OrderProductFromSupplier", ("sup", a.Pk + ""), ("prod", p.Pk + ""), ("orderQntt", "3")));
            AddLine(a, p, "3");
            AddLine(b, p, "5");
            // Before finalising, each supplier's open order already has its own row, with status
            // "Process".
            Assert.Equal("Process", Row(a).Status);
            Assert.Equal("Process", Row(b).Status);
            Assert.NotEqual(Row(a).Pk, Row(b).Pk);
            var open = inv.Get("/Inventory/All_ProductSupRecord");
            // The open-lines JSON holds the lines of both suppliers' orders, each tagged with its
            // order's pk as OrderFk.
            foreach (var s in new[] { a, b }) Assert.Contains("\"OrderFk\":" + Row(s).Pk + ",", open); // every open order's lines
            inv.Get("/Inventory/FinalSuplierOrder");
            // A single finalise call moves both suppliers' orders to Pending.
            Assert.Equal(("Pending", "Pending"), (Row(a).Status, Row(b).Status));
            inv.Get("/Inventory/Delete?orderPk=" + Row(a).Pk);
        }

        [Fact]
        public void ReceivesOneOrderInPartAndOneInFull()
        {
            // p1 starts at 3, below its minimum of 10, so it shows on the dashboard; p2 starts at
            // 50.
            var (a, b, p1, p2) = (NewSupplier(), NewSupplier(), NewProduct(3), NewProduct(50));
            string o1 = Order(a, p1, 20), o2 = Order(b, p2, 5);
            var list = inv.Get("/Inventory/RecieveOrder");
            Assert.Contains("EditOrder?OrderPk=" + o1, list);
            Assert.Contains("EditOrder?OrderPk=" + o2, list);
            var l1 = Line(inv.Get("/Inventory/EditOrder?OrderPk=" + o1), p1.Name);
            var l2 = Line(inv.Get("/Inventory/EditOrder?OrderPk=" + o2), p2.Name);

            // 25 is more than the 20 ordered, so the receive is refused.
            Assert.Equal("Max Than Order Quantity. Please Enetr right quantity...", Receive(l1, 25, "Recieved"));
            Assert.Equal("Please Login...", Site.Alert(new Site().Post("/Inventory/EditOrder", ("ordprodPk", l1), ("RecieveQuantity", "8"), ("RecieveDate", Today), ("Status", "Half Recieve"))));
            // Neither refused attempt changed stock: p1 still shows 3 available.
            Assert.Contains(Stock(p1.Name, 3), inv.Get("/Inventory/In_DashbOard"));

            // Receiving 8 of 20 with "Half Recieve" adds them to stock (3 + 8 = 11); p2's 5 in
            // full gives 50 + 5 = 55.
            Assert.Equal("Product Updated...", Receive(l1, 8, "Half Recieve"));
            Assert.Equal("Product Updated...", Receive(l2, 5, "Recieved"));
            var stockIn = inv.Get("/Inventory/Stock_In");
            Assert.Contains(Stock(p1.Name, 11), stockIn);
            Assert.Contains(Stock(p2.Name, 55), stockIn);
            Assert.Equal("Half Recieve", Row(a).Status);
            Assert.Equal("Recieved", Row(b).Status);
            // The order page now shows ordered 20, received 8 and 12 still due.
            Assert.Contains("<td>20</td><td>8</td><td>12</td>", inv.Get("/Inventory/EditOrder?OrderPk=" + o1));
        }

        [Fact]
        public void ReturnsGoodsToTheSupplier()
        {
            var (sup, p) = (NewSupplier(), NewProduct(3));
            var o = Order(sup, p, 20);
            var line = Line(inv.Get("/Inventory/EditOrder?OrderPk=" + o), p.Name);
            Receive(line, 20, "Recieved");
            // An empty quantity and date are refused before anything is returned.
            Assert.Equal("Enter Return  Date Or Quantity !!!", Site.Alert(inv.Post("/Inventory/Return_product", ("ret", o), ("ordprodPk", line), ("ReturnQuantity", ""), ("Returndate", ""))));
            Assert.Equal("Please Login...", Site.Alert(new Site().Post("/Inventory/Return_product", ("ret", o), ("ordprodPk", line), ("ReturnQuantity", "15"), ("Returndate", Today))));
            Assert.Equal("Return Product Updated...", Site.Alert(inv.Post("/Inventory/Return_product", ("ret", o), ("ordprodPk", line), ("ReturnQuantity", "15"), ("Returndate", Today))));
            // Stock was 3, receiving 20 made it 23, and returning 15 leaves 8.
            Assert.Contains(Stock(p.Name, 8), inv.Get("/Inventory/Stock_Out"));
            // The return page shows 20, then 5, then 15: 20 − 15 = 5.
            Assert.Contains("<td>20</td><td>5</td><td>15</td>", inv.Get("/Inventory/Return_product?ret=" + o));
            Assert.Contains("orderPk=" + o + "\"", inv.Get("/Inventory/ReturnProductList"));
            // After the return, the order's status goes from "Recieved" back to "Half Recieve".
            Assert.Equal("Half Recieve", Row(sup).Status);
            // Without a ret parameter the return page answers with an error alert.
            Assert.Equal("Somthing Error...", Site.Alert(inv.Get("/Inventory/Return_product")));
        }

        [Fact]
        public void DashboardShowsLowStockWithItsMinimum()
        {
            var (low, ok) = (NewProduct(4), NewProduct(40));
            var dash = inv.Get("/Inventory/In_DashbOard");
            // The dashboard lists only products below the minimum of 10: 4 is listed, 40 is not.
            Assert.Contains(Stock(low.Name, 4), dash);
            Assert.DoesNotContain(ok.Name, dash);
            Assert.Contains(Stock(ok.Name, 40), inv.Get("/Inventory/Stock_In"));
            Assert.Contains(low.Name + ": available 4, minimum 10", inv.Get("/Inventory/Stock_Out?prd=" + low.Pk));
            // CheckMinQntt answers JSON carrying the product's available quantity.
            Assert.Contains("\"availQntt\":4,", inv.Get("/Inventory/CheckMinQntt?prodFk=" + low.Pk));
            // For product 0 it answers an empty JSON string.
            Assert.Equal("\"\"", inv.Get("/Inventory/CheckMinQntt?prodFk=0"));
        }

        [Fact]
        public void DeletesAnOrderASupplierAndAProduct()
        {
            var (sup, p) = (NewSupplier(), NewProduct(50));
            var o = Order(sup, p, 2);
            Assert.Equal("Order Deleted....", Site.Alert(inv.Get("/Inventory/Delete?orderPk=" + o)));
            Assert.DoesNotContain("orderPk=" + o + "\"", inv.Get("/Inventory/OrderProduct"));
            Assert.Equal("Please Login...", Site.Alert(new Site().Get("/Inventory/Delete?sup=" + sup.Pk)));
            Assert.Contains(sup.Name, inv.Get("/Inventory/OrderProduct"));
            // A signed-in supplier delete answers with a link back to the order page, not with an
            // alert.
            Assert.Contains("/Inventory/OrderProduct", inv.Get("/Inventory/Delete?sup=" + sup.Pk));
            Assert.Equal("Product Deleted....", Site.Alert(inv.Get("/Inventory/Delete?Prod=" + p.Pk)));
            var page = inv.Get("/Inventory/OrderProduct");
            Assert.DoesNotContain(sup.Name, page);
            Assert.DoesNotContain(p.Name, page);
            // Delete with no parameter answers an error alert.
            Assert.Equal("Somthing Error Deleted....", Site.Alert(inv.Get("/Inventory/Delete")));
        }

        [Fact]
        public void SendPdfRendersAndStockPagesNeedALogin()
        {
            Assert.Contains("<h3>Send PDF</h3>", inv.Get("/Inventory/SendPDf"));
            var anonymous = new Site();
            Assert.Equal("Please Login...", Site.Alert(anonymous.Get("/Inventory/OrderProduct")));
            // An anonymous request for the dashboard gets a login form, while the order page
            // answers an alert.
            Assert.Contains("name=\"Password\"", anonymous.Get("/Inventory/In_DashbOard"));
        }
    }
}
