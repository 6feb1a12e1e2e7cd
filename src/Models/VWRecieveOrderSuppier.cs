/*
 * Property bag with no logic that carries a received quantity and date for one product line, with
 * the product name; prodOrder_PK is the only non-nullable member.
 */
using System;

namespace CyveDex.Models
{
    public class VWRecieveOrderSuppier
    {
        public int prodOrder_PK { get; set; }

        public int? orderFk { get; set; }

        public int? ProdOrderNo { get; set; }

        public int? prodFk { get; set; }

        public int? recieveQntt { get; set; }

        public DateTime? recieveDate { get; set; }

        public bool? IsActive { get; set; }

        public string ProductName { get; set; }
    }
}
