/*
 * Stores one article's data; ArticleInfoMap ties it to t_web_article, with ArticleId as the key
 * and limits on the text lengths.
 */
using System;
using EVMETOR.Core.Data;

namespace AlvaTo.Entities.Article
{
    /// <summary>
    /// 文章(t_web_article)，属性与ArticleModel中的表字段一一对应
    /// </summary>
    [Serializable]
    public class ArticleInfo : BaseEntity
    {
        public virtual decimal ArticleId { get; set; }
        public virtual string ArticleTitle { get; set; }
        public virtual string ArticleDigest { get; set; }
        public virtual string ArticleContent { get; set; }
        public virtual string OperId { get; set; }
        /// <summary>
        /// OperDate and UpdateDate are non-nullable and both mapped as required, so a new instance
        /// holds DateTime.MinValue until they are set.
        /// </summary>
        public virtual DateTime OperDate { get; set; }
        public virtual string ArticleType { get; set; }
        public virtual string UserType { get; set; }
        public virtual string ArticleStatus { get; set; }
        public virtual string UpdateOperId { get; set; }
        public virtual DateTime UpdateDate { get; set; }
    }
}
