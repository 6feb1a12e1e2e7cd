using System;

namespace CyveDex.Tests
{
    // Catalogue data made through the admin's own pages, for any test that needs a category or a product.
    public static class CatalogueSteps
    {
        // Admin/ProductCategory: adds a uniquely named category; its name and CatePk.
        public static (string Name, int Pk) Category(Site admin)
        {
            // Site.Unique keeps names apart between tests, so the name alone finds this row again.
            var name = Site.Unique("Cat");
            admin.Post("/Admin/ProductCategory", ("CategoryName", name), ("Description", "about " + name), ("btn", "submit"));
            // The post's answer is not checked; the key is read back by the unique name, and MAX
            // picks the newest row should that name ever recur.
            return (name, Convert.ToInt32(Site.Scalar("SELECT MAX(CatePk) FROM Tbl_ProductCategory WHERE CategoryName=@n", ("@n", name))));
        }

        // Admin/Product: adds a uniquely named product with an image (<name>.png) and one extra image (<name>_1.png); its name and ProductPk.
        public static (string Name, int Pk) Product(Site admin, int catePk, int quantity = 50, double price = 100)
        {
            var name = Site.Unique("Prod");
            // Discount is always 5. Price goes through double.ToString, so its text follows the
            // current culture's number format.
            admin.PostFiles("/Admin/Product",
                new[] { ("CateFk", catePk.ToString()), ("ProductName", name), ("Price", price.ToString()), ("Quantity", quantity.ToString()), ("Discount", "5"), ("Description", "about " + name) },
                ("ProductImage", name + ".png", Site.Png()), ("ProductImage1", name + "_1.png", Site.Png()));
            // As in Category, the key is read back by the unique name, not taken from the answer.
            return (name, Convert.ToInt32(Site.Scalar("SELECT MAX(ProductPk) FROM Tbl_Product WHERE ProductName=@n", ("@n", name))));
        }

        // A signed-in admin, a new category and a product in it.
        public static (string Name, int Pk) NewProduct(int quantity = 50, double price = 100)
        {
            var admin = Site.Staff("Admin");
            return Product(admin, Category(admin).Pk, quantity, price);
        }

        // Admin/EditProduct: saves the product with these values and ticks the given flags (IsTopProduct, IsHotProduct, IsBestDealProduct); the answer.
        public static string Edit(Site admin, int pk, string name, int catePk, int quantity = 50, double price = 100, params string[] flags)
        {
            var fields = new System.Collections.Generic.List<(string, string)> { ("ProductPk", pk.ToString()), ("ProductName", name), ("CateFk", catePk.ToString()),
                ("Price", price.ToString()), ("Quantity", quantity.ToString()), ("Discount", "5"), ("Description", "about " + name) };
            // Only the named flags are sent, each with the checkbox value "on"; a flag left out is
            // simply absent from the form.
            foreach (var f in flags) fields.Add((f, "on"));
            return admin.PostFiles("/Admin/EditProduct", fields.ToArray());
        }
    }
}
