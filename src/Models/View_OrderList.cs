/*
 * Flat property bag with no logic that combines an order's product, pricing, coupon, tax, payment,
 * return and status details with the delivery address and the customer and delivery person
 * details. Every member except OrderPk is nullable, so each read needs a null check or a default.
 */
using System;

namespace CyveDex.Models
{
    public class View_OrderList
    {
        public int OrderPk { get; set; }

        public int? UserFk { get; set; }

        public int? OrderNo { get; set; }

        /// <summary>
        /// ProductFk and ProductPk are separate members, and nothing here keeps them equal.
        /// </summary>
        public int? ProductFk { get; set; }

        public int? DeliveryFk { get; set; }

        public DateTime? DeliveryDate { get; set; }

        public double? ProductPrice { get; set; }

        public string CouponCodeName { get; set; }

        public string PaymentStatus { get; set; }

        /// <summary>
        /// An int? beside the double? prices; mixing them promotes to double?, so 499.5 - 50 gives
        /// 449.5, and a null operand makes the result null.
        /// </summary>
        public int? CouponDiscountPrice { get; set; }

        public string PaymentMethod { get; set; }

        public DateTime? OrderDate { get; set; }

        public DateTime? CompleteOrderDate { get; set; }

        public DateTime? PaymentDate { get; set; }

        public int? Rating { get; set; }

        public string Feedback { get; set; }

        public string HouseNo { get; set; }

        public string Locality { get; set; }

        public string Disctrict { get; set; }

        public string City { get; set; }

        public string Pincode { get; set; }

        public DateTime? ReturnDate { get; set; }

        public int? TomorrowCompleteDateHours { get; set; }

        public string ReturnStatus { get; set; }

        public string ReturnAndChangeReasion { get; set; }

        public string OrderStatus { get; set; }

        public int? OrderQuantity { get; set; }

        public string Invoice { get; set; }

        public string OrdRemark { get; set; }

        public bool? IsSeen { get; set; }

        public string CompleteImage { get; set; }

        /// <summary>
        /// Text, not bool? like IsSeen, so tests on it compare strings.
        /// </summary>
        public string isTransferFromInventory { get; set; }

        public string ProductImage { get; set; }

        public string ProductName { get; set; }

        public int? ProductPk { get; set; }

        public int? UID { get; set; }

        public string Name { get; set; }

        public string PhoneNo { get; set; }

        public string uniqId { get; set; }

        public string DeliveryManName { get; set; }

        public string delEmail { get; set; }

        public string DelPhone { get; set; }

        public string TaxtType { get; set; }

        public double? TaxPersent { get; set; }

        /// <summary>
        /// Stored alongside ProductPrice and TaxPersent; this class derives none of the three from
        /// the others.
        /// </summary>
        public double? ProductTaxPrice { get; set; }
    }
}
