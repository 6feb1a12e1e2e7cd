/*
 * Property bag with no logic that carries an expense type, amount, remark, date and active flag,
 * with the supplier's name and mobile.
 */
using System;

namespace CyveDex.Models
{
    public class vw_Purchase_expenses_master
    {
        public int PurchaseExpensePk { get; set; }

        public int? orderNo { get; set; }

        public int? customerFk { get; set; }

        public int? supllierFk { get; set; }

        public int? MasterFk { get; set; }

        public string MasterBy { get; set; }

        public string ExpenseType { get; set; }

        /// <summary>
        /// Named ExAmount here, while Tbl_SaleExpenses and vw_Sale_expenses_master use ExAmounts,
        /// so code shared across them cannot use one property name.
        /// </summary>
        public double? ExAmount { get; set; }

        public string Remark { get; set; }

        public DateTime? cdate { get; set; }

        public bool? IsActive { get; set; }

        public string suppliername { get; set; }

        public string suppliermobile { get; set; }
    }
}
