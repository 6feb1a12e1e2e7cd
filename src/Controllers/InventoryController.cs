/*
 * Runs the admin side of stock keeping: it drafts purchase orders to suppliers, records goods
 * received from them and returned to them, and takes stock out for customer orders, bulk orders
 * and complaints. Each action that changes stock updates two counters together:
 * Tbl_Product.Quantity and the Tbl_AvailableProdQntt row for the product whose orderBy is "Admin".
 * Receipts add to both counters, and returns and shipments subtract from both. A supplier order
 * moves from "Process" (draft, one per supplier, filled by OrderProductFromSupplier) to "Pending"
 * (FinalSuplierOrder), then to the status posted to EditOrder or to "Half Recieve" after a return.
 * Most actions first check Session["UserName3"] and send the user to the admin login when it is
 * missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using CyveDex.Models;
using System.Drawing.Imaging;
using ZXing;
using ZXing.QrCode;
using System.Data.Entity;
using Spire.Xls;
using System.Globalization;

namespace CyveDex.Controllers
{
    public class InventoryController : Controller
    {

        /// <summary>
        /// One context per controller instance; every query and SaveChanges in an action goes
        /// through it, so entities loaded earlier in an action are tracked and saved by any later
        /// SaveChanges call.
        /// </summary>
        MisaroEntities2 db = new MisaroEntities2();

        /// <summary>
        /// Culture used to parse posted date strings in the POST actions, so text dates are read
        /// with the hi-IN date conventions rather than the server's culture; passing a DateTime
        /// value through it leaves the value unchanged.
        /// </summary>
        CultureInfo cult = new CultureInfo("hi-IN");
      

        /// <summary>
        /// Dashboard listing active admin products whose available quantity has fallen below their
        /// minimum quantity, as a reorder list.
        /// </summary>
        public ActionResult In_DashbOard()
        {
            if (Session["UserName3"] != null)
            {
                
                // Rows where either quantity is null drop out, because the less-than comparison is
                // not true for them.
                var minQntt = db.VWAvialProducts.Where(x => x.IsActive == true && x.availQntt < x.minQntt && x.orderBy=="Admin").ToList();
                ViewBag.req = minQntt;
                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }

        /// <summary>
        /// Lists active admin products that are at or above their minimum quantity, newest first;
        /// the prd argument is not used here.
        /// </summary>
        public ActionResult Stock_In(int? prd)
        {
            if (Session["UserName3"] != null)
            {

                int userPk = Convert.ToInt32(Session["AdminId"]);
                var prodcut = db.VWAvialProducts.Where(x => x.IsActive == true && x.availQntt>= x.minQntt && x.orderBy=="Admin").OrderByDescending(x=>x.cdate).ToList();
                ViewBag.req = prodcut;


                return View();
            }
            else
            {
                return Content("<script>alert('Please Login...');window.location.href='/Home/AdminLogin'</script>");
            }

        }
        // Stcok Out 
        public ActionResult Stock_Out(int? prd)
        {
            if (Session["UserName3"] != null)
            {

                int userPk = Convert.ToInt32(Session["AdminId"]);
                var prodcut = db.VWAvialProducts.Where(x => x.IsActive == true && x.availQntt < x.minQntt && x.orderBy=="Admin").ToList();
                ViewBag.req = prodcut;

                if (prd != null)
                {
                    // Searches the list already loaded above, not the database, so a product that
                    // is not below its minimum gives a null ViewBag.uData.
                    var updata = prodcut.Where(x => x.IsActive == true && x.productFk == prd).FirstOrDefault();


                    ViewBag.uData = updata;
                }
              

                return View();
            }
            else
            {
                return Content("<script>alert('Please Login...');window.location.href='/Home/AdminLogin'</script>");
            }
        }

        /// <summary>
        /// Page for supplier orders: it loads the admin orders (newest first), the active suppliers
        /// and the active products for the form's drop-downs, and optionally the order to edit.
        /// </summary>
        public ActionResult OrderProduct(int? orderPk)
        {
            if (Session["UserName3"] != null)
            {
                int userPk = Convert.ToInt32(Session["AdminId"]);
                var prodcut = db.VWOrderProductMasters.Where(x => x.IsActive == true && x.OrderBY=="Admin").OrderByDescending(x=>x.Order_date).ToList();
                ViewBag.req = prodcut;

                var supp = db.SupplierMasters.Where(x => x.isactive == true).ToList();
                ViewBag.spl = supp;

                var product = db.Tbl_Product.Where(x => x.IsActive == true).ToList();
                ViewBag.pr = product;

                if (orderPk != null)
                {
                    // Picks the order from the in-memory list, so an inactive order or one placed
                    // by someone other than the admin gives null.
                    var uData = prodcut.Where(x => x.IsActive == true && x.Oerder_pk == orderPk).FirstOrDefault();
                    ViewBag.uData = uData;
                }


                return View();
            }
            else
            {
                return Content("<script>alert('Please Login...');window.location.href='/Home/AdminLogin'</script>");
            }
        }

        /// <summary>
        /// Adds one product line to the supplier's open draft order, creating the draft first if
        /// the supplier has none; the reply is a plain message string.
        /// </summary>
        [HttpPost]
        public JsonResult OrderProductFromSupplier(int? sup,int? prod,int? orderQntt)
        {
            if (Session["UserName3"] == null) return Json("Please Login First ...", JsonRequestBehavior.AllowGet);
            if (sup != null && prod!=null && orderQntt!=null)
            {
                string data = "";
                // A supplier's open draft is its active order in status "Process"; lines for the
                // same supplier go into it until FinalSuplierOrder moves it on.
                var order = db.tbl_OrderProduct.Where(x => x.IsActive == true && x.Status=="Process" && x.Supp_fk==sup).FirstOrDefault();
                int orderNO = 0;
                int orderFk = 0;
                if (order == null)
                {
                    // Order numbers run across every supplier: the new number is the table-wide
                    // maximum plus one, for example a maximum of 10042 gives 10043, and an empty
                    // table starts at 10000.
                    var maxSupOrderNo = db.tbl_OrderProduct.Max(x=>x.SupOrderNo);
                    var order2 = new tbl_OrderProduct();
                    order2.Supp_fk = sup;
                    if (maxSupOrderNo != null)
                    {
                        order2.SupOrderNo = maxSupOrderNo + 1;
                    }
                    else
                    {
                        order2.SupOrderNo = 10000;
                    }
                    order2.Amount = 0.0;
                    order2.OrderBY = "Admin";
                    order2.Order_date = Convert.ToDateTime(System.DateTime.Now, cult);
                    order2.Status = "Process";
                    order2.IsActive = true;
                    db.tbl_OrderProduct.Add(order2);
                    // Saved at once so the database assigns Oerder_pk, which the line record below
                    // needs as its foreign key.
                    db.SaveChanges();
                    orderFk = order2.Oerder_pk;
                    orderNO = Convert.ToInt32(order2.SupOrderNo);
                }
                else
                {
                    orderFk = order.Oerder_pk;
                    orderNO =Convert.ToInt32( order.SupOrderNo);
                   
                }
                // A product can appear only once per draft order; a second request for the same
                // product is refused instead of adding to its quantity.
                var ifAvail= db.Tbl_PRoductOrderFromSupplier.Where(x => x.IsActive == true && x.OrderFk== orderFk && x.prodfk==prod).FirstOrDefault();
                if (ifAvail != null)
                {
                    data = "Record Already Exist";
                    return Json(data, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    var order3 = new Tbl_PRoductOrderFromSupplier();
                    order3.OrderFk = orderFk;
                    // The line stores both the order key and the order number; later queries match
                    // on either or both.
                    order3.OrderNOs = orderNO;
                    order3.prodfk = prod;
                    order3.OrderQuantity = orderQntt;
                    order3.OrderDate = Convert.ToDateTime(System.DateTime.Now, cult);
                    order3.IsActive = true;
                    db.Tbl_PRoductOrderFromSupplier.Add(order3);
                    db.SaveChanges();
                    data = "Record Added";
                    return Json(data, JsonRequestBehavior.AllowGet);
                }
              

            }
            else
            {
                string data = "Something Error !!!";
                return Json(data, JsonRequestBehavior.AllowGet);
            }
        }
        /// <summary>
        /// Confirms every draft ("Process") order by setting it to "Pending", for all suppliers at
        /// once, then sends the browser back to the order page.
        /// </summary>
        public ActionResult FinalSuplierOrder()
        {
            if (Session["UserName3"] != null)
            {
                var ords = db.tbl_OrderProduct.Where(x => x.IsActive == true && x.Status == "Process").ToList();
                foreach (var ord in ords)
                {
                    ord.Status = "Pending";
                    db.SaveChanges();
                }


                return Content("<script>alert('Order Record Added...');window.location.href='/Inventory/OrderProduct'</script>");
            }
            else
            {
                return Content("<script>alert('Please Login...');window.location.href='/Home/AdminLogin'</script>");
            }
        }

        /// <summary>
        /// Returns as JSON the lines of draft orders, found by matching their order numbers against
        /// the numbers of orders still in "Process".
        /// </summary>
        public ActionResult All_ProductSupRecord()
        {
            if (Session["UserName3"] != null)
            {
                var NO = db.tbl_OrderProduct.Where(x => x.IsActive == true && x.Status=="Process").Select(x=>x.SupOrderNo).ToList();

                // The Contains on the in-memory list becomes an SQL IN over the order numbers; an
                // empty list gives no rows.
                var Data = db.VwOrderProdFromSupplierMasters.Where(x => x.IsActive == true && NO.Contains(x.OrderNOs)).ToList();
                return Json(Data, JsonRequestBehavior.AllowGet);
            }
            else
            {
                return Content("<script>alert('Please Login...');window.location.href='/Home/AdminLogin'</script>");
            }
        }

        /// <summary>
        /// Soft-deletes one order line by clearing IsActive and returns the updated record as JSON;
        /// a missing pk returns the string "Error".
        /// </summary>
        public ActionResult DeletOrder(int? pk)
        {
            if (Session["UserName3"] != null)
            {
                if (pk != null)
                {
                    var data = db.Tbl_PRoductOrderFromSupplier.Where(x => x.OrderSuplierProPK == pk && x.IsActive == true).FirstOrDefault();
                    data.IsActive = false;
                    db.SaveChanges();
                    return Json(data, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    string msg = "Error";
                    return Json(msg, JsonRequestBehavior.AllowGet);
                }
             
            }
            else
            {
                return Content("<script>alert('Please Login...');window.location.href='/Home/AdminLogin'</script>");
            }
        }

        /// <summary>
        /// Returns the admin stock row for a product, or an empty string when there is none, so the
        /// caller can tell the two cases apart.
        /// </summary>
        public JsonResult CheckMinQntt(int? prodFk)
        {
            int userPk = Convert.ToInt32(Session["AdminId"]);
            var minQntt = db.Tbl_AvailableProdQntt.Where(x => x.IsActive == true && x.productFk == prodFk && x.orderBy=="Admin").FirstOrDefault();
            if (minQntt == null)
            {
                string data = "";
                return Json(data, JsonRequestBehavior.AllowGet);
            }
            else
            {
                var data = minQntt;
                return Json(data, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// Edit form for receiving goods: it loads the order header and the lines that match both
        /// its order number and its key.
        /// </summary>
        public ActionResult EditOrder(int? OrderPk)
        {
            var uData = db.VWOrderProductMasters.Where(x => x.IsActive == true && x.Oerder_pk == OrderPk).FirstOrDefault();
            ViewBag.uData = uData;
            var prod = db.VwOrderProdFromSupplierMasters.Where(x => x.IsActive == true && x.OrderNOs == uData.SupOrderNo && x.OrderFk==uData.Oerder_pk).ToList();
            ViewBag.prod = prod;
            return View();
        }

        [HttpPost]
        public ActionResult EditOrder(FormCollection frm, string Status)
        {
            if (Session["UserName3"] == null) return Content("<script>alert('Please Login...');window.location.href='/Home/AdminLogin'</script>");
            int orderfk = 0;
            string ordprodPk = Request.Form["ordprodPk"];
            string recvQutt = Request.Form["RecieveQuantity"];
            string recvDate = Request.Form["RecieveDate"];
           

            string[] pk = ordprodPk.Split(',');
            string[] qut = recvQutt.Split(',');
            string[] rec = recvDate.Split(',');

            int allCOunt = pk.Length;
            // The loop count comes from the date field, so the three fields must have the same
            // number of entries in the same order.
            for (int i = 0; i < rec.Length; i++)
            {
             
                int prodorderPk= Convert.ToInt32(pk[i]);
                var data = db.Tbl_PRoductOrderFromSupplier.Where(x => x.IsActive == true && x.OrderSuplierProPK == prodorderPk).FirstOrDefault();
                orderfk = Convert.ToInt32(data.OrderFk);
                var availQntt = db.Tbl_AvailableProdQntt.Where(x => x.IsActive == true && x.productFk == data.prodfk && x.orderBy=="Admin").FirstOrDefault();
                var prouctMAster = db.Tbl_Product.Where(x => x.IsActive == true && x.ProductPk == data.prodfk).FirstOrDefault();

                // With a known available count, the received quantity is added to the line total
                // and to both stock counters; for example, received 30, product 100 and available
                // 40, plus 10 gives 40, 110 and 50.
                if (availQntt.availQntt != null)
                {
                    if (data.RecieveQuantity != null)
                    {
                        data.RecieveQuantity = data.RecieveQuantity + Convert.ToInt32(qut[i]);


                        prouctMAster.Quantity = prouctMAster.Quantity + Convert.ToInt32(qut[i]);
                        availQntt.availQntt = availQntt.availQntt + Convert.ToInt32(qut[i]);
                    }
                    else
                    {
                        data.RecieveQuantity = Convert.ToInt32(qut[i]);

                        prouctMAster.Quantity = prouctMAster.Quantity + Convert.ToInt32(qut[i]);
                        availQntt.availQntt = availQntt.availQntt + Convert.ToInt32(qut[i]);

                    }
                }
                else
                {
                    data.RecieveQuantity = Convert.ToInt32(qut[i]);
                    prouctMAster.Quantity = data.RecieveQuantity;
                    availQntt.availQntt = data.RecieveQuantity;
                }
             

                // The check runs after the running total is raised, so it includes this entry:
                // ordered 50, received 30 and entering 25 gives 55 and stops here; lines saved
                // earlier in this loop stay saved.
                if (data.OrderQuantity < data.RecieveQuantity)
                {
                    return Content("<script>alert('Max Than Order Quantity. Please Enetr right quantity...');window.location.href='/Inventory/EditOrder?OrderPk="+data.OrderFk+"'</script>");
                }
                // Copies the updated available stock onto the line; the remaining quantity is
                // ordered minus received, for example 50 - 40 = 10.
                data.Avial_qntt = availQntt.availQntt;
                data.RemindQuantity = data.OrderQuantity - data.RecieveQuantity;
                data.RecieveDate = Convert.ToDateTime(rec[i], cult);
                db.SaveChanges();

                // Each receipt also adds a history row holding just this entry's quantity and
                // date, while the line itself keeps only the running total.
                var data1 = new Tbl_RecieveProdOrderMastre();
                data1.prodFk = data.prodfk;
                data1.ProdOrderNo = data.OrderNOs;
                data1.orderFk = data.OrderFk;
                data1.recieveQntt = Convert.ToInt32(qut[i]);
                data1.recieveDate = Convert.ToDateTime(rec[i], cult);
                data1.IsActive = true;
                db.Tbl_RecieveProdOrderMastre.Add(data1);
                db.SaveChanges();

             

            }




            // The status comes from the form and goes on the order of the last line processed;
            // every line posted is expected to belong to the same order.
            var data2 = db.tbl_OrderProduct.Where(x => x.Oerder_pk == orderfk && x.IsActive == true).FirstOrDefault();
            data2.Status = Status;
            data2.Recieve_date = Convert.ToDateTime(System.DateTime.Now, cult);
            db.SaveChanges();

            return Content("<script>alert('Product Updated...');window.location.href='/Inventory/OrderProduct'</script>");
        }

        //Delete 

        public ActionResult Delete(int? Prod,int? sup,int? orderPk,int? exp)
        {
            if (Session["UserName3"] == null) return Content("<script>alert('Please Login...');window.location.href='/Home/AdminLogin'</script>");
            if (Prod != null)
            {
                var data = db.Tbl_Product.Where(x => x.IsActive == true && x.ProductPk == Prod).FirstOrDefault();
                data.IsActive = false;
                db.SaveChanges();
                return Content("<script>alert('Product Deleted....');window.location.href='/Inventory/OrderProduct'</script>");
            }
            if (sup != null)
            {
                var data1 = db.SupplierMasters.Where(x => x.isactive == true && x.supplierpk == sup).FirstOrDefault();
                data1.isactive = false;
                db.SaveChanges();
                return Content("<script>alert('Supplier Deleted....');window.location.href='/Inventory/OrderProduct'</script>");
            }

            if(orderPk!=null)
            {
                var data = db.tbl_OrderProduct.Where(x => x.IsActive == true && x.Oerder_pk == orderPk).FirstOrDefault();
                data.IsActive = false;
                db.SaveChanges();
                return Content("<script>alert('Order Deleted....');window.location.href='/Inventory/OrderProduct'</script>");
            }

            return Content("<script>alert('Somthing Error Deleted....');window.location.href='/Inventory/OrderProduct'</script>");
        }
        /// <summary>
        /// Returns as JSON the active lines for an order number, whatever their order key.
        /// </summary>
        public JsonResult AllProdOrderData(int? OrderNO)
        {
            var data = db.VwOrderProdFromSupplierMasters.Where(x => x.IsActive == true && x.OrderNOs == OrderNO).ToList();
            return Json(data, JsonRequestBehavior.AllowGet);
        }

        // Recieve Order

        public ActionResult RecieveOrder()
        {
            if (Session["UserName3"] != null)
            {
                int userPk = Convert.ToInt32(Session["AdminId"]);
                var prodcut = db.VWOrderProductMasters.Where(x => x.IsActive == true && x.Amount != null  && x.OrderBY=="Admin").ToList();
                ViewBag.req = prodcut;

               

                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }


        // Return Product 

        public ActionResult Return_product(int? ret)
        {
            if (Session["UserName3"] != null)
            {
                if (ret != null)
                {
                    var uData = db.VWOrderProductMasters.Where(x => x.IsActive == true && x.Oerder_pk == ret).FirstOrDefault();
                    ViewBag.uData = uData;
                    var prod = db.VwOrderProdFromSupplierMasters.Where(x => x.IsActive == true && x.OrderNOs== uData.SupOrderNo && x.OrderFk==uData.Oerder_pk).ToList();
                    ViewBag.prod = prod;
                    return View();
                }
                else
                {
                    return Content("<script>alert('Somthing Error...');window.location.href='/Inventory/OrderProduct'</script>");
                }
                
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }

        [HttpPost]
        public ActionResult Return_product(FormCollection coll, string ret)
        {
            if (Session["UserName3"] == null) return Content("<script>alert('Please Login...');window.location.href='/Home/AdminLogin'</script>");
            int userPk = Convert.ToInt32(Session["AdminId"]);
            int orderfk = 0;
            string ordprodPk = Request.Form["ordprodPk"];
            string recvQutt = Request.Form["ReturnQuantity"];
            string recvDate = Request.Form["Returndate"];


            string[] pk = ordprodPk.Split(',');
            string[] qut = recvQutt.Split(',');
            string[] rec = recvDate.Split(',');
            // Goes ahead only if the first entry has both a date and a quantity; inside the loop,
            // lines with either value blank are skipped.
            if(rec[0] != null && rec[0] != "" && qut[0] != "")
            {
                int allCOunt = pk.Length;
                for (int i = 0; i < rec.Length; i++)
                {
                    if (rec[i] != "" && qut[i] != "")
                    {
                        int prodorderPk = Convert.ToInt32(pk[i]);
                        var data = db.Tbl_PRoductOrderFromSupplier.Where(x => x.IsActive == true && x.OrderSuplierProPK == prodorderPk).FirstOrDefault();
                        orderfk = Convert.ToInt32(data.OrderFk);
                        var prouctMAster = db.Tbl_Product.Where(x => x.IsActive == true && x.ProductPk == data.prodfk).FirstOrDefault();
                        var availQntt = db.Tbl_AvailableProdQntt.Where(x => x.IsActive == true && x.productFk == data.prodfk && x.orderBy=="Admin").FirstOrDefault();




                        // ReturnQuantity is replaced, not added to, while the received total and
                        // both stock counters go down; for example, received 30, available 40 and
                        // returning 5 gives 25 and 35, with the remaining quantity for an order of
                        // 50 rising to 25.
                        data.ReturnQuantity = Convert.ToInt32(qut[i]);
                        data.RecieveQuantity = data.RecieveQuantity - Convert.ToInt32(qut[i]);
                        // Computed from the counter before it is decreased on the line below, so
                        // the line's Avial_qntt and the stock row end up equal.
                        data.Avial_qntt = availQntt.availQntt - Convert.ToInt32(qut[i]);
                        prouctMAster.Quantity = prouctMAster.Quantity - Convert.ToInt32(qut[i]);
                        availQntt.availQntt = availQntt.availQntt - Convert.ToInt32(qut[i]);
                        data.RemindQuantity = data.OrderQuantity - data.RecieveQuantity;
                        data.Returndate = Convert.ToDateTime(rec[i], cult);
                        db.SaveChanges();
                        
                    }
                }

                // Marks the order of the last processed line as "Half Recieve" and stamps it with
                // the first posted return date.
                var data2 = db.tbl_OrderProduct.Where(x => x.Oerder_pk == orderfk && x.IsActive == true).FirstOrDefault();
                data2.Status = "Half Recieve";
                data2.Return_date = Convert.ToDateTime(rec[0], cult);
                db.SaveChanges();

                return Content("<script>alert('Return Product Updated...');window.location.href='/Inventory/OrderProduct'</script>");

            }
            else
            {
                // The order key is JavaScript-string-encoded before being placed in the script, so
                // its text cannot end the quoted URL.
                return Content("<script>alert('Enter Return  Date Or Quantity !!!');window.location.href='/Inventory/Return_product?ret=" + System.Web.HttpUtility.JavaScriptStringEncode(ret) + "'</script>");
            }


            
        }
        // Return Product List

        public ActionResult ReturnProductList()
        {
            if (Session["UserName3"] != null)
            {
                int userPk = Convert.ToInt32(Session["AdminId"]);
                var prodcut = db.VWOrderProductMasters.Where(x => x.Return_date!=null && x.IsActive == true && x.OrderBY=="Admin").ToList();
                ViewBag.dt = prodcut;



                return View();
            }
            else
            {
                return Content("<script>alert('Please Login...');window.location.href='/Home/AdminLogin'</script>");
            }
        }


        // Manage Inventory 

        public ActionResult ManageInventory()
        {
            if (Session["UserName3"] != null)
            {
                // Groups order rows by order number and keeps the row with the highest OrderPk
                // from each, giving one row per order sorted by latest delivery date.
                var ord = db.View_OrderList.Where(x => x.DeliveryDate != null && x.DeliveryFk != null).GroupBy(x => x.OrderNo).Select(x => x.OrderByDescending(y => y.OrderPk).FirstOrDefault()).OrderByDescending(x => x.DeliveryDate).ToList();
                ViewBag.ord = ord;

                var bulk = db.VWBulkInvoiceMasters.Where(x => x.IsActive == true && x.DeliveryFk != null && x.DeliverDate != null).OrderByDescending(x => x.DeliverDate).ToList();
                ViewBag.bulk = bulk;

                var comp = db.VWProductComplainMasters.Where(x => x.IsAsctive == true && x.DeliverDate != null && x.DeliverDate != null).OrderByDescending(x => x.DeliverDate).ToList();
                ViewBag.comp = comp;


                return View();
            }
            else
            {
                return Content("<script>alert('Please Login...');window.location.href='/Home/AdminLogin'</script>");
            }

        }

        /// <summary>
        /// Bulk invoices that have a delivery record and date, newest first;
        /// BulkOrder_ByDistributor below runs the same query for its own view.
        /// </summary>
        public ActionResult BulkOrder_ByCutomer()
        {
            if (Session["UserName3"] != null)
            {
                var bulk = db.VWBulkInvoiceMasters.Where(x => x.IsActive == true && x.DeliveryFk != null && x.DeliverDate != null).OrderByDescending(x => x.DeliverDate).ToList();
                ViewBag.bulk = bulk;

           

                return View();
            }
            else
            {
                return Content("<script>alert('Please Login...');window.location.href='/Home/AdminLogin'</script>");
            }

        }


        public ActionResult BulkOrder_ByDistributor()
        {
            if (Session["UserName3"] != null)
            {
                var bulk = db.VWBulkInvoiceMasters.Where(x => x.IsActive == true && x.DeliveryFk != null && x.DeliverDate != null).OrderByDescending(x => x.DeliverDate).ToList();
                ViewBag.bulk = bulk;



                return View();
            }
            else
            {
                return Content("<script>alert('Please Login...');window.location.href='/Home/AdminLogin'</script>");
            }

        }

        /// <summary>
        /// Active complaints that have a delivery date, newest first.
        /// </summary>
        public ActionResult ReturnProductComplain()
        {
            if (Session["UserName3"] != null)
            {
                var data = db.VWProductComplainMasters.Where(x => x.IsAsctive == true && x.DeliverDate != null && x.DeliverDate != null).OrderByDescending(x => x.DeliverDate).ToList();
                ViewBag.comp = data;

                return View();
            }
            else
            {
                return Content("<script>alert('Please Login...');window.location.href='/Home/AdminLogin'</script>");
            }
        }


        /// <summary>
        /// Shows one bulk invoice's products for either a distributor or a user; if both keys are
        /// given the user results replace the distributor ones, and if neither is given the view
        /// gets no data.
        /// </summary>
        public ActionResult ViewBUlkOrderDetail(int? bulk, int? UserFk,int? distFk)
        {
            if (Session["UserName3"] != null)
            {
                if (distFk != null)
                {
                    var data = db.VWBulkProdMasters.Where(x => x.isaCative == true && x.bulkFk == bulk && x.distFk == distFk).ToList();
                    ViewBag.prod = data;
                    var uData = data.Where(x => x.bulkFk == bulk && x.distFk == distFk).FirstOrDefault();
                    ViewBag.data = uData;

                }

                if (UserFk != null)
                {
                    var data = db.VWBulkProdMasters.Where(x => x.isaCative == true && x.bulkFk == bulk && x.userFk == UserFk).ToList();
                    ViewBag.prod = data;
                    var uData = data.Where(x => x.bulkFk == bulk && x.userFk == UserFk).FirstOrDefault();
                    ViewBag.data = uData;


                }

                return View();
            }
            else
            {
                return Content("<script>alert('Please Login...');window.location.href='/Home/AdminLogin'</script>");
            }

        }

        /// <summary>
        /// Returns the single bulk product line for a product, user and invoice, or null as JSON
        /// when nothing matches.
        /// </summary>
        public JsonResult ChckQuantiy(int blkPrd, int? userfk, int? bulk)
        {

            var ChckQuantiy = db.VWBulkProdMasters.Where(x => x.isaCative == true && x.prodFk == blkPrd && x.userFk == userfk && x.bulkFk == bulk).FirstOrDefault();
            return Json(ChckQuantiy, JsonRequestBehavior.AllowGet);



        }

        // Bulk Complete....

        public ActionResult BulkPrductUpdateForInventory(int? userfk,int? bulkFk,int? sendQntt, FormCollection collect)
        {
            if (Session["UserName3"] == null) return Content("<script>alert('Please Login...');window.location.href='/Home/AdminLogin'</script>");

            if (userfk != null && bulkFk != null )
            {
                string prodPks = Request.Form["prodPks"];
                string sendQ = Request.Form["sendQ"];

                string[] prod = prodPks.Split(',');
                string[] qunt = sendQ.Split(',');
                int prodCount = prod.Length;


                for (int i = 0; i < prod.Length; i++)
                {
                    int prodId = Convert.ToInt32(prod[i]);
                    // The bulk line is matched by product and invoice only; if none matches, its
                    // send quantity is not recorded, but stock is still reduced below.
                    var upData = db.Tbl_BulkProductMaster.Where(x => x.prodFk == prodId && x.bulkFk == bulkFk && x.isaCative == true).FirstOrDefault();
                    if (upData != null)
                    {
                        upData.sendQntt = Convert.ToInt32(qunt[i]);
                        db.SaveChanges();
                    }
                   

                    var data1 = db.Tbl_AvailableProdQntt.Where(x => x.IsActive == true && x.productFk == prodId &&x.orderBy=="Admin").FirstOrDefault();
                    // Both counters drop by the quantity sent; for example, available 40, product
                    // 100 and sending 15 gives 25 and 85.
                    data1.availQntt = data1.availQntt - Convert.ToInt32(qunt[i]);
                    db.SaveChanges();

                    var data2 = db.Tbl_Product.Where(x => x.IsActive == true && x.ProductPk == prodId).FirstOrDefault();
                    data2.Quantity = data2.Quantity - Convert.ToInt32(qunt[i]);
                    db.SaveChanges();
   
                }

                // Sets the flag that marks the invoice as handled by inventory once all lines are
                // processed.
                var data3 = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && x.BulkPk == bulkFk).FirstOrDefault();
                data3.isTransferFromInventory = "Yes";
                db.SaveChanges();

                return Content("<script>alert('Prodcu Quantity Has Been Updated ...');window.location.href='/Inventory/ManageInventory'</script>");
            }
            else
            {
                return Content("<script>alert('Something Error !!! ');window.location.href='/Inventory/ManageInventory'</script>");
            }
          

        }
        // Order Complete For Customer Or Distributor

        public JsonResult CompleteBulkProductFromInventory(int? bulk, int? user, int? DistFk)
        {

            if (Session["UserName3"] != null)
            {
                string msg = "";
                if (user != null && DistFk == null)
                {
                    var prodct = db.Tbl_BulkProductMaster.Where(x => x.isaCative == true && x.bulkFk == bulk && x.userFk == user).ToList();
                    foreach (var item in prodct)
                    {
                        var prodPlus = db.Tbl_AvailableProdQntt.Where(x => x.IsActive == true && x.productFk == item.prodFk && x.orderBy=="Admin").FirstOrDefault();
                        // Ships the full ordered quantity: the stock row loses orderQntt and the
                        // line's sent quantity is set to it, so any earlier partial send value is
                        // overwritten.
                        prodPlus.availQntt = prodPlus.availQntt - item.orderQntt;
                        item.sendQntt = item.orderQntt;
                        db.SaveChanges();


                        var prodUpdate = db.Tbl_Product.Where(x => x.IsActive == true && x.ProductPk == item.prodFk).FirstOrDefault();
                        prodUpdate.Quantity = prodUpdate.Quantity - item.orderQntt;
                        db.SaveChanges();
                    }

                    var updat = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && x.BulkPk == bulk).FirstOrDefault();
                    updat.isTransferFromInventory = "Yes";
                    db.SaveChanges();

                    msg = "Order Completed From Inventory ...";
                    return Json(msg, JsonRequestBehavior.AllowGet);
                }

                // Same steps as the user branch, with the lines picked by distributor instead of
                // user.
                if (user == null && DistFk != null)
                {
                    var prodct = db.Tbl_BulkProductMaster.Where(x => x.isaCative == true && x.bulkFk == bulk && x.distFk == DistFk).ToList();
                    foreach (var item in prodct)
                    {
                        var prodPlus = db.Tbl_AvailableProdQntt.Where(x => x.IsActive == true && x.productFk == item.prodFk && x.orderBy=="Admin").FirstOrDefault();
                        prodPlus.availQntt = prodPlus.availQntt - item.orderQntt;
                        item.sendQntt = item.orderQntt;
                        db.SaveChanges();


                        var prodUpdate = db.Tbl_Product.Where(x => x.IsActive == true && x.ProductPk == item.prodFk).FirstOrDefault();
                        prodUpdate.Quantity = prodUpdate.Quantity - item.orderQntt;
                        db.SaveChanges();
                    }

                    var updat = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && x.BulkPk == bulk).FirstOrDefault();
                    updat.isTransferFromInventory = "Yes";
                    db.SaveChanges();

                    msg = "Order Completed From Inventory ...";
                    return Json(msg, JsonRequestBehavior.AllowGet);
                }

                msg = "Something Error ...";
                return Json(msg, JsonRequestBehavior.AllowGet);
               

            }
            else
            {
                string msg = "Please Login First ...";
                return Json(msg, JsonRequestBehavior.AllowGet);

            }

        }
        /// <summary>
        /// Takes stock out for every "Pending" line of a customer order and stamps each line with
        /// one invoice number shared by the whole order.
        /// </summary>
        public JsonResult CompleteOrderFromInventory(int? orderNo)
        {
            if (Session["UserName3"] == null) return Json("Please Login First ...", JsonRequestBehavior.AllowGet);
            // Loads the whole order table into memory; the filtering by order number and status
            // below runs in memory.
            var query = db.Tbl_Order.ToList();
            if (orderNo != null)
            {
                // Random.Next's upper bound is exclusive, so the suffix is a five-digit number
                // from 10000 to 99998; it is added to a fixed prefix and is not checked for
                // uniqueness.
                var data = new Random().Next(10000, 99999);
                var dataNo = "DAS/22-23/" + data;
                foreach (var item in query.Where(x => x.OrderNo == orderNo && x.OrderStatus == "Pending").ToList())
                {
                    item.isTransferFromInventory = "Yes";
                    item.Invoice = dataNo;
                    db.SaveChanges();

                    var availQntt1 = db.Tbl_AvailableProdQntt.Where(x => x.IsActive == true && x.productFk == item.ProductFk && x.orderBy=="Admin").FirstOrDefault();
                    // Subtracts each line's ordered quantity from both stock counters, saving
                    // after each step.
                    availQntt1.availQntt = availQntt1.availQntt - item.OrderQuantity;
                    db.SaveChanges();

                    var prouctMAster = db.Tbl_Product.Where(x => x.IsActive == true && x.ProductPk == item.ProductFk).FirstOrDefault();
                    prouctMAster.Quantity = prouctMAster.Quantity - item.OrderQuantity;
                    db.SaveChanges();

                }


                string msg = "Order Completed From Inventory ...";
                return Json(msg, JsonRequestBehavior.AllowGet);
            }
            else
            {
                string msg = "Something Error !!!";
                return Json(msg, JsonRequestBehavior.AllowGet);

            }
          

        }

        // Complete From Complain Inventory
        public JsonResult CompleteComplainFromInventory(int? orderNo)
        {
            if (Session["UserName3"] == null) return Json("Please Login First ...", JsonRequestBehavior.AllowGet);
            string msg = "";
            if (orderNo != null)
            {
                // The orderNo argument is matched against the complaint key, not an order number.
                var data = db.Tbl_Register_Complain_Master.Where(x => x.IsAsctive == true && x.Complain_Pk == orderNo).FirstOrDefault();
                if (data != null)
                {
                    data.isTransferFromInventory = "Yes";
                    var availQntt1 = db.Tbl_AvailableProdQntt.Where(x => x.IsActive == true && x.productFk == data.prodfk && x.orderBy=="Admin").FirstOrDefault();
                    availQntt1.availQntt = availQntt1.availQntt - data.damageQntt;
                    db.SaveChanges();

                    var prouctMAster = db.Tbl_Product.Where(x => x.IsActive == true && x.ProductPk == data.prodfk).FirstOrDefault();
                    prouctMAster.Quantity = prouctMAster.Quantity - data.damageQntt;
                    db.SaveChanges();
               

                    // The complaint's order number chooses the lookup: below 1000 it reads the
                    // bulk invoice and bulk line, while 1000 or above it flags the matching
                    // pending-return line in Tbl_Order.
                    if (data.ProOrderNO < 1000)
                    {
                        var bulk = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && x.UserPk == data.userFk && x.OrderNo == data.ProOrderNO).FirstOrDefault();
                        var prodct = db.Tbl_BulkProductMaster.Where(x => x.isaCative == true && x.prodFk == data.prodfk && x.bulkFk == bulk.BulkPk && x.userFk == data.userFk).FirstOrDefault();
                        db.SaveChanges();
                    }
                    if (data.ProOrderNO >= 1000)
                    {
                        var order = db.Tbl_Order.Where(x => x.OrderNo == data.ProOrderNO && x.ProductFk == data.prodfk && x.UserFk == data.userFk && x.ReturnStatus == "Pending").FirstOrDefault();
                        order.isTransferFromInventory = "Yes";
                        db.SaveChanges();
                    }

                    msg = "Order Completed From Inventory ...";
                    return Json(msg, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    msg = "Order Completed From Inventory ...";
                    return Json(msg, JsonRequestBehavior.AllowGet);

                }
               

            }
            else
            {
                msg = "Something Error !!!";
                return Json(msg, JsonRequestBehavior.AllowGet);

            }


        }

        /// <summary>
        /// Renders its view without loading any data.
        /// </summary>
        public ActionResult SendPDf(int? emppk)
        {
            return View();
        }
    }
}
