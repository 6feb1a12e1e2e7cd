using System.Data.Entity;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using CyveDex.Models;

namespace CyveDex
{
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            // The schema comes from App_Data/Misaro.sql.
            Database.SetInitializer<MisaroEntities2>(null);
            RouteConfig.RegisterRoutes(RouteTable.Routes);
        }
    }
}
