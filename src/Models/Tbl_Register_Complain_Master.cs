/*
 * Entity for a complaint about a product: complaint, delivery and closing dates, faults, damaged
 * quantity, status, closing remark and image, an OTP for the order, and links to product, user,
 * delivery user and a master record whose kind is in MasterType. Complain_Pk is the key;
 * complainNo and ProOrderNO are separate nullable numbers.
 */
using System;

namespace CyveDex.Models
{
    public class Tbl_Register_Complain_Master
    {
        public int Complain_Pk { get; set; }

        public string AllFaults { get; set; }

        public string CloasingRemaark { get; set; }

        public DateTime? ClosingDate { get; set; }

        public DateTime? ComplainDate { get; set; }

        public int? complainNo { get; set; }

        public string completeImage { get; set; }

        public int? damageQntt { get; set; }

        public DateTime? DeliverDate { get; set; }

        public int? DeliverUserFk { get; set; }

        public string Description { get; set; }

        public bool? IsAsctive { get; set; }

        public bool? IsForward { get; set; }

        public string isTransferFromInventory { get; set; }

        public int? MasterFk { get; set; }

        public string MasterType { get; set; }

        public string OrderType { get; set; }

        public string OtpOfOrder { get; set; }

        public int? prodfk { get; set; }

        public int? ProOrderNO { get; set; }

        public string Status { get; set; }

        public int? userFk { get; set; }
    }
}
