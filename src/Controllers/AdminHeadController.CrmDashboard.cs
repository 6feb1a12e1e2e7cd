/*
 * Builds the admin CRM pages for product complaints. Both actions run only when
 * Session["UserName5"] is set, and otherwise redirect to Home's AdminLogin. Each loads active rows
 * from VWProductComplainMasters, newest ComplainDate first, filters that list in memory and hands
 * the results to its view through ViewBag. The dashboard splits complaints by Status into counts
 * and lists, while the list action narrows them by an optional day, month and year.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using CyveDex.Models;

namespace CyveDex.Controllers
{
    public partial class AdminHeadController : Controller
    {
        public ActionResult CRMDashboard()
        {
            if (Session["UserName5"] != null)
            {
                var data = db.Tbl_DeliveryManMaster.Where(x => x.IsActive == true).ToList();
                ViewBag.del = data;

                var dt = DateTime.Now;

                // This list is loaded once and every later Where filters it in memory, so
                // repeating the IsAsctive test there changes nothing.
                var lst = db.VWProductComplainMasters.Where(x => x.IsAsctive == true).OrderByDescending(x => x.ComplainDate).ToList();
                ViewBag.lst = lst;

                var info = lst.Where(x => x.IsAsctive == true && x.Status == "Pending").ToList().Count();
                var info2 = lst.Where(x => x.IsAsctive == true && x.Status == "Close").ToList().Count();
                var user2 = lst.Where(x => x.IsAsctive == true).ToList().Count();

                // A pending complaint is overdue once its date plus two days is before now; one
                // logged Monday 09:00 counts from Wednesday 09:00.
                var user3 = lst.Where(x => x.IsAsctive == true && x.Status == "Pending" && x.ComplainDate.Value.AddDays(2) < DateTime.Now).ToList();
                ViewBag.user3 = user3;


                ViewBag.info = info;
                ViewBag.info2 = info2;
                ViewBag.user2 = user2;

                var pt = lst.Where(x => x.IsAsctive == true && x.Status == "Pending").ToList();
                var ct = lst.Where(x => x.IsAsctive == true && x.Status == "Close").ToList();




                ViewBag.pt = pt;
                ViewBag.ct = ct;


                // Only the day-of-month number is compared, so a pending complaint from the 5th of
                // any month is left out whenever today is the 5th.
                var plt2 = lst.Where(x => x.IsAsctive == true && x.Status == "Pending" && x.ComplainDate.Value.Day != DateTime.Now.Day).ToList();
                ViewBag.plt2 = plt2;


                var delv = lst.Where(x => x.IsAsctive == true && x.Status == "Delivered").ToList();
                ViewBag.delv = delv;



                return View();
            }
            else
            {

                return RedirectToAction("AdminLogin", "Home");
            }
        }

        public ActionResult All_Complain_List(int? day, int? month, int? year)
        {
            if (Session["UserName5"] != null)
            {
                int id = Convert.ToInt32(Session["AdminId"]);



                var dt = DateTime.Now;

                var lst = db.VWProductComplainMasters.Where(x => x.IsAsctive == true).OrderByDescending(x => x.ComplainDate).ToList();

                // Each block matches one input pattern: year, month and day all positive pick one
                // date; year and month with day null or 0 pick a month; year alone picks the whole
                // year.
                if (year > 0)
                {
                    if (month > 0)
                    {
                        if (day > 0)
                        {
                            var lv = lst.Where(x => x.ComplainDate.Value.Day == day && x.ComplainDate.Value.Month == month && x.ComplainDate.Value.Year == year).ToList();
                            ViewBag.lst = lv;
                        }
                    }
                }

                if (year > 0)
                {
                    if (month > 0)
                    {
                        if (day == null || day == 0)
                        {
                            var lv = lst.Where(x => x.ComplainDate.Value.Month == month && x.ComplainDate.Value.Year == year).ToList();
                            ViewBag.lst = lv;
                        }
                    }
                    if ((month ?? 0) == 0 && (day ?? 0) == 0)
                    {
                        ViewBag.lst = lst.Where(x => x.ComplainDate.Value.Year == year).ToList();
                    }
                }



                // An int? that is null never equals 0, so this block needs all three passed as 0,
                // and the next needs all three null. Mixed inputs such as year 0 with month null
                // match no block and leave ViewBag.lst unset.
                if (year == 0)
                {
                    if (month == 0)
                    {
                        if (day == 0)
                        {

                            ViewBag.lst = lst;
                        }
                    }
                }


                if (year == null && month == null && day == null)
                {
                    ViewBag.lst = lst;
                }



                return View();
            }
            else
            {

                return RedirectToAction("AdminLogin", "Home");
            }
        }
    }
}
