/*
 * Entity for a contact-form message with sender name, e-mail, phone, subject, text, creation date
 * and active flag; keyed on ContactPk.
 */
using System;

namespace CyveDex.Models
{
    public class Tbl_ContactUs
    {
        public int ContactPk { get; set; }

        public DateTime? CreatedDate { get; set; }

        public string Email { get; set; }

        public bool? IsActive { get; set; }

        public string Message { get; set; }

        public string Name { get; set; }

        public string PhoneNo { get; set; }

        public string Subject { get; set; }
    }
}
