/*
 * Wraps stored procedures and fixed queries behind the injected database helper. It generates
 * sheet numbers, checks and rolls back sheets, and lists operators, blood types and nations as
 * No/Name rows. Each method builds its own parameters and makes one call to the helper, and no
 * state other than the helper is shared.
 */
using AutoMapper;
using EVMETOR.Core.Data;
using System.Data.SqlClient;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using EVMETOR.Core;
using AlvaTo.Common;
using AlvaTo.Models.BaseData;
using AlvaTo.Models.Order;
using AlvaTo.Utils;

namespace MimeLio.Common
{
    /// <summary>
    /// 公共方法
    /// </summary>
    public class CommonService : ICommonService
    {
        /// <summary>
        /// 数据库操作类
        /// </summary>
        private IDatabaseHelper _helper;

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="dbHelper"></param>
        public CommonService(IDatabaseHelper dbHelper)
        {
            _helper = dbHelper;
        }

        /// <summary>
        /// 获取单号
        /// </summary>
        /// <param name="sheetType"></param>
        /// <param name="branchNo"></param>
        /// <returns></returns>
        public string CreateSheetNo(string sheetType, string branchNo)
        {
            string sheetNo = string.Empty;
            // @v_no is an output parameter and must stay at index 2, because its value is read
            // back by position after the call.
            SqlParameter[] sheetParams = new SqlParameter[]{new SqlParameter("@sheet_id",sheetType) { SqlDbType=SqlDbType.VarChar,Size=30},
                    new SqlParameter("@branch_no",branchNo) { SqlDbType=SqlDbType.VarChar,Size=SystemJoinContext.Current.BranchLength},
                    new SqlParameter("@v_no",sheetNo){ SqlDbType=SqlDbType.VarChar,Size=30,Direction=ParameterDirection.Output}
                };

            _helper.ExecuteNonQuery("pr_getsheetno", CommandType.StoredProcedure, sheetParams);
            // A NULL output comes back as DBNull, whose ToString gives an empty string.
            sheetNo = sheetParams[2].Value.ToString();
            return sheetNo;
        }

        /// <summary>
        /// 订单校验
        /// </summary>
        /// <param name="sheetType"></param>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        public SheetApproveCheckModel SheetCheck(string sheetType, string sheetNo)
        {
            // @trans_no is VarChar(2) and @sheet_no is VarChar(20); longer values are cut to those
            // sizes.
            SqlParameter[] checkSheetUserParams = new SqlParameter[]{ new SqlParameter("@trans_no",sheetType) { SqlDbType=SqlDbType.VarChar,Size=2},
                    new SqlParameter("@sheet_no",sheetNo) { SqlDbType=SqlDbType.VarChar,Size=20}
                };
            var result = _helper.ExecuteQueryAsList<SheetApproveCheckModel>("pr_sheet_approve_check", CommandType.StoredProcedure, checkSheetUserParams);
            // Only a null list triggers the fallback. An empty list makes FirstOrDefault hand null
            // to the caller instead.
            if (result != null)
            {
                return result.FirstOrDefault();
            }
            // The fallback reports result "N" together with an error message.
            return new SheetApproveCheckModel() { result = "N", message = "订单校验出错" };
        }

        /// <summary>
        /// 订单回退
        /// </summary>
        /// <param name="sheet_no"></param>
        /// <returns></returns>
        public SheetApproveCheckModel BackSheet(string sheet_no)
        {
            SqlParameter[] checkSheetUserParams = new SqlParameter[]{ new SqlParameter("@sheet_no",sheet_no) { SqlDbType=SqlDbType.VarChar,Size=20}};
            // Has the same shape as SheetCheck but calls pr_iq_sheet_differ with only the sheet
            // number. Its fallback reuses the check error message.
            var rs = _helper.ExecuteQueryAsList<SheetApproveCheckModel>("pr_iq_sheet_differ", CommandType.StoredProcedure, checkSheetUserParams);
            if (rs != null)
            {
                return rs.FirstOrDefault();
            }
            return new SheetApproveCheckModel() { result = "N", message = "订单校验出错" };
        }
        /// <summary>
        /// 获取所有操作员
        /// </summary>
        /// <returns></returns>
        public IList<CommonDataModel> GetOperatorAll()
        {
            #region sql
            // Rows whose oper_type is '角色' are excluded, and the list is ordered by oper_id.
            string sql = @"
                SELECT oper_id AS NO,oper_name AS Name,oper_pw,oper_status,oper_type
                FROM t_sys_operator
                where oper_type <> '角色'
                ORDER BY oper_id
            ";
            #endregion
            var rs = _helper.ExecuteQueryAsList<CommonDataModel>(sql, CommandType.Text);
            return rs;
        }

        /// <summary>
        /// 获取血型
        /// </summary>
        /// <returns></returns>
        public IList<CommonDataModel> GetBloodTypeAll()
        {
            #region sql
            // The {0} placeholder is filled with an empty condition before the text goes to the
            // server.
            string sql = @"
                SELECT * FROM (
	                SELECT 'A' AS No,'A' AS Name UNION ALL 
	                SELECT 'B' AS No,'B' AS Name UNION ALL
	                SELECT 'O' AS No,'O' AS Name UNION ALL
	                SELECT 'AB' AS No,'AB' AS Name
                )a WHERE 1=1 {0}
            ";
            #endregion
            // Returns the four fixed values A, B, O and AB, with No equal to Name; no table is
            // read.
            var rs = _helper.ExecuteQueryAsList<CommonDataModel>(string.Format(sql, string.Empty), CommandType.Text);
            return rs;
        }

        /// <summary>
        /// 获取民族
        /// </summary>
        /// <returns></returns>
        public IList<CommonDataModel> GetNationAll()
        {
            #region sql
            // Eight fixed rows are built with UNION ALL, the last being the catch-all '其他'. No and
            // Name hold the same text.
            string sql = @"
                SELECT * FROM (
	                SELECT '汉族' AS No,'汉族' AS Name UNION ALL 
	                SELECT '蒙古族' AS No,'蒙古族' AS Name UNION ALL
	                SELECT '回族' AS No,'回族' AS Name UNION ALL
	                SELECT '藏族' AS No,'藏族' AS Name UNION ALL
                    SELECT '苗族' AS No,'苗族' AS Name UNION ALL
                    SELECT '维吾尔族' AS No,'维吾尔族' AS Name UNION ALL
                    SELECT '壮族' AS No,'壮族' AS Name UNION ALL
                    SELECT '其他' AS No,'其他' AS Name
                )a WHERE 1=1 {0}
            ";
            #endregion
            // The placeholder is filled with an empty string, so WHERE 1=1 keeps all eight rows.
            var rs = _helper.ExecuteQueryAsList<CommonDataModel>(string.Format(sql, string.Empty), CommandType.Text);
            return rs;
        }
    }
}
