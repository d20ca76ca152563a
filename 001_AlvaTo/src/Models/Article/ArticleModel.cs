using System;
using AlvaTo.Utils;

namespace AlvaTo.Models.Article
{
    /// <summary>
    /// Article record together with display text and counts.
    /// </summary>
    public class ArticleModel
    {
        /// <summary>
        /// 文章Id
        /// </summary>
        public virtual Decimal ArticleId { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public virtual String ArticleTitle { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public virtual String ArticleDigest { get; set; }

        /// <summary>
        /// 文章内容
        /// </summary>
        public virtual String ArticleContent { get; set; }

        /// <summary>
        /// 操作人Id
        /// </summary>
        public virtual String OperId { get; set; }

        /// <summary>
        /// 操作时间
        /// </summary>
        public virtual DateTime OperDate { get; set; }

        /// <summary>
        /// 文章类型:1==富文本纯内容；2==链接地址；
        /// </summary>
        public virtual String ArticleType { get; set; }

        /// <summary>
        /// 发送对象
        /// </summary>
        public virtual String UserType { get; set; }

        /// <summary>
        /// 状态：0==下架，1==上架 2==删除
        /// </summary>
        public virtual String ArticleStatus { get; set; }

        /// <summary>
        /// 操作人Id
        /// </summary>
        public virtual String UpdateOperId { get; set; }

        /// <summary>
        /// 操作时间
        /// </summary>
        public virtual DateTime UpdateDate { get; set; }

        /// <summary>
        /// 操作员
        /// </summary>
        public virtual String OperName { get; set; }

        /// <summary>
        /// 阅读量
        /// </summary>
        public virtual Int32 ReadCount { get; set; }

        /// <summary>
        /// 文章类型解释
        /// </summary>
        public virtual String ArticleTypeParse { get; set; }

        /// <summary>用户类型解释
        /// 
        /// </summary>
        public virtual String UserTypeParse { get; set; }

        /// <summary>文章状态解释
        /// 
        /// </summary>
        public virtual String ArticleStatusParse { get; set; }

        /// <summary>评论数量
        /// 
        /// </summary>
        public virtual Int32 CommentNum { get; set; }
    }
}
