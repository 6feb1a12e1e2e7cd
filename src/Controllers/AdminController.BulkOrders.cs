/*
 * Admin actions that run a bulk order from start to finish, keyed by session login: lines are
 * added to a user's open invoice, priced, invoiced, paid in installments and finally closed. An
 * invoice moves through the Status values "Process", "Pending" and "Complete". SaveBulkOrder
 * creates or reuses the "Process" invoice, and FinalBulkRecord moves it to "Pending".
 * UpdatePriceOfBUlkOder and SaveBulkInvoiceData then fill in prices, totals and the first payment,
 * SaverInstallAmount reduces RemainPay, and CompleteBulkProduct closes the order. Each action
 * checks Session["UserName"] first and answers with a message or a redirect when it is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using CyveDex.Models;

namespace CyveDex.Controllers
{
    public partial class AdminController : Controller
    {
        /// <summary>
        /// Returns one active invoice row from the view by its key, or null when no active row has
        /// that key.
        /// </summary>
        public JsonResult EditBulkInvoice(int blkPk)
        {
            if (Session["UserName"] != null)
            {
                var bl = db.VWBulkInvoiceMasters.Where(x => x.IsActive == true).ToList().Where(x => x.IsActive == true && x.BulkPk == blkPk).FirstOrDefault();
                return Json(bl, JsonRequestBehavior.AllowGet);
            }
            var am = "PLease Login First !!!";
            return Json(am, JsonRequestBehavior.AllowGet);
        }
      
        /// <summary>
        /// Finds an active line by product, invoice and user together, so the same product on
        /// another user's or another invoice's order is not matched.
        /// </summary>
        public JsonResult EditBulkProduct(int? blkProductFk, int? bulkFk , int? userfk)
        {
            if (Session["UserName"] == null) return Json("PLease Login First !!!", JsonRequestBehavior.AllowGet);
            var blk = db.VWBulkProdMasters.Where(x => x.isaCative == true && x.prodFk == blkProductFk && x.userFk == userfk && x.bulkFk == bulkFk).FirstOrDefault();
            return Json(blk, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Sets unit prices for an invoice's lines from posted form lists, recomputes the invoice
        /// total and stamps a new invoice number and tax details.
        /// </summary>
        public ActionResult UpdatePriceOfBUlkOder(FormCollection collect, int? BulkPk,string taxType , float? taxercent) {

            if (Session["UserName"] != null)
            {
                // "Select Here**" is the placeholder value of the tax type choice; without a real
                // type and a percentage nothing is changed.
                if (taxType != "Select Here**" && taxercent != null && taxercent != null)
                {
                    double total = 0;
                    // pkss holds product keys and Pricess the matching unit prices as comma lists
                    // paired by position, so both must have the same count in the same order.
                    string pk = Request.Form["pkss"];
                    string pr = Request.Form["Pricess"];
                    var pkAr = pk.Split(',');
                    var pr1 = pr.Split(',');
                    var len = pkAr.Length;
                    for(int i = 0; i < pkAr.Length; i++)
                    {
                        int pk1 = Convert.ToInt32(pkAr[i]);
                        var blk = db.Tbl_BulkProductMaster.Where(x => x.prodFk == pk1 && x.bulkFk == BulkPk && x.isaCative == true).FirstOrDefault();
                        if(blk!= null)
                        {
                            blk.PriceOfSingle = Convert.ToDouble(pr1[i]);
                            db.SaveChanges();
                            // The total adds only the lines that were found. For example, with
                            // pkss "5,7", Pricess "10,2.5" and quantities 3 and 4, the total is
                            // 10*3 + 2.5*4 = 40.
                            total += Convert.ToDouble(blk.PriceOfSingle * blk.orderQntt);
                        }
                        
                    }
                    // Expects an active invoice with this key to exist, since its fields are set
                    // without a null check.
                    var blkInvoice = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && x.BulkPk == BulkPk).FirstOrDefault();
                    Random rnd = new Random();
                    // Next's upper bound is exclusive, so the suffix runs from 10000 to 99998, and
                    // a fresh number replaces any earlier one on each price update.
                    int rand = rnd.Next(10000, 99999);
                    blkInvoice.Invoice = "STVB/2223/"+ rand;
                    blkInvoice.TotalPrice = total;
                    blkInvoice.TaxType = taxType;
                    blkInvoice.percentage = taxercent;
                    db.SaveChanges();
                    return Content("<script>alert('Prodcu Price Has Been Updated ');window.location.href='/Admin/PendingOrderList?orderStatus=Pending'</script>");
                }
                return Content("<script>alert('Something Error');window.location.href='/Admin/PendingOrderList?orderStatus=Pending'</script>");
            }
            return RedirectToAction("AdminLogin", "Home");
        }

        /// <summary>
        /// Adds one product line to the user's open invoice, creating that invoice first when none
        /// exists, and rejects a product already on it.
        /// </summary>
        public JsonResult SaveBulkOrder(Tbl_BulkProductMaster pd)
        {
            if (Session["UserName"] != null)
            {
                var cd = "";
                int bulkFK = 0;
                // A user has at most one working invoice at a time, the active one with Status
                // "Process"; new lines go onto it.
                var openInvoice = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && x.UserPk == pd.userFk && x.Status == "Process").FirstOrDefault();
                if(openInvoice == null)
                {
                    // Order numbers follow the largest active one. If the max is 41 the new
                    // invoice gets 42, and with no active invoices it starts at 1.
                    var maxn = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true).Max(x => x.OrderNo);
                    var bl = new Tbl_BulkInvoiceMaster();
                    bl.UserPk = pd.userFk;
                    bl.Status = "Process";
                    bl.OrderFrom = "Customer";
                    bl.IsActive = true;
                    if (maxn != null)
                    {
                        bl.OrderNo = maxn + 1;
                    }
                    else
                    {
                        bl.OrderNo = 1;
                    }
                    db.Tbl_BulkInvoiceMaster.Add(bl);
                    // The invoice is saved before its key is read, so BulkPk holds the generated
                    // value for the new line's bulkFk.
                    db.SaveChanges();
                    bulkFK = bl.BulkPk;
                }
                else
                {
                    bulkFK = openInvoice.BulkPk;
                }
                // Duplicates are checked per user, invoice and product, so the same product may
                // appear again on a later invoice.
                var proCheck = db.Tbl_BulkProductMaster.Where(x => x.userFk == pd.userFk && x.bulkFk == bulkFK && x.isaCative == true && x.prodFk == pd.prodFk).FirstOrDefault();
                if (proCheck != null)
                {
                    cd = "Record Already Exist !!!";
                    return Json(cd, JsonRequestBehavior.AllowGet);
                }
                var bulk = new Tbl_BulkProductMaster();
                bulk.userFk = pd.userFk;
                bulk.prodFk = pd.prodFk;
                bulk.bulkFk = bulkFK;
                bulk.orderQntt = pd.orderQntt;
                bulk.cdate = Convert.ToDateTime(DateTime.Now, cult);
                bulk.isaCative = true;
                db.Tbl_BulkProductMaster.Add(bulk);
                db.SaveChanges();
                cd = "Record Added";
                return Json(cd, JsonRequestBehavior.AllowGet);
            }
            var am = "PLease Login First !!!";
            return Json(am, JsonRequestBehavior.AllowGet);
        }
    
        /// <summary>
        /// Lists the lines of the user's open invoice, newest first by cdate, for the
        /// order-building screen.
        /// </summary>
        public JsonResult All_BulkRecord(int? delPk, int? UserId)
        {
            if (Session["UserName"] != null)
            {
                List<VWBulkProdMaster> lst = db.VWBulkProdMasters.Where(x => x.isaCative == true).ToList();
                // An open invoice is one still in "Process" with no invoice number; a priced or
                // submitted order is excluded.
                var ss = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && x.UserPk == UserId && x.Invoice == null && x.Status == "Process").FirstOrDefault();
                if (ss != null)
                {
                    var ads = lst.Where(x => x.userFk == UserId && x.bulkFk == ss.BulkPk).OrderByDescending(c => c.cdate).ToList();
                    return Json(ads, JsonRequestBehavior.AllowGet);
                }
                // Returns true instead of a list when the user has no open invoice.
                return Json(true, JsonRequestBehavior.AllowGet);
            }
            var am = "PLease Login First !!!";
            return Json(am, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Marks a line inactive instead of removing it, so every query here that filters on
        /// isaCative stops seeing it.
        /// </summary>
        public JsonResult DeleteBulk(int? delPk , int? UserId)
        {
            if (Session["UserName"] == null) return Json("PLease Login First !!!", JsonRequestBehavior.AllowGet);
            var delt = db.Tbl_BulkProductMaster.Where(x => x.isaCative == true).ToList().Where(x => x.userFk == UserId && x.BukProd_Pk == delPk).FirstOrDefault();
            delt.isaCative = false;
            db.SaveChanges();
            return Json(delt, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Submits the user's open invoice by moving it from "Process" to "Pending" and marking it
        /// unseen.
        /// </summary>
        public ActionResult FinalBulkRecord(string user)
        {
            if (Session["UserName"] != null)
            {
                // The user value arrives as text and must parse as an integer; the raw text is
                // then reused in the redirect query string.
                int UserId = int.Parse(user);
                // Find the currently active bulk order
                var updt = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && x.UserPk == UserId && x.Invoice == null && x.Status == "Process").FirstOrDefault();
                updt.Status = "Pending";
                updt.isSeen = false;
                updt.cDate = Convert.ToDateTime(DateTime.Now, cult);
                db.SaveChanges();
                return Content("<script>alert('Order Created... ');window.location.href='/Admin/BulkOrderByAdmin?UserId=" + user + "'</script>");
            }
            return RedirectToAction("AdminLogin", "Home");
        }

        /// <summary>
        /// Records the payment split for an invoice and stores the advance as its first
        /// installment.
        /// </summary>
        public ActionResult SaveBulkInvoiceData(Tbl_BulkInvoiceMaster bm, string paytype) {

            if (Session["UserName"] != null)
            {
                // "-- Select Here --" is the payment dropdown placeholder; choosing it saves
                // nothing.
                if (paytype != "-- Select Here --")
                {
                    Random rnd = new Random();
                    int rand = rnd.Next(10000, 99999);
                    var bulk = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && x.BulkPk == bm.BulkPk).FirstOrDefault();
                    // An invoice number already set, for example by the price update, is kept;
                    // only an empty one gets a new number.
                    if (bulk.Invoice == null)
                    {
                        bulk.Invoice = "STVB/2223/" + rand;
                    }
                    bulk.advancePay = bm.advancePay;
                    bulk.RemainPay = bm.RemainPay;
                    bulk.TotalPrice = bm.TotalPrice;
                    db.SaveChanges();
                    // The advance payment is logged as an installment row so later installments
                    // sit alongside it.
                    var ins = new Tbl_BulkInstallmentAmount();
                    ins.bulkFk = bm.BulkPk;
                    ins.userFk = bulk.UserPk;
                    ins.amount = bm.advancePay;
                    ins.payType = paytype;
                    ins.IsActive = true;
                    ins.cdate = Convert.ToDateTime(DateTime.Now, cult);
                    db.Tbl_BulkInstallmentAmount.Add(ins);
                    db.SaveChanges();
                    
                    return Content("<script>alert('Record Updated ...');window.location.href='/Admin/PendingOrderList?orderStatus=Pending'</script>");
                }
                return Content("<script>alert('Please Select Payment Type !!!');window.location.href='/Admin/PendingOrderList?orderStatus=Pending'</script>");
            }
                return RedirectToAction("AdminLogin", "Home");
        }

        /// <summary>
        /// Closes an invoice once every active line for that invoice and user is fully delivered.
        /// </summary>
        public JsonResult CompleteBulkProduct(int? bulk, int? user)
        {
            if (Session["UserName"] != null)
            {
                string adc = "";
                bool anyLinePending = false;
                var billDes = db.Tbl_BulkProductMaster.Where(x => x.isaCative == true && x.bulkFk == bulk && x.userFk == user).ToList();
                foreach (var bl in billDes)
                {
                    // A line is pending while any quantity remains or the sent quantity differs
                    // from the ordered one. For example, 10 ordered with 8 sent leaves it pending.
                    if (bl.remailQntt > 0 || bl.orderQntt != bl.sendQntt)
                    {
                        anyLinePending = true;
                    }
                }
                // With no active lines the flag stays false, so such an invoice is also marked
                // "Complete".
                if (anyLinePending == false)
                {
                    var bill = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && x.BulkPk == bulk).FirstOrDefault();
                    bill.Status = "Complete";
                    db.SaveChanges();
                    adc = "Order Completed ...";
                    return Json(adc, JsonRequestBehavior.AllowGet);
                }
                adc = "This order is not completed yet !!!";
                return Json(adc, JsonRequestBehavior.AllowGet);
            }
            var asd = "Please Login First ...";
            return Json(asd, JsonRequestBehavior.AllowGet);
    }

        //this action are used for Install 

        public JsonResult SaverInstallAmount(Tbl_BulkInstallmentAmount bm) {
            // Saves an extra installment and lowers the invoice's outstanding balance by its
            // amount.
            if (Session["UserName"] != null)
            {
                var ins = new Tbl_BulkInstallmentAmount();
                ins.bulkFk = bm.bulkFk;
                ins.userFk = bm.userFk;
                ins.amount = bm.amount;
                ins.payType = bm.payType;
                ins.IsActive = true;
                ins.cdate = Convert.ToDateTime(DateTime.Now, cult);
                db.Tbl_BulkInstallmentAmount.Add(ins);
                db.SaveChanges();
                // The invoice is matched on both user and invoice key from the new installment, so
                // a key paired with the wrong user finds nothing.
                var getInv = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && x.UserPk == ins.userFk && x.BulkPk == ins.bulkFk).FirstOrDefault();
                // Balance is reduced by the installment amount. For example, RemainPay 500 with an
                // amount of 200 leaves 300.
                getInv.RemainPay = getInv.RemainPay - ins.amount;
                db.SaveChanges();
                var adc = "Record Added";
                return Json(adc, JsonRequestBehavior.AllowGet);
            }
            var asd = "Login First";
            return Json(asd, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Shows the distributor screen with all active distributors, plus the one picked by
        /// dist_pk when editing.
        /// </summary>
        public ActionResult Add_Distributor(int? dist_pk)
        {
            if (Session["UserName"] != null)
            {
                var lst = db.Tbl_Distributor.Where(x => x.IsActive == true).ToList();
                ViewBag.lst = lst;

                if (dist_pk != null)
                {
                    // The record to edit is taken from the already-loaded active list, so an
                    // inactive distributor's key leaves ViewBag.data null.
                    var data = lst.Where(x => x.dist_pk == dist_pk).FirstOrDefault();
                    ViewBag.data = data;
                }
                return View();
            }

            return RedirectToAction("AdminLogin", "Home");
        }

    }
}
