/*
 * Gives tests a browser-like client for the running site, plus direct database access. Each Site
 * owns an HttpClient with its own cookie jar, so a session made by signing in stays with that one
 * instance; Staff signs in a named role and checks that it worked. Get, Post and PostFiles return
 * the body text and throw on an error status, while Alert and Follow read the script answers the
 * site sends back. Scalar opens a new connection for each setup read or write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using MySql.Data.MySqlClient;

// Order numbers are the highest so far plus one, so two checkouts at once would share a number: one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace CyveDex.Tests
{
    // One signed-in (or anonymous) browser on the running site: its own cookies, plain GETs and form posts.
    public class Site
    {
        public const string Base = "http://127.0.0.1:8080";
        /// <summary>
        /// Connection string used by Scalar for every database call.
        /// </summary>
        public const string Db = "server=127.0.0.1;port=3307;database=misaro;uid=misaro;pwd=misaro;SslMode=None;CommandInterceptors=MariaDb.EntityFramework.CollationInterceptor, MariaDb.EntityFramework";

        /// <summary>
        /// Maps a role name to its user id and password; the key itself is sent as the user field.
        /// </summary>
        public static readonly Dictionary<string, string[]> StaffLogins = new Dictionary<string, string[]>
        {
            { "Admin", new[] { "admin@misaro.local", "admin123" } },
            { "Finance Manager", new[] { "finance@misaro.local", "finance123" } },
            { "Inventory Manager", new[] { "inventory@misaro.local", "inventory123" } },
            { "CRM Manager", new[] { "crm@misaro.local", "crm123" } },
            { "Admin Head", new[] { "head@misaro.local", "head123" } },
        };

        public readonly HttpClient Client;

        public Site()
        {
            // A separate cookie container per instance keeps sessions apart; redirects are
            // followed, so bodies come from the final page.
            Client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = true }) { BaseAddress = new Uri(Base) };
        }

        /// <summary>
        /// Appends the first 8 hex digits of a new GUID, giving names such as Fault plus 8
        /// characters.
        /// </summary>
        public static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 8);

        public static Site Staff(string role)
        {
            var site = new Site();
            var login = StaffLogins[role];
            // A successful login answers with a script that sets window.location.href; anything
            // else throws, naming the role.
            Assert(site.Post("/Home/AdminLogin", ("UserId", login[0]), ("Password", login[1]), ("user", role)).Contains("window.location.href"), "login " + role);
            return site;
        }

        /// <summary>
        /// Unlike Staff, the login answer is not checked, so a failed sign-in returns an anonymous
        /// browser.
        /// </summary>
        public static Site StaffAs(string user, string email, string password)
        {
            var site = new Site();
            site.Post("/Home/AdminLogin", ("UserId", email), ("Password", password), ("user", user));
            return site;
        }

        public string Get(string path)
        {
            var response = Client.GetAsync(path).Result;
            var body = response.Content.ReadAsStringAsync().Result;
            // Error bodies are shortened, so the exception message stays readable.
            if (!response.IsSuccessStatusCode)
                throw new Exception($"GET {path}: {(int)response.StatusCode}\n{Shorten(body)}");
            return body;
        }

        public string Post(string path, params (string, string)[] fields)
        {
            // A null field value is sent as an empty string.
            var content = new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.Item1, f.Item2 ?? "")));
            return Send(path, content);
        }

        // Posts to action as a post form of page does (one that changes data), with the page's anti-forgery token.
        public string Submit(string page, string action) => Post(action, ("__RequestVerificationToken", Token(page)));

        /// <summary>
        /// The pattern expects the name, type and value attributes in that order; an empty string
        /// results when no token is found.
        /// </summary>
        public string Token(string page) => Regex.Match(Get(page), "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]*)\"").Groups[1].Value;

        // multipart form: fields plus files given as (field name, file name, bytes)
        public string PostFiles(string path, (string, string)[] fields, params (string, string, byte[])[] files)
        {
            // Text fields and files go in one multipart body; each file keeps its file name, which
            // the site can check.
            var content = new MultipartFormDataContent();
            foreach (var f in fields)
                content.Add(new StringContent(f.Item2 ?? ""), f.Item1);
            foreach (var f in files)
                content.Add(new ByteArrayContent(f.Item3), f.Item1, f.Item2);
            return Send(path, content);
        }

        private string Send(string path, HttpContent content)
        {
            var response = Client.PostAsync(path, content).Result;
            var body = response.Content.ReadAsStringAsync().Result;
            if (!response.IsSuccessStatusCode)
                throw new Exception($"POST {path}: {(int)response.StatusCode}\n{Shorten(body)}");
            return body;
        }

        // The text of the first alert('...') in a Content(...) answer.
        public static string Alert(string body)
        {
            // Only the first alert counts, and its text cannot contain an apostrophe; null when
            // the body has none.
            var m = Regex.Match(body, @"alert\('([^']*)'\)");
            return m.Success ? m.Groups[1].Value : null;
        }

        // Opens the page that a Content answer's window.location.href sends the browser to.
        public string Follow(string answer) => Get(Regex.Match(answer, @"window\.location\.href\s*=\s*'([^']*)'").Groups[1].Value);

        public static object Scalar(string sql, params (string, object)[] args)
        {
            using (var connection = new MySqlConnection(Db))
            {
                connection.Open();
                var command = new MySqlCommand(sql, connection);
                foreach (var a in args)
                    command.Parameters.AddWithValue(a.Item1, a.Item2);
                var value = command.ExecuteScalar();
                // SQL NULL comes back as null, so callers can test for it or convert it to an
                // empty string.
                return value is DBNull ? null : value;
            }
        }

        /// <summary>
        /// Fixed image bytes sent as the photo in complaint updates.
        /// </summary>
        public static byte[] Png() => Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");

        private static void Assert(bool ok, string what)
        {
            if (!ok) throw new Exception("failed: " + what);
        }

        /// <summary>
        /// Keeps at most 3000 characters of an error page.
        /// </summary>
        private static string Shorten(string s) => s.Length > 3000 ? s.Substring(0, 3000) : s;
    }
}
