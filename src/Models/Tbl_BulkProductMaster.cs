/*
 * Entity for one product line of a bulk order, with orderQntt, sendQntt, recieveQntt, remailQntt
 * and ReplaceQntt and the PriceOfSingle, linked by bulkFk, prodFk, distFk and userFk; keyed on
 * BukProd_Pk.
 */
using System;

namespace CyveDex.Models
{
    public class Tbl_BulkProductMaster
    {
        public int BukProd_Pk { get; set; }

        public int? bulkFk { get; set; }

        public DateTime? cdate { get; set; }

        public int? distFk { get; set; }

        public bool? isaCative { get; set; }

        public int? orderQntt { get; set; }

        public double? PriceOfSingle { get; set; }

        public int? prodFk { get; set; }

        public int? recieveQntt { get; set; }

        public int? remailQntt { get; set; }

        public int? ReplaceQntt { get; set; }

        public int? sendQntt { get; set; }

        public int? userFk { get; set; }
    }
}
