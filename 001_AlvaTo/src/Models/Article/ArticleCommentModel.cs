using System;
using AlvaTo.Utils;

namespace AlvaTo.Models.Article
{
    /// <summary>
    /// Comment on an article; CommentLevel 0 marks a top-level comment.
    /// </summary>
    public class ArticleCommentModel
    {
        /// <summary>
        /// 评论Id
        /// </summary>
        public virtual Decimal FlowId { get; set; }

        /// <summary>
        /// 文章Id
        /// </summary>
        public virtual Decimal ArticleId { get; set; }

        /// <summary>
        /// 评论内容
        /// </summary>
        public virtual String Comment { get; set; }

        /// <summary>
        /// 评论级别：0==评论；N=回复的评论
        /// </summary>
        public virtual Decimal CommentLevel { get; set; }

        /// <summary>
        /// 人员代码
        /// </summary>
        public virtual String OperId { get; set; }

        /// <summary>
        /// 评论日期
        /// </summary>
        public virtual DateTime OperDate { get; set; }

        /// <summary>
        /// 审核标志：0==下架 1==上架
        /// </summary>
        public virtual String AuditStatus { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        public virtual String AuditId { get; set; }

        /// <summary>
        /// 审核日期
        /// </summary>
        public virtual DateTime AuditDate { get; set; }

        /// <summary>
        /// 评论人
        /// </summary>
        public String OperName { get; set; }


    }
}
