/*
 * Runs a distributor's inventory and bulk-ordering screens, with every query scoped to the
 * distributor key held in Session["dpk"]. SaveBulkOrder keeps one active "Process" invoice per
 * distributor as an open cart and adds product lines to it. All_BulkRecord and DeleteBulk list and
 * soft-delete those lines. FinalBulkRecord moves the cart to "Pending", so the next SaveBulkOrder
 * opens a new cart. BulkPrductUpdateForDis_Inventory later records the lines as received and adds
 * their quantities to the distributor's available stock, which Stock_In and Stock_Out compare
 * against each product's minimum.
 */
using System;
using System.Data.Entity;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using CyveDex.Models;

namespace CyveDex.Controllers
{
    public class Dis_InventoryController : Controller
    {
        /// <summary>
        /// One context per controller instance, shared by every action, so each SaveChanges call
        /// commits whatever entities it is tracking at that point.
        /// </summary>
        private MisaroEntities2 db = new MisaroEntities2();
        /// <summary>
        /// Passed to Convert.ToDateTime with a DateTime argument, which returns that same value, so
        /// timestamps are stored as DateTime.Now.
        /// </summary>
        private CultureInfo cult = new CultureInfo("hi-IN");
        public ActionResult Dashboard()
        {
            // Session["dist"] only marks a logged-in distributor; the numeric key used for
            // filtering comes from Session["dpk"].
            if (Session["dist"] != null)
            {
                return View();
            }
            else
                return RedirectToAction("Distributor_Login", "Home");
        }

        public ActionResult Stock_In(int? prd)
        {
            if (Session["dist"] != null)
            {
                var dist = Convert.ToInt32(Session["dpk"]);
                // Active rows for this distributor whose available quantity has reached the
                // minimum. For example, avail 120 and min 100 appears here, while avail 80 appears
                // in Stock_Out.
                var wh_list = db.VWAvialProducts.Where(x => x.IsActive == true && x.availQntt >= x.minQntt && x.orderMasterFk == dist && x.orderBy == "Distributor").ToList();
                ViewBag.req = wh_list;
                
                return View();
            }
            else
                return Content("<script>alert('Please Login...');window.location.href='/Home/Distributor_Login'</script>");
        }

        //Stock_Out
        public ActionResult Stock_Out(int? prd)
        {
            if (Session["dist"] != null)
            {
                var dist = Convert.ToInt32(Session["dpk"]);
                // The complement of Stock_In's filter: products whose available quantity is below
                // their minimum.
                var wh_list = db.VWAvialProducts.Where(x => x.IsActive == true && x.availQntt < x.minQntt && x.orderMasterFk == dist && x.orderBy == "Distributor").ToList();
                ViewBag.req = wh_list;

                return View();
            }
            else
                return Content("<script>alert('Please Login...');window.location.href='/Home/Distributor_Login'</script>");
        }

        /// <summary>
        /// Adds one product line to the distributor's open cart, creating the cart if needed. It
        /// returns a plain JSON message rather than the saved entity.
        /// </summary>
        public JsonResult SaveBulkOrder(Tbl_BulkProductMaster pd)
        {
            if (Session["dist"] != null)
            {
                var str = "";
                var dist = Convert.ToInt32(Session["dpk"]);
                int bulkFK = 0;
                // The open cart is the distributor's active invoice with status "Process";
                // FinalBulkRecord changes that status, which ends the cart.
                var getbulk = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && x.DistFk == dist && x.Status == "Process").FirstOrDefault();
                if (getbulk == null)
                {
                    // The order number comes from the highest one across all active invoices of
                    // every distributor. For example, if the highest is 41, the new cart gets 42;
                    // when Max yields null, numbering starts at 1.
                    var getnbr = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true).Max(x => x.OrderNo);
                    var bulk = new Tbl_BulkInvoiceMaster();
                    bulk.DistFk = dist;
                    bulk.Status = "Process";
                    bulk.OrderFrom = "Distributor";
                    bulk.IsActive = true;
                    if(getnbr != null)
                        bulk.OrderNo = getnbr + 1;
                    else bulk.OrderNo = 1;
                    db.Tbl_BulkInvoiceMaster.Add(bulk);
                    // The cart must be saved first so that BulkPk is generated and can be used as
                    // the foreign key on the line below.
                    db.SaveChanges();
                    bulkFK = bulk.BulkPk;
                }
                else bulkFK = getbulk.BulkPk;

                // Only one active line per product is allowed in a cart. A line soft-deleted by
                // DeleteBulk no longer blocks adding the same product again.
                var check = db.Tbl_BulkProductMaster.Where(x => x.bulkFk == bulkFK && x.isaCative == true && x.prodFk == pd.prodFk).FirstOrDefault();
                if (check != null)
                {
                    str = "Record Already Exist !!!";
                    return Json(str, JsonRequestBehavior.AllowGet);
                }
                

                var pr = new Tbl_BulkProductMaster();
                pr.distFk = dist;
                pr.prodFk = pd.prodFk;
                pr.bulkFk = bulkFK;

                pr.orderQntt = pd.orderQntt;

                pr.cdate = Convert.ToDateTime(DateTime.Now, cult);
                pr.isaCative = true;
                db.Tbl_BulkProductMaster.Add(pr);
                db.SaveChanges();

                // Min Qntt
                var count = db.Tbl_AvailableProdQntt.Where(x => x.IsActive == true && x.productFk == pr.prodFk && x.orderMasterFk == dist && x.orderBy == "Distributor").ToList();
                if(count.Count == 0)
                {
                    var ds = new Tbl_AvailableProdQntt();
                    ds.productFk = pr.prodFk;
                    ds.orderBy = "Distributor";
                    ds.orderMasterFk = dist;
                    // New products default to a minimum of 100. availQntt is left unset here and
                    // is filled in the first time an order is received.
                    ds.minQntt = 100;
                    ds.IsActive = true;
                    ds.cdate = Convert.ToDateTime(DateTime.Now, cult);
                    db.Tbl_AvailableProdQntt.Add(ds);
                    db.SaveChanges();
                }

                str = "Record Added";
                return Json(str, JsonRequestBehavior.AllowGet);
            }
            var dt = "PLease Login First !!!";
            return Json(dt, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Returns the open cart's active lines, newest first, or the literal true when no open
        /// cart exists, so the caller must tell the two JSON shapes apart.
        /// </summary>
        public JsonResult All_BulkRecord(int? delPk, int? UserId)
        {
            if (Session["dist"] != null)
            {
                var dist = Convert.ToInt32(Session["dpk"]);
                var lst = db.VWBulkProdMasters.Where(x => x.isaCative == true).ToList();
                // Unlike SaveBulkOrder, this also requires Invoice to be null when picking the
                // open cart.
                var maxn = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && x.DistFk == dist && x.Invoice == null && x.Status == "Process").FirstOrDefault();
                if(maxn != null)
                {
                    var detail = lst.Where(x => x.distFk == dist && x.bulkFk == maxn.BulkPk).OrderByDescending(c => c.cdate).ToList();
                    return Json(detail, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    return Json(true, JsonRequestBehavior.AllowGet);
                }
            }
            var dt = "PLease Login First !!!";
            return Json(dt, JsonRequestBehavior.AllowGet);
        }

        public JsonResult DeleteBulk(int? delPk, int? UserId)
        {
            if (Session["dist"] == null) return Json("PLease Login First !!!", JsonRequestBehavior.AllowGet);
            var dist = Convert.ToInt32(Session["dpk"]);
            // ToList loads every active line into memory before filtering by distributor and key.
            // The distFk check keeps one distributor from deactivating another's line.
            var lst = db.Tbl_BulkProductMaster.Where(x => x.isaCative == true).ToList().Where(x => x.distFk == dist && x.BukProd_Pk == delPk).FirstOrDefault();
            if (lst == null) return Json("Record Not Found....", JsonRequestBehavior.AllowGet);
            lst.isaCative = false;
            // This is a soft delete: the line stays in the table with isaCative false and drops
            // out of every isaCative filter in this controller.
            db.SaveChanges();
            return Json(lst, JsonRequestBehavior.AllowGet);
        }

        public ActionResult FinalBulkRecord(string user)
        {
            if (Session["dist"] != null)
            {
                var dist = Convert.ToInt32(Session["dpk"]);
                // The same cart query as All_BulkRecord, so the lines the user saw are the ones
                // being submitted.
                var cart = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && x.DistFk == dist && x.Invoice == null && x.Status == "Process").FirstOrDefault();

                cart.Status = "Pending";
                // isSeen is reset so the submitted order shows as unseen to whoever reviews
                // pending orders.
                cart.isSeen = false;
                cart.cDate = Convert.ToDateTime(DateTime.Now, cult);
                db.SaveChanges();

                return Content("<script>alert('Order Created ....');window.location.href='/Dis_Inventory/OrderProduct'</script>");
            }
            else
                return RedirectToAction("Distributor_Login", "Home");
        }

        /// <summary>
        /// Loads the active product list and all of this distributor's invoices for the order page;
        /// the orderPk argument is not read.
        /// </summary>
        public ActionResult OrderProduct(int? orderPk)
        {
            if (Session["dist"] != null)
            {
                var dist = Convert.ToInt32(Session["dpk"]);
                var prod = db.Tbl_Product.Where(x => x.IsActive == true).ToList();
                ViewBag.pr = prod;
                var lst = db.VWBulkInvoiceMasters.Where(c =>c.DistFk == dist && c.IsActive == true).ToList();
                ViewBag.data = lst;
                
                return View();
            }
            else
                return Content("<script>alert('Please Login...');window.location.href='/Home/Distributor_Login'</script>");
        }
        [HttpPost]
        public JsonResult CheckMinQntt(int? prodFk)
        {
            var adpk = Convert.ToInt32(Session["dpk"]);
            var lst = db.Tbl_AvailableProdQntt.Where(x => x.IsActive == true && x.productFk == prodFk && x.orderMasterFk == adpk && x.orderBy == "Distributor").FirstOrDefault();
            if (lst == null)
            {
                var lt = "";
                return Json(lt, JsonRequestBehavior.AllowGet);
            }
            else
                return Json(lst, JsonRequestBehavior.AllowGet);
        }
        public ActionResult EditOrder(int? OrderPk)
        {
            // Loads a single order row by key for the edit view; this action does not filter by
            // distributor or session.
            var lst = db.VWOrderProductMasters.Where(x => x.IsActive == true && x.Oerder_pk == OrderPk).FirstOrDefault();
            ViewBag.uData = lst;
            return View();
        }

        [HttpPost]
        public ActionResult Delete(int? Prod, int? sup, int? orderPk, int? exp)
        {
            if (Session["dist"] == null) return RedirectToAction("Distributor_Login", "Home");
            if (Prod != null)
            {
                var lst = db.Tbl_Product.Where(x => x.IsActive == true && x.ProductPk == Prod).FirstOrDefault();
                lst.IsActive = false;
                db.SaveChanges();
                return Content("<script>alert('Product Deleted....');window.location.href='/Dis_Inventory/OrderProduct'</script>");
            }
            if (sup != null)
            {
                var li = db.SupplierMasters.Where(x => x.isactive == true && x.supplierpk == sup).FirstOrDefault();
                li.isactive = false;
                db.SaveChanges();
                return Content("<script>alert('Supplier Deleted....');window.location.href='/Dis_Inventory/OrderProduct'</script>");
            }
            if (orderPk != null)
            {
                var lk = db.tbl_OrderProduct.Where(x => x.IsActive == true && x.Oerder_pk == orderPk).FirstOrDefault();
                lk.IsActive = false;
                db.SaveChanges();
                return Content("<script>alert('Order Deleted....');window.location.href='/Dis_Inventory/OrderProduct'</script>");
            }
            return Content("<script>alert('Somthing Error Deleted....');window.location.href='/Dis_Inventory/OrderProduct'</script>");
        }

        public ActionResult UsingQuantity(int? OrderPk)
        {
            if (Session["dist"] != null)
            {
                ViewBag.pk = OrderPk;
                return View();
            }
            else
                return Content("<script>alert('Please Login...');window.location.href='/Home/Distributor_Login'</script>");
        }
        //RecieveOrder
        [HttpPost]
        public ActionResult RecieveOrder()
        {
            if (Session["dist"] != null)
            {
                var dist = Convert.ToInt32(Session["dpk"]);
                // Received orders are those whose status has reached "Delivered" or "Complete".
                var lst = db.VWBulkInvoiceMasters.Where(x => x.IsActive == true && x.DistFk == dist && (x.Status == "Delivered" || x.Status == "Complete")).ToList();
                ViewBag.req = lst;
                return View();
            }
            else
                return Content("<script>alert('Please Login...');window.location.href='/Home/Distributor_Login'</script>");
        }

        /// <summary>
        /// Shows one order for a return; without ret it redirects back to the order page with an
        /// error alert.
        /// </summary>
        public ActionResult Return_product(int? ret)
        {
            if (Session["dist"] != null)
            {
                if(ret != null)
                {
                    var lst = db.VWOrderProductMasters.Where(x => x.IsActive == true && x.Oerder_pk == ret).FirstOrDefault();
                    ViewBag.uData = lst;
                    return View();                   
                }
                else
                   return Content("<script>alert('Somthing Error...');window.location.href='/Dis_Inventory/OrderProduct'</script>");
            }
            else
                return Content("<script>alert('Please Login...');window.location.href='/Home/Distributor_Login'</script>");
        }

        public ActionResult SendPDf(int? emppk)
        {
            return View();
        }

        public ActionResult DetailOfOrderOfDistributor(int? orderPk)
        {
            if (Session["dist"] != null)
            {
                var dist = Convert.ToInt32(Session["dpk"]);
                // Both the invoice and its lines are filtered by distributor as well as by key, so
                // another distributor's order comes back as null or empty.
                var data = db.VWBulkInvoiceMasters.Where(c => c.DistFk == dist && c.IsActive == true && c.BulkPk == orderPk).FirstOrDefault();
                ViewBag.data = data;
                var prd = db.VWBulkProdMasters.Where(x => x.isaCative == true && x.distFk == dist && x.bulkFk == orderPk).ToList();
                ViewBag.prd = prd;
                return View();
            }
            else
                return Content("<script>alert('Please Login...');window.location.href='/Home/Distributor_Login'</script>");
        }

        public ActionResult RecieveingQuantity(FormCollection cllt, int? orderPk)
        {
            if (Session["dist"] != null)
            {
                var dist = Convert.ToInt32(Session["dpk"]);
                // This loads every invoice of the distributor, not only orderPk; only the product
                // lines are limited to the given order.
                var lst = db.VWBulkInvoiceMasters.Where(c => c.DistFk == dist && c.IsActive == true).ToList();
                ViewBag.data = lst;
                var prd = db.VWBulkProdMasters.Where(x => x.isaCative == true && x.distFk == dist && x.bulkFk == orderPk).ToList();
                ViewBag.prd = prd;
                return View();
            }
            else
                return Content("<script>alert('Please Login...');window.location.href='/Home/Distributor_Login'</script>");
        }

        /// <summary>
        /// Marks each not-yet-received line of the order as fully received and adds its quantity to
        /// available stock.
        /// </summary>
        public ActionResult BulkPrductUpdateForDis_Inventory(FormCollection cllt, int? bulkFk)
        {
            if (Session["dist"] != null)
            {
                var dist = Convert.ToInt32(Session["dpk"]);
                // The recieveQntt == null filter keeps this idempotent: lines received once are
                // skipped if the action runs again, so stock is not added twice.
                var lst = db.Tbl_BulkProductMaster.Where(x => x.bulkFk == bulkFk && x.isaCative == true && x.distFk == dist && x.recieveQntt == null).ToList();
                foreach(var i in lst)
                {
                    // The received quantity is always set equal to the ordered quantity; partial
                    // receipts are not recorded here.
                    i.recieveQntt = i.orderQntt;
                    db.SaveChanges();
                    // This uses the threshold row created by SaveBulkOrder when the product was
                    // first ordered.
                    var get = db.Tbl_AvailableProdQntt.Where(x => x.IsActive == true && x.productFk == i.prodFk & x.orderBy == "Distributor" && x.orderMasterFk == dist).FirstOrDefault();
                    // A null availQntt means nothing has been received yet, so the order quantity
                    // becomes the starting stock. For example, avail 30 plus order 50 gives 80,
                    // while null plus 50 gives 50.
                    if (get.availQntt != null)
                    {
                        get.availQntt = get.availQntt + i.orderQntt;
                        db.SaveChanges();
                    }
                    else
                    {
                        get.availQntt = i.orderQntt;
                        db.SaveChanges();
                    }
                }
               return Content("<script>alert('Order Completed ...');window.location.href='/Dis_Inventory/OrderProduct'</script>");
            }
            else
                return Content("<script>alert('Please Login...');window.location.href='/Home/Distributor_Login'</script>");
        }
        
    }
}
