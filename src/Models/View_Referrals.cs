/*
 * Property bag with no logic that carries a user name, a person's name and phone, a creation date
 * and an active flag; RefPk alone is non-nullable.
 */
using System;

namespace CyveDex.Models
{
    public class View_Referrals
    {
        public string UserName { get; set; }

        public int RefPk { get; set; }

        public int? UserFk { get; set; }

        public string Name { get; set; }

        public string PhoneNo { get; set; }

        public DateTime? CreatedDate { get; set; }

        public bool? IsActive { get; set; }
    }
}
