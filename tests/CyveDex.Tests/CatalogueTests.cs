using System;
using Xunit;

namespace CyveDex.Tests
{
    public class CatalogueTests
    {
        readonly Site admin = Site.Staff("Admin");
        readonly Site visitor = new Site();

        [Fact]
        public void A1_DashboardShowsLowStockAndHubsLeadOn()
        {
            var low = CatalogueSteps.Product(admin, CatalogueSteps.Category(admin).Pk, quantity: 3);
            var plenty = CatalogueSteps.Product(admin, CatalogueSteps.Category(admin).Pk, quantity: 40);
            var dash = admin.Get("/Admin/DashBoard");
            Assert.Contains(low.Name, dash);
            Assert.DoesNotContain(plenty.Name, dash);
            Assert.Contains("/Admin/PendingOrderList?orderStatus=Pending", admin.Get("/Admin/OrderManagment"));
            Assert.Contains("/Admin/ContactUs", admin.Get("/Admin/Website"));
            Assert.Contains("/Admin/ProductCategory", admin.Get("/Admin/Product_Manage"));
            Assert.Contains("/Admin/GetAllPromoCode", admin.Get("/Admin/Offer_Manage"));
            Assert.Contains("/Admin/GetAllBestDealBanner", admin.Get("/Admin/Banner_Manage"));
        }

        [Fact]
        public void A1_CloseRecentOrderMarksEveryNewOrderSeen()
        {
            var max = Convert.ToInt32(Site.Scalar("SELECT COALESCE(MAX(OrderPk),0) FROM Tbl_Order"));
            Assert.Equal("\"close\"", admin.Get("/Admin/CloseRecentOrder"));
            Assert.Equal(0L, Site.Scalar("SELECT COUNT(*) FROM Tbl_Order WHERE IsSeen IS NOT TRUE AND OrderPk<=@m", ("@m", max)));
        }

        [Fact]
        public void A2_CategoriesAreAddedFilteredEditedAndDeleted()
        {
            var a = CatalogueSteps.Category(admin);
            var b = CatalogueSteps.Category(admin);
            var list = admin.Get("/Admin/ProductCategory");
            Assert.Contains(a.Name, list);
            Assert.Contains(b.Name, list);
            var now = DateTime.Now;
            Assert.Contains(a.Name, admin.Post("/Admin/ProductCategory", ("Year", now.Year.ToString()), ("Month", now.Month.ToString()), ("btn", "filter")));
            Assert.DoesNotContain(a.Name, admin.Post("/Admin/ProductCategory", ("Year", "2001"), ("Month", "1"), ("btn", "filter")));
            Assert.Contains(a.Name, admin.Get("/Admin/EditProductCategory?CategoryId=" + a.Pk));
            Assert.Equal("Product Category Updated!", Site.Alert(admin.Post("/Admin/EditProductCategory", ("CatePk", a.Pk.ToString()), ("CategoryName", a.Name + "x"), ("Description", "d"))));
            Assert.Equal("Product Category Deleted!", Site.Alert(admin.Get("/Admin/DeleteCategory?CategoryId=" + b.Pk)));
            list = admin.Get("/Admin/ProductCategory");
            Assert.Contains(a.Name + "x", list);
            Assert.DoesNotContain(b.Name, list);
            Assert.DoesNotContain(b.Name, visitor.Get("/Home/AboutUs"));
            Assert.Contains(a.Name + "x", visitor.Get("/Home/Master"));
        }

        [Fact]
        public void A2_CategoryMistakesAreRefused()
        {
            Assert.Equal("Product Category Not Created!", Site.Alert(admin.Post("/Admin/ProductCategory", ("Description", "d"), ("btn", "submit"))));
            Assert.Equal("Item not found!", Site.Alert(admin.Get("/Admin/DeleteCategory?CategoryId=0")));
            var c = CatalogueSteps.Category(admin);
            admin.Get("/Admin/DeleteCategory?CategoryId=" + c.Pk);
            Assert.Equal("Product Category Not Deleted!", Site.Alert(admin.Get("/Admin/DeleteCategory?CategoryId=" + c.Pk)));
            Assert.Equal("Product Category Not Updated!", Site.Alert(admin.Post("/Admin/EditProductCategory", ("CatePk", c.Pk.ToString()), ("CategoryName", "x"))));
        }

        [Fact]
        public void A3_ProductsAreAddedWithImagesEditedAndDeleted()
        {
            var cat = CatalogueSteps.Category(admin);
            Assert.Contains(cat.Name, admin.Get("/Admin/Product"));
            var p = CatalogueSteps.Product(admin, cat.Pk, quantity: 25);
            var q = CatalogueSteps.Product(admin, cat.Pk);
            var list = admin.Get("/Admin/GetAllProduct");
            Assert.Contains("/ProductImages/" + p.Name + ".png", list);
            Assert.Contains(q.Name, list);
            Assert.Equal(Site.Png(), visitor.Client.GetByteArrayAsync("/ProductImages/" + p.Name + ".png").Result);
            Assert.Contains("/ProductImages/" + p.Name + "_1.png", admin.Get("/Admin/GetAllMultipleProductImage?ProductId=" + p.Pk));
            Assert.Equal(25, Site.Scalar("SELECT availQntt FROM Tbl_AvailableProdQntt WHERE productFk=@p AND orderBy='Admin'", ("@p", p.Pk)));
            var now = DateTime.Now;
            Assert.Contains(p.Name, admin.Get($"/Admin/GetAllProduct?Year={now.Year}&Month={now.Month}"));
            Assert.DoesNotContain(p.Name, admin.Get("/Admin/GetAllProduct?Year=2001&Month=1"));
            Assert.Contains(p.Name, admin.Get("/Admin/EditProduct?ProductId=" + p.Pk));
            Assert.Equal("Product Updated!", Site.Alert(CatalogueSteps.Edit(admin, p.Pk, p.Name + "x", cat.Pk, price: 77)));
            Assert.Equal("Product Deleted!", Site.Alert(admin.Get("/Admin/DeleteProduct?ProductId=" + q.Pk)));
            list = admin.Get("/Admin/GetAllProduct");
            Assert.Contains(p.Name + "x</td><td>" + cat.Name + "</td><td>77", list);
            Assert.DoesNotContain(q.Name, list);
        }

        [Fact]
        public void A3_ProductMistakesAreRefused()
        {
            Assert.Equal("Product Not Added!", Site.Alert(admin.PostFiles("/Admin/Product", new[] { ("Price", "5") })));
            Assert.Equal("Product Not Updated!", Site.Alert(admin.PostFiles("/Admin/EditProduct", new[] { ("ProductPk", "0") })));
            Assert.Equal("Product Not Deleted!", Site.Alert(admin.Get("/Admin/DeleteProduct?ProductId=0")));
            Assert.Contains("Staff login", visitor.Get("/Admin/GetAllProduct"));
        }

        [Theory]
        [InlineData("IsTopProduct", "TopProducts", "DeleteTopProduct", "Top Product")]
        [InlineData("IsHotProduct", "HotProducts", "DeleteHotProduct", "Hot Offer")]
        [InlineData("IsBestDealProduct", "BestDealsProduct", "DeleteBestDealsProductProduct", "Best Deal Product")]
        public void A4_FlaggedProductsAreListedShownAndRemoved(string flag, string list, string remove, string what)
        {
            var cat = CatalogueSteps.Category(admin);
            var p = CatalogueSteps.Product(admin, cat.Pk);
            var other = CatalogueSteps.Product(admin, cat.Pk);
            CatalogueSteps.Edit(admin, p.Pk, p.Name, cat.Pk, flags: flag);
            Assert.Contains(p.Name, admin.Get("/Admin/" + list));
            Assert.DoesNotContain(other.Name, admin.Get("/Admin/" + list));
            var page = flag == "IsBestDealProduct" ? "/Home/BestDeals" : "/Home/Index";
            Assert.Contains(p.Name, visitor.Get(page));
            Assert.Equal(what + " Deleted!", Site.Alert(admin.Get($"/Admin/{remove}?ProductId={p.Pk}")));
            Assert.Equal(what + " Not Deleted!", Site.Alert(admin.Get($"/Admin/{remove}?ProductId={p.Pk}")));
            Assert.DoesNotContain(p.Name, admin.Get("/Admin/" + list));
            Assert.DoesNotContain(p.Name, visitor.Get(page));
        }
            [Fact]
        public void A5_HomeBannersAreAddedShownEditedAndDeleted()
        {
            var a = Site.Unique("Ban");
            var b = Site.Unique("Ban");
            foreach (var t in new[] { a, b })
                Assert.Equal("Banner Added Successfully!", Site.Alert(admin.PostFiles("/Admin/Banner", new[] { ("Title", t), ("Description", "d"), ("BannerActive", "on") }, ("BannerImage", t + ".png", Site.Png()))));
            var list = admin.Get("/Admin/GetAllBanner");
            Assert.Contains("/BannerImage/" + a + ".png", list);
            var home = visitor.Get("/Home/Index");
            Assert.Contains(a, home);
            Assert.Contains("/BannerImage/" + b + ".png", home);
            var pk = Site.Scalar("SELECT BannerPk FROM Tbl_Banner WHERE Title=@t", ("@t", a)).ToString();
            Assert.Contains(a, admin.Get("/Admin/EditBanner?BannerId=" + pk));
            Assert.Equal("Banner Updated Successfully!", Site.Alert(admin.PostFiles("/Admin/EditBanner", new[] { ("BannerPk", pk), ("Title", a + "x"), ("Description", "d") })));
            Assert.Contains(a + "x", admin.Get("/Admin/GetAllBanner"));
            Assert.DoesNotContain(a, visitor.Get("/Home/Index"));
            Assert.Equal("Banner Deleted!", Site.Alert(admin.Get("/Admin/DeleteBanner?BannerId=" + pk)));
            Assert.DoesNotContain(a, admin.Get("/Admin/GetAllBanner"));
        }

        [Fact]
        public void A5_BannerMistakesAreRefused()
        {
            Assert.Equal("Banner Not Added!", Site.Alert(admin.PostFiles("/Admin/Banner", new[] { ("Title", "t") })));
            var answer = admin.PostFiles("/Admin/EditBanner", new[] { ("BannerPk", "0"), ("Title", "t") });
            Assert.Equal("Banner Not Updated!", Site.Alert(answer));
            Assert.Contains("'/Admin/GetAllBanner'", answer);
            Assert.Equal("Banner Not Deleted!", Site.Alert(admin.Get("/Admin/DeleteBanner?BannerId=0")));
        }

        [Fact]
        public void A6_DiscountBannersAreAddedShownEditedAndDeleted()
        {
            var a = Site.Unique("Dis");
            Assert.Equal("Discount Banner Not Added!", Site.Alert(admin.PostFiles("/Admin/DiscountBanner", new[] { ("Title", a) })));
            Assert.Equal("Discount Banner Added Successfully!", Site.Alert(admin.PostFiles("/Admin/DiscountBanner", new[] { ("Title", a), ("Discount", "15"), ("Description", "d"), ("BannerActive", "on") }, ("BannerImage", "d.png", Site.Png()))));
            var pk = Site.Scalar("SELECT DBannerPk FROM Tbl_DiscountBanner WHERE Title=@t", ("@t", a)).ToString();
            var image = (string)Site.Scalar("SELECT BannerImage FROM Tbl_DiscountBanner WHERE DBannerPk=" + pk);
            Assert.Contains(image, admin.Get("/Admin/GetAllDiscountBanner"));
            Assert.Equal(Site.Png(), visitor.Client.GetByteArrayAsync(image).Result);
            var shown = (string)Site.Scalar("SELECT Title FROM Tbl_DiscountBanner WHERE BannerActive=1 AND IsActive=1 ORDER BY DBannerPk LIMIT 1");
            Assert.Contains(shown, visitor.Get("/Home/Index"));
            Assert.Contains(a, admin.Get("/Admin/EditDiscountBanner?BannerId=" + pk));
            Assert.Equal("Discount Banner Updated Successfully!", Site.Alert(admin.PostFiles("/Admin/EditDiscountBanner", new[] { ("DBannerPk", pk), ("Title", a + "x"), ("Discount", "20") })));
            Assert.Contains(a + "x", admin.Get("/Admin/GetAllDiscountBanner"));
            Assert.DoesNotContain(a, visitor.Get("/Home/Index"));
            Assert.Equal("Discount Banner Deleted!", Site.Alert(admin.Get("/Admin/DeleteDiscountBanner?BannerId=" + pk)));
            Assert.Equal("Discount Banner Not Deleted!", Site.Alert(admin.Get("/Admin/DeleteDiscountBanner?BannerId=" + pk)));
            Assert.DoesNotContain(a, admin.Get("/Admin/GetAllDiscountBanner"));
        }

        [Fact]
        public void A7_OnlyTheLatestActiveBestDealBannerIsShown()
        {
            var a = Site.Unique("Deal");
            var b = Site.Unique("Deal");
            foreach (var t in new[] { a, b })
                Assert.Equal("Best Deal Banner Added Successfully!", Site.Alert(admin.PostFiles("/Admin/BestDealBanner", new[] { ("Title", t), ("ActiveBanner", "on") }, ("BannerImage", t + ".png", Site.Png()))));
            Assert.Contains("/BestDealBannerImage/" + a + ".png", admin.Get("/Admin/GetAllBestDealBanner"));
            var deals = visitor.Get("/Home/BestDeals");
            Assert.Contains("/BestDealBannerImage/" + b + ".png", deals);
            Assert.DoesNotContain(a, deals);
            var pa = Site.Scalar("SELECT BDBPk FROM Tbl_BestDealBanner WHERE Title=@t", ("@t", a)).ToString();
            var pb = Site.Scalar("SELECT BDBPk FROM Tbl_BestDealBanner WHERE Title=@t", ("@t", b)).ToString();
            Assert.StartsWith("Please active other banner", Site.Alert(admin.Get("/Admin/DeleteBestDealBanner?BannerId=" + pb)));
            Assert.Contains(a, admin.Get("/Admin/EditBestDealBanner?BannerId=" + pa));
            Assert.Equal("Banner Updated Successfully!", Site.Alert(admin.PostFiles("/Admin/EditBestDealBanner", new[] { ("BDBPk", pa), ("Title", a + "x"), ("ActiveBanner", "on") })));
            Assert.Contains(a + "x", visitor.Get("/Home/BestDeals"));
            Assert.Equal("Banner Deleted!", Site.Alert(admin.Get("/Admin/DeleteBestDealBanner?BannerId=" + pb)));
            Assert.DoesNotContain(b, admin.Get("/Admin/GetAllBestDealBanner"));
        }

        [Fact]
        public void A8_PromoCodesAreStoredInCapitalsOnceAndDeleted()
        {
            var code = Site.Unique("promo");
            Assert.Equal("Promo code added", Site.Alert(admin.Post("/Admin/PromoCode", ("PromoName", code), ("PromoPrice", "50"), ("PromoDescription", "d"))));
            Assert.Equal("Promo code not added", Site.Alert(admin.Post("/Admin/PromoCode", ("PromoName", code), ("PromoPrice", "60"))));
            Assert.Contains(code.ToUpper() + "</td><td>50", admin.Get("/Admin/GetAllPromoCode"));
            var pk = Site.Scalar("SELECT PromoPk FROM Tbl_PromoCode WHERE PromoName=@n", ("@n", code)).ToString();
            Assert.Equal("Promo Code Deleted!", Site.Alert(admin.Get("/Admin/DeletePromoCode?PromoId=" + pk)));
            Assert.Equal("Promo Code Not Deleted!", Site.Alert(admin.Get("/Admin/DeletePromoCode?PromoId=" + pk)));
            Assert.DoesNotContain(code.ToUpper(), admin.Get("/Admin/GetAllPromoCode"));
        }

        [Fact]
        public void H1_VisitorSeesOnlyActiveProductsOfACategory()
        {
            var cat = CatalogueSteps.Category(admin);
            var p = CatalogueSteps.Product(admin, cat.Pk);
            var gone = CatalogueSteps.Product(admin, cat.Pk);
            var elsewhere = CatalogueSteps.Product(admin, CatalogueSteps.Category(admin).Pk);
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
            foreach (var page2 in new[] { "AboutUs", "Sugar_Free_Extract", "Steviol_Glycosides", "Rebaudioside" })
                Assert.Contains("Misaro Grocery", visitor.Get("/Home/" + page2));
        }

        [Fact]
        public void H2_ContactMessageReachesTheAdmin()
        {
            var subject = Site.Unique("Hello");
            Assert.Contains("name=\"Message\"", visitor.Get("/Home/ContactUs"));
            Assert.StartsWith("Thanks for Contact Us", Site.Alert(visitor.Post("/Home/ContactUs", ("Name", "Ann"), ("PhoneNo", "123"), ("Email", "a@b.c"), ("Subject", subject), ("Message", "hi"))));
            Assert.Contains(subject, admin.Get("/Admin/ContactUs"));
        }

        [Fact]
        public void J45_BulkUserListIsForTheAdmin()
        {
            Assert.Contains("Bulk users", admin.Get("/BulkMaster/BulkUserList"));
            Assert.Contains("Staff login", visitor.Get("/BulkMaster/BulkUserList"));
        }
    }
}
