/*
 * Carries one order number as a plain int; the context has no DbSet for it.
 */
using System;

namespace CyveDex.Models
{
    public class FindOrderNo
    {
        public int OrderNo { get; set; }
    }
}
