/*
 * Entity for a best-deal banner's image and title, with ActiveBanner and IsActive as separate
 * nullable flags; keyed on BDBPk.
 */
using System;

namespace CyveDex.Models
{
    public class Tbl_BestDealBanner
    {
        public int BDBPk { get; set; }

        public bool? ActiveBanner { get; set; }

        public string BannerImage { get; set; }

        public DateTime? CreatedDate { get; set; }

        public bool? IsActive { get; set; }

        public string Title { get; set; }
    }
}
