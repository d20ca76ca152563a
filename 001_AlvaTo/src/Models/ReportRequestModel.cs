/*
 * Holds a report request's titles, grid-column spec, query address and filter as strings, matching
 * BaseReportModel's fields except Key and CreateDate.
 */
using System;
using System.Web;

using AlvaTo.Models.Report;

namespace AlvaTo.Models
{
    public class ReportRequestModel 
    {
        public String PrintTitle { get; set; }
        public String ShowTitle { get; set; }
        public String GridColumns { get; set; }
        public String QueryAddress { get; set; }
        public String Filter { get; set; }
    }
}
