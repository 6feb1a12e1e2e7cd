/*
 * Entity for a distributor account with name, e-mail, contact number, address, profile image,
 * passwordOfDist and active flag; keyed on dist_pk, which the tests look up by emailOfDist.
 */
using System;

namespace CyveDex.Models
{
    public class Tbl_Distributor
    {
        public int dist_pk { get; set; }

        public string AddressofDist { get; set; }

        public DateTime? Cdate { get; set; }

        public string contactNoofDist { get; set; }

        public string emailOfDist { get; set; }

        public bool? IsActive { get; set; }

        public string nameOfDist { get; set; }

        public string passwordOfDist { get; set; }

        public string ProfileOfDist { get; set; }
    }
}
