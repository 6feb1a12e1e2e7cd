/*
 * Entity for a referral a user sends, holding the friend's name and phone and linked to the sender
 * by UserFk; keyed on RefPk.
 */
using System;

namespace CyveDex.Models
{
    public class Tbl_Referral
    {
        public int RefPk { get; set; }

        public DateTime? CreatedDate { get; set; }

        public bool? IsActive { get; set; }

        public string Name { get; set; }

        public string PhoneNo { get; set; }

        public int? UserFk { get; set; }
    }
}
