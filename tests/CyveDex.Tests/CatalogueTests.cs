using System;
using System.Text.RegularExpressions;
using Xunit;
using static CyveDex.Tests.CatalogueSteps;

namespace CyveDex.Tests
{
    public class CatalogueTests
    {
        readonly Site admin = Site.Staff("Admin"), visitor = new Site();
        void Says(string alert, string path) => Assert.Equal(alert, Site.Alert(admin.Get(path)));
        string Send(string path, params (string, string)[] f) => Site.Alert(admin.PostFiles(path, f));
        string Add(string path, string title, params (string, string)[] f) => Site.Alert(admin.PostFiles(path, f, ("BannerImage", title + ".png", Site.Png())));
        static string Pk(string table, string key, string column, string value) =>
            Site.Scalar($"SELECT MAX({key}) FROM {table} WHERE {column}=@v", ("@v", value)).ToString();
        static readonly string Now = $"Year={DateTime.Now.Year}&Month={DateTime.Now.Month}", Past = "Year=2001&Month=1";

        [Fact]
        public void A1_DashboardShowsLowStockAndHubsLeadOn()
        {
            var cat = Category(admin).Pk;
            var (low, plenty) = (Product(admin, cat, 3), Product(admin, cat, 40));
            var dash = admin.Get("/Admin/DashBoard");
            Assert.Contains(low.Name, dash);
            Assert.DoesNotContain(plenty.Name, dash);
            foreach (var (hub, link) in new[] { ("OrderManagment", "PendingOrderList"), ("Website", "ContactUs"), ("Product_Manage", "ProductCategory"), ("Offer_Manage", "GetAllPromoCode"), ("Banner_Manage", "GetAllBestDealBanner") })
                Assert.Contains("/Admin/" + link, admin.Get("/Admin/" + hub));
        }

        [Fact]
        public void A1_NewOrdersAreCountedPerOrderUntilMarkedSeen()
        {
            var (p, q) = RetailSteps.TwoProducts(admin);
            var c = AccountSteps.Customer().Site;
            RetailSteps.Cart(c, p.Pk);
            RetailSteps.Cart(c, q.Pk);
            var first = RetailSteps.Checkout(c).OrderNo;
            RetailSteps.Cart(c, p.Pk);
            var second = RetailSteps.Checkout(c).OrderNo; // two orders, the first of two lines
            Func<int> unseen = () => Convert.ToInt32(Site.Scalar("SELECT (SELECT COUNT(DISTINCT OrderNo) FROM Tbl_Order WHERE IsSeen=0) + (SELECT COUNT(*) FROM Tbl_BulkInvoiceMaster WHERE isSeen=0 AND IsActive=1)"));
            var before = unseen();
            Assert.InRange(int.Parse(Regex.Match(admin.Get("/Admin/DashBoard"), "new-order\">(\\d+)").Groups[1].Value), before, unseen());
            Assert.Equal("\"close\"", admin.Get("/Admin/CloseRecentOrder"));
            Assert.Equal(0L, Site.Scalar("SELECT COUNT(*) FROM Tbl_Order WHERE IsSeen IS NOT TRUE AND OrderNo IN (@a,@b)", ("@a", first), ("@b", second)));
        }

        [Fact]
        public void A2_CategoriesAreAddedFilteredEditedAndDeleted()
        {
            var (a, b) = (Category(admin), Category(admin));
            Assert.Contains(a.Name, admin.Post("/Admin/ProductCategory?" + Now, ("btn", "filter")));
            Assert.DoesNotContain(a.Name, admin.Post("/Admin/ProductCategory?" + Past, ("btn", "filter")));
            Assert.Contains(a.Name, admin.Get("/Admin/EditProductCategory?CategoryId=" + a.Pk));
            Assert.Equal("Product Category Updated!", Send("/Admin/EditProductCategory", ("CatePk", a.Pk.ToString()), ("CategoryName", a.Name + "x")));
            Says("Product Category Deleted!", "/Admin/DeleteCategory?CategoryId=" + b.Pk);
            foreach (var page in new[] { admin.Get("/Admin/ProductCategory"), visitor.Get("/Home/Master") })
            {
                Assert.Contains(a.Name + "x", page);
                Assert.DoesNotContain(b.Name, page);
            }
            Says("Product Category Not Deleted!", "/Admin/DeleteCategory?CategoryId=" + b.Pk);
            Says("Item not found!", "/Admin/DeleteCategory?CategoryId=0");
            Assert.Equal("Product Category Not Updated!", Send("/Admin/EditProductCategory", ("CatePk", b.Pk.ToString())));
            Assert.Equal("Product Category Not Created!", Send("/Admin/ProductCategory", ("btn", "submit")));
        }

        [Fact]
        public void A3_ProductsAreAddedWithImagesEditedAndDeleted()
        {
            var cat = Category(admin);
            Assert.Contains(cat.Name, admin.Get("/Admin/Product"));
            var (p, q) = (Product(admin, cat.Pk, 25), Product(admin, cat.Pk));
            Assert.Contains("/ProductImages/" + p.Name + ".png", admin.Get("/Admin/GetAllProduct"));
            Assert.Equal(Site.Png(), visitor.Client.GetByteArrayAsync("/ProductImages/" + p.Name + ".png").Result);
            Assert.Contains("/ProductImages/" + p.Name + "_1.png", admin.Get("/Admin/GetAllMultipleProductImage?ProductId=" + p.Pk));
            Assert.Equal(25, Site.Scalar("SELECT availQntt FROM Tbl_AvailableProdQntt WHERE productFk=@p AND orderBy='Admin'", ("@p", p.Pk)));
            Assert.Contains(q.Name, admin.Get("/Admin/GetAllProduct?" + Now));
            Assert.DoesNotContain(q.Name, admin.Get("/Admin/GetAllProduct?" + Past));
            Assert.Contains(p.Name, admin.Get("/Admin/EditProduct?ProductId=" + p.Pk));
            Assert.Equal("Product Updated!", Site.Alert(Edit(admin, p.Pk, p.Name + "x", cat.Pk, price: 77)));
            Says("Product Deleted!", "/Admin/DeleteProduct?ProductId=" + q.Pk);
            var list = admin.Get("/Admin/GetAllProduct");
            Assert.Contains(p.Name + "x</td><td>" + cat.Name + "</td><td>77", list);
            Assert.DoesNotContain(q.Name, list);
            Says("Product Not Deleted!", "/Admin/DeleteProduct?ProductId=" + q.Pk);
            Assert.Equal("Product Not Updated!", Send("/Admin/EditProduct", ("ProductPk", q.Pk.ToString())));
            Assert.Equal("Product Not Added!", Send("/Admin/Product", ("Price", "5")));
        }

        [Fact]
        public void A4_FlaggedProductsAreListedShownAndRemoved()
        {
            var cat = Category(admin).Pk;
            var (p, other) = (Product(admin, cat), Product(admin, cat));
            Edit(admin, p.Pk, p.Name, cat, flags: new[] { "IsTopProduct", "IsHotProduct", "IsBestDealProduct" });
            Assert.Contains(p.Name, visitor.Get("/Home/Index"));
            Assert.Contains(p.Name, visitor.Get("/Home/BestDeals"));
            foreach (var (list, remove, what) in new[] { ("TopProducts", "DeleteTopProduct", "Top Product"), ("HotProducts", "DeleteHotProduct", "Hot Offer"), ("BestDealsProduct", "DeleteBestDealsProductProduct", "Best Deal Product") })
            {
                Assert.Contains(p.Name, admin.Get("/Admin/" + list));
                Assert.DoesNotContain(other.Name, admin.Get("/Admin/" + list));
                Says(what + " Deleted!", $"/Admin/{remove}?ProductId={p.Pk}");
                Says(what + " Not Deleted!", $"/Admin/{remove}?ProductId={p.Pk}");
                Assert.DoesNotContain(p.Name, admin.Get("/Admin/" + list));
            }
            Assert.DoesNotContain(p.Name, visitor.Get("/Home/Index"));
            Assert.DoesNotContain(p.Name, visitor.Get("/Home/BestDeals"));
        }

        [Fact]
        public void A5_HomeShowsTheTwoNewestActiveBanners()
        {
            var (a, b) = (Site.Unique("Ban"), Site.Unique("Ban"));
            foreach (var t in new[] { a, b })
                Assert.Equal("Banner Added Successfully!", Add("/Admin/Banner", t, ("Title", t), ("BannerActive", "on")));
            Assert.Contains("/BannerImage/" + a + ".png", admin.Get("/Admin/GetAllBanner"));
            Assert.Contains("/BannerImage/" + a + ".png", visitor.Get("/Home/Index"));
            Assert.Contains(b, visitor.Get("/Home/Index"));
            var (pa, pb) = (Pk("Tbl_Banner", "BannerPk", "Title", a), Pk("Tbl_Banner", "BannerPk", "Title", b));
            Assert.Contains(a, admin.Get("/Admin/EditBanner?BannerId=" + pa));
            Assert.Equal("Banner Updated Successfully!", Send("/Admin/EditBanner", ("BannerPk", pa), ("Title", a + "x")));
            Assert.Contains(a + "x", admin.Get("/Admin/GetAllBanner"));
            Assert.DoesNotContain(a, visitor.Get("/Home/Index"));
            Says("Banner Deleted!", "/Admin/DeleteBanner?BannerId=" + pa);
            Says("Banner Deleted!", "/Admin/DeleteBanner?BannerId=" + pb);
            Assert.DoesNotContain(b, admin.Get("/Admin/GetAllBanner"));
            var answer = admin.PostFiles("/Admin/EditBanner", new[] { ("BannerPk", pb) });
            Assert.Equal("Banner Not Updated!", Site.Alert(answer));
            Assert.Contains("'/Admin/GetAllBanner'", answer);
            Assert.Equal("Banner Not Added!", Send("/Admin/Banner", ("Title", a)));
        }

        [Fact]
        public void A6_DiscountBannersAreAddedShownEditedAndDeleted()
        {
            var a = Site.Unique("Dis");
            Assert.Equal("Discount Banner Not Added!", Send("/Admin/DiscountBanner", ("Title", a)));
            Assert.Equal("Discount Banner Added Successfully!", Add("/Admin/DiscountBanner", a, ("Title", a), ("Discount", "15"), ("BannerActive", "on")));
            var pk = Pk("Tbl_DiscountBanner", "DBannerPk", "Title", a);
            Assert.Contains((string)Site.Scalar("SELECT BannerImage FROM Tbl_DiscountBanner WHERE DBannerPk=" + pk), admin.Get("/Admin/GetAllDiscountBanner"));
            // the home page shows the first active discount banner
            Assert.Contains((string)Site.Scalar("SELECT Title FROM Tbl_DiscountBanner WHERE BannerActive=1 AND IsActive=1 ORDER BY DBannerPk LIMIT 1"), visitor.Get("/Home/Index"));
            Assert.Contains(a, admin.Get("/Admin/EditDiscountBanner?BannerId=" + pk));
            Assert.Equal("Discount Banner Updated Successfully!", Send("/Admin/EditDiscountBanner", ("DBannerPk", pk), ("Title", a + "x"), ("Discount", "20")));
            Assert.Contains(a + "x", admin.Get("/Admin/GetAllDiscountBanner"));
            Assert.DoesNotContain(a, visitor.Get("/Home/Index"));
            Says("Discount Banner Deleted!", "/Admin/DeleteDiscountBanner?BannerId=" + pk);
            Assert.DoesNotContain(a, admin.Get("/Admin/GetAllDiscountBanner"));
        }

        [Fact]
        public void A7_OnlyTheLatestActiveBestDealBannerIsShown()
        {
            var (a, b) = (Site.Unique("Deal"), Site.Unique("Deal"));
            foreach (var t in new[] { a, b })
                Assert.Equal("Best Deal Banner Added Successfully!", Add("/Admin/BestDealBanner", t, ("Title", t), ("ActiveBanner", "on")));
            Assert.Contains("/BestDealBannerImage/" + a + ".png", admin.Get("/Admin/GetAllBestDealBanner"));
            Assert.Contains("/BestDealBannerImage/" + b + ".png", visitor.Get("/Home/BestDeals"));
            Assert.DoesNotContain(a, visitor.Get("/Home/BestDeals"));
            var (pa, pb) = (Pk("Tbl_BestDealBanner", "BDBPk", "Title", a), Pk("Tbl_BestDealBanner", "BDBPk", "Title", b));
            Assert.StartsWith("Please active other banner", Site.Alert(admin.Get("/Admin/DeleteBestDealBanner?BannerId=" + pb)));
            Assert.Contains(a, admin.Get("/Admin/EditBestDealBanner?BannerId=" + pa));
            Assert.Equal("Banner Updated Successfully!", Send("/Admin/EditBestDealBanner", ("BDBPk", pa), ("Title", a + "x"), ("ActiveBanner", "on")));
            Assert.Contains(a + "x", visitor.Get("/Home/BestDeals"));
            Says("Banner Deleted!", "/Admin/DeleteBestDealBanner?BannerId=" + pb);
            Assert.DoesNotContain(b, admin.Get("/Admin/GetAllBestDealBanner"));
        }

        [Fact]
        public void A8_PromoCodesAreStoredInCapitalsOnceAndDeleted()
        {
            var code = Site.Unique("promo");
            Assert.Equal("Promo code added", Send("/Admin/PromoCode", ("PromoName", code), ("PromoPrice", "50")));
            Assert.Equal("Promo code not added", Send("/Admin/PromoCode", ("PromoName", code), ("PromoPrice", "60")));
            Assert.Contains(code.ToUpper() + "</td><td>50", admin.Get("/Admin/GetAllPromoCode"));
            Says("Promo Code Deleted!", "/Admin/DeletePromoCode?PromoId=" + Pk("Tbl_PromoCode", "PromoPk", "PromoName", code));
            Assert.DoesNotContain(code.ToUpper(), admin.Get("/Admin/GetAllPromoCode"));
        }

        [Fact]
        public void H1_VisitorSeesOnlyActiveProductsOfACategory()
        {
            var cat = Category(admin);
            var (p, gone, elsewhere) = (Product(admin, cat.Pk), Product(admin, cat.Pk), Product(admin, Category(admin).Pk));
            admin.Get("/Admin/DeleteProduct?ProductId=" + gone.Pk);
            Assert.Contains("/Home/AllCategoryProducProductDetail?catePk=" + cat.Pk, visitor.Get("/Home/Index"));
            var page = visitor.Get("/Home/AllCategoryProducProductDetail?catePk=" + cat.Pk);
            Assert.Contains("/Home/ProductDetails?ProductId=" + p.Pk, page);
            Assert.DoesNotContain(gone.Name, page);
            Assert.DoesNotContain(elsewhere.Name, page);
            var details = visitor.Get("/Home/ProductDetails?ProductId=" + p.Pk);
            Assert.Contains(cat.Name, details);
            Assert.Contains("/ProductImages/" + p.Name + "_1.png", details);
            Assert.DoesNotContain(gone.Name, visitor.Get("/Home/ProductDetails?ProductId=" + gone.Pk));
            foreach (var other in new[] { "AboutUs", "Sugar_Free_Extract", "Steviol_Glycosides", "Rebaudioside" })
                Assert.Contains("</h3>", visitor.Get("/Home/" + other));
        }

        [Fact]
        public void H2_ContactMessageReachesTheAdmin()
        {
            var subject = Site.Unique("Hello");
            Assert.Contains("name=\"Message\"", visitor.Get("/Home/ContactUs"));
            Assert.StartsWith("Thanks for Contact Us", Site.Alert(visitor.Post("/Home/ContactUs", ("Name", "Ann"), ("Subject", subject), ("Message", "hi"))));
            Assert.Contains(subject, admin.Get("/Admin/ContactUs"));
        }

        [Fact]
        public void J45_BulkUserListIsForTheAdminOnly()
        {
            Assert.Contains("Bulk users", admin.Get("/BulkMaster/BulkUserList"));
            Assert.Contains("Staff login", visitor.Get("/BulkMaster/BulkUserList"));
            Assert.Contains("Staff login", visitor.Get("/Admin/GetAllProduct"));
        }
    }
}
