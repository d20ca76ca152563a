/*
 * Holds one grid column's settings: its field, title, row and column span, hidden flag, alignment,
 * formatter name and an exportVarChar flag.
 */
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Web;
namespace AlvaTo.Exporter
{
    public class Column
    {
        /// <summary>
        /// Spans start at 1, so a column that never sets them covers one row and one column.
        /// </summary>
        public Column()
        {
            this.rowspan = 1;
            this.colspan = 1;
        }
        public String field { get; set; }
        public string title { get; set; }
        public int rowspan { get; set; }
        public int colspan { get; set; }
        public bool hidden { get; set; }
        public string align { get; set; }
        public string formatter { get; set; }
        public bool exportVarChar { get; set; }
    }
}
