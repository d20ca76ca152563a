/*
 * Links an ArticleId and a UserId with a ReadDate, which is non-nullable DateTime.
 */
using System;
using EVMETOR.Core.Data;

namespace AlvaTo.Entities.Article
{
    /// <summary>
    /// 文章阅读记录，属性与ArticleReadModel中的表字段一一对应
    /// </summary>
    [Serializable]
    public class ArticleRead : BaseEntity
    {
        public virtual decimal ArticleId { get; set; }
        public virtual string UserId { get; set; }
        public virtual DateTime ReadDate { get; set; }
    }
}
