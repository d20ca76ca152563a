using System;
using System.Collections.Generic;
using AlvaTo.Models.Article;
using AlvaTo.Models.BaseData;
using AlvaTo.Models;
using AlvaTo.Models.Sys;
namespace AlvaTo.Supplier.Article
{
    /// <summary>
    /// Notices: paged listing, edit, submit and delete, plus read tracking per notice.
    /// </summary>
    public interface IArticleService
    {
        /// <summary>
        /// 分页查找告示
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ReportResponseModel FindData(ReportQueryModel request);

        /// <summary>
        /// 获取告示信息
        /// </summary>
        /// <param name="articleId"></param>
        /// <returns></returns>
        ArticleModel GetArticleInfo(String articleId);

        /// <summary>
        /// 添加告示
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        WebResponseModel AddArticle(ArticleModel model);

        /// <summary>
        /// 修改告示
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        WebResponseModel UpdateArticle(ArticleModel model);

        /// <summary>
        /// 提交告示
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        WebResponseModel SubmitArticle(ArticleModel model);

        /// <summary>
        /// 删除告示
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        WebResponseModel DelArticle(ArticleModel model);

        /// <summary>
        /// 添加浏览痕迹
        /// </summary>
        /// <param name="articleId"></param>
        void AddReadNote(String articleId);

        /// <summary>
        /// 获取浏览痕迹
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        IList<ArticleReadModel> GetReadList(WebRequestModel request);

        /// <summary>
        /// 未读信息条数
        /// </summary>
        /// <returns></returns>
        ReportResponseModel GetNoReadList();
    }
}
