/*
 * Flat row shape for a sale export, with an optional date, plain double amount and tax, customer
 * and order number; MisaroEntities2 has no DbSet for it.
 */
using System;

namespace CyveDex.Models
{
    public class ExportToExcelOf_SaleRecord
    {
        public string Invoice { get; set; }

        public DateTime? Date { get; set; }

        public double Amount { get; set; }

        public double Tax { get; set; }

        public string Customer { get; set; }

        public int OrderNo { get; set; }

        public string Is_Distributor { get; set; }
    }
}
