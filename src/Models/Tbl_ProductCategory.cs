/*
 * Entity for a product category with name, description, creation date and active flag; keyed on
 * CatePk.
 */
using System;

namespace CyveDex.Models
{
    public class Tbl_ProductCategory
    {
        public int CatePk { get; set; }

        public string CategoryName { get; set; }

        public DateTime? CreatedDate { get; set; }

        public string Description { get; set; }

        public bool? IsActive { get; set; }
    }
}
