/*
 * Entity holding four image columns, Image1 to Image4, for the product named by ProductFk, so one
 * row carries at most four images; keyed on PMIPk.
 */
using System;

namespace CyveDex.Models
{
    public class Tbl_ProductMultipleImages
    {
        public int PMIPk { get; set; }

        public DateTime? CreatedDate { get; set; }

        public string Image1 { get; set; }

        public string Image2 { get; set; }

        public string Image3 { get; set; }

        public string Image4 { get; set; }

        public bool? IsActive { get; set; }

        public int? ProductFk { get; set; }
    }
}
