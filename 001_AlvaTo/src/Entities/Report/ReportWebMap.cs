/*
 * Maps the ReportWeb entity to the t_sys_report_web table in the same way as the item map. The
 * constructor names the table, chains one property per column with a column name, a required flag
 * and a maximum length, marks FlowId as the only primary key, and ends with a call to
 * AddToEntityMapping on the map.
 */
using EVMETOR.Core.Data.Mapping;

namespace AlvaTo.Entities.Report
{
    /// <summary>
    /// 网页报表映射
    /// </summary>
    public class ReportWebMap : EntityMappingConfiguration<ReportWeb>
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ReportWebMap()
        {
            Table("t_sys_report_web");
            this.Property(entity => entity.FlowId).HasColumnName("flow_id").HasRequired(false).HasMaxLength(14).HasPrimaryKey().AddToEntityMapping();
            this.Property(entity => entity.ReportName).HasColumnName("report_name").HasRequired(true).HasMaxLength(40).AddToEntityMapping();
            this.Property(entity => entity.GrXcolumn).HasColumnName("gr_xcolumn").HasRequired(true).HasMaxLength(40).AddToEntityMapping();
            this.Property(entity => entity.GrYcolumn).HasColumnName("gr_ycolumn").HasRequired(true).HasMaxLength(40).AddToEntityMapping();
            // query_condition allows 512 characters, the widest limit in this map, and the two
            // exe_ columns each allow 255.
            this.Property(entity => entity.QueryCondition).HasColumnName("query_condition").HasRequired(true).HasMaxLength(512).AddToEntityMapping();
            this.Property(entity => entity.QueryDay).HasColumnName("query_day").HasRequired(true).HasMaxLength(3).AddToEntityMapping();
            this.Property(entity => entity.ExeUrl).HasColumnName("exe_url").HasRequired(true).HasMaxLength(255).AddToEntityMapping();
            this.Property(entity => entity.ExeProcedure).HasColumnName("exe_procedure").HasRequired(true).HasMaxLength(255).AddToEntityMapping();
            // EnablePage is stored in a column named is_page that is one character long, so the
            // property name and the column name differ here.
            this.Property(entity => entity.EnablePage).HasColumnName("is_page").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            this.AddToEntityMapping();
        }
    }
}
