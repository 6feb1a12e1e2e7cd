/*
 * Serves the admin finance area of an ASP.NET MVC site: dashboard totals, month-by-month purchase,
 * sale and tax figures, payment and expense records, returns and supplier payments. Each action
 * checks Session["UserName2"]. Most page actions redirect to Home/AdminLogin when it is missing,
 * and the JSON-returning actions answer with a login message instead. Page actions load lists into
 * ViewBag for their views. The save and delete actions write through the shared db context and
 * reply with a JSON message or an inline script that alerts and redirects. Payment and expense
 * rows created here are tagged "Admin" plus the key from Session["AdminId"], which the expense
 * listings filter on.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using CyveDex.Models;
using System.Data.Entity;

namespace CyveDex.Controllers
{
    public class Admin_FinanceController : Controller
    {
        /// <summary>
        /// Indian (hi-IN) culture passed to every Convert.ToDateTime call in this controller, so
        /// any string date is read with that culture's day-month order.
        /// </summary>
        System.Globalization.CultureInfo cult = new System.Globalization.CultureInfo("hi-IN");
        /// <summary>
        /// Entity Framework context used by all actions. MVC builds a new controller per request by
        /// default, so each request gets its own context and change tracking.
        /// </summary>
        MisaroEntities2 db = new MisaroEntities2();
        /// <summary>
        /// Fills ViewBag.pur with the total amount of active purchase rows. It fills
        /// ViewBag.totsales with all order and delivered or complete bulk invoice value plus a flat
        /// 18 percent on top.
        /// </summary>
        public ActionResult DashBoard()
        {
            if (Session["UserName2"] != null)
            {
                int pk = Convert.ToInt32(Session["AdminId"]);
                var Purchase = db.VWOrderProductMasters.Where(x => x.IsActive == true).Sum(x => x.Amount);
                ViewBag.pur = Purchase;
                var Recieve = db.Tbl_Order.Sum(x => x.ProductPrice * x.OrderQuantity);
                var RecieveBulk = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && (x.Status == "Delivered" || x.Status == "Complete")).Sum(x => x.TotalPrice);
                double to = 0;
                // The 18 percent is computed on the combined sale total. For example, orders 1000
                // and bulk 500 give to = 1500*18/100 = 270, so totsales = 270 + 1000 + 500 = 1770.
                to = Convert.ToDouble(to + ((((Recieve + RecieveBulk) * 18) / 100)));
                ViewBag.totsales = to + Recieve + RecieveBulk;
                return View();
            }
            return RedirectToAction("AdminLogin", "Home");
        }
        /// <summary>
        /// Returns purchase amounts summed per month number (1 to 12) for the given year, grouped
        /// on Recieve_date. Json is called without AllowGet, so MVC serves this result only to POST
        /// requests.
        /// </summary>
        public JsonResult GetPurchasePaymentDetailsByYear(int? year)
        {
            if (Session["UserName2"] == null) return Json("PLease Login First !!!", JsonRequestBehavior.AllowGet);
            var reponse = db.VWOrderProductMasters.Where(x => x.Recieve_date.Value.Year == year).
                GroupBy(x => x.Recieve_date.Value.Month).Select(y => new { Amount = y.Sum(p => p.Amount), month = y.Key }).ToList();
            return Json(reponse);
        }
        /// <summary>
        /// Builds monthly sale totals for a year from two sources and merges them into one list of
        /// month and Amount. Like the purchase version, the result is only served to POST requests.
        /// </summary>
        public JsonResult GetSalePaymentDetailsByYear(int? year)
        {
            if (Session["UserName2"] == null) return Json("PLease Login First !!!", JsonRequestBehavior.AllowGet);
            // Order revenue per month, using price times quantity, keyed on the month the order
            // was completed.
            var sale = db.Tbl_Order.Where(x => x.CompleteOrderDate.Value.Year == year).
                GroupBy(x => x.CompleteOrderDate.Value.Month).Select(y => new { Amount = y.Sum(p => p.ProductPrice * p.OrderQuantity), month = y.Key });
            // Bulk invoice revenue per month, counting only active invoices marked Delivered or
            // Complete and keyed on recieveDate.
            var sale2 = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && (x.Status == "Delivered" || x.Status == "Complete") && x.recieveDate.Value.Year == year).
 GroupBy(x => x.recieveDate.Value.Month).Select(y => new { Amount = y.Sum(p => p.TotalPrice), month = y.Key });
            // Concatenating and regrouping lets a month that appears in both sources become one
            // entry, and the 18 percent is added after summing. For example, month 3 with 1000
            // from orders and 500 from bulk gives 1500 + 270 = 1770.
            var response = sale.Concat(sale2).GroupBy(x => x.month).Select(y => new {
                month = y.Key,
                Amount = (y.Sum(x => x.Amount))+ ((y.Sum(x => x.Amount)) *(0.18))});
            return Json(response);
        }
        /// <summary>
        /// Adds up the tax owed for a year, one record at a time, using each record's own
        /// percentage rather than the flat 18 percent used for sales. Both queries are materialised
        /// with ToList before the loop runs.
        /// </summary>
        public JsonResult GetTaxsAmountByYear(int? Year)
        {
            if (Session["UserName2"] == null) return Json("PLease Login First !!!", JsonRequestBehavior.AllowGet);
            double run = 0;
            foreach (var item in db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && (x.Status == "Delivered" || x.Status == "Complete") && x.recieveDate.Value.Year == Year).ToList())
            {
                // Bulk invoice tax is TotalPrice times percentage over 100. For example, 2000 at 5
                // gives 100.
                var rels = (item.TotalPrice * item.percentage)/100;
                var rels2 = Convert.ToDouble(rels);
                run = run + rels2;
               
            }
            // Orders count only when Delivered or Complete and completed in the requested year.
            foreach (var item in db.Tbl_Order.Where(x => (x.OrderStatus == "Delivered" || x.OrderStatus == "Complete") && x.CompleteOrderDate.Value.Year == Year).ToList())
            {
                // Order tax is quantity times price times TaxPersent over 100. For example, 2 at
                // 500 with 12 gives 1000*12/100 = 120.
                var tk = (item.OrderQuantity*item.ProductPrice)*item.TaxPersent;
                var tk2 = tk/100;
                var tk3 = Convert.ToDouble(tk2);
                run = run + tk3;
            }
            return Json(run);
        }

        /// <summary>
        /// Lists admin purchase orders that are past Pending and Process, optionally narrowed to
        /// one day or month. totalPurchases is passed straight through to the view.
        /// </summary>
        public ActionResult PurchasePayment(int? day, int? month, int? year,string totalPurchases)
        {
            if (Session["UserName2"] != null)
            {
                ViewBag.totalPurchases = totalPurchases;
                int adminPk = Convert.ToInt32(Session["AdminId"]);
                // Loaded into memory once; the date branches below filter this list in process.
                var x = db.VWOrderProductMasters.Where(y => y.IsActive == true && y.OrderBY == "Admin"&&y.Status!="Pending"&&y.Status!="Process").ToList();
                // A full date picks only rows received on exactly that day.
                if (year > 0 && month > 0 && day > 0)
                {
                    var data = x.Where
                               (y => y.Recieve_date.Value.Day == day &&
                               y.Recieve_date.Value.Month == month
                               && y.Recieve_date.Value.Year == year &&
                               y.IsActive == true).ToList();
                    ViewBag.data = data;

                }
                // This branch runs whenever day is null, whatever year and month are. With year
                // and month also null, the lifted comparisons match nothing and the list is empty,
                // until the check further down replaces it with the full list.
                if ((year > 0 && month > 0 && day == 0) || (day == null))
                {
                    var data = x.Where
                               (y =>
                               y.Recieve_date.Value.Month == month
                               && y.Recieve_date.Value.Year == year &&
                               y.IsActive == true).ToList();
                    ViewBag.data = data;

                }
                // Zeros for all three parts mean no date filter.
                if (year == 0 && month == 0 && day == 0)
                {
                    ViewBag.data = x;
                }
                // Runs after the branch above, so with no parameters at all ViewBag.data ends up
                // as the unfiltered list.
                if (year == null && month == null && day == null)
                {
                    ViewBag.data = x;
                }
                return View();
            }
            return RedirectToAction("AdminLogin", "Home");
        }
        /// <summary>
        /// Exactly one key must be given. orderNo alone returns the single admin purchase order
        /// with that supplier order number, and orderPK alone returns all supplier receive rows for
        /// that order. Any other combination returns an error string.
        /// </summary>
        public JsonResult purchasePayDetail(int? orderNo, int? orderPK)
        {
            if (Session["UserName2"] == null) return Json("PLease Login First !!!", JsonRequestBehavior.AllowGet);
            if (orderNo != null && orderPK == null)
            {
                var data = db.VWOrderProductMasters.Where(x => x.IsActive == true && x.SupOrderNo == orderNo && x.OrderBY == "Admin" && x.Status != "Pending").FirstOrDefault();
                return Json(data, JsonRequestBehavior.AllowGet);
            }
            else if (orderNo == null && orderPK != null)
            {
                var data = db.VWRecieveOrderSuppiers.Where(x => x.IsActive == true && x.orderFk == orderPK).ToList();
                return Json(data, JsonRequestBehavior.AllowGet);
            }
            string errore = "Something Error";
            return Json(errore, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Updates the invoice number, amount and tax of an active order product. It can also store
        /// an uploaded invoice document, and replies with an alert script that sends the browser
        /// back to PurchasePayment.
        /// </summary>
        public ActionResult SaveInvoiceDoc(string Invoice, float? Amounts, HttpPostedFileBase Docs, int? OrderPk, double? Taxs)
        {
            if (Session["UserName2"] == null) return RedirectToAction("AdminLogin", "Home");
            // All four values are required; missing any one leads to the error alert without
            // touching the database.
            if (Invoice != null && Amounts != null && Taxs != null && OrderPk != null)
            {
                var data = db.tbl_OrderProduct.Where(x => x.IsActive == true && x.Oerder_pk == OrderPk).FirstOrDefault();
                if (Docs != null)
                {
                    // An upload that UploadType.IsDocument rejects stops the whole update, so none
                    // of the invoice fields are saved either.
                    if (!UploadType.IsDocument(Docs)) return Content("<script>alert('Something Error !!!');window.location.href='/Admin_Finance/PurchasePayment'</script>");
                    Guid invoiceGuid = Guid.NewGuid();
                    // The GUID makes the stored name unique even when the same supplier order gets
                    // several uploads. The original extension is kept.
                    var FileName = "Invoice_Of" + data.SupOrderNo + "_" + invoiceGuid.ToString() + System.IO.Path.GetExtension(Docs.FileName);
                    var Path = System.IO.Path.Combine(Server.MapPath("/CompleteImage/"), FileName);
                    // Only the site-relative URL is stored on the record; the physical path from
                    // MapPath is used just for writing the file.
                    var Domain_Url = "/CompleteImage/" + FileName;
                    Docs.SaveAs(Path);
                    data.InvoiceDoc = Domain_Url.ToString();
                }
                data.Invoice = Invoice;
                data.Amount = Amounts;
                data.TaxOfOrder = Taxs;
                // One SaveChanges writes the document URL and the three invoice fields together.
                db.SaveChanges();
                return Content("<script>alert('Record Update ....');window.location.href='/Admin_Finance/PurchasePayment'</script>");
            }
            else
            {
                return Content("<script>alert('Something Error !!!');window.location.href='/Admin_Finance/PurchasePayment'</script>");
            }
        }

        /// <summary>
        /// Shows completed or delivered orders and active bulk invoices. Year and Month are not
        /// used to filter; SaleRecord goes straight to the view.
        /// </summary>
        public ActionResult PurchaseRecieved(int? Year, int? Month, string SaleRecord)
        {
            if (Session["UserName2"] != null)
            {
                ViewBag.SaleRecord = SaleRecord;
                int adminPk = Convert.ToInt32(Session["AdminId"]);
                // View_OrderList can hold several rows per OrderNo. Grouping keeps the row with
                // the highest OrderPk for each order, then the list is sorted newest completion
                // first.
                var re = db.View_OrderList.Where(x => x.OrderStatus == "Complete" || x.OrderStatus == "Delivered").
                GroupBy(x => x.OrderNo).
                Select(x =>
                x.OrderByDescending(y => y.OrderPk).FirstOrDefault()).
                OrderByDescending(y => y.CompleteOrderDate).ToList();
                ViewBag.data = re;
                // Keeps one active bulk invoice row per UserPk.
                var res = db.VWBulkInvoiceMasters.Where(x => x.IsActive == true).GroupBy(x => x.UserPk)
                    .Select(x => x.OrderByDescending(y => y.UserPk).FirstOrDefault()).ToList();
                ViewBag.bulk = res;
                return View();
            }
            return RedirectToAction("AdminLogin", "Home");
        }

        /// <summary>
        /// Lists pending order returns and bulk returns, optionally limited to one month. Both
        /// lists are loaded in full before the session check and filtered in memory.
        /// </summary>
        public ActionResult PurchaseReturn(int? Month, int? Year)
        {
            var order = db.View_OrderList.OrderByDescending(x => x.OrderPk).ToList();

            var rt = db.VwReturnBukProducts.ToList();

            if (Session["UserName2"] != null)
            {
                // With a month and year, order returns must be Pending and dated in that month.
                // Bulk returns must be dated in that month and ordered by Admin.
                if (Year > 0 && Month > 0)
                {
                    var returnOrder = order.Where(x =>
                    {
                        if (x.ReturnStatus == "Pending")
                        {
                            if (x.ReturnDate.Value.Year == Year && x.ReturnDate.Value.Month == Month)
                            {
                                return true;
                            }
                        }
                        return false;

                    }).ToList();
                    ViewBag.ReturnProductList = returnOrder;

                    var retunBulk = rt.Where(x =>
                    {
                        if (x.retrunDate.Value.Year == Year && x.retrunDate.Value.Month == Month)
                        {
                            if (x.OrderBY == "Admin")
                            {
                                return true;
                            }
                        }
                        return false;

                    }).ToList();
                    ViewBag.rt = retunBulk;

                }
                // Zero for both parts means all pending order returns and every bulk return,
                // without the Admin filter used above.
                if (Year == 0 && Month == 0)
                {
                    var returnOrder = order.Where(x =>
                    {
                        if (x.ReturnStatus == "Pending")
                        {
                            return true;
                        }

                        return false;

                    }).ToList();
                    ViewBag.ReturnProductList = returnOrder;
                    ViewBag.rt = rt;
                }
                // Same as the zero case. Other combinations, such as a year with no month, leave
                // ViewBag.ReturnProductList and ViewBag.rt unset.
                if (Year == null && Month == null)
                {
                    var returnOrder = order.Where(x =>
                    {
                        if (x.ReturnStatus == "Pending")
                        {
                            return true;
                        }

                        return false;

                    }).ToList();
                    ViewBag.ReturnProductList = returnOrder;
                    ViewBag.rt = rt;
                }
                return View();
            }
            return RedirectToAction("AdminLogin", "Home");
        }

        /// <summary>
        /// Uses the same filtering as PurchaseReturn: pending order returns plus bulk returns,
        /// narrowed to a month only when both Year and Month are positive. Here the session is
        /// checked before anything is loaded.
        /// </summary>
        public ActionResult SaleReturn(int? Year, int? Month)
        {
            if (Session["UserName2"] != null)
            {
                var order = db.View_OrderList.OrderByDescending(x => x.OrderPk).ToList();

                var rt = db.VwReturnBukProducts.ToList();

                if (Session["UserName2"] != null)
                {
                    if (Year > 0 && Month > 0)
                    {
                        var returnOrder = order.Where(x =>
                        {
                            if (x.ReturnStatus == "Pending")
                            {
                                if (x.ReturnDate.Value.Year == Year && x.ReturnDate.Value.Month == Month)
                                {
                                    return true;
                                }
                            }
                            return false;

                        }).ToList();
                        ViewBag.ReturnProductList = returnOrder;

                        var retunBulk = rt.Where(x =>
                        {
                            if (x.retrunDate.Value.Year == Year && x.retrunDate.Value.Month == Month)
                            {
                                if (x.OrderBY == "Admin")
                                {
                                    return true;
                                }
                            }
                            return false;

                        }).ToList();
                        ViewBag.rt = retunBulk;

                    }
                    if (Year == 0 && Month == 0)
                    {
                        var returnOrder = order.Where(x =>
                        {
                            if (x.ReturnStatus == "Pending")
                            {
                                return true;
                            }

                            return false;

                        }).ToList();
                        ViewBag.ReturnProductList = returnOrder;
                        ViewBag.rt = rt;
                    }
                    if (Year == null && Month == null)
                    {
                        var returnOrder = order.Where(x =>
                        {
                            if (x.ReturnStatus == "Pending")
                            {
                                return true;
                            }

                            return false;

                        }).ToList();
                        ViewBag.ReturnProductList = returnOrder;
                        ViewBag.rt = rt;
                    }
                    return View();
                }
            }
            return RedirectToAction("AdminLogin", "Home");
        }
        /// <summary>
        /// Feeds the add-fund page with active customers (newest first), active distributors and
        /// all fund records entered by Admin.
        /// </summary>
        public ActionResult AddFund()
        {
            if (Session["UserName2"] != null)
            {

                //List of Customer
                int pk = Convert.ToInt32(Session["AdminId"]);
                var data = db.Tbl_Registration.Where(x => x.IsActive == true).OrderByDescending(x => x.CreatedDate).ToList();
                ViewBag.cust = data;

                //List of Distributor
                var disr = db.Tbl_Distributor.Where(x => x.IsActive == true).ToList();
                ViewBag.dist = disr;

                var pm = db.vw_Fund2_master.Where(x => x.FundMaster == "Admin").ToList();
                ViewBag.req = pm;
                return View();
            }
            return RedirectToAction("AdminLogin", "Home");
        }
        /// <summary>
        /// Records a payment against an order number, customer or distributor and returns a JSON
        /// status message. The row is tagged as entered by the current admin.
        /// </summary>
        [HttpPost]
        public ActionResult SaveAddFund(Models.PaymentMaster rec)
        {
            if (Session["UserName2"] == null) return Json("PLease Login First !!!", JsonRequestBehavior.AllowGet);
            int pk = Convert.ToInt32(Session["AdminId"]);
            var paymentMaster = new Models.PaymentMaster();
            int oredrno = Convert.ToInt32(rec.order_no);
            // Only order numbers of 1000 or more count as duplicates. For example, order_no 500
            // finds no match here and passes to the existence checks each time.
            var checkOrderNo = db.PaymentMasters.Where(x => x.order_no == oredrno && x.order_no >= 1000).Count();
            if (checkOrderNo == 0)
            {
                var chkOrder = db.Tbl_Order.Where(x => x.OrderNo == oredrno).FirstOrDefault();
                var chkUser = db.Tbl_BulkInvoiceMaster.Where(x => x.UserPk == rec.cust_FK && x.IsActive == true).FirstOrDefault();
                var chkDist = db.Tbl_BulkInvoiceMaster.Where(x => x.DistFk == rec.DistFk && x.IsActive == true).FirstOrDefault();
                // The payment is accepted if any one link is found: the order number exists, or
                // the customer or the distributor has an active bulk invoice.
                if (chkOrder != null || chkUser != null || chkDist != null)
                {
                    paymentMaster.order_no = rec.order_no;
                    paymentMaster.fund_type = rec.fund_type;
                    paymentMaster.PayMode = rec.PayMode;

                    paymentMaster.cust_FK = rec.cust_FK;
                    paymentMaster.DistFk = rec.DistFk;

                    // The transaction id is copied only for "Online Transaction" and the cheque
                    // number only for "By Cheque". Other fund types store neither.
                    if (paymentMaster.fund_type == "Online Transaction")
                    {
                        paymentMaster.transactid = rec.transactid;
                    }
                    if (paymentMaster.fund_type == "By Cheque")
                    {
                        paymentMaster.chequeno = rec.chequeno;
                    }
                    paymentMaster.FundMaster = "Admin";
                    paymentMaster.FundMasterFk = pk;
                    paymentMaster.amount = rec.amount;
                    paymentMaster.amountfigure = rec.amountfigure;
                    // transferdate goes through Convert.ToDateTime with the hi-IN culture from
                    // cult, while cdate takes the current local time.
                    paymentMaster.transferdate = Convert.ToDateTime(rec.transferdate, cult);
                    paymentMaster.cdate = Convert.ToDateTime(DateTime.Now, cult);
                    db.PaymentMasters.Add(paymentMaster);
                    db.SaveChanges();
                    string Save = "Payment detail successfully added";
                    return Json(Save, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    string Notsave = "An order No. Or User  Does Not Exist.";
                    return Json(Notsave, JsonRequestBehavior.AllowGet);
                }

            }
            else
            {
                String save = "This Order No. Already Exist. ! Please Add Another Order No.";
                return Json(save, JsonRequestBehavior.AllowGet);
            }

        }
        /// <summary>
        /// Shows this admin's active purchase expenses with supplier and customer lists. When pk is
        /// given it returns that one expense as JSON instead of the view, taken from the same
        /// filtered list.
        /// </summary>
        public ActionResult PurchaseExpense(int? pk)
        {
            if (Session["UserName2"] != null)
            {
                int adpk = Convert.ToInt32(Session["AdminId"]);
                var spl = db.SupplierMasters.Where(x => x.isactive == true).ToList();
                ViewBag.spl = spl;

                var data = db.Tbl_Registration.Where(x => x.IsActive == true).OrderByDescending(x => x.CreatedDate).ToList();
                ViewBag.cust = data;

                var req = db.vw_Purchase_expenses_master.Where(x => x.MasterBy == "Admin" && x.MasterFk == adpk && x.IsActive == true).ToList();
                ViewBag.req = req;
                if (pk != null)
                {
                    var pr = req.Where(x => x.IsActive == true && x.PurchaseExpensePk == pk).FirstOrDefault();
                    return Json(pr, JsonRequestBehavior.AllowGet);
                }
                return View();
            }
            return RedirectToAction("AdminLogin", "Home");
        }
        /// <summary>
        /// A zero PurchaseExpensePk means create and any other value means update. The create path
        /// rejects an order number that already has an active expense.
        /// </summary>
        public JsonResult SavePurchaseExpense(Tbl_PurchaseExpenses pr)
        {
            if (Session["UserName2"] == null) return Json("PLease Login First !!!", JsonRequestBehavior.AllowGet);
            string sve = "";
            if (pr.PurchaseExpensePk == 0)
            {
                var chk = db.Tbl_PurchaseExpenses.Where(x => x.IsActive == true && x.orderNo == pr.orderNo).ToList().Count;
                if (chk == 0)
                {
                    int adpk = Convert.ToInt32(Session["AdminId"]);
                    var chkOrd = db.Tbl_Order.Where(x => x.OrderNo == pr.orderNo).FirstOrDefault();
                    // Only a Complete, active bulk invoice counts. SingleOrDefault throws if more
                    // than one such invoice shares the order number.
                    var chkOrd2 = db.Tbl_BulkInvoiceMaster.Where(x => x.OrderNo == pr.orderNo && x.IsActive == true && x.Status == "Complete").SingleOrDefault();
                    if (chkOrd != null || chkOrd2 != null)
                    {
                        Tbl_PurchaseExpenses p = new Tbl_PurchaseExpenses();
                        p.MasterFk = adpk;
                        p.MasterBy = "Admin";
                        // Both checks matched on pr.orderNo, so whichever one sets p.orderNo, the
                        // stored value equals the requested number.
                        if (chkOrd != null)
                        {
                            p.orderNo = chkOrd.OrderNo;
                        }
                        if (chkOrd2 != null)
                        {
                            p.orderNo = chkOrd2.OrderNo;
                        }
                        p.ExAmount = pr.ExAmount;
                        p.customerFk = pr.customerFk;
                        p.supllierFk = pr.supllierFk;
                        p.ExpenseType = pr.ExpenseType;
                        p.Remark = pr.Remark;
                        p.cdate = Convert.ToDateTime(DateTime.Now, cult);
                        p.IsActive = true;
                        db.Tbl_PurchaseExpenses.Add(p);
                        db.SaveChanges();
                        sve = "Expense Record Saved ...";
                        return Json(sve, JsonRequestBehavior.AllowGet);
                    }
                    else
                    {
                        sve = "An Order No Does Not Exist...";
                        return Json(sve, JsonRequestBehavior.AllowGet);
                    }
                }
                else
                {
                    sve = "This Order No. Already Exist. ! Please Add Another Order No ...";
                    return Json(sve, JsonRequestBehavior.AllowGet);
                }

            }
            else if (pr.PurchaseExpensePk != 0)
            {
                // Updates change amounts, parties, type and remark but never the order number, so
                // the duplicate check is not needed here.
                var chk = db.Tbl_PurchaseExpenses.Where(x => x.IsActive == true && x.PurchaseExpensePk == pr.PurchaseExpensePk).FirstOrDefault();
                chk.ExAmount = pr.ExAmount;
                chk.customerFk = pr.customerFk;
                chk.supllierFk = pr.supllierFk;
                chk.ExpenseType = pr.ExpenseType;
                chk.Remark = pr.Remark;
                db.SaveChanges();
                sve = "Expense Record Saved ...";
                return Json(sve, JsonRequestBehavior.AllowGet);
            }
            sve = "Something Errore ...";
            return Json(sve, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Soft-deletes by setting IsActive to false, so the row drops out of every listing that
        /// filters on IsActive. If both ids are given, only the purchase expense is handled.
        /// </summary>
        public ActionResult Delete(int? purchaseExpense, int? SaleExpsense)
        {
            if (Session["UserName2"] == null) return Json("PLease Login First !!!", JsonRequestBehavior.AllowGet);
            if (purchaseExpense != null)
            {
                var data = db.Tbl_PurchaseExpenses.Where(x => x.IsActive == true && x.PurchaseExpensePk == purchaseExpense).FirstOrDefault();
                data.IsActive = false;
                db.SaveChanges();
                var sve = "Record Deleted ...";
                return Json(sve, JsonRequestBehavior.AllowGet);
            }
            if (SaleExpsense != null)
            {
                var data = db.Tbl_SaleExpenses.Where(x => x.IsActive == true && x.SaleExPk == SaleExpsense).FirstOrDefault();
                data.IsActive = false;
                db.SaveChanges();
                var sve = "Record Deleted ...";
                return Json(sve, JsonRequestBehavior.AllowGet);
            }
            string error = "Something Error !!!";
            return Json(error, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Sale counterpart of PurchaseExpense: this admin's active sale expenses for the view, or
        /// one of them as JSON when pk is given.
        /// </summary>
        public ActionResult SaleExpense(int? pk)
        {
            if (Session["UserName2"] != null)
            {
                int adpk = Convert.ToInt32(Session["AdminId"]);
                var spl = db.SupplierMasters.Where(x => x.isactive == true).ToList();
                ViewBag.spl = spl;

                var data = db.Tbl_Registration.Where(x => x.IsActive == true).OrderByDescending(x => x.CreatedDate).ToList();
                ViewBag.cust = data;

                var req = db.vw_Sale_expenses_master.Where(x => x.MasterBy == "Admin" && x.masterFk == adpk && x.IsActive == true).ToList();
                ViewBag.req = req;
                if (pk != null)
                {
                    var pr = req.Where(x => x.IsActive == true && x.SaleExPk == pk).FirstOrDefault();
                    return Json(pr, JsonRequestBehavior.AllowGet);
                }
                return View();
            }
            return RedirectToAction("AdminLogin", "Home");
        }
        /// <summary>
        /// Like SavePurchaseExpense, but the order must also belong to the chosen customer, through
        /// UserFk on orders or UserPk on Complete bulk invoices.
        /// </summary>
        public JsonResult SaveSaleExpense(Tbl_SaleExpenses sp)
        {
            if (Session["UserName2"] == null) return Json("PLease Login First !!!", JsonRequestBehavior.AllowGet);
            string sve = "";
            if (sp.SaleExPk == 0)
            {
                var chk = db.Tbl_SaleExpenses.Where(x => x.IsActive == true && x.OrderNos == sp.OrderNos).ToList().Count;
                if (chk == 0)
                {
                    int adpk = Convert.ToInt32(Session["AdminId"]);
                    var chkOrd = db.Tbl_Order.Where(x => x.OrderNo == sp.OrderNos && x.UserFk == sp.customerFk).FirstOrDefault();
                    var chkOrd2 = db.Tbl_BulkInvoiceMaster.Where(x => x.OrderNo == sp.OrderNos && x.IsActive == true && x.UserPk == sp.customerFk && x.Status == "Complete").SingleOrDefault();
                    if (chkOrd != null || chkOrd2 != null)
                    {
                        Tbl_SaleExpenses p = new Tbl_SaleExpenses();
                        p.masterFk = adpk;
                        p.MasterBy = "Admin";
                        if (chkOrd != null)
                        {
                            p.OrderNos = chkOrd.OrderNo;
                        }
                        if (chkOrd2 != null)
                        {
                            p.OrderNos = chkOrd2.OrderNo;
                        }
                        p.customerFk = sp.customerFk;
                        p.ExAmounts = sp.ExAmounts;
                        p.ExpenseType = sp.ExpenseType;
                        p.Remark = sp.Remark;
                        p.cDate = Convert.ToDateTime(DateTime.Now, cult);
                        p.IsActive = true;
                        db.Tbl_SaleExpenses.Add(p);
                        db.SaveChanges();
                        sve = "Expense Record Saved ...";
                        return Json(sve, JsonRequestBehavior.AllowGet);
                    }
                    else
                    {
                        sve = "An Order No Does Not Exist...";
                        return Json(sve, JsonRequestBehavior.AllowGet);
                    }
                }
                else
                {
                    sve = "This Order No. Already Exist. ! Please Add Another Order No ...";
                    return Json(sve, JsonRequestBehavior.AllowGet);
                }

            }
            else if (sp.SaleExPk != 0)
            {
                // Updates keep the stored OrderNos; only customer, amount, type and remark change.
                var chk = db.Tbl_SaleExpenses.Where(x => x.IsActive == true && x.SaleExPk == sp.SaleExPk).FirstOrDefault();
                chk.customerFk = sp.customerFk;
                chk.ExAmounts = sp.ExAmounts;
                chk.ExpenseType = sp.ExpenseType;
                chk.Remark = sp.Remark;
                db.SaveChanges();
                sve = "Expense Record Updated ...";
                return Json(sve, JsonRequestBehavior.AllowGet);
            }
            sve = "Something Error ...";
            return Json(sve, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Loads active suppliers and all active supplier payments, newest payment first.
        /// </summary>
        public ActionResult PaidToSupplier()
        {
            if (Session["UserName2"] != null)
            {
                var spl = db.SupplierMasters.Where(x => x.isactive == true).ToList();
                ViewBag.spl = spl;
                var data = db.VWSupplierPayMasters.Where(x => x.IsActive == true).
                    OrderByDescending(x => x.PayDate).ToList();
                ViewBag.cust = data;
                return View();
            }
            return RedirectToAction("AdminLogin", "Home");
        }

        /// <summary>
        /// Adds a supplier payment dated now. Only the amount and supplier are required;
        /// transaction number, cheque number, mode and description are stored as given, including
        /// null.
        /// </summary>
        public JsonResult SavePaidSuppAmount(float? amn, int? supfk, string Desc, string transId, string cheqNo, string payMode)
        {
            if (Session["UserName2"] == null) return Json("PLease Login First !!!", JsonRequestBehavior.AllowGet);

            if (amn != null && supfk != null)
            {
                var drt = new Tbl_SuppliearPaidMaster();
                drt.SuppliearFk = supfk;
                drt.transactioNo = transId;
                drt.cheqNo = cheqNo;
                drt.PayMode = payMode;
                drt.Amount = amn;
                drt.Desription = Desc;
                drt.PayDate = Convert.ToDateTime(DateTime.Now, cult);
                drt.IsActive = true;
                db.Tbl_SuppliearPaidMaster.Add(drt);
                db.SaveChanges();
                string save = "Record Added ...";
                return Json(save, JsonRequestBehavior.AllowGet);
            }
            string error = "Something Error ...";
            return Json(error, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Loads products, the person's details, their payments and their active bulk invoices for
        /// either a customer (UserId) or a distributor (Disfk). The customer details go in
        /// ViewBag.data and the distributor details in ViewBag.data2.
        /// </summary>
        public ActionResult BulkOrderUserPayDetail(int? UserId, int? Disfk)
        {
            if (Session["UserName2"] != null)
            {
                if (UserId != null)
                {
                    var pr = db.Tbl_Product.Where(x => x.IsActive == true).ToList();
                    ViewBag.prd = pr;
                    ViewBag.user = UserId;
                    var dst = db.Tbl_Registration.Where(x => x.IsActive == true && x.UID == UserId).FirstOrDefault();
                    ViewBag.data = dst;

                    var inst = db.PaymentMasters.Where(x => x.cust_FK == UserId).ToList();
                    ViewBag.inst = inst;

                    var inv = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && x.UserPk == UserId).ToList();
                    ViewBag.inv = inv;
                }
                // If both ids are given, this block runs second and replaces prd, user, inst and
                // inv, while ViewBag.data from the customer block stays.
                if (Disfk != null)
                {
                    var pr = db.Tbl_Product.Where(x => x.IsActive == true).ToList();
                    ViewBag.prd = pr;
                    ViewBag.user = Disfk;
                    var dist = db.Tbl_Distributor.Where(x => x.IsActive == true && x.dist_pk == Disfk).FirstOrDefault();
                    ViewBag.data2 = dist;

                    var inst = db.PaymentMasters.Where(x => x.DistFk == Disfk).ToList();
                    ViewBag.inst = inst;

                    var inv = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && x.DistFk == Disfk).ToList();
                    ViewBag.inv = inv;
                }
                return View();
            }
            return RedirectToAction("AdminLogin", "Home");
        }

        /// <summary>
        /// Returns Admin-entered fund records for a customer, or for a distributor when no customer
        /// id is given. An error string comes back when neither id is present.
        /// </summary>
        public JsonResult PaymentDetail(int? UserId, int? DistFk)
        {
            if (Session["UserName2"] == null) return Json("PLease Login First !!!", JsonRequestBehavior.AllowGet);
            if (UserId != null)
            {
                var res = db.vw_Fund2_master.Where(x => x.FundMaster == "Admin" && x.cust_FK == UserId).ToList();
                return Json(res, JsonRequestBehavior.AllowGet);
            }

            if (DistFk != null)
            {
                var res = db.vw_Fund2_master.Where(x => x.FundMaster == "Admin" && x.DistFk == DistFk).ToList();
                return Json(res, JsonRequestBehavior.AllowGet);
            }
            string error = "Record No Found";
            return Json(error, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Shows one supplier's active payments, newest first, next to the active order products
        /// placed with that supplier.
        /// </summary>
        public ActionResult totalPaidToSupplier(int? SupPk)
        {
            if (Session["UserName2"] != null)
            {
                var data1 = db.VWSupplierPayMasters.Where(x => x.IsActive == true&&x.SuppliearFk==SupPk).
                    OrderByDescending(x => x.PayDate).ToList();
                ViewBag.sup = data1;
                var data = db.tbl_OrderProduct.Where(x => x.IsActive == true&&x.Supp_fk==SupPk).ToList();
                ViewBag.order = data;
                return View();
            }
            return RedirectToAction("AdminLogin", "Home");
        }

        /// <summary>
        /// Lists active supplier payments, newest first, filtered by day or month the same way
        /// PurchasePayment does. In this version, the month branch needs day to be null together
        /// with a positive year and month.
        /// </summary>
        public ActionResult TotalPurchaseRecord(int? day, int? month, int? year)
        {
            if (Session["UserName2"] != null)
            {
                var x = db.VWSupplierPayMasters.Where(y => y.IsActive == true).
                    OrderByDescending(y => y.PayDate).ToList();
                if (year > 0 && month > 0 && day > 0)
                {
                    var data = x.Where
                               (y => y.PayDate.Value.Day == day &&
                               y.PayDate.Value.Month == month
                               && y.PayDate.Value.Year == year).ToList();
                    ViewBag.data = data;

                }
                // A positive year and month with day 0 match no branch here, so ViewBag.data is
                // left unset.
                if (year > 0 && month > 0 && day == null)
                {
                    var data = x.Where
                               (y =>
                               y.PayDate.Value.Month == month
                               && y.PayDate.Value.Year == year).ToList();
                    ViewBag.data = data;

                }
                if (year == 0 && month == 0 && day == 0)
                {
                    ViewBag.data = x;
                }
                if (year == null && month == null && day == null)
                {
                    ViewBag.data = x;
                }
                return View();
            }
            return RedirectToAction("AdminLogin", "Home");
        }

        /// <summary>
        /// Lists all fund records by transfer date, newest first, with no IsActive filter. The day,
        /// month and year branches behave as in PurchasePayment.
        /// </summary>
        public ActionResult TotalSaleRecord(int? day, int? month, int? year)
        {
            if (Session["UserName2"] != null)
            {
                var x = db.vw_Fund2_master.
                    OrderByDescending(y => y.transferdate).ToList();
                if (year > 0 && month > 0 && day > 0)
                {
                    var data = x.Where
                               (y => y.transferdate.Value.Day == day &&
                               y.transferdate.Value.Month == month
                               && y.transferdate.Value.Year == year).ToList();
                    ViewBag.data = data;

                }
                // Runs whenever day is null. With all parameters null it yields an empty list that
                // the last check then replaces with the full list.
                if ((year > 0 && month > 0 && day == 0) || (day == null))
                {
                    var data = x.Where
                               (y =>
                               y.transferdate.Value.Month == month
                               && y.transferdate.Value.Year == year).ToList();
                    ViewBag.data = data;

                }
                if (year == 0 && month == 0 && day == 0)
                {
                    ViewBag.data = x;
                }
                if (year == null && month == null && day == null)
                {
                    ViewBag.data = x;
                }
                return View();
            }
            return RedirectToAction("AdminLogin", "Home");
        }

        /// <summary>
        /// Shows, for each supplier, only their most recent active payment, together with the
        /// active supplier list.
        /// </summary>
        public ActionResult SuplierPaidRecord()
        {
            if (Session["UserName2"] != null)
            {
                var spl = db.SupplierMasters.Where(x => x.isactive == true).ToList();
                ViewBag.spl = spl;
                var data = db.VWSupplierPayMasters.Where(x => x.IsActive == true).
                    GroupBy(x => x.SuppliearFk).Select(x => x.OrderByDescending(y => y.PayDate).FirstOrDefault()).ToList();
                ViewBag.sup = data;
                return View();
            }
            return RedirectToAction("AdminLogin", "Home");
        }
    }
}
