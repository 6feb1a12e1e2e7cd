/*
 * Entity for a payment: an amount with its mode, cheque or transaction reference and dates, tied
 * to a customer, distributor, fund and order by nullable int columns.
 */
using System;

namespace CyveDex.Models
{
    public class PaymentMaster
    {
        /// <summary>
        /// paypk is the only non-nullable int, so the context's convention makes it the key.
        /// </summary>
        public int paypk { get; set; }

        public double? amount { get; set; }

        /// <summary>
        /// amountfigure is text kept alongside the numeric amount.
        /// </summary>
        public string amountfigure { get; set; }

        public DateTime? cdate { get; set; }

        public string chequeno { get; set; }

        public int? cust_FK { get; set; }

        public int? DistFk { get; set; }

        public string fund_type { get; set; }

        public string FundMaster { get; set; }

        public int? FundMasterFk { get; set; }

        public int? order_no { get; set; }

        public string PayMode { get; set; }

        public string transactid { get; set; }

        public DateTime? transferdate { get; set; }
    }
}
