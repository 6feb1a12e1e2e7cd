/*
 * Entity for a customer's order row: the user and product, price, tax and quantity, coupon, the
 * delivery address as text columns, and payment, delivery, completion, rating and return details
 * with their dates. Each row names one product through ProductFk, while OrderNo is a separate
 * nullable number that nothing here keeps unique; OrderPk is the key by the context's first plain
 * int rule.
 */
using System;

namespace CyveDex.Models
{
    public class Tbl_Order
    {
        public int OrderPk { get; set; }

        public string City { get; set; }

        public string CompleteImage { get; set; }

        public DateTime? CompleteOrderDate { get; set; }

        public string CouponCodeName { get; set; }

        /// <summary>
        /// CouponDiscountPrice is an int while the product prices are doubles, so arithmetic mixing
        /// them converts to double.
        /// </summary>
        public int? CouponDiscountPrice { get; set; }

        public DateTime? DeliveryDate { get; set; }

        public int? DeliveryFk { get; set; }

        public string Disctrict { get; set; }

        public string Feedback { get; set; }

        public string HouseNo { get; set; }

        public string Invoice { get; set; }

        public bool? IsSeen { get; set; }

        /// <summary>
        /// isTransferFromInventory is held as text, not a bool, so it must be compared as a string.
        /// </summary>
        public string isTransferFromInventory { get; set; }

        public string Locality { get; set; }

        public DateTime? OrderDate { get; set; }

        public int? OrderNo { get; set; }

        public int? OrderQuantity { get; set; }

        public string OrderStatus { get; set; }

        public string OrdRemark { get; set; }

        public DateTime? PaymentDate { get; set; }

        public string PaymentMethod { get; set; }

        public string PaymentStatus { get; set; }

        public string Pincode { get; set; }

        public int? ProductFk { get; set; }

        public double? ProductPrice { get; set; }

        public double? ProductTaxPrice { get; set; }

        public int? Rating { get; set; }

        public string ReturnAndChangeReasion { get; set; }

        public DateTime? ReturnDate { get; set; }

        public string ReturnStatus { get; set; }

        public double? TaxPersent { get; set; }

        public string TaxtType { get; set; }

        public int? TomorrowCompleteDateHours { get; set; }

        public int? UserFk { get; set; }
    }
}
