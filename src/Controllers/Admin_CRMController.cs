/*
 * Runs the admin side of product complaints. Page actions load active complaints from
 * VWProductComplainMasters once, filter them in memory by Status ("Pending", "Delivered", "Close")
 * and put the results in ViewBag. JSON actions drive complaint entry in a fixed order: search a
 * customer, list that customer's order numbers, list the products of the chosen order, show one
 * product's details, then save. Order numbers below 1000 are looked up as bulk invoices, and
 * numbers of 1000 and above as regular orders. A saved complaint starts as Pending, can be given a
 * delivery man, and is closed by giving the six-digit OTP made when it was saved. Most actions
 * need Session["UserName4"], and Session["AdminId"] supplies the admin key stored as MasterFk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using CyveDex.Models;

namespace CyveDex.Controllers
{
    public class Admin_CRMController : Controller
    {
        /// <summary>
        /// Used only as the provider in Convert.ToDateTime(DateTime.Now, cult). The argument is
        /// already a DateTime, so the timestamp comes back unchanged and the culture has no effect
        /// on it.
        /// </summary>
        System.Globalization.CultureInfo cult = new System.Globalization.CultureInfo("hi-IN");
        /// <summary>
        /// One context per controller instance, and MVC builds a controller for each request, so
        /// tracked entities are not shared across requests.
        /// </summary>
        MisaroEntities2 db = new MisaroEntities2();
        // GET: Admin_CRM
        public ActionResult DashBoard()
        {
            // Any non-null value under "UserName4" counts as a logged-in admin; otherwise the user
            // is sent to Home/AdminLogin.
            if (Session["UserName4"] != null)
            {
                int adpk = Convert.ToInt32(Session["AdminId"]);
               var del = db.Tbl_DeliveryManMaster.Where(x => x.IsActive == true).ToList();
                ViewBag.del = del;
                DateTime now = System.DateTime.Now;
                // One query loads every active complaint, newest first; all counts and lists below
                // are LINQ-to-Objects filters over this in-memory list.
                var lst = db.VWProductComplainMasters.Where(x => x.IsAsctive == true).OrderByDescending(x => x.ComplainDate).ToList();
                ViewBag.lst = lst;
                int info = lst.Where(x => x.IsAsctive ==true && x.Status == "Pending").ToList().Count();
                int info2 = lst.Where(x => x.IsAsctive == true && x.Status == "Close").ToList().Count();
                int user2 = lst.Where(x => x.IsAsctive == true).ToList().Count();
                var pt = lst.Where(x => x.IsAsctive == true && x.Status == "Pending").ToList();
                var ct = lst.Where(x => x.IsAsctive == true && x.Status == "Close").ToList();
                // Overdue means still Pending two days after ComplainDate. For example, a
                // complaint logged at 10:00 on the 1st joins this list after 10:00 on the 3rd.
                var plt = lst.Where(x => x.IsAsctive == true && x.Status == "Pending" && x.ComplainDate.Value.AddDays(2) < System.DateTime.Now).ToList();
                // Only the day-of-month numbers are compared, not month or year. A pending
                // complaint from the 5th is included when today is the 6th and left out when today
                // is the 5th.
                var plt2 = lst.Where(x => x.IsAsctive == true && x.Status == "Pending" && x.ComplainDate.Value.Day != System.DateTime.Now.Day).ToList();
                // The view reads the overdue list under the key user3.
                ViewBag.user3 = plt;
                ViewBag.info = info;
                ViewBag.info2 = info2;
                ViewBag.user2 = user2;
                ViewBag.pt = pt;
                ViewBag.ct = ct;
                ViewBag.plt2 = plt2;
                // Delivered complaints are counted neither in info (Pending) nor in info2 (Close),
                // but they are part of user2, which counts all active complaints.
                var delv = lst.Where(x => x.IsAsctive == true && x.Status == "Delivered").ToList();
                ViewBag.delv = delv;
                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }

        /// <summary>
        /// Shows active products and only the faults this admin created, newest first.
        /// </summary>
        public ActionResult Add_Fualt()
        {
            if (Session["UserName4"] != null)
            {
                int adpk = Convert.ToInt32(Session["AdminId"]);
                var prd = db.Tbl_Product.Where(x => x.IsActive == true).ToList();
                ViewBag.prd = prd;

                // Faults are owned by the pair MasterFk plus MasterType "Admin", so faults stored
                // under another MasterType with the same key are not shown here.
                var lst = db.Tbl_Add_Fault.Where(x => x.IsActive == true && x.MasterFk == adpk && x.MasterType == "Admin").OrderByDescending(x => x.cdate).ToList();
                ViewBag.lst = lst;
                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }

        /// <summary>
        /// Only faultDes is taken from the posted object; the owner, date and active flag are set
        /// here. When the session has no AdminId, Convert.ToInt32 of null gives 0 and the fault is
        /// stored with MasterFk 0.
        /// </summary>
        public JsonResult SaveFault(Tbl_Add_Fault fl)
        {
            int adpk = Convert.ToInt32(Session["AdminId"]);
            Tbl_Add_Fault d = new Tbl_Add_Fault();
            d.faultDes = fl.faultDes;
            d.MasterFk = adpk;
            d.MasterType = "Admin";
            d.cdate = Convert.ToDateTime(DateTime.Now, cult);
            d.IsActive = true;
            db.Tbl_Add_Fault.Add(d);
            db.SaveChanges();
            string GetMeg = "Record Added ...";
            return Json(GetMeg, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Loads all active customers, newest first, and all active faults from every owner, for
        /// the complaint entry form.
        /// </summary>
        public ActionResult Register_Complain()
        {
            if (Session["UserName4"] != null)
            {
                int adpk = Convert.ToInt32(Session["AdminId"]);
                var user = db.Tbl_Registration.Where(x => x.IsActive == true).OrderByDescending(c => c.CreatedDate).ToList();
                ViewBag.user = user;
                var flt = db.Tbl_Add_Fault.Where(x => x.IsActive == true).ToList();
                ViewBag.flt = flt;
                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }

        /// <summary>
        /// The order string must be exactly "Bulk Order" or "Non-Bulk Order". Any other value, or a
        /// null userfk, returns a message string, so the caller must handle both a string and an
        /// array in the JSON.
        /// </summary>
        public JsonResult FinDRegisterComplains_OrderNO(int? userfk, string order)
        {
            if (Session["UserName4"] == null) return Json("Please Login first !!!", JsonRequestBehavior.AllowGet);
            if (userfk != null && order == "Bulk Order")
            {
                // Only bulk invoices with no DistributorFk are offered, which is the same filter
                // used by FindOrderNoAccordingUser.
                var ds = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && x.UserPk == userfk && x.DistributorFk == null).ToList();
                return Json(ds, JsonRequestBehavior.AllowGet);
            }
            else if (userfk != null && order == "Non-Bulk Order")
            {
                var ds = db.Tbl_Order.Where(x => x.UserFk == userfk && x.OrderStatus == "Complete").ToList();
                return Json(ds, JsonRequestBehavior.AllowGet);
            }
            else
            {
                string ds = "Record Not Found !!!";
                return Json(ds, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// The branch is chosen by the number's range, not by the order string. For example,
        /// orderNo 57 is looked up among bulk invoices and 1204 in View_OrderList.
        /// </summary>
        public JsonResult FinDRegisterComplains_Products(int? userfk, string order, int? orderNo)
        {
            if (Session["UserName4"] == null) return Json("Please Login first !!!", JsonRequestBehavior.AllowGet);
            if (userfk != null && orderNo != null && orderNo < 1000)
            {
                // This takes the customer's active, distributor-less invoice with this number,
                // then lists its product lines by BulkPk.
                var res = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && x.UserPk == userfk && x.DistributorFk == null && x.OrderNo == orderNo).FirstOrDefault();
                var ds = db.VWBulkProdMasters.Where(x => x.isaCative == true && x.userFk == userfk && x.bulkFk == res.BulkPk).ToList();
                return Json(ds, JsonRequestBehavior.AllowGet);
            }
            else if(userfk != null && orderNo != null && orderNo >= 1000)
            {
                var ds = db.View_OrderList.Where(x => x.UserFk == userfk && x.OrderStatus == "Complete" && x.OrderNo == orderNo).ToList();
                return Json(ds, JsonRequestBehavior.AllowGet);
            }
            else
            {
                string ds = "Record Not Found !!!";
                return Json(ds, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// Uses the same range split as FinDRegisterComplains_Products, narrowed to one product.
        /// When nothing matches, FirstOrDefault gives null and that null is serialized.
        /// </summary>
        public JsonResult FinDRegisterComplains_Product_Detail(int? userfk, string order, int? orderNo, int? prodFk)
        {
            if (Session["UserName4"] == null) return Json("Please Login first !!!", JsonRequestBehavior.AllowGet);
            if (userfk != null && orderNo != null && orderNo < 1000)
            {
                var res = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && x.UserPk == userfk && x.DistributorFk == null && x.OrderNo == orderNo).FirstOrDefault();
                var ds = db.VWBulkProdMasters.Where(x => x.isaCative == true && x.userFk == userfk && x.bulkFk == res.BulkPk && x.prodFk == prodFk).FirstOrDefault();
                return Json(ds, JsonRequestBehavior.AllowGet);
            }
            else if (userfk != null && orderNo != null && orderNo >= 1000)
            {
                // Unlike the product list, this lookup does not require OrderStatus "Complete".
                var ds = db.View_OrderList.Where(x => x.UserFk == userfk && x.OrderNo == orderNo && x.ProductFk == prodFk).FirstOrDefault();
                return Json(ds, JsonRequestBehavior.AllowGet);
            }
            else
            {
                string ds = "Record Not Found !!!";
                return Json(ds, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// prodFk only decides whether the lookup runs. The result depends on userFk and this
        /// admin's pending complaint.
        /// </summary>
        public JsonResult Get_Complain_Record(int? prodFk, int? userFk)
        {
            if (Session["UserName4"] == null) return Json("Please Login first !!!", JsonRequestBehavior.AllowGet);
            if (prodFk != null)
            {
                int adpk = Convert.ToInt32(Session["AdminId"]);
                // Takes the first pending complaint this admin holds for the customer; any others
                // are ignored.
                var pendingComplain = db.Tbl_Register_Complain_Master.Where(x => x.IsAsctive == true && x.MasterFk == adpk && x.MasterType == "Admin" && x.userFk == userFk && x.Status == "Pending").FirstOrDefault();
                // Returns that complaint's fault rows, newest first.
                var complainFaults = db.VwProductComFaults.Where(x => x.IsActive == true && x.Userfk == userFk && x.ComplainFk == pendingComplain.Complain_Pk).OrderByDescending(x => x.cdate).ToList();
                return Json(complainFaults, JsonRequestBehavior.AllowGet);
            }
            else
            {
                string ds = "Record Not Found !!!";
                return Json(ds, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// Saves the complaint first, then records the return against the order. Bulk orders get a
        /// new Tbl_ReturnBulkProductQuantity row, and regular orders get their line marked as a
        /// pending return.
        /// </summary>
        public JsonResult SaveComplain(int? userfk, int? orderNo, int? dQntt, int? prodFk, string[] fault, string desc, string ordertype)
        {
            string res = "";
            if(Session["UserName4"] != null)
            {
                int num;
                // The OTP comes from four random bytes read as an unsigned int. The value mod
                // 899999 falls in 0..899998, and adding 100000 gives 100000..999998, always six
                // digits. For example, 900000 gives 1 and then 100001.
                using (var rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
                {
                    byte[] buf = new byte[4];
                    rng.GetBytes(buf);
                    num = 100000 + (int)(BitConverter.ToUInt32(buf, 0) % 899999);
                }
                // Every complaint row is loaded so the highest complainNo can be found in memory.
                var umax = db.Tbl_Register_Complain_Master.ToList();
                int adpk = Convert.ToInt32(Session["AdminId"]);
                int maxid = Convert.ToInt32(umax.Max(x => x.complainNo));
                Tbl_Register_Complain_Master ds = new Tbl_Register_Complain_Master();
                ds.userFk = userfk;
                ds.ProOrderNO = orderNo;
                ds.prodfk = prodFk;
                ds.OtpOfOrder = num.ToString();
                ds.OrderType = ordertype;
                ds.damageQntt = dQntt;
                // The next number is the maximum plus one, so a maximum of 41 gives 42. When the
                // maximum converts to 0, numbering starts at 1.
                if (maxid != 0)
                {
                    ds.complainNo = maxid + 1;
                }
                else
                {
                    ds.complainNo = 1;
                }

                // Each selected fault is added with a space before it. For example,
                // ["Crack","Leak"] becomes " Crack Leak", with a leading space.
                string allfault = "";
                for(int i =0; i < fault.Length; i++)
                {
                    allfault = allfault + " " + fault[i];
                }

                ds.AllFaults = allfault;
                ds.Description = desc;
                ds.MasterFk = adpk;
                ds.MasterType = "Admin";
                ds.Status = "Pending";
                ds.ComplainDate = Convert.ToDateTime(DateTime.Now, cult);
                ds.IsAsctive = true;
                db.Tbl_Register_Complain_Master.Add(ds);
                // The complaint is committed on its own first, so it stays saved whatever the
                // return bookkeeping below does.
                db.SaveChanges();

                // The same split of below 1000 as bulk is used again here. A null orderNo makes
                // the lifted comparison false and falls to the regular-order branch.
                if(orderNo < 1000)
                {
                    // The invoice is found by order number alone, then the customer's product line
                    // within it.
                    var chk = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && x.OrderNo == orderNo).FirstOrDefault();
                    var bk = db.Tbl_BulkProductMaster.Where(x => x.isaCative == true && x.userFk == userfk && x.prodFk == prodFk && x.bulkFk == chk.BulkPk).FirstOrDefault();
                    Tbl_ReturnBulkProductQuantity ret = new Tbl_ReturnBulkProductQuantity();
                    ret.userfk = ds.userFk;
                    ret.OrderBY = "Admin";
                    ret.OrderMasterFk = adpk;
                    // The returned quantity is the damaged quantity entered on the complaint.
                    ret.retquantities = ds.damageQntt;
                    ret.bulkProdFK = bk.BukProd_Pk;
                    ret.bulkFk = bk.bulkFk;
                    ret.productfk = bk.prodFk;
                    ret.retrunDate = Convert.ToDateTime(DateTime.Now, cult);
                    db.Tbl_ReturnBulkProductQuantity.Add(ret);
                    db.SaveChanges();
                }
                else
                {
                    // Only the first line matching order, product and customer is updated; its
                    // ReturnStatus becomes "Pending".
                    var ord = db.Tbl_Order.Where(x => x.OrderNo == orderNo && x.ProductFk == prodFk && x.UserFk == userfk).FirstOrDefault();
                    ord.ReturnStatus = "Pending";
                    ord.ReturnDate = Convert.ToDateTime(DateTime.Now, cult);
                    db.SaveChanges();
                }

                res = "Record Added ...";
                return Json(res, JsonRequestBehavior.AllowGet);
            }
            else
            {
                res = "Please Login first !!!";
                return Json(res, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// All active customers are loaded before the session is checked, and filtering is done in
        /// memory.
        /// </summary>
        public JsonResult SearchUser(string search, int? pk)
        {
            var res = db.Tbl_Registration.Where(x => x.IsActive == true).ToList();
            if (Session["UserName4"] != null)
            {
                // Supply exactly one of search or pk. Both given, or neither, returns "Error".
                if (search != null && !pk.HasValue)
                {
                    // Name and uniqId are matched ignoring case, while PhoneNo and Email are
                    // matched case-sensitively as substrings.
                    List<Tbl_Registration> ds = res.Where(x => x.IsActive == true && (x.Name.ToUpper().Contains(search.ToUpper()) || x.uniqId.ToUpper().Contains(search.ToUpper()) || x.PhoneNo.Contains(search) || x.Email.Contains(search))).ToList();
                    return Json(ds, JsonRequestBehavior.AllowGet);
                }
                else if (search == null && pk.HasValue)
                {
                    Tbl_Registration ds = res.Where(x => x.IsActive == true && x.UID == pk).FirstOrDefault();
                    return Json(ds, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    string ds = "Error";
                    return Json(ds, JsonRequestBehavior.AllowGet);
                }
            }
            else
            {
                string ds = "Login First ...";
                return Json(ds, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// Builds a single list of FindOrderNo entries from the customer's regular orders and bulk
        /// invoices that are not Pending. Regular-order numbers come first, then bulk numbers.
        /// </summary>
        public JsonResult FindOrderNoAccordingUser(int? pk)
        {
            if (Session["UserName4"] == null) return Json("Please Login first !!!", JsonRequestBehavior.AllowGet);
            var list = new List<FindOrderNo>();
            // Each Tbl_Order row adds its own entry, so an order number shared by several rows
            // shows up more than once.
            var order = db.Tbl_Order.Where(x => x.UserFk == pk && x.OrderStatus != "Pending").ToList();
            if (order.Count != 0)
            {
                foreach (var item in order)
                {
                    list.Add(new FindOrderNo
                    {
                        OrderNo = Convert.ToInt32(item.OrderNo)
                    });
                }
            }
            // Only bulk invoices without a distributor are included, the same set that
            // FinDRegisterComplains_OrderNO offers.
            var border = db.Tbl_BulkInvoiceMaster.Where(x => x.DistributorFk == null && x.IsActive == true && x.UserPk == pk && x.Status != "Pending").ToList();
            if (border.Count != 0)
            {
                foreach (var item in border)
                {
                    list.Add(new FindOrderNo
                    {
                        OrderNo = Convert.ToInt32(item.OrderNo)
                    });
                }
            }

            return Json(list, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Lists every active complaint, newest first, whatever its status.
        /// </summary>
        public ActionResult All_Complain_List()
        {
            if (Session["UserName4"] != null)
            {
                int adpk = Convert.ToInt32(Session["AdminId"]);
                DateTime now = System.DateTime.Now;
                List<VWProductComplainMaster> lst = db.VWProductComplainMasters.Where(x => x.IsAsctive == true).OrderByDescending(x => x.ComplainDate).ToList();
                ViewBag.lst = lst;

                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }

        /// <summary>
        /// Pending complaints plus active delivery men, so the view can assign one through
        /// AddDeliveryMan.
        /// </summary>
        public ActionResult PendinComplaim_List()
        {
            if (Session["UserName4"] != null)
            {
                int adpk = Convert.ToInt32(Session["AdminId"]);
                var del = db.Tbl_DeliveryManMaster.Where(x => x.IsActive == true).ToList();
                ViewBag.del = del;
                DateTime now = System.DateTime.Now;
                var lst = db.VWProductComplainMasters.Where(x => x.IsAsctive == true).OrderByDescending(x => x.ComplainDate).ToList();
                ViewBag.lst = lst;
                List<VWProductComplainMaster> info = lst.Where(x => x.IsAsctive == true && x.Status == "Pending").ToList();
                ViewBag.info = info;
                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }

        /// <summary>
        /// Uses the same two-day rule as the dashboard's overdue list, exposed under the key data.
        /// </summary>
        public ActionResult Pendingmore48Hour()
        {
            if (Session["UserName4"] != null)
            {
                int adpk = Convert.ToInt32(Session["AdminId"]);
                DateTime now = System.DateTime.Now;
                var lst = db.VWProductComplainMasters.Where(x => x.IsAsctive == true).OrderByDescending(x => x.ComplainDate).ToList();
                ViewBag.lst = lst;
                List<VWProductComplainMaster> info = lst.Where(x => x.IsAsctive == true && x.Status == "Pending" && x.ComplainDate.Value.AddDays(2) < System.DateTime.Now).ToList();
                ViewBag.data = info;
                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }

        /// <summary>
        /// Delivered complaints, together with the list of active delivery men.
        /// </summary>
        public ActionResult DeliverComplaim_List()
        {
            if (Session["UserName4"] != null)
            {
                int adpk = Convert.ToInt32(Session["AdminId"]);
                var del = db.Tbl_DeliveryManMaster.Where(x => x.IsActive == true).ToList();
                ViewBag.del = del;
                DateTime now = System.DateTime.Now;
                List<VWProductComplainMaster> lst = db.VWProductComplainMasters.Where(x => x.IsAsctive == true).OrderByDescending(x => x.ComplainDate).ToList();
                ViewBag.lst = lst;
                List<VWProductComplainMaster> info = lst.Where(x => x.IsAsctive == true && x.Status == "Delivered").ToList();
                ViewBag.info = info;
                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }

        /// <summary>
        /// Complaints whose Status is "Close", which Close_Complain sets.
        /// </summary>
        public ActionResult ClosedComplainList()
        {
            if (Session["UserName4"] != null)
            {
                int adpk = Convert.ToInt32(Session["AdminId"]);
                DateTime now = System.DateTime.Now;
                List<VWProductComplainMaster> lst = db.VWProductComplainMasters.Where(x => x.IsAsctive == true).OrderByDescending(x => x.ComplainDate).ToList();
                ViewBag.lst = lst;
                List<VWProductComplainMaster> info2 = lst.Where(x => x.IsAsctive == true && x.Status == "Close").ToList();
                ViewBag.info2 = info2;
                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }
        }

        /// <summary>
        /// delPk must be paired with exactly one of comPk or Order. comPk assigns the man to a
        /// complaint, and Order assigns him to an order, split again at 1000 into regular and bulk.
        /// </summary>
        public JsonResult AddDeliveryMan(int? comPk, int? delPk, string delDate, int? Order)
        {
            if (Session["UserName4"] == null) return Json("Please Login first !!!", JsonRequestBehavior.AllowGet);
            if (delPk != null && comPk != null && Order == null)
            {
                var dt = db.Tbl_Register_Complain_Master.Where(x => x.IsAsctive == true && x.Complain_Pk == comPk).FirstOrDefault();
                dt.DeliverUserFk = delPk;
                // Here delDate is parsed as a string with the current thread culture, unlike the
                // other timestamps, which come from DateTime.Now.
                dt.DeliverDate = Convert.ToDateTime(delDate);
                db.SaveChanges();
                string data = "Delivery Man Assigned Success ....";
                return Json(data, JsonRequestBehavior.AllowGet);
            }
            else if (delPk != null && comPk == null && Order != null)
            {
                if (Order >= 1000)
                {
                    // Every Tbl_Order row with this number gets the same delivery man and date,
                    // and each row is saved in turn.
                    var det = db.Tbl_Order.Where(x => x.OrderNo == Order).ToList();
                    foreach (var itm in det)
                    {
                        itm.DeliveryFk = delPk;
                        itm.DeliveryDate = Convert.ToDateTime(delDate);
                        db.SaveChanges();
                    }
                    string datas = "Delivery Man Assigned Success ....";
                    return Json(datas, JsonRequestBehavior.AllowGet);
                }
               else if (Order < 1000)
                {
                    // Only the first active bulk invoice with this number is updated.
                    var ds = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && x.OrderNo == Order).FirstOrDefault();
                    ds.DeliverDate = Convert.ToDateTime(delDate);
                    ds.DeliveryFk = delPk;
                    db.SaveChanges();

                    string data = "Delivery Man Assigned Success ....";
                    return Json(data, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    string data = "Something Error Please Try Again ....";
                    return Json(data, JsonRequestBehavior.AllowGet);
                }
            }
            else
            {
                string data = "Something Error Please Try Again ....";
                return Json(data, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// Closing needs the complaint key and the OTP made in SaveComplain. A wrong OTP, an
        /// unknown key or an already deleted complaint all give the same error message.
        /// </summary>
        public JsonResult Close_Complain(int? compk, string OTP)
        {
            if (compk != null)
            {
                var ct = db.Tbl_Register_Complain_Master.Where(x => x.IsAsctive == true && x.Complain_Pk == compk && x.OtpOfOrder == OTP).FirstOrDefault();
                if(ct != null)
                {
                    // ClosingDate is recorded, and the complaint now appears in ClosedComplainList
                    // instead of the pending lists.
                    ct.Status = "Close";
                    ct.ClosingDate = Convert.ToDateTime(DateTime.Now, cult);
                    db.SaveChanges();
                    string data = "Request Success. Complain has been Closed ....";
                    return Json(data, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    string data = "Something Error Please Try Again ....";
                    return Json(data, JsonRequestBehavior.AllowGet);
                }
            }
            else
            {
                string data = "Something Error Please Try Again ....";
                return Json(data, JsonRequestBehavior.AllowGet);
            }
        }


        /// <summary>
        /// A soft delete that clears IsAsctive. Every list here filters on that flag, so the
        /// complaint vanishes from all of them, while the row and its complainNo still count
        /// towards the next number.
        /// </summary>
        public ActionResult DeleteComplain(int? pk)
        {
            if (Session["UserName4"] == null) return RedirectToAction("AdminLogin", "Home");
            if (pk != null)
            {
                var res = db.Tbl_Register_Complain_Master.Where(x => x.IsAsctive == true && x.Complain_Pk == pk).FirstOrDefault();
                res.IsAsctive = false;
                db.SaveChanges();
                // The action returns an inline script that shows an alert and then sends the
                // browser back to the pending list, rather than issuing an HTTP redirect.
                return Content("<script>alert('Complain Deleted!');window.location.href='/Admin_CRM/PendinComplaim_List'</script>");
            }
            else
            { return Content("<script>alert('Something Error !!!');window.location.href='/Admin_CRM/PendinComplaim_List'</script>"); }
        }

        /// <summary>
        /// Only IsForward is set; Status stays as it is, so a forwarded pending complaint still
        /// appears in the pending lists.
        /// </summary>
        public ActionResult ForwardDistributor(int? pk)
        {
            if (Session["UserName4"] == null) return RedirectToAction("AdminLogin", "Home");
            if (pk != null)
            {
                var ds = db.Tbl_Register_Complain_Master.Where(x => x.IsAsctive == true && x.Complain_Pk == pk).FirstOrDefault();
                ds.IsForward = true;
                db.SaveChanges();
                return Content("<script>alert('Complain Forwarded ...');window.location.href='/Admin_CRM/PendinComplaim_List'</script>");
            }
            else
            { return Content("<script>alert('Something Error !!!');window.location.href='/Admin_CRM/PendinComplaim_List'</script>"); }
        }

        /// <summary>
        /// Abandoning the session drops both UserName4 and AdminId. The script then shows an alert
        /// and sends the browser to the admin login page.
        /// </summary>
        public ActionResult Logout()
        {
            Session.Abandon();
            return Content("<script>alert('Logout Successfully!');window.location.href='/Home/AdminLogin'</script>");
        }
    }
}
