/*
 * Serves finance pages: a dashboard view and a purchase payment list for logged-in users.
 * Purchase_Payment reads active orders that have an amount from the controller's shared db
 * context. When a filter is posted, it narrows them by the received date's day, month and year,
 * then hands the list to its view through ViewBag.lst. Requests without a UserName2 session value
 * get a script that alerts and sends the browser to the login page.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using CyveDex.Models;

namespace CyveDex.Controllers
{
    public class FinanceController : Controller
    {
        MisaroEntities2 db = new MisaroEntities2();
        CultureInfo cult = new CultureInfo("hi-IN");
        // GET: Finance
        public ActionResult Fn_Dashboard()
        {
            return View();
        }
        public ActionResult Purchase_Payment(string filter, string month, string year, string date)
        {
            if (Session["UserName2"] != null)
            {
                // The dropdown placeholder text is rejected here because the Convert calls below
                // would throw on it.
                if (year == "-- Select Here --" || month == "-- Select Here --")
                {
                    return Content("<script>alert('Please Select Month And Year...');window.location.href='/Finance/Purchase_Payment'</script>");
                }

                // Convert.ToInt32 turns a null argument into 0, so an omitted month, year or date
                // means that part is not filtered; for example, year 2023 with no month reaches
                // the year-only branch.
                int mn = Convert.ToInt32(month);
                int yr = Convert.ToInt32(year);
                int dt = Convert.ToInt32(date);
                if (filter == null)
                {
                    // With no filter, every active order with an amount is listed, highest
                    // Oerder_pk first.
                    var lst = db.VWOrderProductMasters.Where(x => x.IsActive == true && x.Amount != null).OrderByDescending(x => x.Oerder_pk).ToList();
                    ViewBag.lst = lst;
                }
                if (filter != null)
                {
                    // The branches run from most to least specific, and the day is used only when
                    // month and year are also set. For example, date=5 with month 0 and year 2023
                    // takes the year-only branch and ignores the day.
                    if (dt != 0 && mn != 0 && yr != 0)
                    {
                        var lst = db.VWOrderProductMasters.Where(x => x.IsActive == true && x.Amount != null && x.Recieve_date.Value.Day == dt && x.Recieve_date.Value.Month == mn && x.Recieve_date.Value.Year == yr).OrderByDescending(x => x.Oerder_pk).ToList();
                        ViewBag.lst = lst;
                    }
                    else if (mn != 0 && yr != 0)
                    {
                        var lst = db.VWOrderProductMasters.Where(x => x.IsActive == true && x.Amount != null && x.Recieve_date.Value.Month == mn && x.Recieve_date.Value.Year == yr).OrderByDescending(x => x.Oerder_pk).ToList();
                        ViewBag.lst = lst;
                    }
                    else if (mn == 0 && yr != 0)
                    {
                        var lst = db.VWOrderProductMasters.Where(x => x.IsActive == true && x.Amount != null && x.Recieve_date.Value.Year == yr).OrderByDescending(x => x.Oerder_pk).ToList();
                        ViewBag.lst = lst;
                    }
                    else if (mn == 0 && yr == 0)
                    {
                        var lst = db.VWOrderProductMasters.Where(x => x.IsActive == true && x.Amount != null).OrderByDescending(x => x.Oerder_pk).ToList();
                        ViewBag.lst = lst;
                    }

                }
                return View();
            }
            else
            {
                return Content("<script>alert('Please Login...');window.location.href='/Home/Login'</script>");
            }
        }

    }
}
