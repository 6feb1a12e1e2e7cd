/*
 * Entity for a supplier: name, mobile, address, remark, creation date and active flag, keyed on
 * supplierpk as its only non-nullable int.
 */
using System;

namespace CyveDex.Models
{
    public class SupplierMaster
    {
        public int supplierpk { get; set; }

        public DateTime? cdate { get; set; }

        public bool? isactive { get; set; }

        public string supplieraddress { get; set; }

        public string suppliermobile { get; set; }

        public string suppliername { get; set; }

        public string supplierremark { get; set; }
    }
}
