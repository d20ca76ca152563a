/*
 * Maps ArticleInfo onto t_web_article when the constructor runs. Each of the eleven property
 * chains names a column, sets required and length, and ends with AddToEntityMapping. A final
 * AddToEntityMapping on the configuration itself follows all the chains.
 */
using EVMETOR.Core.Data.Mapping;

namespace AlvaTo.Entities.Article
{
    /// <summary>
    /// 文章-映射关系(t_web_article，主键article_id)
    /// </summary>
    public class ArticleInfoMap : EntityMappingConfiguration<ArticleInfo>
    {
        public ArticleInfoMap()
        {
            this.Table("t_web_article");

            // ArticleId is the only key column, and it is a decimal rather than an integer type.
            this.Property(entity => entity.ArticleId).HasColumnName("article_id").HasRequired().HasPrimaryKey()
                .AddToEntityMapping();
            this.Property(entity => entity.ArticleTitle).HasColumnName("article_title").HasRequired().HasMaxLength(50)
                .AddToEntityMapping();
            // ArticleDigest is the only property marked HasRequired(false); every other column is
            // required.
            this.Property(entity => entity.ArticleDigest).HasColumnName("article_digest").HasRequired(false).HasMaxLength(200)
                .AddToEntityMapping();
            // ArticleContent is the only string column with no HasMaxLength.
            this.Property(entity => entity.ArticleContent).HasColumnName("article_content").HasRequired()
                .AddToEntityMapping();
            this.Property(entity => entity.OperId).HasColumnName("oper_id").HasRequired().HasMaxLength(30)
                .AddToEntityMapping();
            this.Property(entity => entity.OperDate).HasColumnName("oper_date").HasRequired()
                .AddToEntityMapping();
            // ArticleType and ArticleStatus are limited to one character, so longer codes exceed
            // the mapped length.
            this.Property(entity => entity.ArticleType).HasColumnName("article_type").HasRequired().HasMaxLength(1)
                .AddToEntityMapping();
            this.Property(entity => entity.UserType).HasColumnName("user_type").HasRequired().HasMaxLength(10)
                .AddToEntityMapping();
            this.Property(entity => entity.ArticleStatus).HasColumnName("article_status").HasRequired().HasMaxLength(1)
                .AddToEntityMapping();
            this.Property(entity => entity.UpdateOperId).HasColumnName("update_oper_id").HasRequired().HasMaxLength(30)
                .AddToEntityMapping();
            this.Property(entity => entity.UpdateDate).HasColumnName("update_date").HasRequired()
                .AddToEntityMapping();

            // This call comes after all the property chains. A property added to ArticleInfo needs
            // its own chain above this line.
            this.AddToEntityMapping();
        }
    }
}
