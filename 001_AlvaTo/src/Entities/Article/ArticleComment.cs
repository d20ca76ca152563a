/*
 * Holds one comment on an article and carries data only. OperDate and AuditDate are non-nullable
 * DateTime, so an unset value reads as DateTime.MinValue rather than null.
 */
using System;
using EVMETOR.Core.Data;

namespace AlvaTo.Entities.Article
{
    /// <summary>
    /// 文章评论，属性与ArticleCommentModel中的表字段一一对应
    /// </summary>
    [Serializable]
    public class ArticleComment : BaseEntity
    {
        public virtual decimal FlowId { get; set; }
        public virtual decimal ArticleId { get; set; }
        public virtual string Comment { get; set; }
        public virtual decimal CommentLevel { get; set; }
        public virtual string OperId { get; set; }
        public virtual DateTime OperDate { get; set; }
        public virtual string AuditStatus { get; set; }
        public virtual string AuditId { get; set; }
        public virtual DateTime AuditDate { get; set; }
    }
}
