/*
 * Entity for a banner with image, title and description, and with BannerActive and IsActive kept
 * as separate nullable flags; keyed on BannerPk.
 */
using System;

namespace CyveDex.Models
{
    public class Tbl_Banner
    {
        public int BannerPk { get; set; }

        public bool? BannerActive { get; set; }

        public string BannerImage { get; set; }

        public DateTime? CreatedDate { get; set; }

        public string Description { get; set; }

        public bool? IsActive { get; set; }

        public string Title { get; set; }
    }
}
