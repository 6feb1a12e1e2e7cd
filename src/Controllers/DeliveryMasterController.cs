/*
 * Gives a logged-in delivery man web pages listing their assigned deliveries, and accepts their
 * updates to those deliveries. There are three kinds of delivery: ordinary orders, bulk invoices
 * and product complaint replacements. Every action reads the delivery man's key from
 * Session["dlpk"]. The listing actions also need Session["dlName"] to be set; without it they
 * redirect to AdminLogin. The update actions take an order or complaint number, a status of
 * Complete, Pending or Cancelled, a remark, a new delivery date and a proof image, write the
 * change through one shared MisaroEntities2 context, and answer with a small script that shows an
 * alert and sends the browser back to TodayDelvery. Order numbers below 1000 refer to bulk
 * invoices, and numbers of 1000 or more refer to Tbl_Order rows.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using CyveDex.Models;

namespace CyveDex.Controllers
{
    /// <summary>
    /// Serves the delivery man pages and the delivery status updates; all data access goes through
    /// the db field.
    /// </summary>
    public class DeliveryMasterController : Controller
    {
        /// <summary>
        /// Culture used to parse the delivery date strings (deldate) sent from the form. Passing it
        /// with DateTime.Now has no effect, because Convert.ToDateTime returns a DateTime argument
        /// unchanged.
        /// </summary>
        CultureInfo cult = new System.Globalization.CultureInfo("hi-IN");
        /// <summary>
        /// Entity context shared by every action of this controller instance. Entities it loads are
        /// tracked, so changing their properties and then calling db.SaveChanges writes those
        /// changes to the database.
        /// </summary>
        MisaroEntities2 db = new MisaroEntities2();
        /// <summary>
        /// The landing page after login. A non-null Session["dlName"] is the only login check made.
        /// </summary>
        public ActionResult Dashboard()
        {
            if (Session["dlName"] != null)
            {
                
                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
            
        }

        /// <summary>
        /// Lists the pending work due today for this delivery man: orders, bulk invoices and
        /// complaint replacements, each passed to the view through its own ViewBag entry.
        /// </summary>
        public ActionResult TodayDelvery()
        {
            if (Session["dlName"] != null)
            {
                // Convert.ToInt32 turns a missing session value into 0.
                int pk = Convert.ToInt32(Session["dlpk"]);
                List<View_OrderList> ord = db.View_OrderList.Where(x => x.DeliveryFk == pk && x.OrderStatus=="Pending" && x.DeliveryDate.Value.Day == DateTime.Now.Day && x.DeliveryDate.Value.Month == DateTime.Now.Month && x.DeliveryDate.Value.Year == DateTime.Now.Year).GroupBy(x => x.OrderNo).Select(x => x.OrderByDescending(y => y.OrderPk).FirstOrDefault()).OrderByDescending(x => x.OrderDate).ToList();
                ViewBag.ord = ord;
                // Bulk invoices need IsActive and a Pending status, and match on DeliverDate in
                // the same day/month/year way.
                List<VWBulkInvoiceMaster> bulk = db.VWBulkInvoiceMasters.Where(x => x.IsActive==true && x.Status=="Pending" && x.DeliveryFk == pk && x.DeliverDate.Value.Day == DateTime.Now.Day && x.DeliverDate.Value.Month == DateTime.Now.Month && x.DeliverDate.Value.Year == DateTime.Now.Year && x.Status == "Pending").ToList();
                ViewBag.bulk = bulk;
                // Complaint replacements are matched on DeliverUserFk, not DeliveryFk, and their
                // active flag is the IsAsctive column.
                List<VWProductComplainMaster> cmp = db.VWProductComplainMasters.Where(x => x.IsAsctive == true && x.Status == "Pending" && x.DeliverUserFk == pk && x.DeliverDate.Value.Day == DateTime.Now.Day && x.DeliverDate.Value.Month == DateTime.Now.Month && x.DeliverDate.Value.Year == DateTime.Now.Year && x.Status == "Pending").ToList();
                ViewBag.comp = cmp;
                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }


        /// <summary>
        /// Same three lists as TodayDelvery, but for deliveries dated tomorrow.
        /// </summary>
        public ActionResult TomorrowDelivery()
        {
            if (Session["dlName"] != null)
            {
                int pk = Convert.ToInt32(Session["dlpk"]);
                DateTime date = DateTime.Now;
                // AddDays handles month and year rollover. On the last day of a month, days
                // becomes 1 and date.Month becomes the next month, so the three comparisons still
                // pick tomorrow.
                date = date.AddDays(1);
                int days = date.Day;
                // This order query has no OrderStatus filter, so delivered or cancelled orders
                // dated tomorrow are listed as well; the grouping keeps one row per order number.
                List<View_OrderList> ord = db.View_OrderList.Where(x => x.DeliveryFk == pk && x.DeliveryDate.Value.Day == days && x.DeliveryDate.Value.Month == date.Month && x.DeliveryDate.Value.Year == date.Year).OrderByDescending(x=>x.DeliveryDate).GroupBy(x=>x.OrderNo).Select(x=> x.OrderByDescending(y=>y.OrderPk).FirstOrDefault()).OrderByDescending(x=>x.OrderDate).ToList();
                ViewBag.ord = ord;
                List < VWBulkInvoiceMaster > bulk = db.VWBulkInvoiceMasters.Where(x => x.IsActive == true && x.DeliveryFk == pk && x.DeliverDate.Value.Day == days && x.DeliverDate.Value.Month == date.Month && x.DeliverDate.Value.Year == date.Year && x.Status == "Pending").OrderByDescending(x=>x.DeliverDate).ToList();
                ViewBag.bulk = bulk;
                List<VWProductComplainMaster> cmp = db.VWProductComplainMasters.Where(x => x.IsAsctive == true && x.DeliverUserFk == pk && x.DeliverDate.Value.Day == days && x.DeliverDate.Value.Month == date.Month && x.DeliverDate.Value.Year == date.Year && x.Status == "Pending").OrderByDescending(x => x.DeliverDate).ToList();
                ViewBag.comp = cmp;
                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }

        /// <summary>
        /// Lists the deliveries dated before today, regardless of their status for orders and
        /// complaints.
        /// </summary>
        public ActionResult OldDelivery()
        {
            if (Session["dlName"] != null)
            {
                int dt = DateTime.Now.Day;
                int mn = DateTime.Now.Month;
                int yr = DateTime.Now.Year;
                int pk = Convert.ToInt32(Session["dlpk"]);


                // DateTime.Today is midnight, so "before today" excludes everything dated today at
                // any hour. Rows with a null date do not match.
                List<View_OrderList> ord = db.View_OrderList.Where(x => x.DeliveryFk == pk && x.DeliveryDate < DateTime.Today).OrderByDescending(x => x.DeliveryDate).GroupBy(x => x.OrderNo).Select(x => x.OrderByDescending(y => y.OrderPk).FirstOrDefault()).OrderByDescending(x => x.OrderDate).ToList();
                ViewBag.ord = ord;
                // Bulk invoices dated before today, newest first; no status filter is applied here
                // either.
                List<VWBulkInvoiceMaster> bulk = db.VWBulkInvoiceMasters.Where(x => x.IsActive == true && x.DeliveryFk == pk && x.DeliverDate < DateTime.Today).OrderByDescending(x => x.DeliverDate).ToList();
                ViewBag.bulk = bulk;
                List<VWProductComplainMaster> cmp = db.VWProductComplainMasters.Where(x => x.IsAsctive == true && x.DeliverDate < DateTime.Today && x.DeliverUserFk == pk).OrderByDescending(x => x.DeliverDate).ToList();
                ViewBag.comp = cmp;
                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }


        /// <summary>
        /// History of finished work. Only rows whose isTransferFromInventory is "Yes" appear, so
        /// bulk invoices cancelled through DeliverBulkOrder, which are set to "Return To
        /// Inventory", are left out.
        /// </summary>
        public ActionResult Completed_Order()
        {
            if (Session["dlName"] != null)
            {
                int pk = Convert.ToInt32(Session["dlpk"]);
                // Both "Complete" and "Delivered" count as finished orders. The update actions in
                // this controller set "Delivered".
                List<View_OrderList> ord = db.View_OrderList.Where(x => x.DeliveryFk == pk && x.isTransferFromInventory == "Yes" && (x.OrderStatus == "Complete" || x.OrderStatus == "Delivered")).OrderByDescending(x => x.CompleteOrderDate).GroupBy(x => x.OrderNo).Select(x => x.OrderByDescending(y => y.OrderPk).FirstOrDefault()).OrderByDescending(x => x.OrderDate).ToList();
                ViewBag.ord = ord;
                List<VWBulkInvoiceMaster> bulk = db.VWBulkInvoiceMasters.Where(x => x.IsActive == true && x.isTransferFromInventory == "Yes" && x.DeliveryFk == pk && (x.Status == "Complete" || x.Status == "Delivered")).OrderByDescending(x => x.recieveDate).ToList();
                ViewBag.bulk = bulk;
                // Complaints count as finished when their status is "Close" or "Delivered", and
                // they are sorted by ClosingDate.
                List<VWProductComplainMaster> cmp = db.VWProductComplainMasters.Where(x => x.IsAsctive == true && x.isTransferFromInventory == "Yes" && x.DeliverUserFk == pk && (x.Status == "Close" || x.Status == "Delivered")).OrderByDescending(x => x.ClosingDate).ToList();
                ViewBag.comp = cmp;
                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }

        /// <summary>
        /// Ends the whole session, which clears dlName and dlpk, so every listing action redirects
        /// to login afterwards.
        /// </summary>
        public ActionResult Logout()
        {
            Session.Abandon();
            // The reply is an HTML script rather than a redirect, so the browser shows the alert
            // before it navigates.
            return Content("<script>alert('Logout Successfully!');window.location.href='/Home/AdminLogin'</script>");
        }

        /// <summary>
        /// Updates one complaint replacement. orderNo holds the complaint's Complain_Pk. "Complete"
        /// needs an image and, depending on ProOrderNO, also adjusts the linked bulk product or
        /// order row. "Pending" reschedules the complaint to deldate, and "Cancelled" only records
        /// the remark and the status.
        /// </summary>
        public ActionResult UpdateComplainStatus(int? orderNo,string remark,string deldate,string status,HttpPostedFileBase Image)
        {
            int pk = Convert.ToInt32(Session["dlpk"]);
            // "Select Here**" is the placeholder value of the status drop-down, so it means no
            // status was chosen.
            if (status!= "Select Here**")
            {
                // Only active complaints assigned to this delivery man are loaded, so a
                // Complain_Pk that belongs to someone else is not found and produces the error
                // alert.
                List<Tbl_Register_Complain_Master> compOrd = db.Tbl_Register_Complain_Master.Where(x => x.IsAsctive == true && x.DeliverUserFk == pk).ToList();
                if (status=="Complete")
                {
                    
                    // Picks the complaint from the list already loaded into memory; the query is
                    // not run again.
                    var data = compOrd.Where(x=>x.IsAsctive==true && x.Complain_Pk== orderNo).FirstOrDefault();
                    if (data!=null)
                    {
                        
                       
                        // UploadType.IsImage decides what counts as an image. Without an
                        // acceptable image, the complaint is left unchanged and the user is sent
                        // back.
                        if (Image != null && UploadType.IsImage(Image))
                        {
                            var guid = Guid.NewGuid();
                            // The name is the fixed prefix, a new GUID and the uploaded file's
                            // extension, so uploads never overwrite each other. For example, a
                            // .jpg upload gets a unique name that ends in .jpg.
                            var imgName = "Complete_Order_Image" + guid.ToString() + Path.GetExtension(Image.FileName);
                            var imgPath = Path.Combine(Server.MapPath("/CompleteImage/"), imgName);
                            var imagPath = "/CompleteImage/" + imgName;
                            // The file is written to the physical folder, and the record stores
                            // the site-relative /CompleteImage/ path so that pages can link to it.
                            Image.SaveAs(imgPath);
                            data.completeImage = imagPath.ToString();
                            db.SaveChanges();
                        }
                        else
                        {
                            return Content("<script>alert('Please Select  Complete Image ');window.location.href='/DeliveryMaster/TodayDelvery'</script>");
                        }
                        // These changes are written by the SaveChanges in whichever ProOrderNO
                        // branch runs below.
                        data.CloasingRemaark = remark;
                        data.Status = "Delivered";
                        // ClosingDate is the current server time; it is the value Completed_Order
                        // sorts by.
                        data.ClosingDate = Convert.ToDateTime(DateTime.Now, cult);
                        // A complaint raised against a bulk invoice, which has an order number
                        // below 1000, gives back the replaced quantity on the matching bulk
                        // product line.
                        if (data.ProOrderNO<1000)
                        {
                            Tbl_BulkInvoiceMaster bulk = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && x.UserPk == data.userFk && x.OrderNo == data.ProOrderNO).FirstOrDefault();
                            Tbl_BulkProductMaster prod = db.Tbl_BulkProductMaster.Where(x => x.isaCative == true && x.prodFk == data.prodfk && x.bulkFk==bulk.BulkPk && x.userFk == data.userFk).FirstOrDefault();
                            // The damaged quantity has now been delivered, so it is taken off the
                            // outstanding replacement count. For example, ReplaceQntt 10 and
                            // damageQntt 3 leave 7.
                            prod.ReplaceQntt = prod.ReplaceQntt - data.damageQntt;
                            // remailQntt is set equal to the new ReplaceQntt, so both read 7 in
                            // the example above.
                            prod.remailQntt = prod.ReplaceQntt;
                            db.SaveChanges();           
                            
                        }
                        // For an ordinary order, the first matching product line whose return is
                        // still Pending is marked Delivered.
                        if (data.ProOrderNO >= 1000)
                        {
                            // The line is found by order number and product together.
                            var ord2= db.Tbl_Order.Where(x => x.OrderNo == data.ProOrderNO && x.ProductFk==data.prodfk && x.ReturnStatus=="Pending").FirstOrDefault();
                            ord2.ReturnStatus = "Delivered";
                            db.SaveChanges();
                        }
                        return Content("<script>alert('Order Completed...');window.location.href='/DeliveryMaster/TodayDelvery'</script>");
                    }
                    else
                    {
                        return Content("<script>alert('Something Error Please Try Again..');window.location.href='/DeliveryMaster/TodayDelvery'</script>");
                    }
                
                }
                else if(status=="Pending")
                {
                    // Pending keeps the complaint open and moves its DeliverDate to the given
                    // date, which changes the day list it appears in.
                    var data = compOrd.Where(x => x.IsAsctive == true &&x.Complain_Pk == orderNo).FirstOrDefault();
                    if (data!=null)
                    {
                        data.CloasingRemaark = remark;
                        data.Status = "Pending";
                        // deldate is parsed with the hi-IN culture, so its day/month order follows
                        // that culture rather than the server's default.
                        data.DeliverDate = Convert.ToDateTime(deldate, cult);
                        db.SaveChanges();
                        return Content("<script>alert('Order Updated..');window.location.href='/DeliveryMaster/TodayDelvery'</script>");
                    }
                    else
                    {
                        return Content("<script>alert('Something Error Please Try Again..');window.location.href='/DeliveryMaster/TodayDelvery'</script>");
                    }
                   
                
                }
                else if(status=="Cancelled")
                {
                    // Cancelled stores the status text exactly as received and sets no closing
                    // date.
                    var data = compOrd.Where(x => x.IsAsctive == true && x.Complain_Pk == orderNo).FirstOrDefault();
                    if(data!=null)
                    {
                        data.CloasingRemaark = remark;
                        data.Status = status;
                        db.SaveChanges();
                        return Content("<script>alert('Order Updated..');window.location.href='/DeliveryMaster/TodayDelvery'</script>");
                    }
                    else
                    {
                        return Content("<script>alert('Something Error Please Try Again..');window.location.href='/DeliveryMaster/TodayDelvery'</script>");
                    }
                    
                }
                else
                {
                    return Content("<script>alert('Something Error Please Try Again..');window.location.href='/DeliveryMaster/TodayDelvery'</script>");
                }
                
               
               
            }
            else
            {
                return Content("<script>alert('Something Error Please Try Again..');window.location.href='/DeliveryMaster/TodayDelvery'</script>");
            }
            
            
        }
        /// <summary>
        /// Updates a delivery chosen by order number. A number below 1000 is a bulk invoice; 1000
        /// or more covers every pending Tbl_Order line with that number. Statuses and image rules
        /// match UpdateComplainStatus.
        /// </summary>
        public ActionResult DeliverBulkOrder(int? orderNo, string remark, string deldate, string status, HttpPostedFileBase Image)
        {
            int pk = Convert.ToInt32(Session["dlpk"]);
            // A missing order number or the placeholder status both give the error alert.
            if (orderNo.HasValue && status!="Select Here**")
            {
                // Bulk invoice branch: a single Tbl_BulkInvoiceMaster row changes.
                if (orderNo<1000)
                {
                    // The DeliveryFk filter limits updates to invoices assigned to this delivery
                    // man.
                    var data = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && x.OrderNo == orderNo && x.DeliveryFk == pk).FirstOrDefault();
                    data.remarks = remark;
                    // Complete needs a proof image; the invoice is then marked Delivered with the
                    // current receive time.
                    if (status=="Complete")
                    {
                        var product = db.Tbl_BulkProductMaster.Where(x => x.isaCative == true && x.bulkFk == data.BulkPk).ToList();
                        // Without an acceptable image the method returns before it sets the
                        // status, but the remark set above has not been saved either.
                        if (Image != null && UploadType.IsImage(Image))
                        {
                            var guid = Guid.NewGuid();
                            var imgName = "Complete_Order_Image" + guid.ToString() + Path.GetExtension(Image.FileName);
                            var imgPath = Path.Combine(Server.MapPath("/CompleteImage/"), imgName);
                            var imagPath = "/CompleteImage/" + imgName;
                            Image.SaveAs(imgPath);
                            data.CompleteImage = imagPath.ToString();
                            db.SaveChanges();
                        }
                        else
                        {
                            return Content("<script>alert('Please Select  Complete Image ');window.location.href='/DeliveryMaster/TodayDelvery'</script>");
                        }
                        // recieveDate is the value Completed_Order sorts bulk invoices by.
                        data.Status = "Delivered";
                        data.recieveDate = Convert.ToDateTime(DateTime.Now, cult);
                        db.SaveChanges();
                        return Content("<script>alert('Order Completed...');window.location.href='/DeliveryMaster/TodayDelvery'</script>");
                    }
                    else if (status == "Pending")
                    {
                        // Reschedules the bulk invoice to deldate and keeps it Pending.
                        data.Status = status;
                        data.DeliverDate = Convert.ToDateTime(deldate, cult);
                        db.SaveChanges();
                        return Content("<script>alert('Order Updated...');window.location.href='/DeliveryMaster/TodayDelvery'</script>");
                    }
                    else if (status == "Cancelled")
                    {
                        // Cancelling also sets isTransferFromInventory to "Return To Inventory",
                        // which keeps the invoice out of the Completed_Order list.
                        data.Status = status;
                        data.isTransferFromInventory = "Return To Inventory";
                        db.SaveChanges();
                        return Content("<script>alert('Order Cancelled...');window.location.href='/DeliveryMaster/TodayDelvery'</script>");
                    }
                    else
                    {
                        return Content("<script>alert('Something Error');window.location.href='/DeliveryMaster/TodayDelvery'</script>");
                    }
                }
                else if(orderNo>=1000)
                {
                    // Loads every order line of this delivery man; the branches below pick the
                    // lines of orderNo that are still Pending.
                    List<Tbl_Order> data = db.Tbl_Order.Where(x => x.DeliveryFk == pk).ToList();
                    if (status == "Complete")
                    {

                        // A new Random is created on each request.
                        Random r = new Random();
                        // Next(10000, 99999) returns 10000 to 99998, because the upper bound is
                        // exclusive. One number is drawn per request, so every line of the order
                        // shares the same invoice text, for example the prefix followed by 48213.
                        int code = r.Next(10000, 99999);
                        string completeImagePath = "";
                        string inv = "DAS/22-23/" + code + "";
                        // ToList takes a snapshot, so changing OrderStatus inside the loop does
                        // not disturb the iteration. When no pending lines match, nothing changes
                        // but the success alert is still returned.
                        foreach (var x in data.Where(x=>x.OrderNo==orderNo && x.OrderStatus=="Pending").ToList())
                        {
                            if (Image != null && UploadType.IsImage(Image))
                            {
                                // Only the first line saves the uploaded file; later lines reuse
                                // its path, so one image covers the whole order.
                                if (completeImagePath == "")
                                {
                                    var guid = Guid.NewGuid();
                                    var imgName = "Complete_Order_Image" + guid.ToString() + Path.GetExtension(Image.FileName);
                                    var imgPath = Path.Combine(Server.MapPath("/CompleteImage/"), imgName);
                                    completeImagePath = "/CompleteImage/" + imgName;
                                    Image.SaveAs(imgPath);
                                    x.CompleteImage = completeImagePath.ToString();
                                    db.SaveChanges();
                                }
                                else
                                {
                                    // This change on a later line is written by the SaveChanges at
                                    // the end of the same loop pass.
                                    x.CompleteImage = completeImagePath.ToString();
                                }
                                
                            }
                            else
                            {
                                return Content("<script>alert('Please Select  Complete Image ');window.location.href='/DeliveryMaster/TodayDelvery'</script>");
                            }
                            x.OrdRemark = remark;
                            // Delivery also marks the line Paid and records the payment and
                            // completion times as the current server time.
                            x.OrderStatus = "Delivered";
                            x.PaymentStatus = "Paid";
                            x.PaymentDate = Convert.ToDateTime(DateTime.Now, cult);
                            x.CompleteOrderDate = Convert.ToDateTime(DateTime.Now, cult);
                            // TimeSpan's "hh" format gives the hour of the day from 00 to 23, so a
                            // completion at 15:40 stores 15.
                            x.TomorrowCompleteDateHours = Convert.ToInt32(DateTime.Now.TimeOfDay.ToString("hh"));
                            // Both branches assign the same invoice text.
                            if (inv == "")
                            {
                                x.Invoice = inv;
                                
                            }
                            else
                            {
                                x.Invoice = inv;
                            }
                            db.SaveChanges();
                        }
                        return Content("<script>alert('Order Complete Success !!!');window.location.href='/DeliveryMaster/TodayDelvery'</script>");
                    }
                    else if (status == "Pending")
                    {
                        // Moves every pending line of the order to the new delivery date.
                        foreach (var x in data.Where(x => x.OrderNo == orderNo && x.OrderStatus == "Pending").ToList())
                        {
                            // Parsed with the hi-IN culture, as in the other Pending branches.
                            x.DeliveryDate = Convert.ToDateTime(deldate, cult);
                            x.OrdRemark = remark;
                            x.OrdRemark = remark;
                            db.SaveChanges();
                        }
                        return Content("<script>alert('Order Update Success !!!');window.location.href='/DeliveryMaster/TodayDelvery'</script>");
                    }
                    else if (status == "Cancelled")
                    {
                        // Cancelling stores "Cancel", not the "Cancelled" text received, as the
                        // line's OrderStatus.
                        foreach (var x in data.Where(x => x.OrderNo == orderNo && x.OrderStatus == "Pending").ToList())
                        {
                            x.OrdRemark = remark;
                            x.OrderStatus = "Cancel";
                            db.SaveChanges();
                        }
                        return Content("<script>alert('Order Cancel Success !!!');window.location.href='/DeliveryMaster/TodayDelvery'</script>");
                    }
                    else
                    {
                        return Content("<script>alert('Something Error !!!');window.location.href='/DeliveryMaster/TodayDelvery'</script>");
                    }        
                }
                else
                {
                    return Content("<script>alert('Something Error !!!');window.location.href='/DeliveryMaster/TodayDelvery'</script>");
                }
            }
            else
            {
                return Content("<script>alert('Something Error !!!');window.location.href='/DeliveryMaster/TodayDelvery'</script>");
            }
        }

        /// <summary>
        /// Updates the Tbl_Order lines of any order number. It follows the same steps as the
        /// 1000-or-more branch of DeliverBulkOrder, except that no invoice number is assigned.
        /// </summary>
        public ActionResult DeliverCommonOrder(int? orderNo, string remark, string deldate, string status, HttpPostedFileBase Image)
        {
            int pk = Convert.ToInt32(Session["dlpk"]);
            if (orderNo.HasValue && status != "Select Here**")
            {
                
                // Only lines assigned to this delivery man are candidates for the update.
                List<Tbl_Order> data = db.Tbl_Order.Where(x => x.DeliveryFk == pk).ToList();
                if (status == "Complete")
                {

                    Random r = new Random();
                    int code = r.Next(10000, 99999);
                    string completeImagePath = "";
                    string inv = "DAS/22-23/" + code + "";
                    // The image check runs on each pending line, so a missing image returns on the
                    // first line before anything changes.
                    foreach (var x in data.Where(x => x.OrderNo == orderNo && x.OrderStatus == "Pending").ToList())
                    {
                        if (Image != null && UploadType.IsImage(Image))
                        {
                            if (completeImagePath == "")
                            {
                                var guid = Guid.NewGuid();
                                var imgName = "Complete_Order_Image" + guid.ToString() + Path.GetExtension(Image.FileName);
                                var imgPath = Path.Combine(Server.MapPath("/CompleteImage/"), imgName);
                                completeImagePath = "/CompleteImage/" + imgName;
                                Image.SaveAs(imgPath);
                                x.CompleteImage = completeImagePath.ToString();
                                db.SaveChanges();
                            }
                            else
                            {
                                x.CompleteImage = completeImagePath.ToString();
                            }

                        }
                        else
                        {
                            return Content("<script>alert('Please Select  Complete Image ');window.location.href='/DeliveryMaster/TodayDelvery'</script>");
                        }
                        x.OrdRemark = remark;
                        x.OrderStatus = "Delivered";
                        x.PaymentStatus = "Paid";
                        x.PaymentDate = Convert.ToDateTime(DateTime.Now, cult);
                        x.CompleteOrderDate = Convert.ToDateTime(DateTime.Now, cult);
                        x.TomorrowCompleteDateHours = Convert.ToInt32(DateTime.Now.TimeOfDay.ToString("hh"));
                        db.SaveChanges();
                    }
                    return Content("<script>alert('Order Complete Success !!!');window.location.href='/DeliveryMaster/TodayDelvery'</script>");
                }
                else if (status == "Pending")
                {
                    foreach (var x in data.Where(x => x.OrderNo == orderNo && x.OrderStatus == "Pending").ToList())
                    {
                        x.DeliveryDate = Convert.ToDateTime(deldate, cult);
                        x.OrdRemark = remark;
                        x.OrdRemark = remark;
                        db.SaveChanges();
                    }
                    return Content("<script>alert('Order Update Success !!!');window.location.href='/DeliveryMaster/TodayDelvery'</script>");
                }
                else if (status == "Cancelled")
                {
                    foreach (var x in data.Where(x => x.OrderNo == orderNo && x.OrderStatus == "Pending").ToList())
                    {
                        x.OrdRemark = remark;
                        x.OrderStatus = "Cancel";
                        db.SaveChanges();
                    }
                    return Content("<script>alert('Order Cancel Success !!!');window.location.href='/DeliveryMaster/TodayDelvery'</script>");
                }
                else
                {
                    return Content("<script>alert('Something Error !!!');window.location.href='/DeliveryMaster/TodayDelvery'</script>");
                }
            }

            else
            {
                return Content("<script>alert('Something Error !!!');window.location.href='/DeliveryMaster/TodayDelvery'</script>");
            }
        }
        /// <summary>
        /// Returns every view row of one order as JSON, limited to orders assigned to the logged-in
        /// delivery man; other order numbers give an empty array.
        /// </summary>
        public ActionResult ViewOrderDetail(int? order)
        {
            if (Session["dlName"] == null) return RedirectToAction("AdminLogin", "Home");
            int pk = Convert.ToInt32(Session["dlpk"]);
            var data = db.View_OrderList.Where(x => x.OrderNo == order && x.DeliveryFk == pk).ToList();
            // AllowGet is needed because MVC refuses to return JSON to GET requests by default.
            return Json(data, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Returns the active product lines of one bulk invoice as JSON.
        /// </summary>
        public ActionResult ViewBulkOrderDetail(int? bulk)
        {
            if (Session["dlName"] == null) return RedirectToAction("AdminLogin", "Home");
            int pk = Convert.ToInt32(Session["dlpk"]);
            // The Any subquery checks that the invoice belongs to this delivery man; if it does
            // not, the list comes back empty.
            var data = db.VWBulkProdMasters.Where(x => x.bulkFk == bulk && x.isaCative==true && db.Tbl_BulkInvoiceMaster.Any(b => b.BulkPk == bulk && b.DeliveryFk == pk)).ToList();

            return Json(data, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Sets a new password for the logged-in delivery man and forces a fresh login.
        /// </summary>
        public ActionResult ChangePassword(string nPasswd)
        {
            if (Session["dlName"] == null) return RedirectToAction("AdminLogin", "Home");
            int pk = Convert.ToInt32(Session["dlpk"]);
            // Changes delpass on the tracked active record; the SaveChanges call below writes it.
            db.Tbl_DeliveryManMaster.Where(x => x.DeliveryManPk == pk && x.IsActive == true).FirstOrDefault().delpass = nPasswd;
            db.SaveChanges();
            // Abandoning the session logs the user out, so the next page needs a login with the
            // new password.
            Session.Abandon();
            return Content("<script>alert('Your Password Changed');window.location.href='/Home/AdminLogin'</script>");

        }
    }
}
