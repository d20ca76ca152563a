/*
 * Holds one ReportWeb record as virtual, settable properties. Most are strings, and FlowId and
 * QueryDay are decimals that read 0 when unset.
 */
using EVMETOR.Core.Data;
using System;

namespace AlvaTo.Entities.Report
{
    [Serializable]
    public class ReportWeb
        : BaseEntity
    {
        public virtual  decimal            FlowId             {get; set;} 
        public virtual  string             ReportName         {get; set;}  
        public virtual  string             GrXcolumn          {get; set;}  
        public virtual  string             GrYcolumn          {get; set;}  
        public virtual  string             QueryCondition     {get; set;} 
        public virtual  decimal            QueryDay           {get; set;}  
        public virtual  string             ExeUrl             {get; set;}  
        public virtual  string             ExeProcedure       {get; set;}  
        /// <summary>
        /// EnablePage is a string, not a bool, so it holds whatever text is stored rather than true
        /// or false.
        /// </summary>
        public virtual  string             EnablePage         {get; set;}   
    }
}
