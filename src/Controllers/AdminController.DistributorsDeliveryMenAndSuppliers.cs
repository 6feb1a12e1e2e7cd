/*
 * Admin actions that create, edit, list and soft-delete distributors, delivery men and suppliers,
 * and that assign distributors and delivery men to orders. Every action first checks
 * Session["UserName"] and, when it is missing, sends the caller to the admin login page or returns
 * a "Login First" JSON string. Form posts answer with a small script that shows an alert and
 * reloads the matching admin page, while lookup and assignment actions return JSON for client
 * scripts. Records are not removed: deleting sets the active flag to false, and most queries
 * filter on that flag. All actions share one Entity Framework context and save each change at
 * once.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CyveDex.Models;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Web.Mvc;
using System.Data.Entity;
using System.Dynamic;
using System.Security.Claims;
using System.Globalization;
using System.Web.WebSockets;

namespace CyveDex.Controllers
{
    public partial class AdminController : Controller
    {
        /// <summary>
        /// Culture passed to Convert.ToDateTime when stamping creation dates; because the argument
        /// is already a DateTime, the conversion returns it unchanged and the culture has no effect
        /// on the stored value.
        /// </summary>
        CultureInfo cult = new CultureInfo("hi-IN");
        /// <summary>
        /// One context per controller instance, and MVC creates a controller per request, so
        /// tracked entities and pending changes live only for that request.
        /// </summary>
        MisaroEntities2 db = new MisaroEntities2();
        [HttpPost]
        public ActionResult Add_Distributor(string dist_pk, Tbl_Distributor ds, HttpPostedFileBase profile)
        {
            // Unauthenticated posts are redirected before any database or file work happens.
            if (Session["UserName"] == null) return RedirectToAction("AdminLogin", "Home");

            // A missing dist_pk means a new distributor; any value means an edit of that key.
            if (dist_pk == null)
            {

                // A new distributor is refused if any active distributor already has the same
                // email or the same contact number; a match on either field is enough.
                if (db.Tbl_Distributor.Where(x => x.IsActive == true && (x.emailOfDist == ds.emailOfDist ||
                x.contactNoofDist == ds.contactNoofDist)).ToList().Count > 0)
                {
                    return Content("<script>alert('Record Already Exist   ...');window.location.href='/Admin/Add_Distributor'</script>");
                }

                Tbl_Distributor dist = new Tbl_Distributor();
                if (profile != null)
                {
                    if (!UploadType.IsImage(profile)) return Content("<script>alert('Please choose an image for the profile picture ...');window.location.href='/Admin/Add_Distributor'</script>");
                    Guid guid = Guid.NewGuid();
                    // The GUID keeps names unique, so two uploads of "me.jpg" become
                    // Profile_Pic<guid>.jpg files that do not overwrite each other; the original
                    // extension is kept.
                    string file_name = "Profile_Pic" + guid.ToString() + Path.GetExtension(profile.FileName);
                    string File_Path = Path.Combine(Server.MapPath("/AllDocs/"), file_name);
                    // Only this site-relative path is stored on the record, not the physical disk
                    // path from MapPath.
                    string sub_path = "/AllDocs/" + file_name;
                    profile.SaveAs(File_Path);
                    dist.ProfileOfDist = sub_path.ToString();
                }
                dist.nameOfDist = ds.nameOfDist;
                dist.emailOfDist = ds.emailOfDist;        dist.contactNoofDist = ds.contactNoofDist;
                dist.AddressofDist = ds.AddressofDist;
                // The initial password is set to the contact number just copied from the form.
                dist.passwordOfDist = dist.contactNoofDist;
                dist.IsActive = true;
                dist.Cdate = Convert.ToDateTime(DateTime.Now, cult);
                // Add queues the insert and SaveChanges commits it along with the generated key.
                db.Tbl_Distributor.Add(dist);   db.SaveChanges();
                return Content("<script>alert('Record Added ...');window.location.href='/Admin/Add_Distributor'</script>");
            }
            else if (dist_pk != null)
            {
                // Convert.ToInt32 throws on a non-numeric string, so dist_pk must carry the key as
                // digits.
                int pk = Convert.ToInt32(dist_pk);
                // The edit path runs no duplicate email/phone check, so an update can reuse
                // another distributor's contact details.
                Tbl_Distributor dist = db.Tbl_Distributor.Where(x => x.IsActive == true && x.dist_pk == pk).FirstOrDefault();
                if (profile != null)
                {
                    if (!UploadType.IsImage(profile)) return Content("<script>alert('Please choose an image for the profile picture ...');window.location.href='/Admin/Add_Distributor'</script>");
                    Guid guid = Guid.NewGuid();
                    string file_name = "Profile_Pic" + guid.ToString() + Path.GetExtension(profile.FileName);
                    string File_Path = Path.Combine(Server.MapPath("/AllDocs/"), file_name);
                    string sub_path = "/AllDocs/" + file_name;
                    profile.SaveAs(File_Path);
                    dist.ProfileOfDist = sub_path.ToString();
                }
                dist.nameOfDist = ds.nameOfDist;
                dist.emailOfDist = ds.emailOfDist;         dist.contactNoofDist = ds.contactNoofDist;
                dist.AddressofDist = ds.AddressofDist;
                // Editing also resets the password to the (possibly new) contact number.
                dist.passwordOfDist = dist.contactNoofDist;
                dist.IsActive = true;
                // Cdate is overwritten on every update, so it holds the last save time rather than
                // the creation time.
                dist.Cdate = Convert.ToDateTime(DateTime.Now, cult);   db.SaveChanges();
                return Content("<script>alert('Record Updated ...');window.location.href='/Admin/Add_Distributor'</script>");
            }
            else
            {
                return Content("<script>alert('Something Error ...');window.location.href='/Admin/Add_Distributor'</script>");

            }
        }

        /// <summary>
        /// Soft-deletes one record: the parameters are checked in order dist_pk, dpk, sup, and only
        /// the first non-null one is acted on; each branch redirects to its own admin page.
        /// </summary>
        public ActionResult Delete(int? dist_pk, int? dpk,int? sup)
        {
            if (Session["UserName"] != null)
            {
                if (dist_pk != null)
                {
                    var d = db.Tbl_Distributor.Where(x => x.dist_pk == dist_pk && x.IsActive == true).FirstOrDefault();
                    // Setting IsActive false hides the row from every listing here that filters on
                    // the active flag.
                    d.IsActive = false;
                    db.SaveChanges();
                    return Content("<script>alert('Record Deleted ...');window.location.href='/Admin/Add_Distributor'</script>");
                }
                else if(dpk != null)
                {
                    var del = db.Tbl_DeliveryManMaster.Where(x => x.IsActive == true && x.DeliveryManPk == dpk).FirstOrDefault();
                    del.IsActive = false;
                    db.SaveChanges();
                    return Content("<script>alert('Record Deleted ...');window.location.href='/Admin/Add_Delivery_Man'</script>");
                }
                else if(sup != null)
                {
                    var s = db.SupplierMasters.Where(x => x.isactive == true && x.supplierpk == sup).FirstOrDefault();
                    s.isactive = false;
                    db.SaveChanges();
                    return Content("<script>alert('Supplier Deleted....');window.location.href='/Admin/AddSupplier'</script>");
                }
                else
                {
                    return Content("<script>alert('Something Error  !!!!');window.location.href='/Admin/Dashboard'</script>");

                }
            }
            else
            {
                return RedirectToAction("AdminLogin", "Home");
            }

        }

        /// <summary>
        /// Returns active distributors whose address contains the search text, serialized as JSON
        /// so a client can pick a distributor by area.
        /// </summary>
        public JsonResult Distributor(string search)
        {

            if (Session["UserName"] != null)
            {
                // Contains is translated by Entity Framework into a SQL LIKE match on the address
                // column.
                List<Tbl_Distributor> dis = db.Tbl_Distributor.Where(x => x.IsActive == true &&
                    (x.AddressofDist.Contains(search))).ToList();

                return Json(dis, JsonRequestBehavior.AllowGet);
            }
            else
            {
                string s = "Login First";
                return Json(s, JsonRequestBehavior.AllowGet);

            }
        }

        /// <summary>
        /// Links a bulk invoice to a distributor by key; only an active bulk invoice with no
        /// Invoice value yet can be matched.
        /// </summary>
        public JsonResult AssignDistributor(int? bulk, int? dist)
        {

            if (Session["UserName"] != null)
            {
                var m = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && x.Invoice == null && x.BulkPk == bulk).FirstOrDefault();
                m.DistributorFk = dist;
                // The status string marks the bulk order as handed to a distributor.
                m.Status = "Distributor";
                db.SaveChanges();
                string s = "Distributor Assign Success ....";
                return Json(s, JsonRequestBehavior.AllowGet);
            }
            else
            {
                string s = "Login First";
                return Json(s, JsonRequestBehavior.AllowGet);

            }
        }

        /// <summary>
        /// Loads all active delivery men into ViewBag.lst for the list; when dpk is given the same
        /// record is also placed in ViewBag.data to fill the edit form.
        /// </summary>
        public ActionResult Add_Delivery_Man(int? dpk)
        {

            if (Session["UserName"] != null)
            {
                List<Tbl_DeliveryManMaster> l = db.Tbl_DeliveryManMaster.Where(x => x.IsActive == true).ToList();
                ViewBag.lst = l;
                if (dpk != null)
                {
                    // Picks from the list already loaded, so no second query is made and an
                    // inactive key yields null.
                    Tbl_DeliveryManMaster t = l.Where(x => x.DeliveryManPk == dpk).FirstOrDefault();
                    ViewBag.data = t;
                }
                return View();
            }
            else
                return RedirectToAction("AdminLogin", "Home");
        }


        [HttpPost]
        public ActionResult Add_Delivery_Man(Tbl_DeliveryManMaster dm, HttpPostedFileBase profile)
        {
            if (Session["UserName"] == null) return RedirectToAction("AdminLogin", "Home");

            // A form without a DeliveryManPk value binds it as 0, which is treated as a new
            // record; any other value is an edit.
            if (dm.DeliveryManPk == 0)
            {

                // A new delivery man is refused if an active one already has the same phone or the
                // same email.
                if (db.Tbl_DeliveryManMaster.Where(x => x.IsActive == true && (x.DelPhone == dm.DelPhone ||
                x.delEmail == dm.delEmail)).ToList().Count > 0)
                {
                    return Content("<script>alert('Email Or Phone Number Already Exist ...');window.location.href='/Admin/Add_Delivery_Man'</script>");
                }

                Tbl_DeliveryManMaster deliveryMan = new Tbl_DeliveryManMaster();
                if (profile != null)
                {
                    if (!UploadType.IsImage(profile)) return Content("<script>alert('Please choose an image for the profile picture ...');window.location.href='/Admin/Add_Delivery_Man'</script>");
                    Guid guid = Guid.NewGuid();
                    string file_name = "Profile_Pic" + guid.ToString() + Path.GetExtension(profile.FileName);
                    string File_Path = Path.Combine(Server.MapPath("/AllDocs/"), file_name);
                    string sub_path = "/AllDocs/" + file_name;
                    profile.SaveAs(File_Path);
                    deliveryMan.DelProfile = sub_path.ToString();
                }
                deliveryMan.DeliveryManName = dm.DeliveryManName;
                deliveryMan.delEmail = dm.delEmail; deliveryMan.DelPhone = dm.DelPhone;
                deliveryMan.DelAddrs = dm.DelAddrs;
                // The initial password is the phone number.
                deliveryMan.delpass = deliveryMan.DelPhone;
                deliveryMan.cdate = Convert.ToDateTime(DateTime.Now, cult);
                deliveryMan.IsActive = true;


                db.Tbl_DeliveryManMaster.Add(deliveryMan); db.SaveChanges();
                return Content("<script>alert('Record Added ...');window.location.href='/Admin/Add_Delivery_Man'</script>");
            }
            else if (dm.DeliveryManPk != 0)
            {
                // On edit the password is left unchanged, unlike the distributor edit, and no
                // duplicate check is made.
                Tbl_DeliveryManMaster deliveryMan = db.Tbl_DeliveryManMaster.Where(x => x.IsActive == true && x.DeliveryManPk == dm.DeliveryManPk).FirstOrDefault();
                if (profile != null)
                {
                    if (!UploadType.IsImage(profile)) return Content("<script>alert('Please choose an image for the profile picture ...');window.location.href='/Admin/Add_Delivery_Man'</script>");
                    Guid guid = Guid.NewGuid();
                    string file_name = "Profile_Pic" + guid.ToString() + Path.GetExtension(profile.FileName);
                    string File_Path = Path.Combine(Server.MapPath("/AllDocs/"), file_name);
                    string sub_path = "/AllDocs/" + file_name;
                    profile.SaveAs(File_Path);
                    deliveryMan.DelProfile = sub_path.ToString();
                }
                deliveryMan.DeliveryManName = dm.DeliveryManName;
                deliveryMan.delEmail = dm.delEmail; deliveryMan.DelPhone = dm.DelPhone;
                deliveryMan.DelAddrs = dm.DelAddrs;
                deliveryMan.cdate = Convert.ToDateTime(DateTime.Now, cult);
                deliveryMan.IsActive = true;
                db.SaveChanges();
                return Content("<script>alert('Record Updated ...');window.location.href='/Admin/Add_Delivery_Man'</script>");
            }
            else
            {
                return Content("<script>alert('Something Wrong ...');window.location.href='/Admin/Add_Delivery_Man'</script>");

            }
        }

        /// <summary>
        /// Assigns a delivery man and delivery date to an order; the call is accepted only when
        /// delPk and Order are given and comPk is absent, otherwise a generic error string is
        /// returned.
        /// </summary>
        public JsonResult AddDeliveryMan(int? comPk, int? delPk, string delDate,int? Order)
        {
            if (Session["UserName"] == null) return Json("Login First", JsonRequestBehavior.AllowGet);
            if (delPk != null && comPk==null && Order!=null)
            {
                // The order number selects the table: 1000 and above are normal orders, below 1000
                // are bulk invoices; for example Order 1500 updates every Tbl_Order row numbered
                // 1500, while Order 42 updates the first active bulk invoice numbered 42.
                if (Order >= 1000)
                {
                    // An order number can span several Tbl_Order rows, one per line item, and each
                    // one gets the same delivery man and date.
                    foreach (var i in db.Tbl_Order.Where(x => x.OrderNo == Order).ToList())
                    {
                        i.DeliveryFk = delPk;
                        // delDate is parsed with the request thread's current culture, so the
                        // client must send it in a format that culture accepts.
                        i.DeliveryDate = Convert.ToDateTime(delDate);
                        // Saving inside the loop commits each row separately rather than as one
                        // batch.
                        db.SaveChanges();
                    }
                    string s = "Delivery Man Assigned Success ....";
                    return Json(s, JsonRequestBehavior.AllowGet);
                }
                else if (Order < 1000)
                {
                    var m = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && x.OrderNo == Order).FirstOrDefault();
                    m.DeliverDate = Convert.ToDateTime(delDate);
                    m.DeliveryFk = delPk;
                    db.SaveChanges();
                    string s = "Delivery Man Assigned Success ....";
                    return Json(s, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    string s = "Something Error Please Try Again ....";
                    return Json(s, JsonRequestBehavior.AllowGet);
                }

            }
            else
            {
                string s = "Something Error Please Try Again ....";
                return Json(s, JsonRequestBehavior.AllowGet);
            }
        }

        

        /// <summary>
        /// Lists active suppliers in ViewBag.req and, when EmpId holds a supplier key, puts that
        /// supplier in ViewBag.uData so the view can show an edit form.
        /// </summary>
        public ActionResult AddSupplier(int? EmpId)
        {
            if (Session["UserName"] != null)
            {
                List<SupplierMaster> sup = db.SupplierMasters.Where(x => x.isactive == true).ToList();
                ViewBag.req = sup;
                if (EmpId != null)
                {
                    var data = sup.Where(x => x.isactive == true && x.supplierpk == EmpId).FirstOrDefault();
                    ViewBag.uData = data;
                }
                return View();
            }
            else
            {
                // Unlike the other GET actions, this one answers with an alert script instead of a
                // redirect.
                return Content("<script>alert('Please Login...');window.location.href='/Home/AdminLogin'</script>");
            }

        }

        [HttpPost]
        public ActionResult AddSupplier(SupplierMaster sp, string supk)
        {
            // supk carries the key of the supplier being edited; it is null when adding.
            if (Session["UserName"] == null) return RedirectToAction("AdminLogin", "Home");
            int editPk;
            // When supk is null or not a number, TryParse leaves editPk at 0, so the check below
            // compares against every active supplier.
            int.TryParse(supk, out editPk);

            // Mobile numbers must be unique among active suppliers, but the supplier being edited
            // is excluded; for example, saving supplier 7 with its own unchanged mobile finds no
            // other match and passes.
            if (db.SupplierMasters.Where(x => x.isactive == true && x.suppliermobile == sp.suppliermobile && x.supplierpk != editPk).ToList().Count == 0)
            {
                if (supk == null)
                {
                    SupplierMaster supp = new SupplierMaster();
                    supp.suppliername = sp.suppliername;
                    supp.suppliermobile = sp.suppliermobile;
                    supp.supplieraddress = sp.supplieraddress;
                    supp.supplierremark = sp.supplierremark;
                    supp.isactive = true; supp.cdate = Convert.ToDateTime(DateTime.Now, cult);
                    db.SupplierMasters.Add(supp); db.SaveChanges();
                    return Content("<script>alert('Supplier Added...');window.location.href='/Admin/AddSupplier'</script>");
                }
                else if (supk != null)
                {
                    // Same key as editPk above; Convert.ToInt32 throws if supk is not numeric.
                    int pk = Convert.ToInt32(supk);
                    var supp = db.SupplierMasters.Where(x => x.isactive == true && x.supplierpk == pk).FirstOrDefault();
                    supp.suppliername = sp.suppliername;
                    supp.suppliermobile = sp.suppliermobile;
                    supp.supplieraddress = sp.supplieraddress;
                    supp.supplierremark = sp.supplierremark;
                    // isactive is forced true and cdate is reset on every edit, as in the other
                    // update paths.
                    supp.isactive = true; supp.cdate = Convert.ToDateTime(DateTime.Now, cult);
                    db.SaveChanges();
                    return Content("<script>alert('Supplier Updated...');window.location.href='/Admin/AddSupplier'</script>");

                }
            }
            else
            {
                return Content("<script>alert('Supplier Already Exist...');window.location.href='/Admin/AddSupplier'</script>");
            }

            return View();
        }

    }
}
