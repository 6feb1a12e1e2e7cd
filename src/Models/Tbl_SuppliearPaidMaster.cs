/*
 * Property bag for a payment with its amount, mode, transaction and cheque numbers, description,
 * date and active flag; nothing ties PayMode to which number is filled.
 */
using System;

namespace CyveDex.Models
{
    public class Tbl_SuppliearPaidMaster
    {
        public int supPayPk { get; set; }

        public int? SuppliearFk { get; set; }

        public double? Amount { get; set; }

        public string PayMode { get; set; }

        public string transactioNo { get; set; }

        public string cheqNo { get; set; }

        public string Desription { get; set; }

        public DateTime? PayDate { get; set; }

        public bool? IsActive { get; set; }
    }
}
