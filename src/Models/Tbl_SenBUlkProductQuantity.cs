/*
 * Property bag with no logic that records a sent quantity with its date and several int links;
 * senPk defaults to 0 and every other member to null.
 */
using System;

namespace CyveDex.Models
{
    public class Tbl_SenBUlkProductQuantity
    {
        public int senPk { get; set; }

        public int? userFk { get; set; }

        public int? bulkFk { get; set; }

        public int? bulkProdFk { get; set; }

        public string OrderBy { get; set; }

        public int? OrderMasterFk { get; set; }

        public int? productfk { get; set; }

        public int? sendquntity { get; set; }

        public DateTime? sendDate { get; set; }
    }
}
