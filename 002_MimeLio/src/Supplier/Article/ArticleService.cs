/*
 * Reads and writes news and announcement rows in t_web_article, plus the per-user read records in
 * t_web_article_read, for the current user taken from EVMETORContext. FindData and GetArticleInfo
 * query articles, and AddArticle inserts a new row with status '0'. UpdateArticle rewrites an
 * article's text fields, while SubmitArticle and DelArticle move its status to '1' or '9'. Those
 * three first load the row through an IRepository<ArticleInfo> and refuse it when its stored
 * status blocks the change. AddReadNote writes the read records that FindData, GetReadList and
 * GetNoReadList consult. The paged queries share one pattern: a ROW_NUMBER column named nums,
 * @begin and @end parameters, StringToPagedDataSql, and a paged helper call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using EVMETOR.Core;
using EVMETOR.Core.Data;
using EVMETOR.Core.Utils;
using System.Data.SqlClient;
using AlvaTo.Entities.Article;
using AlvaTo.Models.Article;
using AlvaTo.Models;
using AlvaTo.Utils;
using AlvaTo.Models.BaseData;
using AlvaTo.Supplier.Article;
using AlvaTo.Supplier.BaseData;
using AlvaTo.Models.Sys;

namespace MimeLio.Supplier.Article
{
    /// <summary>
    /// 新闻公告服务
    /// </summary>
    public class ArticleService : ServiceBase, IArticleService
    {
        /// <summary>
        /// Database helper created once per service instance. The read queries, AddArticle and
        /// AddReadNote use it, while UpdateArticle, SubmitArticle and DelArticle go through the
        /// repository's DatabaseHelper instead.
        /// </summary>
        IDatabaseHelper _helper = InitDbHelper();

        /// <summary>
        /// Builds the article grid for a report. It filters by title and date range, adds a
        /// read/comment label for the current supplier and a comment count, and can narrow the rows
        /// to submitted articles visible to the supplier's type. It returns the total row count
        /// together with one page of rows.
        /// </summary>
        public ReportResponseModel FindData(ReportQueryModel request)
        {
            var rules = request.Rules;
            var title = rules.GetQueryCondiction<string>("title", false);
            var beginDate = rules.GetQueryCondiction<string>("beginDate", false);
            var endDate = rules.GetQueryCondiction<string>("endDate", false);
            var pagination = rules.GetQueryCondiction<string>("EnablePagination", false);
            var filterQuery = rules.GetFilterQuery();

            // True only when the EnablePagination rule was sent and IsTrue does not accept it. A
            // missing rule leaves normal paging in place, and when true the page bounds are
            // widened further down.
            var enablePagination = (pagination != null && !pagination.IsTrue());

            // The nums column, ordered by newest oper_date, is what the paging wrapper filters on.
            // notice_status joins a read label with a comment label, and the comment label is
            // added only for article_type '1'. Both labels are checked against @userid, which is
            // bound to the supplier id rather than the operator id.
            var sql = @" SELECT ROW_NUMBER() OVER(ORDER BY a.oper_date desc) AS nums,
                        a.article_id AS ArticleId,a.article_title AS ArticleTitle,a.oper_id AS OperId,b.oper_name AS OperName,a.oper_date AS OperDate,
                        a.user_type AS UserType,(CASE a.user_type WHEN '0' THEN 'All' ELSE user_type END ) AS UserTypeParse,
                        dbo.f_get_supplierType(user_type) AS UserTypeName,
                        a.article_type AS ArticleType,(CASE a.article_type WHEN '1' THEN '新闻' WHEN '2' THEN '公告' END ) AS ArticleTypeParse,
                        a.article_status AS ArticleStatus,(CASE a.article_status WHEN '0' THEN '暂存' WHEN '1' THEN '提交' WHEN '9' THEN '删除' END ) AS ArticleStatusParse,
                        (case when (select top 1 1 from t_web_article_read 
                              where article_id = a.article_id and userid = @userid) > 0 then '已阅读'
                        else '未阅读' end) + 
                        (case when a.article_type = '1' then case when (select top 1 1 from t_web_article_comment 
                              where article_id = a.article_id and oper_id = @userid) > 0 then '/已评论'
                         else '/未评论' end else '' end) as notice_status,
                        (SELECT COUNT(1) FROM t_web_article_comment WHERE article_id = a.article_id) AS CommentNum FROM dbo.t_web_article AS a
                        LEFT OUTER JOIN t_sys_operator AS b ON a.oper_id = b.oper_id
                        where a.article_title like @articleTitle                       
                        and a.oper_date >= @beginDate and a.oper_date<=@endDate ";

            var enableSupplier = rules.GetQueryCondiction<string>("EnableSupp", false);
            // The supplier id serves two purposes: it binds @userid for the read and comment
            // labels, and it looks up the supplier's type for the optional visibility filter.
            var supplierId = EVMETORContext.Current.CurrentUser.SupplierId;
            string saleWay = "%";
            // With EnableSupp equal to "1", the list keeps only status '1' rows whose user_type is
            // '0' or contains the supplier's type. Otherwise no status or user_type condition is
            // appended, so rows with status '0' and '9' are listed too, each with its status
            // label.
            if (!string.IsNullOrWhiteSpace(enableSupplier) && enableSupplier.Equals("1"))
            {
                var supplierInfo = EVMETORContext.Current.Container.Get<ISupcustInfoService>();
                saleWay = supplierInfo.GetSupNameType(supplierId);
                // Wrapped in % so that LIKE matches the type anywhere inside user_type. For
                // example, a type "A" becomes "%A%" and matches a user_type of "AB".
                saleWay = "%" + saleWay + "%";
                sql += @" and a.article_status = '1' AND (user_type = '0' OR user_type LIKE @saleWay )";
            }

            int pageIndex = request.PageIndex;
            int pageSize = request.PageSize;

            // Page 1 with int.MaxValue rows gives @begin 1 and @end int.MaxValue, so every
            // matching row comes back as a single page.
            if (enablePagination)
            {
                pageIndex = 1;
                pageSize = int.MaxValue;
            }
            title = title.LikeQueryDefault();
            // QueryDate turns the optional begin and end strings into the DateTime values bound to
            // @beginDate and @endDate.
            var date = new QueryDate(beginDate, endDate);
            // @begin and @end give the row-number range of the requested page. For example, page 3
            // of size 20 gives 41 and 60.
            SqlParameter[] prams = {
                                       new SqlParameter ("@articleTitle", title){SqlDbType = SqlDbType.VarChar, Size = 50},
                                       new SqlParameter ("@userid",supplierId){SqlDbType = SqlDbType.VarChar, Size = 50},
                                       new SqlParameter ("@beginDate", date.BeginDate){SqlDbType = SqlDbType.DateTime},
                                       new SqlParameter ("@endDate", date.EndDate){SqlDbType = SqlDbType.DateTime},
                                       new SqlParameter ("@saleWay", saleWay){SqlDbType = SqlDbType.VarChar, Size = 10},
                                       new SqlParameter ("@begin", (pageIndex-1)*pageSize+1){SqlDbType = SqlDbType.Int},
                                       new SqlParameter ("@end", pageIndex*pageSize){SqlDbType = SqlDbType.Int}
                                   };

            // Applied after the optional supplier condition has been appended, so that condition
            // is part of the query being wrapped for paging.
            sql = sql.StringToPagedDataSql();

            var paging = 0;
            // paging receives the total count reported by the helper, and ReportResponseModel
            // carries it together with the page table.
            var dt = _helper.GetPagedDataTable(sql, CommandType.Text, out paging, prams.ToList().CreateParameter());
            return new ReportResponseModel(paging, dt);
        }

        /// <summary>
        /// Returns one article with its total number of read records across all users. For a blank
        /// id it instead returns a new, unsaved model prefilled with the current operator and the
        /// current time, without touching the database.
        /// </summary>
        public ArticleModel GetArticleInfo(string articleId)
        {
            decimal id = 0;
            if (String.IsNullOrWhiteSpace(articleId))
            {
                OperatorModel oper = EVMETORContext.Current.CurrentUser;
                return new ArticleModel()
                {
                    OperDate = DateTime.Now,
                    OperId = oper.OperId,
                    OperName = oper.OperName
                };

            }
            else
            {
                // A non-numeric id leaves id at 0, and the lookup below then runs with article_id
                // 0.
                decimal.TryParse(articleId, out id);
            }

            var sql = @"SELECT a.article_id AS ArticleId,a.article_title AS ArticleTitle,a.oper_id AS OperId,b.oper_name AS OperName,a.oper_date AS OperDate,
                           a.user_type AS UserType,a.article_type AS ArticleType,a.article_content AS ArticleContent,a.article_digest AS ArticleDigest,
                           a.article_status AS ArticleStatus,
                        (SELECT COUNT(1) FROM t_web_article_read WHERE article_id = a.article_id) AS ReadCount FROM dbo.t_web_article AS a
                    LEFT OUTER JOIN t_sys_operator AS b ON a.oper_id = b.oper_id
                    where a.article_id = @ArticleId ";

            SqlParameter[] prams = {
                                       new SqlParameter ("@ArticleId", id){SqlDbType = SqlDbType.Decimal, Size = 20},
                                   };

            // SingleOrDefault yields null when no row matches and throws if more than one row
            // does.
            var model = _helper.ExecuteQueryAsList<ArticleModel>(sql, CommandType.Text, prams).SingleOrDefault();

            if (model == null)
                return null;

            return model;
        }

        /// <summary>
        /// Inserts a new article inside a ReadCommitted transaction, stamped with the current
        /// operator and time and with status '0'. On success it returns the generated id as Data
        /// and also stores it in model.ArticleId.
        /// </summary>
        public WebResponseModel AddArticle(ArticleModel model)
        {
            var operId = EVMETORContext.Current.CurrentUser.OperId;
            using (SqlTransaction trans = _helper.BeginTransaction(IsolationLevel.ReadCommitted) as SqlTransaction)
            {
                try
                {
                    // These values are set on the server and override any dates, operator or
                    // status the caller supplied. Creation and update stamps start out equal.
                    model.OperDate = model.UpdateDate = DateTime.Now;
                    model.OperId = model.UpdateOperId = operId;
                    model.ArticleStatus = "0";

                    SqlCommand Cmd = trans.Connection.CreateCommand();
                    Cmd.Transaction = trans;
                    Cmd.CommandType = CommandType.Text;

                    // The trailing SELECT @@IDENTITY makes ExecuteScalar return the generated
                    // article_id within the same command and transaction.
                    Cmd.CommandText = "INSERT INTO dbo.t_web_article( article_title ,article_digest ,article_content ,oper_id ,oper_date ,article_type ,user_type ,article_status ,update_oper_id ,update_date) VALUES(@article_title ,@article_digest ,@article_content ,@oper_id ,@oper_date ,@article_type ,@user_type ,@article_status ,@update_oper_id ,@update_date) SELECT @@IDENTITY AS 'Identity'";
                    Cmd.Parameters.Clear();
                    Cmd.Parameters.AddRange(new[]{
                                                    new SqlParameter("@article_title", model.ArticleTitle){SqlDbType = SqlDbType.VarChar, Size = 50},
                                                    new SqlParameter("@article_digest", model.ArticleDigest){SqlDbType = SqlDbType.VarChar, Size = 200},
                                                    new SqlParameter("@article_content", model.ArticleContent){SqlDbType = SqlDbType.NText},
                                                    new SqlParameter("@oper_id", model.OperId){SqlDbType = SqlDbType.VarChar, Size = 30},
                                                    new SqlParameter("@oper_date", model.OperDate){SqlDbType = SqlDbType.DateTime},
                                                    new SqlParameter("@article_type", model.ArticleType){SqlDbType = SqlDbType.Char, Size = 1},
                                                    new SqlParameter("@user_type", model.UserType){SqlDbType = SqlDbType.VarChar, Size = 10},
                                                    new SqlParameter("@article_status", model.ArticleStatus){SqlDbType = SqlDbType.Char, Size = 1},
                                                    new SqlParameter("@update_oper_id", model.UpdateOperId){SqlDbType = SqlDbType.VarChar, Size = 30},
                                                    new SqlParameter("@update_date", model.UpdateDate){SqlDbType = SqlDbType.DateTime},
                                                    });

                    var id = Cmd.ExecuteScalar();
                    int resultId = 0;
                    // A null or non-integer identity rolls back the insert and reports failure
                    // instead of handing back an id.
                    if (id == null || !int.TryParse(id.ToString(), out resultId))
                    {
                        trans.Rollback();
                        Logger.Error("新闻添加失败!", null);
                        return new WebResponseModel { Success = false, Message = "服务器内部错误!" };
                    }
                    else
                    {
                        model.ArticleId = resultId;

                        trans.Commit();
                        return new WebResponseModel { Success = true, Data = model.ArticleId };
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, including one from the insert itself, rolls back the
                    // transaction and is logged. The caller sees only the generic failure message.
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

        /// <summary>
        /// Overwrites the title, digest, content, article_type and user_type of an existing
        /// article, recording the updating operator and time. Rows that are missing, submitted
        /// ('1') or deleted ('9') are refused before any transaction is opened.
        /// </summary>
        public WebResponseModel UpdateArticle(ArticleModel model)
        {
            var operId = EVMETORContext.Current.CurrentUser.OperId;
            var repository = EVMETORContext.Current.Container.Get<IRepository<ArticleInfo>>();
            // GetById is keyed only by ArticleId, which is the sole field set on the probe entity.
            var info = repository.GetById(new ArticleInfo { ArticleId = model.ArticleId });
            if (info == null)
                return new WebResponseModel { Success = false, Message = "提交失败，指定的数据不存在!" };
            if (info.ArticleStatus == "1")
                return new WebResponseModel { Success = false, Message = "提交失败，数据已提交!" };
            if (info.ArticleStatus == "9")
                return new WebResponseModel { Success = false, Message = "提交失败，数据已删除!" };
            var supplierId = EVMETORContext.Current.CurrentUser.SupplierId;
            // The transaction comes from the repository's own helper, and that helper also runs
            // the status lookup above.
            using (SqlTransaction trans = repository.DatabaseHelper.BeginTransaction(IsolationLevel.ReadCommitted) as SqlTransaction)
            {
                try
                {
                    var cmd = trans.Connection.CreateCommand();
                    cmd.Transaction = trans;
                    cmd.CommandType = CommandType.Text;
                    // Only the update stamps change. oper_id and oper_date keep the values written
                    // by AddArticle.
                    model.UpdateDate = DateTime.Now;
                    model.UpdateOperId = operId;
                    model.ArticleStatus = "0";
                    var sql = @"UPDATE t_web_article SET article_title = @article_title, article_digest = @article_digest,article_content = @article_content,article_type = @article_type,user_type=@user_type,update_oper_id=@update_oper_id,update_date=@update_date WHERE article_id = @article_id";
                    cmd.CommandText = sql;
                    cmd.Parameters.AddRange(new[]{
                                                    new SqlParameter("@article_id",model.ArticleId){SqlDbType = SqlDbType.Decimal, Size = 14},
                                                    new SqlParameter("@article_title", model.ArticleTitle){SqlDbType = SqlDbType.VarChar, Size = 50},
                                                    new SqlParameter("@article_digest", model.ArticleDigest){SqlDbType = SqlDbType.VarChar, Size = 200},
                                                    new SqlParameter("@article_content", model.ArticleContent){SqlDbType = SqlDbType.NText},
                                                    new SqlParameter("@article_type", model.ArticleType){SqlDbType = SqlDbType.Char, Size = 1},
                                                    new SqlParameter("@user_type", model.UserType){SqlDbType = SqlDbType.VarChar, Size = 10},
                                                    new SqlParameter("@update_oper_id", model.UpdateOperId){SqlDbType = SqlDbType.VarChar, Size = 30},
                                                    new SqlParameter("@update_date", model.UpdateDate){SqlDbType = SqlDbType.DateTime},
                                                    });

                    cmd.ExecuteNonQuery();
                    trans.Commit();
                    return new WebResponseModel { Success = true, Message = "保存成功!", Data = model.ArticleId };
                }
                catch (Exception ex)
                {
                    // On any exception the UPDATE is rolled back, the error is logged, and the
                    // caller receives a plain failure message.
                    trans.Rollback();
                    Logger.Error("新闻修改出错", ex);
                    return new WebResponseModel { Success = false, Message = "保存失败!" };
                }
                finally
                {
                    trans.Dispose();
                }
            }
        }

        /// <summary>
        /// Moves an article to status '1' after the same existence and status checks as
        /// UpdateArticle. After this, UpdateArticle and SubmitArticle both refuse the row, and only
        /// DelArticle can still change it.
        /// </summary>
        public WebResponseModel SubmitArticle(ArticleModel model)
        {
            try
            {
                var repository = EVMETORContext.Current.Container.Get<IRepository<ArticleInfo>>();
                var info = repository.GetById(new ArticleInfo { ArticleId = model.ArticleId });
                if (info == null)
                    return new WebResponseModel { Success = false, Message = "提交失败，指定的数据不存在!" };
                if (info.ArticleStatus == "1")
                    return new WebResponseModel { Success = false, Message = "提交失败，数据已提交!" };
                if (info.ArticleStatus == "9")
                    return new WebResponseModel { Success = false, Message = "提交失败，数据已删除!" };

                model.ArticleStatus = "1";
                var sql = @" UPDATE t_web_article SET article_status = @ArticleStatus WHERE article_id = @ArticleId ";

                SqlParameter[] prams = {
                                       new SqlParameter ("@ArticleId", model.ArticleId){SqlDbType = SqlDbType.Int},
                                       new SqlParameter ("@ArticleStatus", model.ArticleStatus){SqlDbType = SqlDbType.Char, Size = 1},
                                   };

                // No transaction wraps this single statement. Any exception from the lookup or the
                // update is caught below, logged, and returned as a failure response.
                repository.DatabaseHelper.ExecuteQueryAsSingle(sql, CommandType.Text, prams);

                return new WebResponseModel { Success = true, Message = "提交成功!" };
            }
            catch (Exception ex)
            {
                Logger.Error("新闻公告提交出错：", ex);
                return new WebResponseModel { Success = false, Message = "提交失败!" };
            }
        }

        /// <summary>
        /// Soft-deletes an article by setting status '9' together with the updating operator and
        /// time; the row itself stays in t_web_article. Both status '0' and status '1' articles can
        /// be deleted, and an article already at '9' is refused.
        /// </summary>
        public WebResponseModel DelArticle(ArticleModel model)
        {
            try
            {
                var repository = EVMETORContext.Current.Container.Get<IRepository<ArticleInfo>>();
                var info = repository.GetById(new ArticleInfo { ArticleId = model.ArticleId });
                if (info == null)
                    return new WebResponseModel { Success = false, Message = "提交失败，指定的数据不存在!" };
                if (info.ArticleStatus == "9")
                    return new WebResponseModel { Success = false, Message = "提交失败，数据已删除!" };

                model.ArticleStatus = "9";
                model.UpdateDate = DateTime.Now;
                model.UpdateOperId = EVMETORContext.Current.CurrentUser.OperId;
                var sql = @" UPDATE t_web_article SET article_status = @ArticleStatus,update_oper_id=@update_oper_id,update_date=@update_date WHERE article_id = @ArticleId ";

                SqlParameter[] prams = {
                                       new SqlParameter ("@ArticleId", model.ArticleId){SqlDbType = SqlDbType.Int},
                                       new SqlParameter ("@ArticleStatus", model.ArticleStatus){SqlDbType = SqlDbType.Char, Size = 1},
                                       new SqlParameter ("@update_oper_id",model.UpdateOperId){SqlDbType = SqlDbType.VarChar, Size = 30},
                                       new SqlParameter("@update_date", model.UpdateDate){SqlDbType = SqlDbType.DateTime},
                                   };
                // After this update, FindData with EnableSupp and GetNoReadList stop showing the
                // article, because both of them require status '1'.
                repository.DatabaseHelper.ExecuteQueryAsSingle(sql, CommandType.Text, prams);

                return new WebResponseModel { Success = true, Message = "提交成功!" };
            }
            catch (Exception ex)
            {
                Logger.Error("新闻公告提交出错：", ex);
                return new WebResponseModel { Success = false, Message = "提交失败!" };
            }
        }

        /// <summary>
        /// Records that the current operator has read an article. A non-numeric id makes the method
        /// return silently.
        /// </summary>
        public void AddReadNote(string articleId)
        {
            decimal id = 0;
            if (!decimal.TryParse(articleId, out id))
            {
                return;
            }
            // Read records are keyed by the operator id, which is the same key GetNoReadList uses
            // for its @operId check.
            var userId = EVMETORContext.Current.CurrentUser.OperId;
            // The IF NOT EXISTS guard keeps at most one row per article and user, so calling this
            // again for the same pair adds nothing.
            var sql = @"IF NOT EXISTS(SELECT 1 FROM t_web_article_read WHERE article_id = @articleId AND userid = @userid )
                            BEGIN
                                INSERT INTO dbo.t_web_article_read( article_id, userid )VALUES  ( @articleId, @userid )
                            END";
            SqlParameter[] prams = {
                                    new SqlParameter("@articleId",id){Size = 14,SqlDbType = SqlDbType.Decimal},
                                    new SqlParameter("@userid",userId){Size = 30,SqlDbType = SqlDbType.VarChar}
                                };
            _helper.ExecuteQueryAsSingle(sql, CommandType.Text, prams);
        }

        /// <summary>
        /// Returns one page of an article's readers, newest read first. Each reader is named by
        /// supplier name when userid matches a supcust_no, and by the raw userid otherwise. A
        /// non-numeric articleId returns null rather than an empty list.
        /// </summary>
        public IList<ArticleReadModel> GetReadList(WebRequestModel request)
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
            var sql = @"SELECT ROW_NUMBER() OVER(ORDER BY a.read_date desc) AS nums,
                            a.userid AS UserId,isnull(c.sup_name,a.userid) AS UserName,c.supcust_no AS SupcustNo,c.sup_name AS SupcustName,a.article_id as ArticleId,a.read_date AS ReadDate 
                            FROM t_web_article_read AS a
                            LEFT OUTER JOIN t_bd_supcust_info AS c ON a.userid  = c.supcust_no
                            WHERE a.article_id = @ArticleId ";

            // Page bounds work the same way as in FindData. For example, page 1 of size 10 gives
            // @begin 1 and @end 10.
            SqlParameter[] prams = {
                                       new SqlParameter ("@ArticleId", id){SqlDbType = SqlDbType.Decimal, Size = 14},
                                       new SqlParameter ("@begin", (pageIndex-1)*pageSize+1){SqlDbType = SqlDbType.Int},
                                       new SqlParameter ("@end", pageIndex*pageSize){SqlDbType = SqlDbType.Int}
                                   };
            var paging = 0;
            sql = sql.StringToPagedDataSql();

            var list = _helper.GetPagedData<ArticleReadModel>(sql, CommandType.Text, out paging, prams.ToList().CreateParameter());

            // The total row count is handed back by writing it onto the request object, because
            // the method returns only the list.
            request.TotalRecordCount = paging;

            return list;
        }

        /// <summary>
        /// Combines two feeds for the current user into one unpaged table. The first is submitted
        /// articles, visible to the supplier's type, that the operator has not read. The second is
        /// approved t_web_chopgoods_info sheets selected by their confirm and read status.
        /// </summary>
        public ReportResponseModel GetNoReadList()
        {
            var userId = EVMETORContext.Current.CurrentUser.OperId;
            var supplierId = EVMETORContext.Current.CurrentUser.SupplierId;
            var supplierInfo = EVMETORContext.Current.Container.Get<ISupcustInfoService>();
            // The supplier's type is wrapped in % as in FindData. The resulting pattern filters
            // both the article user_type and the sheet UserType.
            var saleWay = supplierInfo.GetSupNameType(supplierId);
            saleWay = "%" + saleWay + "%";
            // Sheet rows carry ArticleId 0 and put sheet_no in ArticleTitle. A sheet is included
            // when it has confirm_status '1' and read_flag '2' with this supplier as main_sup, or
            // when it is unconfirmed and absent from this operator's t_web_cutgoods_read entries.
            // In either case its UserType must be '0' or match the supplier's type.
            var sql = @"SELECT article_id AS ArticleId,article_title AS ArticleTitle,oper_date AS OperDate,(case article_type WHEN '1' THEN '供应商新闻' ELSE '供应商公告' end ) as news FROM t_web_article
                            WHERE article_status = '1' AND (user_type = '0' OR user_type LIKE @saleWay ) AND article_id NOT IN(
	                        SELECT DISTINCT article_id FROM dbo.t_web_article_read WHERE userid = @operId)
                            union all
                            SELECT 0 as ArticleId,
                            info.sheet_no as ArticleTitle,
                            info.oper_date AS OperDate,
                            (case info.confirm_status when '1' then '确认供货' else '新消息' end) as news 
                            from t_web_chopgoods_info info
                            where approve_flag = '1' 
                                  and ((info.confirm_status = '1' and read_flag = '2' and main_sup = @supcustNo) or 
                                        (info.sheet_no NOT IN (select DISTINCT read_sheet from t_web_cutgoods_read where read_use = @operId) and info.confirm_status <> '1'))
	                              AND (UserType = '0' OR UserType LIKE @saleWay)";

            SqlParameter[] parms = {
                                    new SqlParameter("@operId",userId){Size = 10,SqlDbType = SqlDbType.VarChar},
                                    new SqlParameter("@saleWay",saleWay){Size = 10,SqlDbType = SqlDbType.VarChar},
                                    new SqlParameter("@supcustNo",supplierId){Size = 10,SqlDbType = SqlDbType.VarChar}

                                };
            DataTable dt = _helper.ExecuteQueryAsDataTable(sql, CommandType.Text, parms);
            // The query is not paged, so the total passed to the response is simply the number of
            // rows returned.
            return new ReportResponseModel(dt.Rows.Count, dt);
        }
    }
}
