/*
 * Entity for a customer account that Home/LoginAndSignUp creates: name, e-mail, phone, password,
 * address fields, profile image and uniqId. UID is the key, and the tests find it by Email right
 * after sign-up.
 */
using System;

namespace CyveDex.Models
{
    public class Tbl_Registration
    {
        public int UID { get; set; }

        public string City { get; set; }

        public DateTime? CreatedDate { get; set; }

        public string District { get; set; }

        public string Email { get; set; }

        public string HouseNo { get; set; }

        public bool? IsActive { get; set; }

        public string Locality { get; set; }

        public string Name { get; set; }

        public string Password { get; set; }

        public string PhoneNo { get; set; }

        public string PinCode { get; set; }

        public string Profile { get; set; }

        public string uniqId { get; set; }
    }
}
