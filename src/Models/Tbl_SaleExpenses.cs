/*
 * Property bag for an expense entry with no logic of its own; SaleExPk is the only non-nullable
 * member, so a new instance holds 0 there and null everywhere else.
 */
using System;

namespace CyveDex.Models
{
    public class Tbl_SaleExpenses
    {
        public int SaleExPk { get; set; }

        public int? supplierFk { get; set; }

        public int? customerFk { get; set; }

        public int? OrderNos { get; set; }

        public int? masterFk { get; set; }

        public string MasterBy { get; set; }

        public string ExpenseType { get; set; }

        public double? ExAmounts { get; set; }

        public string Remark { get; set; }

        public DateTime? cDate { get; set; }

        public bool? IsActive { get; set; }
    }
}
