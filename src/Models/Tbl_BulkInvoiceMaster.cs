/*
 * Entity for a bulk order's header: invoice and order number, total price with advance and
 * remaining payment and a percentage, tax type, dates from creation to delivery and receipt,
 * status, remarks, and the delivery record and distributor it is tied to. BulkPk is the key by the
 * context's first plain int rule; every other number is nullable.
 */
using System;

namespace CyveDex.Models
{
    public class Tbl_BulkInvoiceMaster
    {
        public int BulkPk { get; set; }

        public double? advancePay { get; set; }

        public DateTime? cDate { get; set; }

        public string CompleteImage { get; set; }

        public DateTime? DeliverDate { get; set; }

        public int? DeliveryFk { get; set; }

        /// <summary>
        /// DistFk and DistributorFk are separate nullable columns, so one can be set while the
        /// other stays NULL.
        /// </summary>
        public int? DistFk { get; set; }

        public int? DistributorFk { get; set; }

        public string Invoice { get; set; }

        public bool? IsActive { get; set; }

        public bool? IsOrderByDistributor { get; set; }

        public bool? isSeen { get; set; }

        public string isTransferFromInventory { get; set; }

        public string OrderFrom { get; set; }

        public int? OrderNo { get; set; }

        public double? percentage { get; set; }

        public DateTime? recieveDate { get; set; }

        public double? RemainPay { get; set; }

        public string remarks { get; set; }

        public string Status { get; set; }

        public string TaxType { get; set; }

        public double? TotalPrice { get; set; }

        public int? UserPk { get; set; }
    }
}
