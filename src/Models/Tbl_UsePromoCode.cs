/*
 * Property bag with no logic pairing two int links with a use flag, a creation date and an active
 * flag.
 */
using System;

namespace CyveDex.Models
{
    public class Tbl_UsePromoCode
    {
        public int UPCPk { get; set; }

        public int? UserFk { get; set; }

        public int? PromoFk { get; set; }

        public bool? IsUsePromo { get; set; }

        public DateTime? CreatedDate { get; set; }

        public bool? IsActive { get; set; }
    }
}
