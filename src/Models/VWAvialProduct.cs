/*
 * Property bag pairing available and minimum quantities with a product name and image; nothing
 * here compares availQntt with minQntt or keeps either non-negative.
 */
using System;

namespace CyveDex.Models
{
    public class VWAvialProduct
    {
        public int availPk { get; set; }

        public int? productFk { get; set; }

        public string orderBy { get; set; }

        public int? orderMasterFk { get; set; }

        public int? minQntt { get; set; }

        public int? availQntt { get; set; }

        public DateTime? cdate { get; set; }

        public bool? IsActive { get; set; }

        public string ProductName { get; set; }

        public string ProductImage { get; set; }
    }
}
