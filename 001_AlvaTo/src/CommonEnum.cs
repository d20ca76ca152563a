/*
 * Holds the enums whose integer values go into report stored-procedure parameters, plus two
 * helpers. ToValue turns any enum into its number, and ToFooter hands a DataTable to Utility.
 * Several names share one value, so callers should pass numbers and not names.
 */
using System;
using System.Data;
using AlvaTo.Utils;

namespace AlvaTo
{
    /// <summary>
    /// 公共枚举。报表存储过程的参数值：sum_flag 0=汇总(掩码表) 2=明细(实体表)，is_chart 0=表格 1=图形；
    /// 同一取值的各个名称为各模块沿用的叫法。
    /// </summary>
    public static class CommonEnum
    {
        /// <summary>
        /// 报表查询类型(sum_flag)
        /// </summary>
        public enum ReportFlag
        {
            /// <summary>
            /// Every ReportFlag name is 0 or 2. For example, ReportFlag.Detaile.ToValue() and
            /// ReportFlag.分页.ToValue() both give 2, and the two compare equal. ToString on a shared
            /// value may return any of its names.
            /// </summary>
            Total = 0,
            SUM = 0,
            TotalData = 0,
            ReportFlagMask = 0,
            Detaile = 2,
            Master = 2,
            ResultData = 2,
            ReportFlagEntity = 2,
            分页 = 2
        }

        /// <summary>
        /// 报表展现类型(is_chart)
        /// </summary>
        public enum ReportType
        {
            Table = 0,
            General = 0,
            ReportTypeGrid = 0,
            Chart = 1,
            ReportTypeChart = 1,
            图形 = 1
        }

        /// <summary>
        /// 登录的业务系统；CS开头的为客户端跳转进入的同一系统
        /// </summary>
        public enum SystemType
        {
            Default = 0,
            Supplier = 1,
            Report = 2,
            Wholesale = 3,
            Sheet = 4,
            Branch = 5,
            /// <summary>
            /// These are aliases, so CSSheet == Sheet == 4. A switch cannot list both names as
            /// separate cases.
            /// </summary>
            CSSupplier = Supplier,
            CSReport = Report,
            CSSheet = Sheet
        }

        /// <summary>
        /// 数据权限类型
        /// </summary>
        public enum DataGrant
        {
            BranchNo,
            SupplierNo,
            ClsNo,
            DeptCls
        }

        /// <summary>
        /// 枚举的整数值
        /// </summary>
        public static int ToValue(this Enum e)
        {
            // Convert.ToInt32 boxes the enum and reads its value, so SystemType.Branch gives 5.
            return Convert.ToInt32(e);
        }

        /// <summary>
        /// 由汇总数据生成表格合计行
        /// </summary>
        public static object ToFooter(DataTable dt, string titleField)
        {
            // Uses the DataTable overload: the row whose titleField text is "合计" supplies the
            // values, or the first row if there is none.
            return Utility.ToFooter(dt, titleField);
        }
    }
}
