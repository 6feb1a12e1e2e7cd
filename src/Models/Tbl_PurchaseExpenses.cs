/*
 * Entity for a purchase-side expense: amount, type and remark, tied to an order number and to a
 * supplier, customer or master record through separate nullable keys, with MasterBy as text beside
 * MasterFk; keyed on PurchaseExpensePk.
 */
using System;

namespace CyveDex.Models
{
    public class Tbl_PurchaseExpenses
    {
        public int PurchaseExpensePk { get; set; }

        public DateTime? cdate { get; set; }

        public int? customerFk { get; set; }

        public double? ExAmount { get; set; }

        public string ExpenseType { get; set; }

        public bool? IsActive { get; set; }

        public string MasterBy { get; set; }

        public int? MasterFk { get; set; }

        public int? orderNo { get; set; }

        public string Remark { get; set; }

        public int? supllierFk { get; set; }
    }
}
