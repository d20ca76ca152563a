using System;
using EVMETOR.Core.Data;

namespace MimeLio.Preparation.Upgrade
{
    public class SqlUpgrade_1_07_01 : SqlUpgradeBase, IDatabaseUpgrade
    {
        public override string Version => "1.07.01.1";

        public override void SchemaTriggersUpdate(System.Collections.Generic.List<SqlCommandModel> dic)
        {
            // The sysobjects check with type 'U' skips creation when the user table already
            // exists, so replaying the step is harmless. The five-column key allows one row per
            // operator per column in each template grid, and order_no NUMERIC(2,0) limits values
            // to -99..99.
            dic.Add(new SqlCommandModel(@"IF NOT EXISTS(select 1 from sysobjects where id = object_id('t_web_supp_sheet_detail_info') and type = 'U')
                    BEGIN
	                    create table t_web_supp_sheet_detail_info (
                            main_name            VARCHAR(40)          NOT NULL,
                            template_name        VARCHAR(40)          NOT NULL,
                            dw_name              VARCHAR(40)          NOT NULL,
                            title_label          VARCHAR(60)          NOT NULL,
                            column_code          VARCHAR(50)          NOT NULL,
		                    head_name            VARCHAR(40)          NOT NULL,
		                    head_code            VARCHAR(40)          NOT NULL,
		                    print_flag           CHAR(1)              NOT NULL,
		                    display_flag         CHAR(1)              NOT NULL,
		                    order_no             NUMERIC(2,0)         NOT NULL,
                            oper_id              VARCHAR(8)           NOT NULL
                            constraint PK_T_WEB_SUPP_SHEET_DETAIL_INFO primary key (main_name, template_name, dw_name, column_code, oper_id)
                        )
                    END"));
        }
    }
}
