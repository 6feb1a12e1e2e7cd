/*
 * Entity for a product's available and minimum quantity, linked by productFk and orderMasterFk,
 * with orderBy held as text; keyed on availPk.
 */
using System;

namespace CyveDex.Models
{
    public class Tbl_AvailableProdQntt
    {
        public int availPk { get; set; }

        public int? availQntt { get; set; }

        public DateTime? cdate { get; set; }

        public bool? IsActive { get; set; }

        public int? minQntt { get; set; }

        public string orderBy { get; set; }

        public int? orderMasterFk { get; set; }

        public int? productFk { get; set; }
    }
}
