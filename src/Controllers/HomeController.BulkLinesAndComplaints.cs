/*
 * Serves JSON endpoints for signed-in users to edit bulk product lines, raise complaints and close
 * them, plus three plain product pages. Each JSON action first checks that Session["Email"] is
 * set, then takes the user id from Session["UID"]. Every query is limited to that user's rows.
 * Raising a complaint copies order data into Tbl_Register_Complain_Master, numbers it one past the
 * current maximum and gives it a six-digit code from GenerateOtp. Close_Complain later closes the
 * complaint only when that same code is sent back.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Web;
using System.Web.Hosting;
using System.Web.Mvc;
using System.Net.Mail;
using CyveDex.Models;
using System.Data.Entity.Migrations;

namespace CyveDex.Controllers
{
    public partial class HomeController : Controller
    {
        /// <summary>
        /// Used as the format provider wherever DateTime.Now is passed through Convert.ToDateTime
        /// before it is stored.
        /// </summary>
        CultureInfo cult = new CultureInfo("hi-IN");
        /// <summary>
        /// One entity context per controller instance, so every SaveChanges inside an action goes
        /// through the same change tracker and sees that action's earlier inserts.
        /// </summary>
        MisaroEntities2 db = new MisaroEntities2();
  
        /// <summary>
        /// With no OrderNo, returns the user's active bulk line for the given product and bulk;
        /// with an OrderNo, returns the user's order-list row for that order and product. If
        /// nothing matches, the JSON body is null rather than a message.
        /// </summary>
        public JsonResult EditBulkProduct(int? blkPrd, int? bulkFk, int? userFk, int? OrderNo)
        {
            if (Session["Email"] != null)
            {
                int User_Id = int.Parse(Session["UID"].ToString());
                if (!OrderNo.HasValue)
                {
                    // The active filter runs in the query; the later Where runs in memory on the
                    // loaded list and adds the product, bulk and user match.
                    var data = db.VWBulkProdMasters.Where(x => x.isaCative == true).ToList().Where(x => x.isaCative == true && x.prodFk == blkPrd && x.bulkFk == bulkFk && x.userFk == User_Id).FirstOrDefault();
                    return Json(data,JsonRequestBehavior.AllowGet);
                }
                else if (OrderNo.HasValue)
                {
                    var data = db.View_OrderList.Where(x => x.OrderNo == OrderNo && x.ProductFk == blkPrd && x.UserFk == User_Id).FirstOrDefault() ;
                    return Json(data, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    string msg = "Error !!!";
                    return Json(msg, JsonRequestBehavior.AllowGet);
                }
            }
            else
            {
                string msg = "PLease Login First !!!";
                return Json(msg, JsonRequestBehavior.AllowGet);
            }
        }
        /// <summary>
        /// Overwrites the three quantities on the user's active bulk line and saves. When the
        /// replace quantity is non-zero, it then writes a return row and a pending complaint for
        /// that line.
        /// </summary>
        public JsonResult BulkProduct_Update(int? BukProd_Pk, int? remailQntt, int? ReplaceQntt,int? recieveQntt,string [] fault, string desc)
        {
            if (Session["Email"] != null)
            {
                int user = int.Parse(Session["UID"].ToString());
                // Matching on userFk too means a line id owned by another user is treated as not
                // found.
                var data = db.Tbl_BulkProductMaster.Where(x=> x.BukProd_Pk == BukProd_Pk &&x.isaCative == true && x.userFk == user).FirstOrDefault();
                if (data == null) return Json("Something Error !!!", JsonRequestBehavior.AllowGet);
                data.remailQntt = remailQntt;
                data.ReplaceQntt = ReplaceQntt;
                data.recieveQntt = recieveQntt;
                db.SaveChanges();
                // Null and zero both skip the complaint path, so a later edit that sets
                // ReplaceQntt to 0 records nothing new.
                if (data.ReplaceQntt != null)
                {
                    if(data.ReplaceQntt != 0 )
                    {
                          int ProductOtp = GenerateOtp();
                          // Read before any insert here; a maximum of 41 gives the new complaint
                          // number 42.
                          int maxComplainNo = Convert.ToInt32(db.Tbl_Register_Complain_Master.Max(x => x.complainNo));
                          // The bulk invoice decides who handles the return and complaint, and it
                          // supplies the order number for the complaint.
                          var bulk = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && x.UserPk == data.userFk && x.BulkPk == data.bulkFk).FirstOrDefault();

                          Tbl_ReturnBulkProductQuantity retur = new Tbl_ReturnBulkProductQuantity();
                          retur.userfk = data.userFk;
                          // A distributor on the invoice owns the return; otherwise the return is
                          // marked Admin and OrderMasterFk is left unset.
                          if(bulk.DistributorFk != null)
                          {
                              retur.OrderBY = "Distributor";
                              retur.OrderMasterFk = bulk.DistributorFk;
                          }
                          else
                          {
                              retur.OrderBY = "Admin";
                          }
                          retur.retquantities = data.ReplaceQntt;
                          retur.bulkProdFK = data.BukProd_Pk;
                          retur.bulkFk = data.bulkFk;
                          retur.productfk = data.prodFk;
                          retur.retrunDate = Convert.ToDateTime(DateTime.Now, cult);
                          db.Tbl_ReturnBulkProductQuantity.Add(retur);
                          // The return row is saved on its own before the complaint is built, so
                          // it stays stored even if building the complaint fails.
                          db.SaveChanges();

                          Tbl_Register_Complain_Master tbl = new Tbl_Register_Complain_Master();
                          tbl.userFk = retur.userfk;
                          tbl.ProOrderNO = bulk.OrderNo;
                          tbl.prodfk = retur.productfk;
                          tbl.OtpOfOrder = ProductOtp.ToString();
                          // This is the request parameter, which equals data.ReplaceQntt after the
                          // assignment above.
                          tbl.damageQntt = ReplaceQntt;

                           // When the maximum converts to 0, numbering starts at 1 instead of
                           // adding to it.
                           if(maxComplainNo != 0)
                          {
                               tbl.complainNo = maxComplainNo + 1;
                          }
                          else
                          {
                              tbl.complainNo = 1;
                          }
                          string faults = "";
                          // Each fault gets a leading space, so ["Crack","Leak"] becomes " Crack
                          // Leak".
                          foreach (string row in fault)
                          {
                              faults = faults + " " + row;
                          }
                          tbl.AllFaults = faults;
                          tbl.Description = desc;
                          // Assigns the complaint to the invoice's distributor, or to master id 1
                          // as Admin, the same way the return row was assigned.
                          if (bulk.DistributorFk != null)
                          {
                              tbl.MasterFk = bulk.DistributorFk;
                              tbl.MasterType = "Distributor";
                          }
                          else
                          {
                              tbl.MasterType = "Admin";
                              tbl.MasterFk = 1;
                          }
                          tbl.Status = "Pending";
                          tbl.ComplainDate = Convert.ToDateTime(DateTime.Now, cult);
                          tbl.IsAsctive = true;
                          db.Tbl_Register_Complain_Master.Add(tbl);
                          db.SaveChanges();
                       }
                 }
                string msg = "Record Update";
                return Json(msg, JsonRequestBehavior.AllowGet);
            }
            else
            {
                string msg = "PLease Login First !!!";
                return Json(msg, JsonRequestBehavior.AllowGet);
            }
        }
        /// <summary>
        /// Raises a complaint on a single order. It needs both orderPk and ReplaceQntt, and it
        /// refuses when a pending active complaint already exists for the same user, order and
        /// product.
        /// </summary>
        public JsonResult SaveCommonComplain(string [] fault, string desc, int? orderPk,int? ReplaceQntt, int? orderNo)
        {
            var users = Session["Email"];
            if (users != null)
            {
                if(orderPk.HasValue && ReplaceQntt.HasValue)
                {
                     string msg = "";
                    int user = int.Parse(Session["UID"].ToString());
                    // The order must match the number, the key and the session user, so a
                    // mismatched pair is rejected.
                    var order = db.Tbl_Order.Where(x => x.OrderNo == orderNo && x.OrderPk == orderPk && x.UserFk == user).FirstOrDefault();
                    if (order == null) return Json("Something Error !!!", JsonRequestBehavior.AllowGet);
                    int maxComplainNo = Convert.ToInt32(db.Tbl_Register_Complain_Master.Max(x => x.complainNo));
                    // Only a Pending active complaint blocks a new one; closed complaints on the
                    // same order do not.
                    var rowVefi = db.Tbl_Register_Complain_Master.Where(x => x.IsAsctive == true && x.userFk == order.UserFk && x.ProOrderNO == order.OrderNo && x.prodfk == order.ProductFk && x.Status == "Pending").FirstOrDefault();
                    if (rowVefi != null)
                    {
                        msg = "Complain On this order Already exist  !!!";
                        return Json(msg, JsonRequestBehavior.AllowGet);
                    }
                    int ProductOtp = GenerateOtp();
                    // The return record is stored inactive with status "Change". It is saved
                    // before the complaint, in its own SaveChanges.
                    Tbl_RetunProduct retu = new Tbl_RetunProduct();
                    retu.OrderFk = order.OrderNo;
                    retu.UserFk = order.UserFk;
                    retu.ProductFk = order.ProductFk;
                    retu.ReturnDate = Convert.ToDateTime(DateTime.Now, cult);
                    retu.ReturnStatus = "Change";
                    retu.IsAvtive = false;
                    db.Tbl_RetunProduct.Add(retu);
                    db.SaveChanges();
                    //register complain
                    Tbl_Register_Complain_Master tbl = new Tbl_Register_Complain_Master();
                    tbl.userFk = order.UserFk;
                    tbl.ProOrderNO = order.OrderNo;
                    tbl.prodfk = order.ProductFk;
                    tbl.OtpOfOrder = ProductOtp.ToString();
                    tbl.damageQntt = ReplaceQntt;
                    // Same numbering rule as for bulk lines: current maximum plus one, or 1 when
                    // the maximum converts to 0.
                    if (maxComplainNo != 0)
                    {
                        tbl.complainNo = maxComplainNo + 1;
                    }
                    else
                    {
                        tbl.complainNo = 1;
                    }
                    string faults = "";
                    foreach (string row in fault)
                    {
                        faults = faults + " " + row;
                    }
                    tbl.AllFaults = faults;
                    tbl.Description = desc;
                    // Single-order complaints always go to Admin with master id 1, whatever the
                    // order's source.
                    tbl.MasterType = "Admin";
                    tbl.MasterFk =1;
                    tbl.Status = "Pending";
                    tbl.ComplainDate = Convert.ToDateTime(DateTime.Now, cult);
                    tbl.IsAsctive = true;
                    db.Tbl_Register_Complain_Master.Add(tbl);
                    db.SaveChanges();
                    // Marks the order itself as pending return once the complaint is saved.
                    order.ReturnStatus = "Pending";
                    order.ReturnDate = Convert.ToDateTime(DateTime.Now, cult);
                    // Description and the space-led fault list are joined with nothing between
                    // them, so "Broken" and " Crack" give "Broken Crack".
                    order.ReturnAndChangeReasion = desc + faults;

                    db.SaveChanges();
                    msg = "Complain Register Success !!!";
                    return Json(msg, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    string msg = "Something Error !!!";
                    return Json(msg, JsonRequestBehavior.AllowGet);
                }
            }
            else
            {
                string msg = "PLease Login First !!!";
                return Json(msg, JsonRequestBehavior.AllowGet);
            }
        }
        public JsonResult ReturnBulkOrder(Tbl_ReturnBulkProductQuantity data)
        {
            var users = Session["Email"];
            if (users != null)
            {
                string msg = "Return Record Added";
                return Json(msg, JsonRequestBehavior.AllowGet);
            }
            else
            {
                string msg = "PLease Login First !!!";
                return Json(msg, JsonRequestBehavior.AllowGet);
            }
        }
        /// <summary>
        /// Marks the user's bulk invoice Complete only when none of its active lines is pending.
        /// </summary>
        public JsonResult CompleteBulkProduct(int? bulk)
        {
            var users = Session["Email"];
            if (users != null)
            {
                int user = int.Parse(Session["UID"].ToString());
                string msg = "";
                bool anyLinePending = false;
                foreach (var row in db.Tbl_BulkProductMaster.Where(x => x.isaCative == true && x.bulkFk == bulk && x.userFk ==user).ToList())
                {
                   
                    // A line is pending if anything is still remaining, or if the received count
                    // differs from the ordered count. For example, ordered 10 and received 8 is
                    // pending even when remaining is 0.
                    if(row.remailQntt > 0)
                    {
                        anyLinePending = true;
                    }
                    if(row.orderQntt != row.recieveQntt)
                    {
                        anyLinePending = true;
                    }

                }
                // With no active lines at all, the flag stays false and the code goes straight to
                // the invoice lookup.
                if (!anyLinePending)
                {
                    var cmp = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && x.BulkPk == bulk && x.UserPk == user).FirstOrDefault();
                    // A missing invoice returns the same message as an incomplete order.
                    if (cmp == null) return Json("This order is not completed yet !!!", JsonRequestBehavior.AllowGet);
                    cmp.Status = "Complete";
                    cmp.recieveDate = Convert.ToDateTime(DateTime.Now, cult);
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
        /// Sugar_Free_Extract, Steviol_Glycosides and Rebaudioside each render their own view with
        /// no model and need no session.
        /// </summary>
        public ActionResult Sugar_Free_Extract()
        {
            return View();
        }
        public ActionResult Steviol_Glycosides()
        {
            return View();
        }
        public ActionResult Rebaudioside()
        {
            return View();
        }
        /// <summary>
        /// Closes a complaint only when the key, the code given to the user when it was raised, and
        /// the session user all match an active complaint.
        /// </summary>
        public JsonResult Close_Complain(int? compk, string OTP)
        {
            var users = Session["Email"];
            if (users != null)
            {
                if (compk.HasValue)
                {
                    int user = int.Parse(Session["UID"].ToString());
                    // The code is compared as an exact string against the stored digits, so
                    // leading or trailing spaces in OTP cause a mismatch.
                    var data = db.Tbl_Register_Complain_Master.Where(x => x.IsAsctive == true && x.Complain_Pk == compk && x.OtpOfOrder == OTP && x.userFk == user).FirstOrDefault();
                    if(data != null)
                    {
                        data.Status = "Close";
                        data.ClosingDate = Convert.ToDateTime(DateTime.Now, cult);
                        db.SaveChanges();
                        string msg2 = "Request Success. Complain has been Closed ....";
                        return Json(msg2, JsonRequestBehavior.AllowGet);
                    }
                    else
                    {
                        string msg2 = "Something Error Please Try Again ....";
                        return Json(msg2, JsonRequestBehavior.AllowGet);
                    }
                   
                }
                else
                {
                    string msg2 = "Something Error Please Try Again ....";
                    return Json(msg2, JsonRequestBehavior.AllowGet);
                }
        }
            else
            {
                string msg = "PLease Login First !!!";
                return Json(msg, JsonRequestBehavior.AllowGet);
            }
        }
        /// <summary>
        /// Draws four random bytes from the cryptographic generator and reads them as an unsigned
        /// integer. Taking value % 899999 gives 0 to 899998, so the result is always a six-digit
        /// number from 100000 to 999998.
        /// </summary>
        private static int GenerateOtp()
        {
            using (var rng = new RNGCryptoServiceProvider())
            {
                byte[] bytes = new byte[4];
                rng.GetBytes(bytes);
                uint value = BitConverter.ToUInt32(bytes, 0);
                // For example, a value of 900000 leaves remainder 1 and gives 100001.
                return (int)(100000 + value % 899999);
            }
        }
    }
}
