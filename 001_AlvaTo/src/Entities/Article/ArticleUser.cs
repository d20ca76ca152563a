/*
 * Pairs one ArticleId with one UserId; no key or behaviour is declared here.
 */
using System;
using EVMETOR.Core.Data;

namespace AlvaTo.Entities.Article
{
    /// <summary>
    /// 文章发送对象，属性与ArticleUserModel一一对应
    /// </summary>
    [Serializable]
    public class ArticleUser : BaseEntity
    {
        public virtual decimal ArticleId { get; set; }
        public virtual string UserId { get; set; }
    }
}
