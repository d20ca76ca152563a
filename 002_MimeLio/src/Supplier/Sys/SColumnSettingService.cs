/*
 * Keeps each operator's per-report grid column settings in t_web_supp_sheet_detail_info, keyed by
 * oper_id and main_name. GetColSettingList reads those rows, trims them into models, and turns the
 * print_flag and display_flag text into IsPrint and IsDisplay booleans. SaveColSetting does the
 * reverse: inside one transaction it deletes the operator's rows for the report and inserts one
 * row per model, writing '1' or '0' back from the booleans. ClearColSetting only deletes. Both
 * write methods log errors and report the result through a WebResponseModel instead of throwing.
 */
using EVMETOR.Core.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using AlvaTo;
using AlvaTo.Models;
using AlvaTo.Entities.Sys;
using AlvaTo.Models.Sys;
using AlvaTo.Supplier.Sys;

namespace MimeLio.Supplier.Sys
{
    public class SColumnSettingService : ServiceBase, ISColumnSettingService
    {
        /// <summary>
        /// Only the repository's DatabaseHelper is used, for raw SQL against the settings table.
        /// </summary>
        private IRepository<SheetDetailInfo> _colSettingRepository;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="colSettingRepository"></param>
        public SColumnSettingService(IRepository<SheetDetailInfo> colSettingRepository)
        {
            _colSettingRepository = colSettingRepository;
        }


        /// <summary>
        /// 获取列设置集合
        /// </summary>
        /// <param name="reportName"></param>
        /// <param name="operID"></param>
        /// <returns></returns>
        public IList<SheetDetailInfoModel> GetColSettingList(string reportName, string operID)
        {
            IList<SheetDetailInfoModel> listSheet = new List<SheetDetailInfoModel>();
            // Each column is trimmed in SQL so padded values come back without spaces; the aliases
            // are the names read from each row below.
            var sql = @"select ltrim(rtrim(title_label)) as Titlelabel,ltrim(rtrim(head_name)) as Headname,
                                 ltrim(rtrim(column_code)) as Columncode,
                                 ltrim(rtrim(print_flag)) as Printflag, ltrim(rtrim(display_flag)) as Displayflag 
                                 from t_web_supp_sheet_detail_info where oper_id=@operID and main_name=@mainName ";
            var dt = _colSettingRepository.DatabaseHelper.ExecuteQueryAsDataTable(sql, CommandType.Text,
                                            new[] {                            
                                   new SqlParameter("@operID",operID.Trim()) {SqlDbType = SqlDbType.VarChar, Size = 8},
                                   new SqlParameter("@mainName",reportName.Trim()) {SqlDbType = SqlDbType.VarChar, Size = 40}    
                                   });
            foreach (DataRow row in dt.Rows)
            {
                var sheetDetailModel = new SheetDetailInfoModel
                {
                    MainName = reportName.Trim(),
                    Columncode = row["Columncode"].ToString(),
                    Titlelabel = row["Titlelabel"].ToString(),
                    Headname = row["Headname"].ToString(),
                    Printflag = row["Printflag"].ToString(),
                    Displayflag = row["Displayflag"].ToString()
                };
                // A blank custom header falls back to the column's title label.
                if (String.IsNullOrWhiteSpace(sheetDetailModel.Headname))
                {
                    sheetDetailModel.Headname = sheetDetailModel.Titlelabel;
                }


                // Only a flag of exactly "0" turns printing off; "1", blank, null or any other
                // value means print.
                if (!String.IsNullOrWhiteSpace(sheetDetailModel.Printflag) && sheetDetailModel.Printflag == "0")
                {
                    sheetDetailModel.IsPrint = false;
                }
                else
                {
                    sheetDetailModel.IsPrint = true;
                }
                // The display flag follows the same rule: only "0" hides the column.
                if (!String.IsNullOrWhiteSpace(sheetDetailModel.Displayflag) && sheetDetailModel.Displayflag == "0")
                {
                    sheetDetailModel.IsDisplay = false;
                }
                else
                {
                    sheetDetailModel.IsDisplay = true;
                }

                listSheet.Add(sheetDetailModel);
            }
            return listSheet;
        }


        /// <summary>
        /// 保存列设置
        /// </summary>
        /// <param name="reportName"></param>
        /// <param name="gridID"></param>
        /// <param name="operID"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        public WebResponseModel SaveColSetting(string reportName, string gridID, string operID, List<SheetDetailInfoModel> list)
        {
            // The delete and all inserts run in one ReadCommitted transaction, so a failure part
            // way leaves the earlier settings unchanged.
            var transaction = _colSettingRepository.DatabaseHelper.BeginTransaction(IsolationLevel.ReadCommitted);
            try
            {
                var command = transaction.Connection.CreateCommand();
                command.CommandType = CommandType.Text;
                command.Transaction = transaction;
                // Deleting first makes the save a full replace, not an append; an empty list
                // therefore leaves the operator with no rows for this report.
                command.CommandText = @"delete t_web_supp_sheet_detail_info where oper_id=@operID and main_name=@mainName ";
                command.Parameters.Clear();
                command.Parameters.AddRange(new[] {                            
                                   new SqlParameter("@operID",operID.Trim()) {SqlDbType = SqlDbType.VarChar, Size = 8},
                                   new SqlParameter("@mainName",reportName.Trim()) {SqlDbType = SqlDbType.VarChar, Size = 40}    
                                   });
                command.ExecuteNonQuery();


                foreach (var model in list)
                {
                    // Every inserted row gets template_name '默认方案' and order_no 0, and column_code
                    // is stored again as head_code.
                    command.CommandText = @"INSERT INTO t_web_supp_sheet_detail_info (main_name,template_name,dw_name,title_label,column_code,head_name,head_code,print_flag,display_flag,order_no,oper_id ) 
                                                VALUES (@MainName,'默认方案',@gridID,@Titlelabel,@Columncode,@Headname,@Columncode,@Printflag,@Displayflag,0, @Operid)";
                    command.Parameters.Clear();
                    // The flags are written into the caller's models, so the list returned in Data
                    // carries "1"/"0" matching IsPrint and IsDisplay.
                    if (model.IsPrint)
                    {
                        model.Printflag = "1";
                    }
                    else
                    {
                        model.Printflag = "0";
                    }
                    if (model.IsDisplay)
                    {
                        model.Displayflag = "1";
                    }
                    else
                    {
                        model.Displayflag = "0";
                    }

                    command.Parameters.AddRange(new[] {                            
                                   new SqlParameter("@MainName",reportName.Trim()) {SqlDbType = SqlDbType.VarChar, Size = 40},
                                    new SqlParameter("@gridID",gridID.Trim()) {SqlDbType = SqlDbType.VarChar, Size = 40},
                                    new SqlParameter("@Titlelabel",model.Titlelabel){SqlDbType = SqlDbType.VarChar,Size =40},
                                    new SqlParameter("@Columncode",model.Columncode){SqlDbType = SqlDbType.VarChar,Size =50},
                                    new SqlParameter("@Headname",model.Headname){SqlDbType = SqlDbType.VarChar,Size =40},                                            
                                    new SqlParameter("@Printflag",model.Printflag){SqlDbType = SqlDbType.Char,Size =1},
                                    new SqlParameter("@Displayflag",model.Displayflag){SqlDbType = SqlDbType.Char,Size =1},
                                    new SqlParameter("@Operid",operID.Trim()) {SqlDbType = SqlDbType.VarChar, Size = 8}});
                    command.ExecuteNonQuery();
                }

                // Commit happens only after every insert succeeds; any exception goes to the
                // rollback below.
                transaction.Commit();
                return new WebResponseModel() { Success = true, Data = list, Message = "保存成功!" };
            }
            catch (Exception ex)
            {
                // After rollback and logging, control falls through to the failure response at the
                // end of the method.
                transaction.Rollback();
                transaction.Dispose();
                Logger.Error("列设置保存错误", ex);
            }

            return new WebResponseModel() { Success = false, Message = "保存失败,服务器内部错误!" };
        }

        /// <summary>
        /// 清空用户列设置
        /// </summary>
        /// <param name="reportName"></param>
        /// <param name="operID"></param>
        /// <returns></returns>
        public WebResponseModel ClearColSetting(string reportName, string operID)
        {
            try
            {
                // A single delete statement with no transaction; unlike SaveColSetting, its
                // parameters declare no size.
                var sql = "delete t_web_supp_sheet_detail_info where oper_id=@operID and main_name=@mainName";
                _colSettingRepository.DatabaseHelper.ExecuteNonQuery(sql, CommandType.Text,
                                           new[] {                            
                                   new SqlParameter("@operID",operID.Trim()) {SqlDbType = SqlDbType.VarChar},
                                   new SqlParameter("@mainName",reportName.Trim()) {SqlDbType = SqlDbType.VarChar}    
                                   });

                return new WebResponseModel() { Success = true, Message = "清空列设置成功!" };

            }
            catch (Exception ex)
            {
                Logger.Error("清空列设置错误", ex);

            }

            // Reached only when the delete threw.
            return new WebResponseModel() { Success = false, Message = "清空列设置失败,服务器内部错误!" };
        }
    }

}
