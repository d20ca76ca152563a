/*
 * Stores each operator's column settings for a report in t_sys_sheet_detail_info, keyed by
 * operator id and report name (main_name). GetColSettingList reads those rows and turns the text
 * flags into booleans. SaveColSetting does the reverse, replacing the stored rows in one
 * transaction by deleting them and then inserting each item. ClearColSetting deletes the same rows
 * as a single statement. All three methods trim the operator id and report name so they address
 * the same rows. Save and clear catch failures, log them and return Success = false instead of
 * throwing.
 */
using EVMETOR.Core.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using AlvaTo.Entities.Sys;
using AlvaTo.Models;
using AlvaTo.Models.Sys;
using AlvaTo.ReportManage.Sys;

namespace MimeLio.ReportManage.Sys
{
    public class RColumnSettingService : ServiceBase, IRColumnSettingService
    {
        #region Fields
        /// <summary>
        /// Only the repository's DatabaseHelper is used here, to run raw SQL against
        /// t_sys_sheet_detail_info.
        /// </summary>
        private IRepository<SheetDetailInfo> _colSettingRepository;
        #endregion

        #region constructor
        public RColumnSettingService(IRepository<SheetDetailInfo> colSettingRepository)
        {
            _colSettingRepository = colSettingRepository;
        }
        #endregion

        #region 获取列设置列表
        /// <summary>
        /// 获取列设置列表
        /// </summary>
        /// <param name="reportName">报表名</param>
        /// <param name="operID">操作员</param>
        /// <returns></returns>
        public IList<SheetDetailInfoModel> GetColSettingList(string reportName, string operID)
        {
            IList<SheetDetailInfoModel> ColumnSettingInfoes = new List<SheetDetailInfoModel>();
            // The SQL trims every text column so that padded values such as "0 " compare equal to
            // "0" in the flag checks below.
            string strsql = @"select ltrim(rtrim(title_label)) as Titlelabel,ltrim(rtrim(head_name)) as Headname,
                                 ltrim(rtrim(column_code)) as Columncode,
                                 ltrim(rtrim(print_flag)) as Printflag, ltrim(rtrim(display_flag)) as Displayflag 
                                 from t_sys_sheet_detail_info where oper_id=@operID and main_name=@mainName ";

             // Both filter values are trimmed, so a null operID or reportName throws on Trim
             // before the query runs.
             DataTable dt= _colSettingRepository.DatabaseHelper.ExecuteQueryAsDataTable(strsql, CommandType.Text,
                new SqlParameter("@operID",operID.Trim()) { SqlDbType=SqlDbType.VarChar},
                new SqlParameter("@mainName", reportName.Trim()) { SqlDbType = SqlDbType.VarChar } 
                );
           SheetDetailInfoModel model;
             foreach (DataRow dr in dt.Rows)
             {
                 model = new SheetDetailInfoModel()
                 {
                     MainName = reportName.Trim(),//主数据窗口名
                     Columncode = dr["Columncode"].ToString(),
                     Titlelabel = dr["Titlelabel"].ToString(),//数据窗列名
                     Headname = dr["Headname"].ToString(),//标题头
                     Printflag = dr["Printflag"].ToString(),//打印标记
                     Displayflag = dr["Displayflag"].ToString()//显示标记
                 };
                // An empty or whitespace head name falls back to the title label, so the caller
                // still gets a caption whenever a title label exists.
                if (string.IsNullOrWhiteSpace(model.Headname))
                {
                    model.Headname = model.Titlelabel;
                }
                // Only the exact string "0" means not printed, so an empty value (a DBNull cell
                // becomes "" through ToString), "1" or any other text counts as printed.
                if (!string.IsNullOrWhiteSpace(model.Printflag) && model.Printflag == "0")
                {
                    model.IsPrint = false;
                }
                else
                {
                    model.IsPrint = true;
                }
                // This uses the same rule as the print flag: "0" hides the column and anything
                // else, including an empty value, shows it.
                if (!string.IsNullOrWhiteSpace(model.Displayflag) && model.Displayflag == "0")
                {
                    model.IsDisplay = false;
                }
                else
                {
                    model.IsDisplay = true;
                }
                ColumnSettingInfoes.Add(model);
             }
             return ColumnSettingInfoes;
        }
        #endregion

        #region 保存列设置
        public WebResponseModel SaveColSetting(string reportName,string gridID, string operID, List<SheetDetailInfoModel> list)
        {
            // The ReadCommitted transaction groups the delete and every insert, so the stored set
            // is replaced as a whole, or the catch block rolls it back.
            var dbTrans = _colSettingRepository.DatabaseHelper.BeginTransaction(IsolationLevel.ReadCommitted);//开启事物

            try
            {
                // One command is reused for every statement, and its parameters are cleared before
                // each one so that names from the previous statement do not linger.
                var dbCommand = dbTrans.Connection.CreateCommand();
                dbCommand.CommandType = CommandType.Text;
                dbCommand.Transaction = dbTrans;

                  // Deleting first makes the list a full replacement, so an empty list leaves no
                  // rows for this operator and report.
                  dbCommand.CommandText = @"delete t_sys_sheet_detail_info where oper_id=@operID and main_name=@mainName ";
                  dbCommand.Parameters.Clear();
                  dbCommand.Parameters.AddRange(new SqlParameter[]{
                 new SqlParameter("@operID",operID.Trim()) { SqlDbType = SqlDbType.VarChar },
                 new SqlParameter("@mainName", reportName.Trim()) { SqlDbType = SqlDbType.VarChar }                     
                    });//窗口
                  dbCommand.ExecuteNonQuery();//执行保存sql

                foreach (var SheetDetailInfo in list)
                {
                    // template_name is a fixed literal, dw_name comes from gridID, head_code
                    // repeats the column code and order_no is 0 for every row, so the list order
                    // is not stored.
                    dbCommand.CommandText = @"INSERT INTO t_sys_sheet_detail_info (main_name,template_name,dw_name,title_label,column_code,head_name,head_code,print_flag,display_flag,order_no,oper_id ) 
                                                VALUES (@MainName,'默认方案',@gridID,@Titlelabel,@Columncode,@Headname,@Columncode,@Printflag,@Displayflag,0, @Operid)";
                    dbCommand.Parameters.Clear();
                    // The booleans are written back onto the caller's items as "1"/"0", so the
                    // list returned in Data carries the updated flag strings.
                    if (SheetDetailInfo.IsPrint)//打印
                    {
                        SheetDetailInfo.Printflag = "1";
                    }
                    else
                    {
                        SheetDetailInfo.Printflag = "0";
                    }
                    if (SheetDetailInfo.IsDisplay)//显示
                    {
                        SheetDetailInfo.Displayflag = "1";
                    }
                    else
                    {
                        SheetDetailInfo.Displayflag = "0";
                    }
                    dbCommand.Parameters.AddRange(new SqlParameter[]{
                 new SqlParameter("@MainName", reportName.Trim()),//窗口
                 new SqlParameter("@gridID", gridID.Trim()),//窗口
                 new SqlParameter("@Titlelabel", SheetDetailInfo.Titlelabel),//列名
                 new SqlParameter("@Columncode", SheetDetailInfo.Columncode),//列编码标记
                 new SqlParameter("@Headname", SheetDetailInfo.Headname),//标题头               
                 new SqlParameter("@Printflag", SheetDetailInfo.Printflag),//打印标记
                 new SqlParameter("@Displayflag", SheetDetailInfo.Displayflag),//显示标记
                 new SqlParameter("@Operid", operID.Trim())
                    });//窗口
                    dbCommand.ExecuteNonQuery();//执行保存sql
                }

                // The commit runs only after every insert has succeeded.
                dbTrans.Commit();//提交事物

                return new WebResponseModel()
                {
                    Success = true,
                    Data = list,
                    Message = "保存成功!"
                };
            }
            catch (Exception ex)
            {
                // The rollback also undoes the delete, so the previously stored settings stay in
                // place when any insert fails.
                dbTrans.Rollback();
                dbTrans.Dispose();
                Logger.Error("列设置保存错误", ex);
                return new WebResponseModel()
                {
                    Success = false,
                    Message = "保存失败,服务器内部错误!"
                };
            }
        }
        #endregion

        #region 清空列设置项

        /// <summary>
        /// This runs the same delete as SaveColSetting but without a transaction, because it is a
        /// single statement.
        /// </summary>
        public WebResponseModel ClearColSetting(string reportName,string operID)
        {
            try
            {
                string strsql = @"delete t_sys_sheet_detail_info where oper_id=@operID and main_name=@mainName";
                _colSettingRepository.DatabaseHelper.ExecuteNonQuery(strsql, CommandType.Text,
                     new SqlParameter("@operID", operID.Trim()) { SqlDbType=SqlDbType.VarChar},                      
                    new SqlParameter("@mainName", reportName.Trim()) { SqlDbType=SqlDbType.VarChar} 
                    );//执行保存sql
                return new WebResponseModel()
                {
                    Success = true,
                    Message = "清空列设置成功!"
                };
            }
            catch (Exception ex)
            {
                Logger.Error("清空列设置错误", ex);
                return new WebResponseModel()
                {
                    Success = false,
                    Message = "清空列设置失败,服务器内部错误!"
                };
            }
        }

        #endregion

    }
}
