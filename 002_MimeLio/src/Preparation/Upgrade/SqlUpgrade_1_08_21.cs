using System;
using EVMETOR.Core.Data;

namespace MimeLio.Preparation.Upgrade
{
    public class SqlUpgrade_1_08_21 : SqlUpgradeBase, IDatabaseUpgrade
    {
        public override string Version => "1.08.21.1";

        public override void SchemaTriggersUpdate(System.Collections.Generic.List<SqlCommandModel> dic)
        {
            // article_id is an identity column, so inserts omit it and SQL Server assigns it.
            // Content is varchar(max), while title and digest are capped at 50 and 200 characters.
            // Every column except the digest is not null, including the update operator and date,
            // so an insert must supply them.
            dic.Add(new SqlCommandModel(@"IF NOT EXISTS(select 1 from sysobjects where id = object_id('t_web_article') and type = 'U')
                    BEGIN
	                    create table t_web_article (
                           article_id           numeric(14,0)        identity,
                           article_title        varchar(50)          not null,
                           article_digest       varchar(200)         null,
                           article_content      varchar(max)         not null,
                           oper_id              varchar(30)          not null,
                           oper_date            datetime             not null,
                           article_type         char(1)              not null,
                           user_type            varchar(10)          not null,
                           article_status       char(1)              not null,
                           update_oper_id       varchar(30)          not null,
                           update_date          datetime             not null,
                           constraint PK_T_WEB_ARTICLE primary key (article_id)
                        )
                    END"));

            // The key (article_id, userid) allows at most one read record per user per article, so
            // a second read must update the existing row rather than insert another. read_date
            // falls back to getdate() when an insert omits it. userid is varchar(10), narrower
            // than the varchar(30) oper_id of articles.
            dic.Add(new SqlCommandModel(@"IF NOT EXISTS(select 1 from sysobjects where id = object_id('t_web_article_read') and type = 'U')
                    BEGIN
	                    create table t_web_article_read (
                           article_id           numeric(14,0)        not null,
                           userid              varchar(10)           not null,
                           read_date            datetime             not null default getdate(),
                           constraint PK_T_WEB_ARTICLE_READ primary key (article_id, userid)
                        )
                    END"));

            // flow_id is an identity key, so one article can have many comments. comment_level
            // numeric(2,1) holds one digit before the point, from -9.9 to 9.9. The audit columns
            // are not null, so even a comment that has not been audited yet must be inserted with
            // some audit_id and audit_date.
            dic.Add(new SqlCommandModel(@"IF NOT EXISTS(select 1 from sysobjects where id = object_id('t_web_article_comment') and type = 'U')
                    BEGIN
	                    create table t_web_article_comment (
                           flow_id              numeric(14,0)        identity,
                           article_id           numeric(14,0)        not null,
                           article_comment      varchar(1000)        null,
                           comment_level        numeric(2,1)         not null,
                           oper_id              varchar(10)          not null,
                           oper_date            datetime             not null,
                           audit_status         char(1)              not null,
                           audit_id             varchar(10)          not null,
                           audit_date           datetime             not null,
                           constraint PK_T_WEB_ARTICLE_COMMENT primary key (flow_id)
                        )
                    END"));
        }
    }
}
