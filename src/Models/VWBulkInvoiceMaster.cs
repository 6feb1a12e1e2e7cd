/*
 * Flat property bag with no logic that combines an order's totals, status and dates with contact
 * details for the orderer, a distributor, a delivery person and a distributor's customer, plus a
 * tax type and percentage. Every member but BulkPk is nullable, so each read must handle null.
 */
using System;

namespace CyveDex.Models
{
    public class VWBulkInvoiceMaster
    {
        public int BulkPk { get; set; }

        public int? UserPk { get; set; }

        /// <summary>
        /// DistFk and DistributorFk are separate properties, and nothing in this class keeps them
        /// equal.
        /// </summary>
        public int? DistFk { get; set; }

        public int? DeliveryFk { get; set; }

        public int? DistributorFk { get; set; }

        public string OrderFrom { get; set; }

        public int? OrderNo { get; set; }

        public string Invoice { get; set; }

        /// <summary>
        /// TotalPrice, advancePay and RemainPay are stored independently, so setting one never
        /// updates another; lifted arithmetic such as 500 - null yields null, not 500.
        /// </summary>
        public double? TotalPrice { get; set; }

        public double? advancePay { get; set; }

        public double? RemainPay { get; set; }

        public string Status { get; set; }

        public bool? IsActive { get; set; }

        public DateTime? DeliverDate { get; set; }

        public DateTime? cDate { get; set; }

        public DateTime? recieveDate { get; set; }

        public string remarks { get; set; }

        public bool? isSeen { get; set; }

        public string CompleteImage { get; set; }

        /// <summary>
        /// Held as text, unlike the bool? flags beside it, so tests on it are string comparisons.
        /// </summary>
        public string isTransferFromInventory { get; set; }

        public string Name { get; set; }

        public string PhoneNo { get; set; }

        public string uniqId { get; set; }

        public string Email { get; set; }

        public string District { get; set; }

        public string City { get; set; }

        public string PinCode { get; set; }

        public string HouseNo { get; set; }

        public string Locality { get; set; }

        public string nameOfDist { get; set; }

        public string emailOfDist { get; set; }

        public string contactNoofDist { get; set; }

        public string DeliveryManName { get; set; }

        public string delEmail { get; set; }

        public string DelPhone { get; set; }

        public string distCustname { get; set; }

        public string distcustEmail { get; set; }

        public string distCustPhone { get; set; }

        public string TaxType { get; set; }

        public double? percentage { get; set; }

        public string distCustAdd { get; set; }

        public bool? IsOrderByDistributor { get; set; }
    }
}
