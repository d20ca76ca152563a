using System.Collections.Generic;
using AlvaTo.Models.Article;
using AlvaTo.Models;
using AlvaTo.Models.Sys;
using AlvaTo.Models.BaseData;

namespace AlvaTo.Supplier.Article
{
    /// <summary>
    /// Comments left on notices.
    /// </summary>
    public interface ICommentService
    {
        /// <summary>
        /// 获取留言列表
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        IList<ArticleCommentModel> GetCommentList(WebRequestModel request);
        
        /// <summary>
        /// 添加留言
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        WebResponseModel Add(ArticleCommentModel model);
    }
}
