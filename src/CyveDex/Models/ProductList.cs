using System;

namespace CyveDex.Models
{
    public class ProductList
    {
        public int ProductPk { get; set; }

        public DateTime? CreatedDate { get; set; }

        public bool? IsActive { get; set; }

        public bool? IsBestDealProduct { get; set; }

        public bool? IsHotProduct { get; set; }

        public bool? IsTopProduct { get; set; }
    }
}
