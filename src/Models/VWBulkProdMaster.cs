/*
 * Property bag that joins a per-product line's quantities and single price with the person's name,
 * id and phone, the product name and the distributor's contact details; it computes nothing.
 */
using System;

namespace CyveDex.Models
{
    public class VWBulkProdMaster
    {
        public int BukProd_Pk { get; set; }

        public int? prodFk { get; set; }

        public int? userFk { get; set; }

        public int? bulkFk { get; set; }

        /// <summary>
        /// The five quantity members are independent, none is derived from another here, and int?
        /// arithmetic with a null operand yields null.
        /// </summary>
        public int? orderQntt { get; set; }

        public double? PriceOfSingle { get; set; }

        public int? sendQntt { get; set; }

        public int? recieveQntt { get; set; }

        public int? remailQntt { get; set; }

        public int? ReplaceQntt { get; set; }

        public bool? isaCative { get; set; }

        public DateTime? cdate { get; set; }

        public string Name { get; set; }

        public string uniqId { get; set; }

        public string PhoneNo { get; set; }

        public string ProductName { get; set; }

        public int? distFk { get; set; }

        public string nameOfDist { get; set; }

        public string emailOfDist { get; set; }

        public string contactNoofDist { get; set; }
    }
}
