/*
 * Runs a signed-in customer's bulk order workflow and builds the order complaint page, keyed
 * throughout by the user id read from Session["UID"]. SaveBulkOrder finds or creates the user's
 * open invoice with status "Process" and adds product lines to it. All_BulkRecord lists those
 * lines, and DeleteBulk soft-deletes one by clearing its active flag. FinalBulkRecord moves the
 * open invoice to "Pending", so the next SaveBulkOrder call starts a fresh invoice. MyBulkOrders
 * and BulkOrder_Detail read submitted invoices and their lines from database views, and
 * OrderComplain gathers an ordinary order's lines, the fault list and existing complaints for its
 * view.
 */
namespace CyveDex.Controllers
{
    using System;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Web.Mvc;
    using System.Net.Mail;
    using CyveDex.Models;

  


    public partial class HomeController : Controller
    {

        #region Bulk

        public JsonResult SaveBulkOrder(Tbl_BulkProductMaster pd)

        {

            int UserId = int.Parse(Session["UID"].ToString());

            int bulkFK = 0;

            string desc = "";

            // Only the first active "Process" invoice is used. Once FinalBulkRecord changes its
            // status, this lookup finds nothing and a new invoice is opened.
            var ch = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && x.UserPk == UserId && x.Status== "Process").FirstOrDefault();

            if (ch == null)

            {

                // Order numbers run across all users' active invoices. If the highest is 41, the
                // new invoice gets 42. If the Max result is null, numbering starts at 1.
                var maxn = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true).Max(x => x.OrderNo);



                Tbl_BulkInvoiceMaster bm = new Tbl_BulkInvoiceMaster();

                bm.UserPk = UserId;

                bm.Status = "Process";

                bm.OrderFrom = "Customer";

                bm.IsActive = true;

                if(maxn!=null)

                {

                    bm.OrderNo = maxn + 1;

                }

                else

                {

                    bm.OrderNo = 1;

                }

                db.Tbl_BulkInvoiceMaster.Add(bm);

                // Saving here fills in the generated BulkPk, which the new product line needs as
                // its foreign key.
                db.SaveChanges();

                bulkFK = bm.BulkPk;
            }

            else

            {

                bulkFK = ch.BulkPk;
            }



            // A product already active on this invoice for this user is not added again. The
            // existing quantity is left unchanged and only a message is returned.
            var check = db.Tbl_BulkProductMaster.Where(x => x.userFk == UserId && x.bulkFk == bulkFK && x.isaCative==true

            && x.prodFk == pd.prodFk).FirstOrDefault();


            if( check != null)

            {

                desc = "Record Already Exist !!!";

                return Json(desc, JsonRequestBehavior.AllowGet);
            }



            Tbl_BulkProductMaster am = new Tbl_BulkProductMaster();

            am.userFk = UserId;

            am.prodFk = pd.prodFk;

            am.bulkFk = bulkFK;

            am.orderQntt = pd.orderQntt;

            am.cdate = Convert.ToDateTime(DateTime.Now, cult);

            am.isaCative = true;

            db.Tbl_BulkProductMaster.Add(am);

            db.SaveChanges();

            desc = "Record Added";

            return Json(desc, JsonRequestBehavior.AllowGet);

        }

        public JsonResult All_BulkRecord(int? delPk)

        {

            int UserId = int.Parse(Session["UID"].ToString());

            var result = db.VWBulkProdMasters.Where(x => x.isaCative == true).ToList();

            // Unlike SaveBulkOrder's lookup, this one also requires Invoice to be null.
            var check = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && x.UserPk == UserId && x.Invoice ==null && x.Status == "Process").FirstOrDefault();

            if (check!=null)

            {

                var all = result.Where(x => x.userFk == UserId && x.bulkFk == check.BulkPk).OrderByDescending(c => c.cdate).ToList();

                return Json(all, JsonRequestBehavior.AllowGet);
            }

            else

            {

                // With no open invoice the client receives true instead of an array, so the caller
                // must handle both shapes.
                return Json(true, JsonRequestBehavior.AllowGet);
            }

        }

        public JsonResult DeleteBulk(int? delPk)

        {

            int UserId = int.Parse(Session["UID"].ToString());

            // Active rows are loaded first, then filtered in memory by owner and key. A key
            // belonging to another user matches nothing here.
            var delData = db.Tbl_BulkProductMaster.Where(x => x.isaCative == true).ToList().Where(x => x.userFk == UserId && x.BukProd_Pk == delPk).FirstOrDefault();



            delData.isaCative = false;


            db.SaveChanges();

            // The deactivated row itself is sent back as JSON.
            return Json(delData, JsonRequestBehavior.AllowGet);
        }

        public ActionResult FinalBulkRecord()

        {

            if (Session["Email"] != null)
            {

                int UserId = int.Parse(Session["UID"].ToString());

                // This is the invoice SaveBulkOrder has been filling. isSeen is reset and cDate
                // becomes the submission time.
                var upd = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && x.UserPk == UserId && x.Invoice == null && x.Status == "Process").FirstOrDefault();

                upd.Status = "Pending";

                upd.isSeen = false;

                upd.cDate = Convert.ToDateTime(DateTime.Now,cult);

                db.SaveChanges();


                // A script response shows the thank-you alert and then navigates back to the bulk
                // order page instead of rendering a view.
                return Content("<script>alert('Thanks For Your Bulk Order. We will connect You soon... ');window.location.href='/Home/BulkOrder'</script>");
            }

            else
            {
                return RedirectToAction("Login", "Home");
            }

        }



        public ActionResult MyBulkOrders()

        {

            if (Session["Email"] != null)
            {

                int UserId = int.Parse(Session["UID"].ToString());


                // Excluding "Process" leaves only submitted invoices, listed newest first.
                var all = db.VWBulkInvoiceMasters.Where(x => x.IsActive == true && x.UserPk == UserId && x.Status != "Process")
                    .OrderByDescending(c=>c.cDate).ToList();

                ViewBag.inv = all;

                return View();

            }

            else
            {
                return RedirectToAction("Login", "Home");
            }

        }

        public ActionResult BulkOrder_Detail(int? bulk)

        {
            if (Session["Email"] != null)
            {
                int user = int.Parse(Session["UID"].ToString());

                var all = db.VWBulkInvoiceMasters.Where(x => x.IsActive == true).ToList();
                var bulkLines = db.VWBulkProdMasters.Where(x => x.isaCative == true).ToList();
                // Lines are matched on both invoice key and user, so an invoice number belonging
                // to someone else gives an empty list.
                var prod = bulkLines.Where(x => x.bulkFk == bulk && x.userFk == user).ToList();

                ViewBag.prod = prod;
                // The first matching line supplies the header data for the view. It is null when
                // the filter finds no lines.
                ViewBag.data = bulkLines.Where(x => x.isaCative == true && x.bulkFk == bulk && x.userFk == user).FirstOrDefault();
                var flt = db.Tbl_Add_Fault.Where(x => x.IsActive == true).ToList();
                ViewBag.flt = flt;
                return View();

            }

            else
            {
                return RedirectToAction("Login", "Home");
            }

        }

        #endregion Bulk

        public ActionResult OrderComplain(int? OrderNo)
        {

            if (Session["Email"] != null)
            {

                int UserId = int.Parse(Session["UID"].ToString());

                // Filtering by UserFk limits the page to the caller's own order. Any other order
                // number leaves ViewBag.data null and ViewBag.prod empty.
                var orderLines = db.View_OrderList.Where(x => x.OrderNo == OrderNo && x.UserFk == UserId).ToList();

                var Fetch_Owner = orderLines.Where(x=>x.OrderNo==OrderNo).FirstOrDefault();

                ViewBag.data = Fetch_Owner;

                ViewBag.prod = orderLines;

                var flt = db.Tbl_Add_Fault.Where(x => x.IsActive == true).ToList();

                ViewBag.flt = flt;

                // Complaints are matched by order number and user, so only this customer's
                // complaints for this order are shown.
                var comp = db.VWProductComplainMasters.Where(x => x.IsAsctive == true && x.ProOrderNO == OrderNo && x.userFk == UserId).ToList();


                ViewBag.comp = comp;

                return View();

            }
            else
            {
                return RedirectToAction("Login", "Home");
            }

        }

    }
}
