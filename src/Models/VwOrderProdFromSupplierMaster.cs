/*
 * Property bag with no logic that carries four quantity values with their dates, a product name
 * and image, and an available quantity.
 */
using System;

namespace CyveDex.Models
{
    public class VwOrderProdFromSupplierMaster
    {
        public int OrderSuplierProPK { get; set; }

        public int? OrderFk { get; set; }

        public int? OrderNOs { get; set; }

        public int? prodfk { get; set; }

        /// <summary>
        /// The four quantity members are set independently, and nothing here checks that the
        /// received and returned amounts fit within the ordered amount.
        /// </summary>
        public int? OrderQuantity { get; set; }

        public int? RecieveQuantity { get; set; }

        public int? ReturnQuantity { get; set; }

        public int? RemindQuantity { get; set; }

        public DateTime? Returndate { get; set; }

        public DateTime? RecieveDate { get; set; }

        public DateTime? OrderDate { get; set; }

        public bool? IsActive { get; set; }

        public string ProductName { get; set; }

        public string ProductImage { get; set; }

        public int? Avial_qntt { get; set; }
    }
}
