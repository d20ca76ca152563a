/*
 * Reads and adds comments in t_web_article_comment, the table that ArticleService.FindData counts
 * for its comment number and per-user comment label. GetCommentList pages the comments of one
 * article whose audit_status is '0'. Add inserts new comments with that same status, so a
 * committed comment shows up in the list straight away. Both methods use the instance's database
 * helper.
 */
using System.Linq;
using EVMETOR.Core;
using EVMETOR.Core.Data;
using System;
using EVMETOR.Core.Utils;
using Newtonsoft.Json;
using System.Data;
using System.Data.SqlClient;
using AlvaTo.Entities.Article;
using AlvaTo.Models.Article;
using AlvaTo.Models;
using System.Collections.Generic;
using AlvaTo.Utils;
using AlvaTo.Supplier.Article;


namespace MimeLio.Supplier.Article
{
    /// <summary>
    /// 评论Service
    /// </summary>
    public class CommentService : ServiceBase,ICommentService
    {
        IDatabaseHelper _helper = InitDbHelper();

        /// <summary>
        /// Returns one page of an article's comments, newest first. Each author is named by
        /// supplier name when oper_id matches a supcust_no, and by oper_id otherwise. The total
        /// goes into request.TotalRecordCount, and a non-numeric articleId returns null.
        /// </summary>
        public IList<ArticleCommentModel> GetCommentList(WebRequestModel request)
        {
            int pageIndex = request.PageIndex;
            int pageSize = request.PageSize;
            var rules = request.GetCondictionRules();
            var articleId = rules.GetQueryCondiction<string>("articleId", false);
            decimal id = 0;
            if (!decimal.TryParse(articleId, out id))
            {
                return null;
            }
            var sql = @"SELECT ROW_NUMBER() OVER(ORDER BY a.oper_date desc) AS nums,
                            a.oper_id AS OperId,isnull(b.sup_name,a.oper_id) AS OperName,a.article_id as ArticleId,a.article_comment AS Comment,comment_level AS CommentLevel,a.oper_date AS OperDate 
                            FROM t_web_article_comment AS a
                            LEFT OUTER JOIN t_bd_supcust_info AS b ON a.oper_id = b.supcust_no
                            WHERE a.audit_status = '0' AND a.article_id = @ArticleId ";

            // For example, page 2 of size 15 gives @begin 16 and @end 30 within the nums ordering.
            SqlParameter[] prams = {
                                       new SqlParameter ("@ArticleId", id){SqlDbType = SqlDbType.Decimal, Size = 14},
                                       new SqlParameter ("@begin", (pageIndex-1)*pageSize+1){SqlDbType = SqlDbType.Int},
                                       new SqlParameter ("@end", pageIndex*pageSize){SqlDbType = SqlDbType.Int}
                                   };
            var paging = 0;
            sql = sql.StringToPagedDataSql();

            var list = _helper.GetPagedData<ArticleCommentModel>(sql, CommandType.Text, out paging, prams.ToList().CreateParameter());

            request.TotalRecordCount = paging;

            return list;
        }

        /// <summary>
        /// Inserts a comment by the current operator inside a ReadCommitted transaction and returns
        /// the generated id as Data, also storing it in model.FlowId. The caller supplies only the
        /// article, the text and the level.
        /// </summary>
        public WebResponseModel Add(ArticleCommentModel model)
        {
            var operId = EVMETORContext.Current.CurrentUser.OperId;
            using (SqlTransaction trans = _helper.BeginTransaction(IsolationLevel.ReadCommitted) as SqlTransaction)
            {
                try
                {
                    model.OperId = operId;
                    model.OperDate = DateTime.Now;
                    // The audit fields are preset to status '0', an empty auditor and the fixed
                    // date 2000-01-01, which means a new comment already passes the list's
                    // audit_status filter.
                    model.AuditStatus = "0";
                    model.AuditId = "";
                    model.AuditDate = Convert.ToDateTime("2000-01-01");

                    SqlCommand Cmd = trans.Connection.CreateCommand();
                    Cmd.Transaction = trans;
                    Cmd.CommandType = CommandType.Text;

                    // The trailing SELECT @@IDENTITY returns the generated id in the same command,
                    // so ExecuteScalar can read it.
                    Cmd.CommandText = "INSERT INTO dbo.t_web_article_comment(article_id ,article_comment ,comment_level ,oper_id ,oper_date ,audit_status ,audit_id ,audit_date) VALUES(@article_id ,@article_comment ,@comment_level ,@oper_id ,@oper_date ,@audit_status ,@audit_id ,@audit_date) SELECT @@IDENTITY AS 'Identity'";
                    Cmd.Parameters.Clear();
                    Cmd.Parameters.AddRange(new[]{
                                                    new SqlParameter("@article_id", model.ArticleId){SqlDbType = SqlDbType.Decimal, Size = 14},
                                                    new SqlParameter("@comment_level", model.CommentLevel){SqlDbType = SqlDbType.Decimal, Size = 1},
                                                    new SqlParameter("@article_comment", model.Comment){SqlDbType = SqlDbType.VarChar, Size = 1000},
                                                    new SqlParameter("@oper_id", model.OperId){SqlDbType = SqlDbType.VarChar, Size = 30},
                                                    new SqlParameter("@oper_date", model.OperDate){SqlDbType = SqlDbType.DateTime},
                                                    new SqlParameter("@audit_status", model.AuditStatus){SqlDbType = SqlDbType.Char, Size = 1},
                                                    new SqlParameter("@audit_id", model.AuditId){SqlDbType = SqlDbType.VarChar, Size = 30},
                                                    new SqlParameter("@audit_date", model.AuditDate){SqlDbType = SqlDbType.DateTime},
                                                    });

                    var id = Cmd.ExecuteScalar();
                    int resultId = 0;
                    // A null or non-integer identity rolls back the insert and reports failure.
                    if (id == null || !int.TryParse(id.ToString(), out resultId))
                    {
                        trans.Rollback();
                        Logger.Error("评论添加失败!", null);
                        return new WebResponseModel { Success = false, Message = "服务器内部错误!" };
                    }
                    else
                    {
                        model.FlowId = resultId;

                        trans.Commit();
                        return new WebResponseModel { Success = true, Data = model.FlowId };
                    }
                }
                catch (Exception ex)
                {
                    // Any exception rolls back the insert and is logged, and the caller receives
                    // only the generic failure message.
                    trans.Rollback();
                    Logger.Error(ex, string.Empty);
                    return new WebResponseModel
                    {
                        Success = false,
                        Message = "服务器内部错误!"
                    };
                }
            }
        }
    }
}
