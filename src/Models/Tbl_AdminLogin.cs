/*
 * Entity for a staff login: name, e-mail, password, role in AdminType and active flag, keyed on
 * AdminIdPk.
 */
using System;

namespace CyveDex.Models
{
    public class Tbl_AdminLogin
    {
        public int AdminIdPk { get; set; }

        public string AdminType { get; set; }

        public string Email { get; set; }

        public bool? IsActive { get; set; }

        public string Name { get; set; }

        public string Password { get; set; }
    }
}
