/*
 * Entity for one installment payment with amount and payType, against the bulk record named by
 * bulkFk and the user in userFk; keyed on InstallPk.
 */
using System;

namespace CyveDex.Models
{
    public class Tbl_BulkInstallmentAmount
    {
        public int InstallPk { get; set; }

        public double? amount { get; set; }

        public int? bulkFk { get; set; }

        public DateTime? cdate { get; set; }

        public bool? IsActive { get; set; }

        public string payType { get; set; }

        public int? userFk { get; set; }
    }
}
