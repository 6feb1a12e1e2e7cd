/*
 * Entity for a fault description tied to another record by the pair MasterFk and MasterType; keyed
 * on FaultPk.
 */
using System;

namespace CyveDex.Models
{
    public class Tbl_Add_Fault
    {
        public int FaultPk { get; set; }

        public DateTime? cdate { get; set; }

        public string faultDes { get; set; }

        public bool? IsActive { get; set; }

        public int? MasterFk { get; set; }

        public string MasterType { get; set; }
    }
}
