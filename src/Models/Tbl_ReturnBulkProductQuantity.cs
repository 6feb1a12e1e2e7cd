/*
 * Entity for a quantity returned against a bulk order, linked to the bulk record, its product
 * line, the product and the user, with OrderBY text beside OrderMasterFk; keyed on returnPk.
 */
using System;

namespace CyveDex.Models
{
    public class Tbl_ReturnBulkProductQuantity
    {
        public int returnPk { get; set; }

        public int? bulkFk { get; set; }

        public int? bulkProdFK { get; set; }

        public string OrderBY { get; set; }

        public int? OrderMasterFk { get; set; }

        public int? productfk { get; set; }

        public int? retquantities { get; set; }

        public DateTime? retrunDate { get; set; }

        public int? userfk { get; set; }
    }
}
