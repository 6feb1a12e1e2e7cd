/*
 * Entity in which a row ties a user to a product and is flagged as cart, wish-list or ordered by
 * three nullable bools, with a separate date for cart and for wish.
 */
using System;

namespace CyveDex.Models
{
    public class Tbl_CartAndWishList
    {
        public int CartWishPk { get; set; }

        public DateTime? CartDate { get; set; }

        public bool? IsCart { get; set; }

        public bool? IsOrdered { get; set; }

        public bool? IsWish { get; set; }

        public int? ProductFk { get; set; }

        public int? Quantity { get; set; }

        public int? UserFk { get; set; }

        public DateTime? WishDate { get; set; }
    }
}
