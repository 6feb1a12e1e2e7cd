/*
 * Entity for a customer's return: the order, product and user it concerns, with return date and
 * status; keyed on ReturnOrderPk.
 */
using System;

namespace CyveDex.Models
{
    public class Tbl_RetunProduct
    {
        public int ReturnOrderPk { get; set; }

        public bool? IsAvtive { get; set; }

        public int? OrderFk { get; set; }

        public int? ProductFk { get; set; }

        public DateTime? ReturnDate { get; set; }

        public string ReturnStatus { get; set; }

        public int? UserFk { get; set; }
    }
}
