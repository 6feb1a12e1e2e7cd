/*
 * Entity for a customer's address, linked by UserFk, so one user may hold several rows; IsDefault
 * and IsActive are bool?, so filters need == true to skip NULLs.
 */
using System;

namespace CyveDex.Models
{
    public class Tbl_Address
    {
        public int AddPk { get; set; }

        public string City { get; set; }

        public DateTime? CreatedDate { get; set; }

        public string District { get; set; }

        public string HouseNo { get; set; }

        public bool? IsActive { get; set; }

        public bool? IsDefault { get; set; }

        public string Locality { get; set; }

        public string Pincode { get; set; }

        public int? UserFk { get; set; }
    }
}
