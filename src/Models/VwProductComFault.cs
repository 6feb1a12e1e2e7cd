/*
 * Property bag with no logic that carries a fault text and description for a product, with its
 * name, a date, an active flag and three int links.
 */
using System;

namespace CyveDex.Models
{
    public class VwProductComFault
    {
        public int RegisComPk { get; set; }

        public int? ComplainFk { get; set; }

        public int? Userfk { get; set; }

        public int? ProductFk { get; set; }

        public string Fault { get; set; }

        public string Description { get; set; }

        public DateTime? cdate { get; set; }

        public bool? IsActive { get; set; }

        public string ProductName { get; set; }
    }
}
