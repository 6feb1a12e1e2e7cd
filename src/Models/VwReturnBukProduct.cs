/*
 * Property bag with no logic that carries a returned quantity and date with person, product, order
 * number and invoice details; returnPk alone is non-nullable.
 */
using System;

namespace CyveDex.Models
{
    public class VwReturnBukProduct
    {
        public int returnPk { get; set; }

        public int? userfk { get; set; }

        public int? productfk { get; set; }

        public int? bulkFk { get; set; }

        public int? OrderMasterFk { get; set; }

        public string OrderBY { get; set; }

        /// <summary>
        /// bulkFk and bulkProdFK are distinct members, and nothing here relates them.
        /// </summary>
        public int? bulkProdFK { get; set; }

        public int? retquantities { get; set; }

        public DateTime? retrunDate { get; set; }

        public string Name { get; set; }

        public string uniqId { get; set; }

        public string PhoneNo { get; set; }

        public string ProductName { get; set; }

        public int? OrderNo { get; set; }

        public string Invoice { get; set; }
    }
}
