/*
 * Property bag with no logic that carries a product's image, name, price, discount and counts with
 * cart and wish flags and dates; CartWishPk alone is non-nullable.
 */
using System;

namespace CyveDex.Models
{
    public class View_CartAndWishList
    {
        public string ProductImage { get; set; }

        public string ProductName { get; set; }

        public double? Price { get; set; }

        /// <summary>
        /// Price and Discount are stored apart, and no discounted price is computed here.
        /// </summary>
        public double? Discount { get; set; }

        public int? TotalNoOfProduct { get; set; }

        public int? Quantity { get; set; }

        public bool? IsCart { get; set; }

        public DateTime? CartDate { get; set; }

        public bool? IsWish { get; set; }

        public DateTime? WishDate { get; set; }

        public int CartWishPk { get; set; }

        public int? UserFk { get; set; }

        public int? ProductFk { get; set; }
    }
}
