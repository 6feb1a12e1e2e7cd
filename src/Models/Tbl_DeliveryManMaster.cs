/*
 * Entity for a delivery man: name, e-mail, phone, address, profile image, delpass, creation date
 * and active flag; keyed on DeliveryManPk.
 */
using System;

namespace CyveDex.Models
{
    public class Tbl_DeliveryManMaster
    {
        public int DeliveryManPk { get; set; }

        public DateTime? cdate { get; set; }

        public string DelAddrs { get; set; }

        public string delEmail { get; set; }

        public string DeliveryManName { get; set; }

        public string delpass { get; set; }

        public string DelPhone { get; set; }

        public string DelProfile { get; set; }

        public bool? IsActive { get; set; }
    }
}
