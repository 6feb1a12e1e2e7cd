/*
 * Property bag for an order with its amount, tax, status, invoice text and document, three dates
 * and supplier name, with no logic.
 */
using System;

namespace CyveDex.Models
{
    public class VWOrderProductMaster
    {
        public int Oerder_pk { get; set; }

        /// <summary>
        /// Supp_fk and supplierpk are separate members, and nothing here keeps them equal.
        /// </summary>
        public int? Supp_fk { get; set; }

        public int? SupOrderNo { get; set; }

        public double? Amount { get; set; }

        public string OrderBY { get; set; }

        public int? OrderMasterFk { get; set; }

        public string Status { get; set; }

        public string Invoice { get; set; }

        public DateTime? Order_date { get; set; }

        public DateTime? Recieve_date { get; set; }

        public DateTime? Return_date { get; set; }

        public bool? IsActive { get; set; }

        public string InvoiceDoc { get; set; }

        /// <summary>
        /// Stored apart from Amount; no total that includes tax is computed here.
        /// </summary>
        public double? TaxOfOrder { get; set; }

        public int? supplierpk { get; set; }

        public string suppliername { get; set; }
    }
}
