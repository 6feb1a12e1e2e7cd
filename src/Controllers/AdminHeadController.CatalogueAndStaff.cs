/*
 * Admin pages for products, banners, promo codes, delivery staff, suppliers and finance totals.
 * Each action checks the "UserName5" session key and redirects to the admin login when it is
 * missing. Otherwise it loads rows through the controller's db context into ViewBag for its view.
 * Product and promo lists take optional year and month values that narrow results to one month of
 * CreatedDate.
 */
namespace CyveDex.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Web;
    using System.Web.Mvc;
    using CyveDex.Models;
    using Spire.Xls;
    using System.Data.Entity;

    public partial class AdminHeadController : Controller
    {
        public ActionResult ProductList(int? Year, int? Month)
        {
            if (Session["UserName5"] != null)
            {
                // Both values positive filters to that month. Both zero or both null shows every
                // active product. Mixed input such as Year 5 with Month null matches no branch, so
                // ViewBag.ProductList stays unset.
                if (Year > 0 && Month > 0)
                {
                    // The Where runs in the database, while the sort runs in memory after ToList
                    // and puts the highest ProductPk first.
                    ViewBag.ProductList = db.ProductLists.Where(x => x.IsActive == true && x.CreatedDate.Value.Year == Year && x.CreatedDate.Value.Month == Month).ToList().OrderByDescending(x => x.ProductPk);
                }

                if (Year == 0 && Month == 0)
                {

                    ViewBag.ProductList = db.ProductLists.Where(x => x.IsActive == true).ToList().OrderByDescending(x => x.ProductPk);
                }
                if (Year == null && Month == null)
                {
                    ViewBag.ProductList = db.ProductLists.Where(x => x.IsActive == true).ToList().OrderByDescending(x => x.ProductPk);
                }
                return View();
            }
            return RedirectToAction("AdminLogin", "Home");
        }


        public ActionResult BannerList()
        {
            if (Session["UserName5"] != null)
            {
                // Only active banners are loaded, with the highest BannerPk first.
                ViewBag.BannerLst = db.Tbl_Banner.Where(x=>x.IsActive==true).ToList().OrderByDescending(x => x.BannerPk);
                return View();
            }
            return RedirectToAction("AdminLogin", "Home");
        }


        public ActionResult PromoCode(int? Month,int? Year)
        {
            if (Session["UserName5"] != null)
            {
                // The query already keeps only active codes, ordered by PromoPk descending. This
                // list is the fallback view data when no branch below matches, such as Year 5 with
                // Month null.
                List<Tbl_PromoCode> data = db.Tbl_PromoCode.Where(x => x.IsActive == true).OrderByDescending(x => x.PromoPk).ToList();
                ViewBag.data = data;
                if (Year > 0 && Month > 0)
                {
                    // This filters the loaded list in memory, so the descending PromoPk order
                    // carries over.
                    List<Tbl_PromoCode> filter = data.Where(x=>x.IsActive==true && x.CreatedDate.Value.Year==Year && x.CreatedDate.Value.Month==Month).ToList();
                    ViewBag.data = filter;
                }

                if (Year == 0 && Month == 0)
                {
                    List<Tbl_PromoCode> filter = data.Where(x => x.IsActive == true).ToList();
                    ViewBag.data = filter;
                }
                if (Year == null && Month == null)
                {
                    ViewBag.data = data;
                }
                return View();
            }
            return RedirectToAction("AdminLogin", "Home");
        }

        public ActionResult DeliveryManList()
        {
            if (Session["UserName5"] != null)
            {
                // Only active delivery staff are listed, in query order.
                List<Tbl_DeliveryManMaster> lst = db.Tbl_DeliveryManMaster.Where(x=>x.IsActive==true).ToList();
                ViewBag.lst = lst;
                return View();
            }
            return RedirectToAction("AdminLogin", "Home");
        }

        public ActionResult SupplierList()
        {
            if(Session["UserName5"] !=null)
            {
                List<SupplierMaster> req = db.SupplierMasters.Where(x=>x.isactive==true).ToList();
                ViewBag.req = req;
                return View();
            }
            return RedirectToAction("AdminLogin", "Home");
        }

        public ActionResult FinanceDashboard()
        {
            if (Session["UserName5"] != null)
            {
                // A Sum over nullable doubles gives null when there are no rows.
                double? pur = db.VWOrderProductMasters.Where(x => x.IsActive == true).
                    Sum(x => x.Amount);
                ViewBag.pur = pur;
                double? totsales = db.Tbl_Order.Sum(x => x.ProductPrice * x.OrderQuantity);
                // Bulk invoices count only when they are active and have the status "Delivered" or
                // "Complete".
                double? totsales1 = db.Tbl_BulkInvoiceMaster.Where(x => x.IsActive == true && (x.Status=="Delivered" || x.Status=="Complete")).Sum(x => x.TotalPrice);
                double salesTax = 0;
                // Tax is 18% of the combined sales. For sales of 1000 and 500, tax is 270 and the
                // total is 1770. If either sum is null, the tax becomes 0 and ViewBag.totsales
                // becomes null.
                salesTax = Convert.ToDouble(salesTax + (((totsales + totsales1) * 18) / 100));
                ViewBag.totsales = salesTax + totsales + totsales1;
                return View();
            }
            return RedirectToAction("AdminLogin", "Home");
        }
    }
}
