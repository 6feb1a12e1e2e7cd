/*
 * Drives the admin catalogue pages and the visitor pages over HTTP, then checks what they answer
 * and what the database holds afterwards. Each test makes its own uniquely named categories,
 * products, banners and promo codes through CatalogueSteps, so it does not rely on rows from other
 * tests. The one-letter helpers wrap Get and multipart Post with the /Admin/ or /Home/ prefix and
 * reduce an answer to its alert text. Keys are looked up by name with MAX, so the newest row with
 * that name is the one used.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;
using static Xunit.Assert;
using static CyveDex.Tests.CatalogueSteps;

namespace CyveDex.Tests
{
    public class CatalogueTests
    {
        /// <summary>
        /// xUnit makes a new class instance for each test, so every test gets a freshly signed-in
        /// admin and its own anonymous visitor session.
        /// </summary>
        readonly Site admin = Site.Staff("Admin"), visitor = new Site();
        string A(string path) => admin.Get("/Admin/" + path);
        string V(string path) => visitor.Get("/Home/" + path);
        /// <summary>
        /// Loads an admin page by GET and compares its alert text exactly. The alert carries a
        /// command's result, such as "Banner Deleted!".
        /// </summary>
        void Says(string alert, string path) => Equal(alert, Site.Alert(A(path)));
        /// <summary>
        /// Hands Submit both the listing page and the action path, because deletes are posted from
        /// that page's form. A plain GET of DeleteProduct answers 404.
        /// </summary>
        void Posts(string alert, string page, string path) => Equal(alert, Site.Alert(admin.Submit("/Admin/" + page, "/Admin/" + path)));
        string Send(string path, params (string, string)[] f) => Site.Alert(admin.PostFiles("/Admin/" + path, f));
        /// <summary>
        /// Attaches a banner picture named after the title, so the stored image path contains the
        /// title and later checks can find it by name.
        /// </summary>
        string Add(string path, string title, params (string, string)[] f) => Site.Alert(admin.PostFiles("/Admin/" + path, f, ("BannerImage", title + ".png", Site.Png())));
        /// <summary>
        /// Table, key and column are pasted into the SQL, so they must be fixed literals. Only the
        /// value is a parameter. The key comes back as a string because it is sent as a form field.
        /// </summary>
        static string Pk(string table, string key, string column, string value) =>
            Site.Scalar($"SELECT MAX({key}) FROM {table} WHERE {column}=@v", ("@v", value)).ToString();
        /// <summary>
        /// These are filter query strings. Now matches rows created during the test. Past (January
        /// 2001) matches none of them, which shows the filter really narrows the list.
        /// </summary>
        static readonly string Now = $"Year={DateTime.Now.Year}&Month={DateTime.Now.Month}", Past = "Year=2001&Month=1";

        [Fact]
        public void DashboardShowsLowStockAndHubsLeadOn()
        {
            var cat = Category(admin).Pk;
            // Quantities 3 and 40 sit on either side of the dashboard's low-stock cut-off. The
            // first must be listed and the second must not.
            var (low, plenty) = (Product(admin, cat, 3), Product(admin, cat, 40));
            var dash = A("DashBoard");
            Contains(low.Name, dash);
            DoesNotContain(plenty.Name, dash);
            foreach (var (hub, link) in new[] { ("OrderManagment", "PendingOrderList"), ("Website", "ContactUs"), ("Product_Manage", "ProductCategory"), ("Offer_Manage", "GetAllPromoCode"), ("Banner_Manage", "GetAllBestDealBanner") })
            {
                var page = A(hub);
                Contains("/Admin/" + link, page);
                // Links are taken only after the end of the header, so navigation links are
                // skipped. A hub page with no </header> makes IndexOf return -1, and Substring
                // then throws.
                foreach (Match m in Regex.Matches(page.Substring(page.IndexOf("</header>")), "href=\"(/[^\"]+)\""))
                    Contains("<title>", admin.Get(m.Groups[1].Value)); // each link opens a page
            }
        }

        [Fact]
        public void NewOrdersAreCountedPerOrderUntilMarkedSeen()
        {
            var (p, q) = RetailSteps.TwoProducts(admin);
            var c = AccountSteps.Customer().Site;
            RetailSteps.Cart(c, p.Pk);
            RetailSteps.Cart(c, q.Pk);
            var first = RetailSteps.Checkout(c).OrderNo;
            RetailSteps.Cart(c, p.Pk);
            // The first order has two lines and the second has one. Counting DISTINCT OrderNo
            // makes the first count once, so per-order counting is what gets checked.
            var second = RetailSteps.Checkout(c).OrderNo; // two orders, the first of two lines
            // The badge counts unseen retail orders plus unseen active bulk invoices. Note that
            // the two tables spell the column differently (IsSeen and isSeen).
            Func<int> unseen = () => Convert.ToInt32(Site.Scalar("SELECT (SELECT COUNT(DISTINCT OrderNo) FROM Tbl_Order WHERE IsSeen=0) + (SELECT COUNT(*) FROM Tbl_BulkInvoiceMaster WHERE isSeen=0 AND IsActive=1)"));
            var before = unseen();
            // The badge number is read after the new-order marker. Counting before and after the
            // page load gives a range, so orders created in between cannot fail an exact check.
            InRange(int.Parse(Regex.Match(A("DashBoard"), "new-order\">(\\d+)").Groups[1].Value), before, unseen());
            // CloseRecentOrder answers the JSON string "close". IS NOT TRUE also counts NULL as
            // unseen, and the count comes back as a 64-bit integer, which is why it is compared
            // with 0L.
            Equal("\"close\"", A("CloseRecentOrder"));
            Equal(0L, Site.Scalar("SELECT COUNT(*) FROM Tbl_Order WHERE IsSeen IS NOT TRUE AND OrderNo IN (@a,@b)", ("@a", first), ("@b", second)));
        }

        [Fact]
        public void CategoriesAreAddedFilteredEditedAndDeleted()
        {
            var (a, b) = (Category(admin), Category(admin));
            // The list filter is a POST with btn=filter and the year and month in the query
            // string, not in the form fields.
            Contains(a.Name, admin.Post("/Admin/ProductCategory?" + Now, ("btn", "filter")));
            DoesNotContain(a.Name, admin.Post("/Admin/ProductCategory?" + Past, ("btn", "filter")));
            Contains(a.Name, A("EditProductCategory?CategoryId=" + a.Pk));
            Equal("Product Category Updated!", Send("EditProductCategory", ("CatePk", a.Pk.ToString()), ("CategoryName", a.Name + "x")));
            Contains("action=\"/Admin/DeleteCategory?CategoryId=" + b.Pk + "\"", A("ProductCategory"));
            Posts("Product Category Deleted!", "ProductCategory", "DeleteCategory?CategoryId=" + b.Pk);
            // A category that is renamed and another that is deleted must both show the same way
            // on the admin list and on the visitor's Master page.
            foreach (var page in new[] { A("ProductCategory"), V("Master") })
            {
                Contains(a.Name + "x", page);
                DoesNotContain(b.Name, page);
            }
            // Deleting the same category again fails, and id 0 gives a different message. Editing
            // with no CategoryName and creating with only the button must both be refused.
            Posts("Product Category Not Deleted!", "ProductCategory", "DeleteCategory?CategoryId=" + b.Pk);
            Posts("Item not found!", "ProductCategory", "DeleteCategory?CategoryId=0");
            Equal("Product Category Not Updated!", Send("EditProductCategory", ("CatePk", b.Pk.ToString())));
            Equal("Product Category Not Created!", Send("ProductCategory", ("btn", "submit")));
        }

        [Fact]
        public void ProductsAreAddedWithImagesEditedAndDeleted()
        {
            var cat = Category(admin);
            Contains(cat.Name, A("Product"));
            // p is given quantity 25. q uses the default and is the one deleted later.
            var (p, q) = (Product(admin, cat.Pk, 25), Product(admin, cat.Pk));
            Contains("/ProductImages/" + p.Name + ".png", A("GetAllProduct"));
            // The uploaded picture is served back byte for byte to an anonymous visitor under
            // /ProductImages/ with its uploaded name.
            Equal(Site.Png(), visitor.Client.GetByteArrayAsync("/ProductImages/" + p.Name + ".png").Result);
            Contains("/ProductImages/" + p.Name + "_1.png", A("GetAllMultipleProductImage?ProductId=" + p.Pk));
            Contains(q.Name, A("GetAllProduct?" + Now));
            DoesNotContain(q.Name, A("GetAllProduct?" + Past));
            Contains(p.Name, A("EditProduct?ProductId=" + p.Pk));
            Equal("Product Updated!", Site.Alert(Edit(admin, p.Pk, p.Name + "x", cat.Pk, price: 77)));
            Equal(System.Net.HttpStatusCode.NotFound, admin.Client.GetAsync("/Admin/DeleteProduct?ProductId=" + q.Pk).Result.StatusCode); // a link from elsewhere deletes nothing
            Contains("action=\"/Admin/DeleteProduct?ProductId=" + q.Pk + "\"", A("GetAllProduct"));
            Posts("Product Deleted!", "GetAllProduct", "DeleteProduct?ProductId=" + q.Pk);
            var list = A("GetAllProduct");
            // Checks the list's column order: name, then category, then price. It also shows the
            // edit saved the new name and price 77.
            Contains(p.Name + "x</td><td>" + cat.Name + "</td><td>77", list);
            DoesNotContain(q.Name, list);
            Posts("Product Not Deleted!", "GetAllProduct", "DeleteProduct?ProductId=" + q.Pk);
            Equal("Product Not Updated!", Send("EditProduct", ("ProductPk", q.Pk.ToString())));
            // A post with only a price and no image or name must not add a product.
            Equal("Product Not Added!", Send("Product", ("Price", "5")));
        }

        [Fact]
        public void FlaggedProductsAreListedShownAndRemoved()
        {
            var cat = Category(admin).Pk;
            var (p, other) = (Product(admin, cat), Product(admin, cat));
            // One edit ticks all three flags. Each flag is then cleared on its own by its own
            // delete action.
            Edit(admin, p.Pk, p.Name, cat, flags: new[] { "IsTopProduct", "IsHotProduct", "IsBestDealProduct" });
            Contains(p.Name, V("Index"));
            Contains(p.Name, V("BestDeals"));
            foreach (var (list, remove, what) in new[] { ("TopProducts", "DeleteTopProduct", "Top Product"), ("HotProducts", "DeleteHotProduct", "Hot Offer"), ("BestDealsProduct", "DeleteBestDealsProductProduct", "Best Deal Product") })
            {
                Contains(p.Name, A(list));
                DoesNotContain(other.Name, A(list));
                Says(what + " Deleted!", $"{remove}?ProductId={p.Pk}");
                // A second delete of the same flag reports "Not Deleted!", because the flag is
                // already cleared.
                Says(what + " Not Deleted!", $"{remove}?ProductId={p.Pk}");
                DoesNotContain(p.Name, A(list));
            }
            DoesNotContain(p.Name, V("Index"));
            DoesNotContain(p.Name, V("BestDeals"));
        }

        [Fact]
        public void HomeShowsTheTwoNewestActiveBanners()
        {
            var (a, b) = (Site.Unique("Ban"), Site.Unique("Ban"));
            foreach (var t in new[] { a, b })
                Equal("Banner Added Successfully!", Add("Banner", t, ("Title", t), ("BannerActive", "on")));
            Contains("/BannerImage/" + a + ".png", A("GetAllBanner"));
            Contains("/BannerImage/" + a + ".png", V("Index"));
            Contains(b, V("Index"));
            var (pa, pb) = (Pk("Tbl_Banner", "BannerPk", "Title", a), Pk("Tbl_Banner", "BannerPk", "Title", b));
            Contains(a, A("EditBanner?BannerId=" + pa));
            // The edit posts no BannerActive field, so the banner is saved inactive. Its new title
            // and its image name both contain a, so the Index check that follows fails if any
            // trace of it is still shown.
            Equal("Banner Updated Successfully!", Send("EditBanner", ("BannerPk", pa), ("Title", a + "x")));
            Contains(a + "x", A("GetAllBanner"));
            DoesNotContain(a, V("Index"));
            Says("Banner Deleted!", "DeleteBanner?BannerId=" + pa);
            Says("Banner Deleted!", "DeleteBanner?BannerId=" + pb);
            DoesNotContain(b, A("GetAllBanner"));
            // An edit of a deleted banner is refused, and the answer sends the browser back to the
            // banner list.
            var answer = admin.PostFiles("/Admin/EditBanner", new[] { ("BannerPk", pb) });
            Equal("Banner Not Updated!", Site.Alert(answer));
            Contains("'/Admin/GetAllBanner'", answer);
            Equal("Banner Not Added!", Send("Banner", ("Title", a)));
        }

        [Fact]
        public void DiscountBannersAreAddedShownEditedAndDeleted()
        {
            var a = Site.Unique("Dis");
            // Adding with no image is refused, even though a title is given.
            Equal("Discount Banner Not Added!", Send("DiscountBanner", ("Title", a)));
            Equal("Discount Banner Added Successfully!", Add("DiscountBanner", a, ("Title", a), ("Discount", "15"), ("BannerActive", "on")));
            var pk = Pk("Tbl_DiscountBanner", "DBannerPk", "Title", a);
            // The list is checked against the image name stored in the database, not the uploaded
            // file name.
            Contains((string)Site.Scalar("SELECT BannerImage FROM Tbl_DiscountBanner WHERE DBannerPk=" + pk), A("GetAllDiscountBanner"));
            // Index shows the title of the active discount banner with the lowest key. That may be
            // an older banner than a, so it is read from the database.
            Contains((string)Site.Scalar("SELECT Title FROM Tbl_DiscountBanner WHERE BannerActive=1 AND IsActive=1 ORDER BY DBannerPk LIMIT 1"), V("Index"));
            Contains(a, A("EditDiscountBanner?BannerId=" + pk));
            Equal("Discount Banner Updated Successfully!", Send("EditDiscountBanner", ("DBannerPk", pk), ("Title", a + "x"), ("Discount", "20")));
            Contains(a + "x", A("GetAllDiscountBanner"));
            DoesNotContain(a, V("Index"));
            Says("Discount Banner Deleted!", "DeleteDiscountBanner?BannerId=" + pk);
            DoesNotContain(a, A("GetAllDiscountBanner"));
        }

        [Fact]
        public void OnlyTheLatestActiveBestDealBannerIsShown()
        {
            var (a, b) = (Site.Unique("Deal"), Site.Unique("Deal"));
            foreach (var t in new[] { a, b })
                Equal("Best Deal Banner Added Successfully!", Add("BestDealBanner", t, ("Title", t), ("ActiveBanner", "on")));
            Contains("/BestDealBannerImage/" + a + ".png", A("GetAllBestDealBanner"));
            // With two active best-deal banners, only the later one b is shown on BestDeals.
            Contains("/BestDealBannerImage/" + b + ".png", V("BestDeals"));
            DoesNotContain(a, V("BestDeals"));
            var (pa, pb) = (Pk("Tbl_BestDealBanner", "BDBPk", "Title", a), Pk("Tbl_BestDealBanner", "BDBPk", "Title", b));
            // The live banner cannot be deleted while no other banner is active. Making a active
            // and editing it first is what later lets b be deleted.
            StartsWith("Please active other banner", Site.Alert(A("DeleteBestDealBanner?BannerId=" + pb)));
            Contains(a, A("EditBestDealBanner?BannerId=" + pa));
            Equal("Banner Updated Successfully!", Send("EditBestDealBanner", ("BDBPk", pa), ("Title", a + "x"), ("ActiveBanner", "on")));
            Contains(a + "x", V("BestDeals"));
            var c = Site.Unique("Deal"); // an inactive banner added and saved, and one without an image, leave the live one
            // c is added without ActiveBanner and saved again without it. A third try has
            // ActiveBanner but no image and is refused. The shown banner must stay a+"x" through
            // all of this.
            Equal("Best Deal Banner Added Successfully!", Add("BestDealBanner", c, ("Title", c)));
            Equal("Banner Updated Successfully!", Send("EditBestDealBanner", ("BDBPk", Pk("Tbl_BestDealBanner", "BDBPk", "Title", c)), ("Title", c)));
            Equal("Best Deal Banner Not Added!", Send("BestDealBanner", ("Title", c), ("ActiveBanner", "on")));
            Contains(a + "x", V("BestDeals"));
            Says("Banner Deleted!", "DeleteBestDealBanner?BannerId=" + pb);
            DoesNotContain(b, A("GetAllBestDealBanner"));
        }

        [Fact]
        public void PromoCodesAreStoredInCapitalsOnceAndDeleted()
        {
            var code = Site.Unique("promo");
            Equal("Promo code added", Send("PromoCode", ("PromoName", code), ("PromoPrice", "50")));
            // A second post with the same name is refused even with a different price. So is a
            // post with no name.
            Equal("Promo code not added", Send("PromoCode", ("PromoName", code), ("PromoPrice", "60")));
            Equal("Promo code not added", Send("PromoCode", ("PromoPrice", "60"))); // no name
            // The code is stored and listed in capitals, next to its price of 50.
            Contains(code.ToUpper() + "</td><td>50", A("GetAllPromoCode"));
            Says("Promo Code Deleted!", "DeletePromoCode?PromoId=" + Pk("Tbl_PromoCode", "PromoPk", "PromoName", code));
            DoesNotContain(code.ToUpper(), A("GetAllPromoCode"));
        }

        [Fact]
        public void CatalogueChangesNeedTheAdminAndUploadsArePictures()
        {
            var (cat, t, x) = (Category(admin), Site.Unique("Keep"), Site.Unique("Anon"));
            var p = Product(admin, cat.Pk);
            foreach (var b in new[] { "Banner", "DiscountBanner", "BestDealBanner" })
                Add(b, t, ("Title", t));
            var (c, n) = (cat.Pk.ToString(), p.Pk.ToString());
            // Each entry holds the page, the field that gets the unique name x, and one other
            // field with its value. Only the first eight entries take a picture.
            var posts = new[] { ("Product", "ProductName", "CateFk", c), ("EditProduct", "ProductName", "ProductPk", n),
                ("Banner", "Title", "Description", "d"), ("EditBanner", "Title", "BannerPk", Pk("Tbl_Banner", "BannerPk", "Title", t)),
                ("DiscountBanner", "Title", "Description", "d"), ("EditDiscountBanner", "Title", "DBannerPk", Pk("Tbl_DiscountBanner", "DBannerPk", "Title", t)),
                ("BestDealBanner", "Title", "Description", "d"), ("EditBestDealBanner", "Title", "BDBPk", Pk("Tbl_BestDealBanner", "BDBPk", "Title", t)),
                ("ProductCategory", "CategoryName", "btn", "submit"), ("EditProductCategory", "CategoryName", "CatePk", c), ("PromoCode", "PromoName", "PromoPrice", "5") };
            // Sends both file fields with the same one-byte body, so whichever field a page reads
            // gets it. The extension decides whether it passes as a picture.
            string Post(Site s, int i, string file) => s.PostFiles("/Admin/" + posts[i].Item1, new[] { (posts[i].Item2, x), (posts[i].Item3, posts[i].Item4) },
                ("ProductImage", x + file, new byte[] { 65 }), ("BannerImage", x + file, new byte[] { 65 }));
            for (var i = 0; i < posts.Length; i++)
                Contains("action=\"/Home/AdminLogin\"", Post(visitor, i, ".png"));
            var left = Site.Staff("Admin");
            var token = left.Token("/Admin/ProductCategory");
            left.Get("/Admin/Logout"); // the page stays open after signing out
            // A token taken before sign-out no longer lets a delete through.
            Contains("action=\"/Home/AdminLogin\"", left.Post("/Admin/DeleteCategory?CategoryId=" + c, ("__RequestVerificationToken", token)));
            // Only the first eight entries are tried. With a .txt upload the product and banner
            // adds and edits must be refused.
            for (var i = 0; i < 8; i++) // a text file is no picture
                Matches("Not (Added|Updated)!", Site.Alert(Post(admin, i, ".txt")));
            // Nothing anywhere may carry the name x. AND binds tighter than OR, so the category
            // term also counts category c if it was deactivated by the signed-out delete.
            Equal(0L, Site.Scalar("SELECT (SELECT COUNT(*) FROM Tbl_ProductCategory WHERE CategoryName=@x OR CatePk=@c AND IsActive=0) + (SELECT COUNT(*) FROM Tbl_Product WHERE ProductName=@x)"
                + " + (SELECT COUNT(*) FROM Tbl_Banner WHERE Title=@x) + (SELECT COUNT(*) FROM Tbl_DiscountBanner WHERE Title=@x) + (SELECT COUNT(*) FROM Tbl_BestDealBanner WHERE Title=@x)"
                + " + (SELECT COUNT(*) FROM Tbl_PromoCode WHERE PromoName=@x)", ("@x", x), ("@c", c)));
        }

        [Fact]
        public void VisitorSeesOnlyActiveProductsOfACategory()
        {
            var cat = Category(admin);
            var (p, gone, elsewhere) = (Product(admin, cat.Pk), Product(admin, cat.Pk), Product(admin, Category(admin).Pk));
            // Deletes gone through the list page's form, as the admin would.
            admin.Submit("/Admin/GetAllProduct", "/Admin/DeleteProduct?ProductId=" + gone.Pk);
            Contains("/Home/AllCategoryProducProductDetail?catePk=" + cat.Pk, V("Index"));
            var page = V("AllCategoryProducProductDetail?catePk=" + cat.Pk);
            Contains("/Home/ProductDetails?ProductId=" + p.Pk, page);
            DoesNotContain(gone.Name, page);
            DoesNotContain(elsewhere.Name, page);
            var details = V("ProductDetails?ProductId=" + p.Pk);
            Contains(cat.Name, details);
            Contains("/ProductImages/" + p.Name + "_1.png", details);
            // The details page of a deleted product must not show its name.
            DoesNotContain(gone.Name, V("ProductDetails?ProductId=" + gone.Pk));
            foreach (var other in new[] { "AboutUs", "Sugar_Free_Extract", "Steviol_Glycosides", "Rebaudioside" })
                Contains("</h3>", V(other));
        }

        [Fact]
        public void ContactMessageReachesTheAdmin()
        {
            var subject = Site.Unique("Hello");
            Contains("name=\"Message\"", V("ContactUs"));
            // The visitor's message must show up on the admin's ContactUs list, found by its
            // unique subject.
            StartsWith("Thanks for Contact Us", Site.Alert(visitor.Post("/Home/ContactUs", ("Name", "Ann"), ("Subject", subject), ("Message", "hi"))));
            Contains(subject, A("ContactUs"));
        }

        [Fact]
        public void BulkUserListIsForTheAdminOnly()
        {
            Contains("Bulk users", admin.Get("/BulkMaster/BulkUserList"));
            // A visitor asking for an admin-only page gets the staff login page instead.
            Contains("Staff login", visitor.Get("/BulkMaster/BulkUserList"));
            Contains("Staff login", visitor.Get("/Admin/GetAllProduct"));
        }
    }
}
