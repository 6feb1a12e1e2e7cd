/*
 * Flat property bag with no logic that combines a complaint's product, quantity, faults, status,
 * remarks and dates with the customer's address and the distributor and delivery person details.
 * Only Complain_Pk is non-nullable. The two flags are bool?, so == true treats null as false,
 * while != false treats null as true.
 */
using System;

namespace CyveDex.Models
{
    public class VWProductComplainMaster
    {
        public int Complain_Pk { get; set; }

        public int? complainNo { get; set; }

        public int? userFk { get; set; }

        public int? ProOrderNO { get; set; }

        public int? prodfk { get; set; }

        public int? damageQntt { get; set; }

        public string OtpOfOrder { get; set; }

        public int? DeliverUserFk { get; set; }

        public DateTime? DeliverDate { get; set; }

        /// <summary>
        /// One string with no parsing here; any structure inside it is up to its readers.
        /// </summary>
        public string AllFaults { get; set; }

        public string Description { get; set; }

        public int? MasterFk { get; set; }

        public string MasterType { get; set; }

        public string OrderType { get; set; }

        public string Status { get; set; }

        public string CloasingRemaark { get; set; }

        public DateTime? ComplainDate { get; set; }

        /// <summary>
        /// ClosingDate and ComplainDate are independent, and nothing enforces that one follows the
        /// other.
        /// </summary>
        public DateTime? ClosingDate { get; set; }

        public bool? IsAsctive { get; set; }

        public bool? IsForward { get; set; }

        public string completeImage { get; set; }

        /// <summary>
        /// Text rather than bool?, so comparisons on it are string comparisons.
        /// </summary>
        public string isTransferFromInventory { get; set; }

        public string Name { get; set; }

        public string uniqId { get; set; }

        public string PhoneNo { get; set; }

        public string District { get; set; }

        public string City { get; set; }

        public string Locality { get; set; }

        public string HouseNo { get; set; }

        public string PinCode { get; set; }

        public string ProductName { get; set; }

        public string nameOfDist { get; set; }

        public string emailOfDist { get; set; }

        public string DeliveryManName { get; set; }

        public string delEmail { get; set; }

        public string DelPhone { get; set; }
    }
}
