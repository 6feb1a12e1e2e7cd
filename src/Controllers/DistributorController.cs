/*
 * Serves the distributor pages and AJAX endpoints of a bulk-order workflow. Each action checks
 * Session["dist"] for a login, reads the distributor id from Session["dpk"], and works through one
 * shared entity context. SaveBulkOrder creates a customer's order as a "Process" invoice master
 * and adds product lines to it. FinalBulkRecord hands that order to the distributor as "Pending".
 * Quantities, prices, an invoice number and payments are then set by BulkProduct_Update,
 * SaveBUlkCustomerRecord, SaveBulkInvoiceData and SaverInstallAmount. CompleteBulkProduct marks
 * the order "Complete" once every line is fully received, and sending stock lowers the
 * distributor's Tbl_AvailableProdQntt row.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using CyveDex.Models;
using System.Data.Entity.Validation;
using System.Data.Entity;
using System.Globalization;
using Spire.Xls;
using System.Data;

namespace CyveDex.Controllers
{
    public class DistributorController : Controller
    {
        /// <summary>
        /// One context per controller instance, shared by every query and SaveChanges call inside a
        /// single action. The default MVC controller factory builds a new controller for each
        /// request, so nothing tracked here carries over between requests.
        /// </summary>
        MisaroEntities2 db = new MisaroEntities2();
        /// <summary>
        /// Only passed to Convert.ToDateTime together with DateTime.Now. Converting a DateTime
        /// returns the same value whatever the culture, so stored timestamps are the server's local
        /// current time.
        /// </summary>
        CultureInfo cult = new CultureInfo("hi-IN");

        // GET: Distributor
        public ActionResult Dashboard()
        {
            // Session["dist"] is the login marker checked by the pages. Session["dpk"] holds the
            // distributor key that scopes every query. ChangePassword and SearchUser test "dpk"
            // instead of "dist".
            if (Session["dist"] != null)
            {
                int dist = Convert.ToInt32(Session["dpk"]);
                // Low-stock list: active stock rows owned by this distributor whose availQntt is
                // below minQntt. For example, availQntt 3 with minQntt 5 is listed, while 5 with 5
                // is not.
                var prod = db.VWAvialProducts.Where(x => x.IsActive == true && x.availQntt < x.minQntt && x.orderBy == "Distributor" && x.orderMasterFk == dist).ToList();
                ViewBag.req = prod;
                return View();
            }
            else
            {
                return RedirectToAction("Distributor_Login", "Home");
            }
           
        }
        /// <summary>
        /// Only gates the view on the login marker; no data is loaded here.
        /// </summary>
        public ActionResult OrderManage()
        {
            if (Session["dist"] != null)
            {
                return View();
            }
            else
            {
                return RedirectToAction("Distributor_Login", "Home");
            }
          
        }
        public ActionResult PendingOrderList()
        {
            if (Session["dist"] != null)
            {
                int dist = Convert.ToInt32(Session["dpk"]);
                // Orders assigned to this distributor that it either placed itself or whose Status
                // is "Distributor", newest cDate first.
                var lst = db.VWBulkInvoiceMasters.Where(x => x.IsActive == true && x.DistributorFk == dist && (x.IsOrderByDistributor == true || x.Status == "Distributor")).OrderByDescending(x => x.cDate).ToList();
                ViewBag.lst = lst;
                return View();
            }
            else
            {
                return RedirectToAction("Distributor_Login", "Home");
            }
        }
        /// <summary>
        /// Returns an order to the unassigned pool by clearing DistributorFk and setting Status
        /// back to "Pending". The lookup matches only orders owned by the logged-in distributor.
        /// </summary>
        public ActionResult CancelOrder(int? bulkPk)
        {
            if (Session["dist"] != null)
            {
                int dist = Convert.ToInt32(Session["dpk"]);
                var cancel = db.Tbl_BulkInvoiceMaster.Where(x => x.BulkPk == bulkPk && x.IsActive == true && x.DistributorFk == dist).FirstOrDefault();
                cancel.DistributorFk = null;
                cancel.Status = "Pending";
                db.SaveChanges();
                return Content("<script>alert('Order Cancelled');window.location.href='/Distributor/PendingOrderList'</script>");
            }
            else
            {
                return RedirectToAction("Distributor_Login", "Home");
            }
        }

        public ActionResult CompleteOrderList()
        {
            if (Session["dist"] != null)
            {
                int dist = Convert.ToInt32(Session["dpk"]);
                // Only orders that CompleteBulkProduct has already set to "Complete".
                var lst = db.VWBulkInvoiceMasters.Where(x => x.IsActive == true && x.DistributorFk == dist && x.Status == "Complete").OrderByDescending(x => x.cDate).ToList();
                ViewBag.lst = lst;
                return View();
            }
            else
            {
                return RedirectToAction("Distributor_Login", "Home");
            }
        }

        [HttpGet]
        public ActionResult BulkInvoiceProductDetail(int? bulk, int? user)
        {
            if (Session["dist"] != null)
            {
                int dist = Convert.ToInt32(Session["dpk"]);
                // Both views are loaded in full and then filtered in memory below. Because dt
                // holds only this distributor's orders, a bulk id belonging to someone else finds
                // no invoice and redirects to the pending list.
                var dt = db.VWBulkInvoiceMasters.Where(x => x.IsActive == true && x.DistributorFk == dist).ToList();
                var blkProd = db.VWBulkProdMasters.Where(x => x.isaCative == true).ToList();

                // Product lines of the requested order for the requested customer.
                var data = blkProd.Where(x => x.bulkFk == bulk && x.userFk == user).ToList();

                var invD = dt.Where(x => x.BulkPk == bulk && x.IsActive == true).FirstOrDefault();
                if (invD == null) return RedirectToAction("PendingOrderList");

                ViewBag.invd = invD;
                ViewBag.data = data;


                // Payment history, newest first. It includes the advance row written by
                // SaveBulkInvoiceData and each row from SaverInstallAmount.
                var install = db.Tbl_BulkInstallmentAmount.Where(x => x.IsActive == true && x.userFk == user && x.bulkFk == bulk).OrderByDescending(c => c.cdate).ToList();
                ViewBag.install = install;

                return View();
            }
            else
            {

                return RedirectToAction("Distributor_Login", "Home");
            }
        }

        public JsonResult EditBulkInvoice(int blkPk)
        {
            if (Session["dist"] != null)
            {
                int dist = Convert.ToInt32(Session["dpk"]);
                // The first ToList loads every active invoice row, and the id and distributor
                // filter then runs in memory. The JSON is null when the order is missing or
                // belongs to another distributor.
                var data = db.VWBulkInvoiceMasters.Where(x => x.IsActive == true).ToList().Where(x => x.IsActive == true && x.BulkPk == blkPk && x.DistributorFk == dist).FirstOrDefault();

                return Json(data, JsonRequestBehavior.AllowGet);
            }
            else
            {
                string msg = "PLease Login First !!!";
                return Json(msg, JsonRequestBehavior.AllowGet);
            }
        }

        public JsonResult EditBulkProduct(int blkPrd)
        {
            if (Session["dist"] != null)
            {
                int dist = Convert.ToInt32(Session["dpk"]);
                // After ToList, the inner db.Tbl_BulkInvoiceMaster.Any runs as a separate database
                // query for each row it checks. Because && short-circuits, that query runs only
                // for the row whose BukProd_Pk matches. It confirms that the line's order belongs
                // to this distributor.
                var data = db.VWBulkProdMasters.Where(x => x.isaCative == true).ToList().Where(x => x.isaCative == true && x.BukProd_Pk == blkPrd && db.Tbl_BulkInvoiceMaster.Any(b => b.BulkPk == x.bulkFk && b.DistributorFk == dist)).FirstOrDefault();

                return Json(data, JsonRequestBehavior.AllowGet);
            }
            else
            {
                string msg = "PLease Login First !!!";
                return Json(msg, JsonRequestBehavior.AllowGet);
            }
           
        }

        /// <summary>
        /// Records one shipment against a product line in three steps: update the line, deduct the
        /// posted quantity from the distributor's stock, and log the send.
        /// </summary>
        public JsonResult BulkProduct_Update(Tbl_BulkProductMaster bl, string remailQntt, string recieveQntt, string PriceOfSingle, string ReplaceQntt)
        {
            if (Session["dist"] != null)
            {
                int dist = Convert.ToInt32(Session["dpk"]);
                string msg = "";

                // Ownership goes through the owning order's DistributorFk. Since Any sits inside
                // the IQueryable, this runs as a single SQL query.
                var data = db.Tbl_BulkProductMaster.Where(x => x.BukProd_Pk == bl.BukProd_Pk && x.isaCative == true && db.Tbl_BulkInvoiceMaster.Any(b => b.BulkPk == x.bulkFk && b.DistributorFk == dist)).FirstOrDefault();
                if (data == null) return Json("Record Not Found....", JsonRequestBehavior.AllowGet);
                // sendQntt is overwritten only while it differs from orderQntt. Once a line shows
                // order 10 and sent 10, it keeps 10, but later calls still deduct and log the
                // posted bl.sendQntt.
                if (data.sendQntt != data.orderQntt)
                {
                    data.sendQntt = bl.sendQntt;
                }
               
                data.remailQntt = bl.remailQntt;
                data.PriceOfSingle = bl.PriceOfSingle;
                data.ReplaceQntt = bl.ReplaceQntt;

                // The distributor's own stock row for this product, keyed by orderMasterFk and
                // orderBy "Distributor".
                var getAvail = db.Tbl_AvailableProdQntt.Where(x => x.IsActive == true && x.productFk == data.prodFk && x.orderMasterFk == dist && x.orderBy == "Distributor").FirstOrDefault();
                if (getAvail != null)
                {
                    // The check uses the line's stored sendQntt, but the deduction uses the posted
                    // bl.sendQntt. Example: stock 20 and posted 8 leave 12. On either early return
                    // the line edits above stay unsaved, because SaveChanges has not yet run.
                    if (data.sendQntt > getAvail.availQntt)
                    {
                        msg = "Quantity Not Available";
                        return Json(msg, JsonRequestBehavior.AllowGet);
                    }
                    else
                    {
                        getAvail.availQntt = getAvail.availQntt - bl.sendQntt;
                        db.SaveChanges();
                    }
                    
                }
                else
                {
                    msg = "Product  Not Available In Your Stock";
                    return Json(msg, JsonRequestBehavior.AllowGet);
                }
               
                db.SaveChanges();


                // Every successful call adds its own log row with the posted quantity, so partial
                // sends of one line build up several rows.
                var saveSend = new Tbl_SenBUlkProductQuantity();
                saveSend.userFk = data.userFk;
                saveSend.bulkFk = data.bulkFk;
                saveSend.bulkProdFk = data.BukProd_Pk;
                saveSend.productfk = data.prodFk;
                saveSend.sendquntity = bl.sendQntt;
                saveSend.OrderBy = "Distributor";
                saveSend.OrderMasterFk = dist;
                saveSend.sendDate = Convert.ToDateTime(DateTime.Now, cult);
                db.Tbl_SenBUlkProductQuantity.Add(saveSend);
                db.SaveChanges();

                msg = "Record Update";
                return Json(msg, JsonRequestBehavior.AllowGet);
            }
            else
            {
                string msg = "PLease Login First !!!";
                return Json(msg, JsonRequestBehavior.AllowGet);
            }

         
        }

        /// <summary>
        /// Adds one product line to the customer's open order, creating that order first when none
        /// exists.
        /// </summary>
        public JsonResult SaveBulkOrder(Tbl_BulkProductMaster pd)

        {
            if (Session["dist"] != null)
            {
                string msg = "";
                var bulkFK = 0;
                // The open order is the customer's active master with Status "Process" and no
                // invoice number. FirstOrDefault means only one such order is ever used.
                var maxn = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && x.UserPk == pd.userFk && x.Invoice == null && x.Status == "Process").FirstOrDefault();
                if (maxn == null)
                {
                    // Max over the nullable OrderNo gives null when there are no active rows, so
                    // the first order gets 1. Otherwise the next order is the highest plus one,
                    // e.g. 41 becomes 42.
                    var max = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true).Max(x => x.OrderNo);
                    Tbl_BulkInvoiceMaster tbl = new Tbl_BulkInvoiceMaster();
                    tbl.UserPk = pd.userFk;
                    tbl.Status = "Process";
                    tbl.IsActive = true;
                    tbl.OrderNo = (max ?? 0) + 1;
                    tbl.IsOrderByDistributor = true;
                    db.Tbl_BulkInvoiceMaster.Add(tbl);
                    // Saving here makes the database assign BulkPk, which is read on the next step
                    // and used by the new product line.
                    db.SaveChanges();
                    bulkFK = tbl.BulkPk;
                }
                else
                {
                    bulkFK = maxn.BulkPk;
                }


              // A product may appear only once per order. A repeat returns a message and adds
              // nothing.
              var get =  db.Tbl_BulkProductMaster.Where(x => x.bulkFk == bulkFK && x.isaCative == true && x.prodFk == pd.prodFk).FirstOrDefault();
              if(get != null)
                {
                    msg = "Record Already Exist !!!";
                    return Json(msg, JsonRequestBehavior.AllowGet);
                }

                Tbl_BulkProductMaster tblprd = new Tbl_BulkProductMaster();
                tblprd.userFk = pd.userFk;
                tblprd.prodFk = pd.prodFk;
                tblprd.bulkFk = bulkFK;
                tblprd.orderQntt = pd.orderQntt;
                tblprd.cdate = Convert.ToDateTime(DateTime.Now, cult);
                tblprd.isaCative = true;
                db.Tbl_BulkProductMaster.Add(tblprd);
                db.SaveChanges();

                msg = "Record Added";
                return Json(msg, JsonRequestBehavior.AllowGet);
            }
            else
            {
                string msg = "PLease Login First !!!";
                return Json(msg, JsonRequestBehavior.AllowGet);
            }
         

        }

        /// <summary>
        /// Returns the lines of the customer's open "Process" order, newest first, or JSON true
        /// when there is no open order. Callers must handle both shapes.
        /// </summary>
        public JsonResult All_BulkRecord(int? delPk, int? UserId)
        {
            if (Session["dist"] != null)
            {
                var data = db.VWBulkProdMasters.Where(x => x.isaCative == true).ToList();
                var maxn = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && x.UserPk == UserId && x.Invoice == null && x.Status == "Process").FirstOrDefault();
                if (maxn != null)
                {
                    var getdata = data.Where(x => x.userFk == UserId && x.bulkFk == maxn.BulkPk).OrderByDescending(c => c.cdate).ToList();
                    return Json(getdata, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    return Json(true, JsonRequestBehavior.AllowGet);
                }
            }
            else
            {
                string msg = "PLease Login First !!!";
                return Json(msg, JsonRequestBehavior.AllowGet);
            }


        }

        /// <summary>
        /// Soft delete through isaCative. Because &amp;&amp; binds tighter than ||, a line
        /// qualifies when its order belongs to this distributor or is still unassigned and in
        /// "Process". All active lines are loaded before this in-memory filter.
        /// </summary>
        public JsonResult DeleteBulk(int? delPk, int? UserId)
        {
            if (Session["dist"] == null) return Json("PLease Login First !!!", JsonRequestBehavior.AllowGet);
            int dist = Convert.ToInt32(Session["dpk"]);
            var getdata = db.Tbl_BulkProductMaster.Where(x => x.isaCative == true).ToList().Where(x => x.userFk == UserId && x.BukProd_Pk == delPk && db.Tbl_BulkInvoiceMaster.Any(b => b.BulkPk == x.bulkFk && (b.DistributorFk == dist || b.DistributorFk == null && b.Status == "Process"))).FirstOrDefault();
            if (getdata == null) return Json("Record Not Found....", JsonRequestBehavior.AllowGet);
            getdata.isaCative = false;
            db.SaveChanges();
            return Json(getdata, JsonRequestBehavior.AllowGet);

        }

        /// <summary>
        /// Hands the customer's open order to this distributor: Status becomes "Pending",
        /// DistributorFk is set and cDate is stamped. Since the order is no longer "Process", the
        /// customer's next SaveBulkOrder call starts a new order. int.Parse throws on non-numeric
        /// input.
        /// </summary>
        public ActionResult FinalBulkRecord(string user)
        {
            if (Session["dist"] != null)
            {
                int dist = Convert.ToInt32(Session["dpk"]);
                int UserId = int.Parse(user);
                var maxn = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && x.UserPk == UserId && x.Invoice == null && x.Status == "Process").FirstOrDefault();
                maxn.Status = "Pending";
                maxn.DistributorFk = dist;
                maxn.cDate = Convert.ToDateTime(DateTime.Now, cult);
                db.SaveChanges();

                return Content("<script>alert('Thanks For Your Bulk Order. We will connect You soon... ');window.location.href='/Distributor/NewBUlkOrder'</script>");
            }
            else
            {
                return RedirectToAction("Distributor_Login", "Home");
            }
        
        }


        public ActionResult SaveBulkInvoiceData(Tbl_BulkInvoiceMaster bm, string paytype)
        {
            if (Session["dist"] != null)
            {
                int dist = Convert.ToInt32(Session["dpk"]);
                // "-- Select Here --" is the placeholder option of the payment-type list, and a
                // submission with it stores nothing.
                if (paytype != "-- Select Here --")
                {
                    Random random = new Random();
                    // Random.Next excludes its upper bound, so the suffix runs from 10000 to
                    // 99998.
                    int randomNumber = random.Next(10000, 99999);
                    var invGen = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && x.BulkPk == bm.BulkPk && x.DistributorFk == dist).FirstOrDefault();
                    if (invGen == null) return Content("<script>alert('Record Not Found....');window.location.href='/Distributor/PendingOrderList'</script>");
                    // The invoice number is assigned only once. Later calls keep the existing
                    // number but still overwrite the amounts.
                    if (invGen.Invoice == null)
                    {
                        invGen.Invoice = "STVB/2223/" + randomNumber + "";
                    }
                    invGen.advancePay = bm.advancePay;
                    invGen.RemainPay = bm.RemainPay;
                    invGen.TotalPrice = bm.TotalPrice;
                    db.SaveChanges();

                    // The advance is stored as an installment row. Every submission adds another
                    // one, so submitting twice records the advance twice in the payment history.
                    Tbl_BulkInstallmentAmount ins = new Tbl_BulkInstallmentAmount();
                    ins.bulkFk = bm.BulkPk;
                    ins.userFk = invGen.UserPk;
                    ins.amount = bm.advancePay;
                    ins.payType = paytype;
                    ins.IsActive = true;
                    ins.cdate = Convert.ToDateTime(DateTime.Now, cult);
                    db.Tbl_BulkInstallmentAmount.Add(ins);
                    db.SaveChanges();

                    return Content("<script>alert('Record Updated ...');window.location.href='/Distributor/PendingOrderList'</script>");
                }
                else
                {
                    return Content("<script>alert('Please Select Payment Type !!!');window.location.href='/Distributor/PendingOrderList'</script>");
                }

            }
            else
            {
                return RedirectToAction("Distributor_Login", "Home");
            }

        }

        /// <summary>
        /// Completion gate for an order. Outside the session check it returns "Please Login First
        /// ..." instead of a redirect.
        /// </summary>
        public JsonResult CompleteBulkProduct(int? bulk, int? user)
        {
            if (Session["dist"] != null)
            {

            string msg = "";
            bool flag = false;
            int dist = Convert.ToInt32(Session["dpk"]);
            var bulkLines = db.Tbl_BulkProductMaster.Where(x => x.isaCative == true && x.bulkFk == bulk && x.userFk == user).ToList();
            foreach (var item in bulkLines)
            {
                // Any active line with remailQntt above 0 or recieveQntt different from orderQntt
                // blocks completion. With lifted nullable comparison, a null recieveQntt against
                // an orderQntt of 10 counts as different. Example: order 10, received 10,
                // remaining 0 passes, while received 8 blocks. An order with no lines leaves flag
                // false and can be completed.
                if (item.remailQntt > 0 || item.orderQntt!=item.recieveQntt)
                {
                    flag = true;
                }
            }

            if(flag == false)
            {
                var invGen = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && x.BulkPk == bulk && x.DistributorFk == dist).FirstOrDefault();
                if (invGen == null) return Json("Record Not Found....", JsonRequestBehavior.AllowGet);
                invGen.Status = "Complete";
                invGen.recieveDate = Convert.ToDateTime(DateTime.Now, cult);
                db.SaveChanges();
                msg = "Order Completed ...";
                return Json(msg, JsonRequestBehavior.AllowGet);
            }
            else
            {
                msg = "This order is not completed yet !!!";
                return Json(msg, JsonRequestBehavior.AllowGet);
            }
            }
            else
            {

                string msg = "Please Login First ...";
                return Json(msg, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// Adds a payment and lowers the order's RemainPay by its amount. For example, 5000
        /// remaining and 1500 paid leaves 3500. If RemainPay is null, the lifted subtraction keeps
        /// it null.
        /// </summary>
        public JsonResult SaverInstallAmount(Tbl_BulkInstallmentAmount bm)
        {
            if (Session["dist"] != null)
            {
                int dist = Convert.ToInt32(Session["dpk"]);
                // Ownership is checked before any write, so the later lookup by customer and order
                // always refers to an order of this distributor.
                if (!db.Tbl_BulkInvoiceMaster.Any(x => x.IsActive == true && x.UserPk == bm.userFk && x.BulkPk == bm.bulkFk && x.DistributorFk == dist)) return Json("Record Not Found....", JsonRequestBehavior.AllowGet);
                Tbl_BulkInstallmentAmount ins = new Tbl_BulkInstallmentAmount();
                ins.bulkFk = bm.bulkFk;
                ins.userFk = bm.userFk;
                ins.amount = bm.amount;
                ins.payType = bm.payType;
                ins.IsActive = true;
                ins.cdate = Convert.ToDateTime(DateTime.Now, cult);
                db.Tbl_BulkInstallmentAmount.Add(ins);
                db.SaveChanges();

                var getInv = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && x.UserPk == ins.userFk && x.BulkPk == ins.bulkFk).FirstOrDefault();
                getInv.RemainPay = getInv.RemainPay - ins.amount;
                db.SaveChanges();

                string msg = "Record Added";
                return Json(msg, JsonRequestBehavior.AllowGet);

            
            }
            else
            {
                string msg = "Login First";
                return Json(msg, JsonRequestBehavior.AllowGet);
            }
        }


        public ActionResult NewBUlkOrder()
        {
            if (Session["dist"] != null)
            {
                // All active customers and products feed the new-order form, which posts back to
                // SaveBulkOrder and FinalBulkRecord.
                var data = db.Tbl_Registration.Where(x => x.IsActive == true).ToList();
                ViewBag.data = data;

                var prd = db.Tbl_Product.Where(x => x.IsActive == true).ToList();
                ViewBag.prd = prd;

                return View();
            }
            else
            {
                return RedirectToAction("Distributor_Login", "Home");
            }
        }

        public ActionResult SaveUserRecord(Tbl_Registration user, Tbl_Address add, string mName, string lName)
        {
            if (Session["dist"] != null)
            {
                // && binds tighter than ||, so this matches any row with the same Email, active or
                // not, or an active row with the same PhoneNo.
                var flag = db.Tbl_Registration.Where(x => x.Email == user.Email || x.PhoneNo == user.PhoneNo && x.IsActive == true).ToList();
                if (flag.Count > 0)
                {
                    return Content("<script>alert('This Record already Exist !!!');window.location.href='/Distributor/NewBUlkOrder';</script>");
                }

                // These texts are the placeholder options of the city and district lists.
                if (user.City != "Select City*" && user.District != "Select District*")
                {
                    Tbl_Registration tblreg = new Tbl_Registration();
                    Random random = new Random();
                    int randomNumber = random.Next(10000, 99999);
                    // uniqId is the three initials plus a random number, upper-cased. Names
                    // starting a, b and c with 12345 give "ABC12345". Each name part needs at
                    // least one character for Substring to succeed.
                    string fname = user.Name.Substring(0, 1);
                    string mname = mName.Substring(0, 1);
                    string lname = lName.Substring(0, 1);
                    tblreg.Name = user.Name + " " + mName + " " + lName;
                    tblreg.uniqId = Convert.ToString(fname + mname + lname + randomNumber).ToUpper();
                    tblreg.PhoneNo = user.PhoneNo;
                    tblreg.Email = user.Email;
                    tblreg.Password = user.Password;
                    tblreg.District = user.District;
                    tblreg.City = user.City;
                    tblreg.PinCode = user.PinCode;
                    tblreg.HouseNo = user.HouseNo;
                    tblreg.Locality = user.Locality;
                    tblreg.CreatedDate = Convert.ToDateTime(DateTime.Now, cult);
                    tblreg.IsActive = true;
                    db.Tbl_Registration.Add(tblreg);
                    // This save gives tblreg its UID, which the address row below needs as its
                    // UserFk.
                    db.SaveChanges();

                    // Address fields come from the separately bound add model, and the new address
                    // is marked as the customer's default.
                    Tbl_Address tbl = new Tbl_Address();
                    tbl.UserFk = tblreg.UID;
                    tbl.HouseNo = add.HouseNo;

                    tbl.District = add.District;
                    tbl.City = add.City;
                    tbl.Pincode = add.Pincode;
                    tbl.Locality = add.Locality;
                    tbl.IsDefault = true;
                    tbl.CreatedDate = Convert.ToDateTime(DateTime.Now, cult);
                    tbl.IsActive = true;
                    db.Tbl_Address.Add(tbl);
                    db.SaveChanges();


                    return Content("<script>alert('Congratulation! registration success');window.location.href='/Distributor/NewBUlkOrder';</script>");
                }
                else
                {
                    return Content("<script>alert('Please select City And District');window.location.href='/Distributor/NewBUlkOrder';</script>");
                }


            }
            else
            {
                return Content("<script>alert('Please Login !!!');window.location.href='/Home/Distributor_Login';</script>");
            }

        }

        /// <summary>
        /// Prices a whole order from three comma-separated form lists aligned by index: prodPks,
        /// sendQ and price. For example, "4,7", "2,5" and "10,20" send 2 of product 4 at 10 and 5
        /// of product 7 at 20. sendQ and price need at least as many entries as prodPks, or
        /// indexing throws.
        /// </summary>
        public ActionResult SaveBUlkCustomerRecord(FormCollection clt, int? bulkFk)
        {
            if (Session["dist"] != null)
            {
                int dist = Convert.ToInt32(Session["dpk"]);
                if (!db.Tbl_BulkInvoiceMaster.Any(x => x.IsActive == true && x.BulkPk == bulkFk && x.DistributorFk == dist)) return Content("<script>alert('Record Not Found....');window.location.href='/Distributor/PendingOrderList'</script>");
                double sum = 0;
                string prodPks = Request.Form["prodPks"];
                string sendQ = Request.Form["sendQ"];
                string price = Request.Form["price"];
                string[] prdArr = prodPks.Split(',');

                string[] sendArr = sendQ.Split(',');
                string[] priceArr = price.Split(',');
                int len = prdArr.Length;

                for (int i = 0; i < prdArr.Length; i++)
                {

                    var getId = Convert.ToInt32(prdArr[i]);

                    var bl = db.Tbl_BulkProductMaster.Where(x => x.prodFk == getId && x.bulkFk == bulkFk && x.isaCative == true).FirstOrDefault();
                    if (bl != null)
                    {
                        bl.sendQntt = Convert.ToInt32(sendArr[i]);
                        bl.PriceOfSingle = Convert.ToDouble(priceArr[i]);
                        db.SaveChanges();
                    }

                    // Each product's sent quantity is taken from the distributor's own stock row
                    // for that product.
                    var getAvail = db.Tbl_AvailableProdQntt.Where(x => x.IsActive == true && x.productFk == getId & x.orderBy == "Distributor" && x.orderMasterFk == dist).FirstOrDefault();
                    if(getAvail.availQntt!=null)
                    {   
                        getAvail.availQntt = getAvail.availQntt - Convert.ToInt32(sendArr[i]);
                        db.SaveChanges();
                    }


                    // The total multiplies price by orderQntt, not by the sent quantity. Lines
                    // priced 10 with order 3 and 20 with order 2 give 30 + 40 = 70, stored as
                    // TotalPrice.
                    sum = sum + Convert.ToDouble(bl.PriceOfSingle * bl.orderQntt);

                }

                Random random = new Random();
                int randomNumber = random.Next(10000, 99999);
                // This lookup uses only the bulk id; ownership was checked at the start. The
                // invoice number is set once, the same way as in SaveBulkInvoiceData.
                var invGen = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && x.BulkPk == bulkFk).FirstOrDefault();
                if (invGen.Invoice == null)
                {
                    invGen.Invoice = "STVB/2223/" + randomNumber + "";
                }

                invGen.TotalPrice = sum;
                db.SaveChanges();

                return Content("<script>alert('Record Updated ...');window.location.href='/Distributor/PendingOrderList'</script>");
            }
            else
            {
                return RedirectToAction("Distributor_Login", "Home");
            }

        }

        public JsonResult ChangePassword(string cPasswd, string nPasswd)
        {
            string msg = "";
            if (Session["dpk"] != null)
            {
                // The two arguments are compared with each other, as a new-password confirmation
                // pair, and only then is the new one stored.
                if (cPasswd == nPasswd)
                {
                    int pk = Convert.ToInt32(Session["dpk"]);
                    var data = db.Tbl_Distributor.Where(x => x.dist_pk == pk && x.IsActive == true).FirstOrDefault();
                    if (data != null)
                    {
                        data.passwordOfDist = nPasswd;
                        db.SaveChanges();
                        msg = "Password Upated ...";
                        return Json(msg, JsonRequestBehavior.AllowGet);
                    }
                    else
                    {
                        msg = "Record Not Found....";
                        return Json(msg, JsonRequestBehavior.AllowGet);
                    }
                }
                else
                {
                    msg = "Password Not Matched ...";
                    return Json(msg, JsonRequestBehavior.AllowGet);
                }
            }
            else
            {
                msg = "Login First ...";
                return Json(msg, JsonRequestBehavior.AllowGet);
            }


        }

        public JsonResult SearchUser(string search, int? pk)
        {
            // All active customers are loaded before the session check and then filtered in
            // memory.
            var data = db.Tbl_Registration.Where(x => x.IsActive == true).ToList();
            if (Session["dpk"] != null)
            {
                // Exactly one mode must be given: text search when only search is set, or lookup
                // by UID when only pk is set. Both or neither returns "Error".
                if (search != null && pk == null)
                {
                    // The match is case-insensitive on Name or uniqId and returns only UID, Name,
                    // uniqId and PhoneNo. Because && binds tighter than ||, IsActive guards only
                    // the name test, but data already holds active rows only.
                    var getdata = data.Where(x => x.IsActive == true && x.Name.ToUpper().Contains(search.ToUpper()) || x.uniqId.ToUpper().Contains(search.ToUpper())).Select(x => new { x.UID, x.Name, x.uniqId, x.PhoneNo }).ToList();

                    return Json(getdata, JsonRequestBehavior.AllowGet);
                }

                else if (search == null && pk != null)
                {
                    var getdt = data.Where(x => x.IsActive == true && x.UID == pk).Select(x => new { x.UID, x.Name, x.uniqId, x.PhoneNo }).FirstOrDefault();
                    return Json(getdt, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    string err = "Error";
                    return Json(err, JsonRequestBehavior.AllowGet);
                }
            }
            else
            {

                string msg = "Login First ...";
                return Json(msg, JsonRequestBehavior.AllowGet);
            }


        }

        public ActionResult ReturnProductOrderList(int? Year, int? Month)
        {
            if (Session["dist"] != null)
            {
                int dist = Convert.ToInt32(Session["dpk"]);
                var data = db.VwReturnBukProducts.Where(x => x.OrderBY == "Distributor" && x.OrderMasterFk == dist).OrderByDescending(x => x.retrunDate).ToList();
                // Both values above 0 filter by the month of retrunDate. Both 0 or both null show
                // everything. Any other mix, such as Year given and Month null, leaves ViewBag.rt
                // unset.
                if (Year > 0 && Month > 0)
                {
                    var getdt = data.Where(x => x.retrunDate.Value.Year == Year && x.retrunDate.Value.Month == Month && x.OrderBY == "Distributor" && x.OrderMasterFk == dist).ToList();
                    ViewBag.rt = getdt;
                }

                if (Year == 0 && Month == 0)
                {
                    ViewBag.rt = data;
                }

                if (Year == null && Month == null)
                {
                    ViewBag.rt = data;
                }
                return View();
            }
            else
            {
                return RedirectToAction("Distributor_Login", "Home");
            }


        }
        public ActionResult Complain_List()
        {
            if (Session["dist"] != null)
            {
                int dist = Convert.ToInt32(Session["dpk"]);
                // ViewBag.lst holds every active complaint, whatever the distributor. ViewBag.info
                // keeps only complaints forwarded to this distributor.
                var data = db.VWProductComplainMasters.Where(x => x.IsAsctive == true).OrderByDescending(x => x.ComplainDate).ToList();
                ViewBag.lst = data;

                var info = data.Where(x => x.IsAsctive == true && x.IsForward == true && x.MasterFk == dist && x.MasterType == "Distributor").ToList();
                ViewBag.info = info;
                return View();
            }
            else
            {
                return RedirectToAction("Distributor_Login", "Home");
            }


        }
        public ActionResult Logout()
        {

            // Abandoning the session removes both "dist" and "dpk" once this request ends, so
            // later gated actions redirect to the login page or return their login message.
            Session.Abandon();
            return Content("<script>alert('Logout Successfully!');window.location.href='/Home/Distributor_Login'</script>");


        }

       

    }
}
