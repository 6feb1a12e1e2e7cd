/*
 * Serves the admin report pages and the spreadsheet downloads for products, purchases, sales and
 * sale returns. Each action that answers with data first checks Session["UserName2"] and otherwise
 * sends the user to the admin login. The report actions load rows from database views through the
 * shared context, narrow them by Year and Month, and hand the result to the view through ViewBag;
 * PurchaseFilter returns the same rows as JSON instead. ExportExcel and ExportExcelOfPurchase
 * write an HTML header table plus a rendered GridView straight into the response as an .xls
 * download, while Export builds a DataTable and uses Spire.Xls to return a real .xlsx file.
 */
using Spire.Xls;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;
using System.Web.UI.WebControls;
using CyveDex.Models;
using System.Globalization;

namespace CyveDex.Controllers
{
    public class Admin_ReportController : Controller
    {
        CultureInfo cult = new CultureInfo("hi-IN");
        /// <summary>
        /// One context serves every action of this controller; MVC creates a new controller per
        /// request, so each request gets its own context.
        /// </summary>
        MisaroEntities2 db = new MisaroEntities2();
        // GET: Admin_Report
        public ActionResult DashBoard()
        {
            // A non-null UserName2 session value is the only login test used here; without it the
            // user is sent to the admin login page.
            if (Session["UserName2"] != null)
            {
                int id = Convert.ToInt32(Session["AdminId"]);

                return View();
            }
            return RedirectToAction("AdminLogin", "Home");
        }


        public ActionResult Product_Report(int? Year, int? Month)
        {
            if (Session["UserName2"] != null)
            {
                // Loads every active, admin-ordered product into memory, newest first, so the
                // Year/Month filtering below runs in memory rather than in SQL.
                var prolst = db.VWAvialProducts.Where(x => x.IsActive == true && x.orderBy == "Admin").OrderByDescending(x => x.cdate).ToList();


                // Lifted comparisons on nullable ints are false when either side is null, so this
                // branch runs only when both values are positive. If just one is given, e.g.
                // Year=5 with Month null, none of the three branches match and ViewBag.req is left
                // unset.
                if (Year > 0 && Month > 0)
                {
                    // The month filter reads cdate.Value, so a row whose cdate is null would throw
                    // here rather than being skipped.
                    List<VWAvialProduct> lst = prolst.Where(x => x.IsActive == true && x.orderBy == "Admin" && x.cdate.Value.Year == Year && x.cdate.Value.Month == Month).ToList();
                    ViewBag.req = lst;
                }
                if (Year == 0 && Month == 0)
                {
                    ViewBag.req = prolst;
                }
                if (Year == null && Month == null)
                {
                    ViewBag.req = prolst;
                }
                return View();

            }
            return RedirectToAction("AdminLogin", "Home");
        }


        public ActionResult Purchase_Product_Report(int? Year, int? Month)
        {

            if (Session["UserName2"] != null)
            {
                int uid = Convert.ToInt32(Session["AdminId"]);
                // Keeps only purchase orders past the Pending and Process states that carry a
                // non-empty invoice, newest received first.
                var prolst = db.VWOrderProductMasters.Where(x => x.IsActive == true && x.Status != "Pending" && x.Status != "Process" && x.Invoice != null && x.Invoice != "").OrderByDescending(x => x.Recieve_date).ToList();


                if (Year > 0 && Month > 0)
                {
                    // Unlike the unfiltered cases, the month branch also requires OrderBY to be
                    // "Admin", so a month view can show fewer kinds of orders than the full list.
                    List<VWOrderProductMaster> lst = prolst.Where(x => x.IsActive == true && x.OrderBY == "Admin" && x.Recieve_date.Value.Year == Year && x.Recieve_date.Value.Month == Month ).ToList();
                    ViewBag.req = lst;
                }
                if (Year == 0 && Month == 0)
                {
                    ViewBag.req = prolst;
                }
                if (Year == null && Month == null)
                {
                    ViewBag.req = prolst;
                }
                return View();

            }
            return RedirectToAction("AdminLogin", "Home");
        }

        /// <summary>
        /// Applies the same selection as Purchase_Product_Report but answers with JSON, so a page
        /// can refresh the table without reloading; View() is reached only when Year and Month
        /// match none of the three cases.
        /// </summary>
        public ActionResult PurchaseFilter(int? Year, int? Month)
        {

            if (Session["UserName2"] != null)
            {
                int uid = Convert.ToInt32(Session["AdminId"]);
                var prolst = db.VWOrderProductMasters.Where(x => x.IsActive == true && x.Status != "Pending" && x.Status != "Process" && x.Invoice != null && x.Invoice != "").OrderByDescending(x => x.Recieve_date).ToList();


                if (Year > 0 && Month > 0)
                {
                    List<VWOrderProductMaster> lst = prolst.Where(x => x.IsActive == true && x.OrderBY == "Admin" && x.Recieve_date.Value.Year == Year && x.Recieve_date.Value.Month == Month).ToList();
                    ViewBag.req = lst;

                    // AllowGet is required because MVC refuses to return JSON to a GET request by
                    // default.
                    return Json(lst, JsonRequestBehavior.AllowGet);
                }
                if (Year == 0 && Month == 0)
                {
                    ViewBag.req = prolst;
                    return Json(prolst, JsonRequestBehavior.AllowGet);


                }
                if (Year == null && Month == null)
                {
                    ViewBag.req = prolst;
                    return Json(prolst, JsonRequestBehavior.AllowGet);


                }
                return View();

            }
            return RedirectToAction("AdminLogin", "Home");
        }


        public ActionResult SaleProductReport(int? Year, int? Month)
        {

            // The delivery-man list, the order lines and the bulk invoices are all queried before
            // the session check, so they load even for a request that ends in a redirect.
            var delList = db.Tbl_DeliveryManMaster.Where(x => x.IsActive == true).ToList();
            ViewBag.del = delList;

            // View_OrderList can hold several rows with the same OrderNo, which is why the
            // branches below group on OrderNo.
            var list1 = db.View_OrderList.OrderByDescending(x => x.OrderPk).ToList();

            // Only active bulk invoices in the Complete or Delivered state are kept, newest first.
            var Total_Send_BulkInvoice = db.VWBulkInvoiceMasters.Where(x => (x.IsActive == true && (x.Status == "Complete" || x.Status == "Delivered"))).OrderByDescending(x => x.cDate).ToList();

            if (Session["UserName2"] != null)
            {
                if (Year > 0 && Month > 0)
                {
                    // The nested tests accept a row only if its status is Complete or Delivered
                    // and its OrderDate falls in the requested year and month.
                    var prolst = list1.Where(x =>
                    {
                        if (x.OrderStatus == "Complete" || x.OrderStatus == "Delivered")
                        {
                            if (x.OrderDate.Value.Year == Year)
                            {
                                if (x.OrderDate.Value.Month == Month)
                                {
                                    return true;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    })
                    .GroupBy(x => x.OrderNo)
                    .Select(x => x.OrderByDescending(y => y.OrderPk).FirstOrDefault())
                    .ToList();
                    // Grouping by OrderNo and keeping the highest OrderPk leaves one row per
                    // order; for rows with OrderPk 10 and 11 sharing OrderNo 7, only 11 remains.
                    ViewBag.PendingOrderList = prolst;


                    // Bulk invoices are narrowed by their creation date cDate, not by a delivery
                    // date.
                    var prolst1 = Total_Send_BulkInvoice.Where(x => x.cDate.Value.Year == Year && x.cDate.Value.Month == Month).ToList();

                    ViewBag.bulk = prolst1;

                }
                if (Year == 0 && Month == 0)
                {
                    var prolst = list1.Where(x => x.OrderStatus == "Complete" || x.OrderStatus == "Delivered")
                                  .GroupBy(x => x.OrderNo)
                                  .Select(x => x.OrderByDescending(y => y.OrderPk).FirstOrDefault())
                                  .ToList();
                    ViewBag.PendingOrderList = prolst;

                    var prolst1 = Total_Send_BulkInvoice.ToList();
                    ViewBag.bulk = prolst1;
                }
                if (Year == null && Month == null)
                {
                    var prolst = list1.Where(x => x.OrderStatus == "Complete" || x.OrderStatus == "Delivered")
                                  .GroupBy(x => x.OrderNo)
                                  .Select(x => x.OrderByDescending(y => y.OrderPk).FirstOrDefault())
                                  .ToList();
                    ViewBag.PendingOrderList = prolst;

                    ViewBag.bulk = Total_Send_BulkInvoice;
                }

                return View();

            }
            return RedirectToAction("AdminLogin", "Home");
        }

        /// <summary>
        /// Parameters bind by name, so the Month, Year order here does not change how query-string
        /// values arrive.
        /// </summary>
        public ActionResult SaleReturnReport(int? Month, int? Year)
        {

            if (Session["UserName2"] != null)
            {
                int uid = Convert.ToInt32(Session["AdminId"]);
                // IsAsctive is the view's own property name; all active complaints are loaded
                // newest first.
                List<VWProductComplainMaster> complaintList = db.VWProductComplainMasters.Where(x => x.IsAsctive == true).OrderByDescending(x => x.ComplainDate).ToList();

                // ViewBag.lst always holds the full complaint list, whatever filter is applied to
                // ViewBag.data.
                ViewBag.lst = complaintList;

                if (Year > 0 && Month > 0)
                {

                    // Only the month branch restricts complaints to MasterType "Admin".
                    List<VWProductComplainMaster> des = complaintList.Where(x => x.MasterType == "Admin" && x.ComplainDate.Value.Month == Month && x.ComplainDate.Value.Year == Year).ToList();

                    ViewBag.data = des;
                }
                if (Year == 0 && Month == 0)
                {
                    ViewBag.data = complaintList;
                }
                if (Year == null && Month == null)
                {
                    ViewBag.data = complaintList;
                }

                return View();

            }
            return RedirectToAction("AdminLogin", "Home");
        }


        /// <summary>
        /// Writes the file straight into the response, which is why the action returns void.
        /// </summary>
        public void ExportExcel(int? Day, int? Month, int? Year)
        {
            // Redirect with false does not end the request, so the explicit return is what stops
            // the export from running.
            if (Session["UserName2"] == null) { Response.Redirect("/Home/AdminLogin", false); return; }
            // Both Month and Year must be supplied; otherwise no file is written.
            if (Month.HasValue && Year.HasValue)
            {
                List<ExportToExcelOf_SaleRecord> lsts = new List<ExportToExcelOf_SaleRecord>();



                // The month filter runs in SQL on CompleteOrderDate. Each order-line row becomes
                // one record, with Amount = price × quantity; a price of 250 and quantity 3 gives
                // 750.
                var customers = db.View_OrderList.Where(x => x.CompleteOrderDate.Value.Month == Month && x.CompleteOrderDate.Value.Year == Year).ToList();
                foreach (var customer in customers)
                {
                    lsts.Add(new ExportToExcelOf_SaleRecord()
                    {
                        Invoice = customer.Invoice,
                        Date = customer.CompleteOrderDate,
                        Amount = Convert.ToDouble(customer.ProductPrice * customer.OrderQuantity),
                        Tax = Convert.ToDouble(customer.TaxPersent),
                        Customer = customer.Name,
                        OrderNo = Convert.ToInt32(customer.OrderNo),

                        Is_Distributor = "No",

                    });
                }

                // Bulk invoices are picked by their receive date. A null DistFk marks a direct
                // sale named after b.Name; otherwise the distributor customer name is used and the
                // row is flagged as a distributor sale.
                var bulkinvoice = db.VWBulkInvoiceMasters.Where(x => (x.IsActive == true && x.recieveDate.Value.Month == Month && x.recieveDate.Value.Year == Year)).ToList();

                foreach (var b in bulkinvoice)
                {
                    if (b.DistFk == null)
                    {
                        lsts.Add(new ExportToExcelOf_SaleRecord()
                        {
                            Invoice = b.Invoice,
                            Date = b.recieveDate,
                            Amount = Convert.ToDouble(b.TotalPrice),
                            Tax = Convert.ToDouble(b.percentage),
                            Customer = b.Name,
                            OrderNo = Convert.ToInt32(b.OrderNo),

                            Is_Distributor = "No",
                        });
                    }
                    else
                    {
                        lsts.Add(new ExportToExcelOf_SaleRecord()
                        {
                            Invoice = b.Invoice,
                            Date = b.recieveDate,
                            Amount = Convert.ToDouble(b.TotalPrice),
                            Tax = Convert.ToDouble(b.percentage),
                            Customer = b.distCustname,
                            OrderNo = Convert.ToInt32(b.OrderNo),

                            Is_Distributor = "Yes",
                        });
                    }

                }

                // The projection turns the date into a short date string in the server's current
                // culture, so the column shows text rather than a date value.
                var list = (from x in lsts
                            select new
                            {
                                Date = Convert.ToDateTime(x.Date).ToShortDateString(),
                                x.OrderNo,
                                x.Invoice,
                                x.Amount,
                                x.Tax,
                                x.Customer,
                                x.Is_Distributor

                            });
                // The total adds order-line amounts and bulk-invoice amounts together.
                double? total = lsts.Sum(x => x.Amount);

                // Header tax is a flat 18 percent of the total, not the sum of the per-row Tax
                // column; a total of 1000 gives tax 180 and a grand total of 1180.
                double? tax = ((total * 18) / 100);

                // GetMonthName takes 1 to 13 and throws outside that range; Month 3 yields the
                // current culture's third month name.
                String monthname = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(Convert.ToInt32(Month));

                // The GridView is bound and rendered on its own, with no page, purely to produce
                // an HTML table from the projected rows.
                GridView GridView1 = new GridView();
                GridView1.DataSource = list.ToList();
                GridView1.DataBind();
                Response.ClearContent();
                // Excel opens HTML tables, so this header table with the month, total, tax and
                // grand total sits above the grid in the same sheet.
                string mystring = "<Table><tr><th colspan='11' rowspan='2' style='font-size:30px;text-align:center;font-weight:bold'>Total Sale Report Of - " + monthname + "/" + Year + "</th></tr>" + "<tr></tr>" + "<tr><th colspan='11' style='font-size:20px;text-align:center;font-weight:bold'>Amount -" + total + "</th></tr>"
                + "<tr><th colspan='11' style='font-size:20px;text-align:center;font-weight:bold'>Tax Amount - "+tax+"</th></tr>"
                + "<tr><th colspan='11' style='font-size:20px;text-align:center;font-weight:bold'>Grand Total - " + (total + tax) + "</th></tr></Table>";
                // The file name embeds DateTime.Now as formatted by the current culture.
                Response.AddHeader("content-disposition", "attachment; filename=Sale_Report("+DateTime.Now+").xls");
                Response.ContentType = "application/vnd.ms-excel";
                StringWriter sw = new StringWriter();
                HtmlTextWriter htw = new HtmlTextWriter(sw);

                //Get the HTML for the control.
                GridView1.RenderControl(htw);
                //Write the HTML back to the browser.
                Response.Write(mystring);
                // The header must be written before the grid so it appears at the top of the
                // sheet.
                Response.Write(sw.ToString());
                // Response.End ends the request right after the content, so nothing else is
                // appended to the download.
                Response.End();
            }
            else
            {
                string res = "Something Error ...";
                ViewBag.res = res;
            }
            
        }


        public void ExportExcelOfPurchase( int? Month, int? Year)
        {
            if (Session["UserName2"] == null) { Response.Redirect("/Home/AdminLogin", false); return; }

            // Loads every active purchase order with a non-empty invoice, with no status filter,
            // before checking the parameters.
            var prolst = db.VWOrderProductMasters.Where(x => x.IsActive == true && x.Invoice != null && x.Invoice != "").ToList();

            if (Month.HasValue && Year.HasValue)
            {
                // tax calculation
                double? total = prolst.Where(x => x.Recieve_date.Value.Month == Month && x.Recieve_date.Value.Year == Year).Sum(x => x.Amount);
                // As in the sales export, header tax is a flat 18 percent of the month total,
                // while each row below uses its own TaxOfOrder rate.
                double? Tax = ((total * 18) / 100);
                String monthname = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(Convert.ToInt32(Month));
                // Per-row tax is Amount × TaxOfOrder / 100; an amount of 500 at rate 12 gives tax
                // 60 and 560 with tax.
                var list = (from x in prolst.Where(x => x.Recieve_date.Value.Month == Month && x.Recieve_date.Value.Year == Year).ToList()
                            select new
                            {
                                SupOrderNo = Convert.ToInt32(x.SupOrderNo),
                                x.Invoice,
                                Amount = Convert.ToDouble(x.Amount),
                                Tax = Convert.ToDouble((x.Amount * x.TaxOfOrder) / 100),
                                Amountwith_Tax = Convert.ToDouble((x.Amount + ((x.Amount * x.TaxOfOrder) / 100))),
                                Recieve_date = Convert.ToDateTime(x.Recieve_date).ToShortDateString(),
                                x.suppliername
                            }).ToList();



                GridView GridView1 = new GridView();
                GridView1.DataSource = list;
                GridView1.DataBind();
                Response.ClearContent();
                // The header table carries the month title and the three totals above the rendered
                // grid.
                string mystring = "<Table><tr><th colspan='11' rowspan='2' style='font-size:30px;text-align:center;font-weight:bold'>Purchase Report - " + monthname + "/" + Year + "</th></tr>" + "<tr></tr>" + "<tr><th colspan='11' style='font-size:20px;text-align:center;font-weight:bold'>Amount -" + total + "</th></tr>" + "<tr><th colspan='11' style='font-size:20px;text-align:center;font-weight:bold'>Total Tax Paid - " + Tax + "</th></tr>" + "<tr><th colspan='11' style='font-size:20px;text-align:center;font-weight:bold'>Total Amount With Tax Paid - " + (total + Tax) + "</th></tr></Table>";
                Response.AddHeader("content-disposition", "attachment; filename=Purchase_Report(" + DateTime.Now + ").xls");
                Response.ContentType = "application/vnd.ms-excel";
                StringWriter sw = new StringWriter();
                HtmlTextWriter htw = new HtmlTextWriter(sw);
                GridView1.RenderControl(htw);
                //Write the HTML back to the browser.
                Response.Write(mystring);
                Response.Write(sw.ToString());
                Response.End();
            }
            else
            {
                string res = "Something Error ...";
                ViewBag.res = res;
            }
        }


        /// <summary>
        /// Builds a true .xlsx workbook with Spire.Xls instead of the HTML-as-Excel approach, and
        /// returns it as a FileResult.
        /// </summary>
        public FileResult Export(int? Month, int? Year)
        {
            // Returning null after the redirect stops the export; the redirect already set on the
            // response is what the browser receives.
            if (Session["UserName2"] == null) { Response.Redirect("/Home/AdminLogin", false); return null; }

            // Columns created with only a name are string-typed, so every value added below is
            // stored as text in the sheet.
            DataTable dt = new DataTable("Grid");
            dt.Columns.AddRange(new DataColumn[] { new DataColumn("Sr No"),
                                                    new DataColumn("Order No"),
                                                    new DataColumn("Invoice No"),
                                                    new DataColumn("Amount"),
                                                    new DataColumn("Tax Paid"),
                                                    new DataColumn("Total Amount"),
                                                    new DataColumn("Date"),
                                                    new DataColumn("Supplier")
            });

            // The query is deferred and runs against the database when the loop enumerates it;
            // unlike the other purchase exports it applies no IsActive or invoice filter.
            var customers = from customer in db.VWOrderProductMasters
                            where (customer.Recieve_date.Value.Month == Month && customer.Recieve_date.Value.Year == Year)
                            select customer;
            // b numbers the rows for the Sr No column, starting at 1.
            int b = 1;
            foreach (var customer in customers)
            {


                // Tax and total are computed per row from TaxOfOrder, matching the per-row figures
                // in ExportExcelOfPurchase.
                dt.Rows.Add(b,
                                  customer.SupOrderNo,
                                  customer.Invoice,
                                  customer.Amount,
                                  (customer.Amount * customer.TaxOfOrder) / 100,
                                  Convert.ToDouble(customer.Amount + ((customer.Amount * customer.TaxOfOrder) / 100)),
                                  Convert.ToDateTime(customer.Recieve_date).ToShortDateString(),
                                  customer.suppliername);
                b++;
            }

            using (Spire.Xls.Workbook wb = new Workbook())
            {
                // The worksheet takes its name from the DataTable, here "Grid".
                Worksheet sheet = wb.Worksheets.Add(dt.TableName);
                // Passing true writes the column names as a header row, with the data placed from
                // row 1, column 1.
                sheet.InsertDataTable(dt, true, 1, 1);
                using (MemoryStream stream = new MemoryStream())
                {
                    // Version2013 saves in the .xlsx format, matching the content type and file
                    // name returned below.
                    wb.SaveToStream(stream, FileFormat.Version2013);
                    // ToArray copies the bytes out before the stream and workbook are disposed at
                    // the end of the using blocks.
                    return File(stream.ToArray(), "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", "Grid.xlsx");
                }
            }


        }
    }
}
