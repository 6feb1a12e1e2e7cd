/*
 * Entity for a promo code: name, description and an int PromoPrice, with creation date and active
 * flag; keyed on PromoPk.
 */
using System;

namespace CyveDex.Models
{
    public class Tbl_PromoCode
    {
        public int PromoPk { get; set; }

        public DateTime? CreatedDate { get; set; }

        public bool? IsActive { get; set; }

        public string PromoDescription { get; set; }

        public string PromoName { get; set; }

        public int? PromoPrice { get; set; }
    }
}
