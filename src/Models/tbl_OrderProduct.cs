/*
 * Entity for an order placed with a supplier: amount and tax, invoice and invoice document, order,
 * receive and return dates, status and SupOrderNo, linked by Supp_fk. Oerder_pk is the key by the
 * context's first plain int rule.
 */
using System;

namespace CyveDex.Models
{
    public class tbl_OrderProduct
    {
        public int Oerder_pk { get; set; }

        public double? Amount { get; set; }

        public string Invoice { get; set; }

        public string InvoiceDoc { get; set; }

        public bool? IsActive { get; set; }

        public DateTime? Order_date { get; set; }

        public string OrderBY { get; set; }

        public DateTime? Recieve_date { get; set; }

        public DateTime? Return_date { get; set; }

        public string Status { get; set; }

        public int? SupOrderNo { get; set; }

        public int? Supp_fk { get; set; }

        public double? TaxOfOrder { get; set; }
    }
}
