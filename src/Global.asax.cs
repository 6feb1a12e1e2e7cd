/*
 * Starts the web application: no database initializer runs for MisaroEntities2, routes are
 * registered, and the only view engine is a Razor engine that matches view paths to files on disk
 * whatever their letter case. It does this both when checking that a view exists and when building
 * it.
 */
using System;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Hosting;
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
            ViewEngines.Engines.Clear();
            ViewEngines.Engines.Add(new CaseInsensitiveViewEngine());
        }
    }

    // File names are case-sensitive under Mono: finds a view whatever the case in which the URL spells its controller and action.
    public class CaseInsensitiveViewEngine : RazorViewEngine
    {
        protected override bool FileExists(ControllerContext controllerContext, string virtualPath) => Resolve(virtualPath) != null;

        protected override IView CreateView(ControllerContext controllerContext, string viewPath, string masterPath) => base.CreateView(controllerContext, Resolve(viewPath), masterPath);

        protected override IView CreatePartialView(ControllerContext controllerContext, string partialPath) => base.CreatePartialView(controllerContext, Resolve(partialPath));

        private static string Resolve(string virtualPath)
        {
            var path = "~";
            // Needs a path that starts with "~/". Each segment is matched in the folder built so
            // far, taking the exact spelling first (n != part sorts false first) and otherwise any
            // case. So "~/Views/home/INDEX.cshtml" gives "~/Views/Home/Index.cshtml" if the files
            // are named that way on disk, and a missing folder or segment gives null.
            foreach (var part in virtualPath.Substring(2).Split('/'))
            {
                var folder = HostingEnvironment.MapPath(path);
                var name = Directory.Exists(folder) ? Directory.EnumerateFileSystemEntries(folder).Select(Path.GetFileName).OrderBy(n => n != part).FirstOrDefault(n => string.Equals(n, part, StringComparison.OrdinalIgnoreCase)) : null;
                if (name == null) return null;
                path += "/" + name;
            }
            return path;
        }
    }
}
