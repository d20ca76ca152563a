/*
 * Maps WebUser properties onto columns of the t_sys_webuser table through the fluent
 * EntityMappingConfiguration API, and all of the work happens in the constructor. Each property
 * chain names its column, marks it required, sets a maximum length and ends with
 * AddToEntityMapping, so a property with no chain here is left out of this mapping. The login, IP,
 * time and date columns also call ValueOnEmptyString(null), while the flag, name and password
 * columns do not. The configuration's own AddToEntityMapping call comes only after every property
 * has been registered.
 */
using System.Linq.Expressions;
using EVMETOR.Core.Data;
using EVMETOR.Core.Data.Mapping;

namespace AlvaTo.Entities.Sys
{
    /// <summary>
	/// 客户端用户-映射关系
	/// </summary>
	public class WebuserMap : EntityMappingConfiguration<WebUser>
    {
        public WebuserMap()
        {
            #region 表映射

            this.Table("t_sys_webuser");
            #endregion

            #region 主键映射

            // web_id is the only column marked as primary key, and it is limited to six
            // characters.
            this.Property(entity => entity.WebId).HasColumnName("web_id").HasRequired().HasPrimaryKey().HasMaxLength(6)
                .AddToEntityMapping();

            #endregion

            #region 非主键字段

            // The name and password columns are required and have no ValueOnEmptyString call,
            // unlike the login and date columns further down.
            this.Property(entity => entity.WebName).HasColumnName("web_name").HasRequired().HasMaxLength(30)
                              .AddToEntityMapping();
            this.Property(entity => entity.WebPwd).HasColumnName("web_pwd").HasRequired().HasMaxLength(20)
                              .AddToEntityMapping();
            // Each flag column, here and later for index_flag and web_status, is limited to a
            // single character.
            this.Property(entity => entity.SupcustFlag).HasColumnName("supcust_flag").HasRequired().HasMaxLength(1)
                              .AddToEntityMapping();
            this.Property(entity => entity.ReportFlag).HasColumnName("report_flag").HasRequired().HasMaxLength(1)
                              .AddToEntityMapping();
            this.Property(entity => entity.WholesaleFlag).HasColumnName("wholesale_flag").HasRequired().HasMaxLength(1)
                              .AddToEntityMapping();
            this.Property(entity => entity.SheetFlag).HasColumnName("sheet_flag").HasRequired().HasMaxLength(1)
                              .AddToEntityMapping();
            this.Property(entity => entity.BranchFlag).HasColumnName("branch_flag").HasRequired().HasMaxLength(1)
                              .AddToEntityMapping();
            // Each login_ column passes null to ValueOnEmptyString and allows up to 20 characters.
            this.Property(entity => entity.LoginSupcust).HasColumnName("login_supcust").HasRequired().ValueOnEmptyString(null).HasMaxLength(20)
                              .AddToEntityMapping();
            this.Property(entity => entity.LoginReport).HasColumnName("login_report").HasRequired().ValueOnEmptyString(null).HasMaxLength(20)
                              .AddToEntityMapping();
            this.Property(entity => entity.LoginWholesale).HasColumnName("login_wholesale").HasRequired().ValueOnEmptyString(null).HasMaxLength(20)
                              .AddToEntityMapping();
            this.Property(entity => entity.LoginSheet).HasColumnName("login_sheet").HasRequired().ValueOnEmptyString(null).HasMaxLength(20)
                              .AddToEntityMapping();            
            // This property keeps the column's own underscored name, sheet_branch, and is capped
            // at 10 characters rather than 20.
            this.Property(entity => entity.sheet_branch).HasColumnName("sheet_branch").HasRequired().ValueOnEmptyString(null).HasMaxLength(10)
                              .AddToEntityMapping();            
            this.Property(entity => entity.LoginBranch).HasColumnName("login_branch").HasRequired().ValueOnEmptyString(null).HasMaxLength(20)
                              .AddToEntityMapping();            
            this.Property(entity => entity.IndexFlag).HasColumnName("index_flag").HasRequired().HasMaxLength(1)
                              .AddToEntityMapping();
            this.Property(entity => entity.UserIp).HasColumnName("user_ip").HasRequired().ValueOnEmptyString(null).HasMaxLength(16)
                              .AddToEntityMapping();
            // login_itme and valid_date both allow 8 characters, and user_ip above is the only
            // column allowed 16.
            this.Property(entity => entity.LoginItme).HasColumnName("login_itme").HasRequired().ValueOnEmptyString(null).HasMaxLength(8)
                              .AddToEntityMapping();
            this.Property(entity => entity.WebStatus).HasColumnName("web_status").HasRequired().HasMaxLength(1)
                              .AddToEntityMapping();
            this.Property(entity => entity.ValidDate).HasColumnName("valid_date").HasRequired().ValueOnEmptyString(null).HasMaxLength(8)
                              .AddToEntityMapping();
            #endregion
            this.AddToEntityMapping();
        }
    }
}
