/*
 * Holds one web access log entry: access time, remark, operator, supplier and computer
 * information.
 */
using System;

namespace AlvaTo.Models.Sys
{
    public class WeblogModel
    {
        public DateTime AccessDate { get; set; }
        public string Remark { get; set; }
        public string OperId { get; set; }
        public string SupcustNo { get; set; }
        public string ComputerInfo { get; set; }
    }
}
