/*
 * Entity for a catalog product: name, description, image, price, discount, Quantity and category
 * through CateFk, with three nullable promotion flags. ProductPk is the key because CateFk, though
 * an int column, is int? and so skipped by the context's rule.
 */
using System;

namespace CyveDex.Models
{
    public class Tbl_Product
    {
        public int ProductPk { get; set; }

        public int? CateFk { get; set; }

        public DateTime? CreatedDate { get; set; }

        public string Description { get; set; }

        public double? Discount { get; set; }

        public bool? IsActive { get; set; }

        public bool? IsBestDealProduct { get; set; }

        public bool? IsHotProduct { get; set; }

        public bool? IsTopProduct { get; set; }

        public double? Price { get; set; }

        public string ProductImage { get; set; }

        public string ProductName { get; set; }

        public int? Quantity { get; set; }
    }
}
