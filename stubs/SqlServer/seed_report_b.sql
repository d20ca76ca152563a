-- the promotions of the reports (stubs/SqlServer/Reports: the branch query's pr_rpt_month_promotion and
-- pr_rpt_item_promotion, the comprehensive pr_rpt_promotion_goods, the company situation's
-- pr_rep_halfyear_sale_info): special prices (t_rm_spec_price) of the seeded goods per store and period, dated from
-- the day the database is made: two running this month (001 苏打饼干 from the 1st, 002 洗衣粉 from the 1st, both
-- ending in ten days) and one of last month (003 夹心饼干, the 6th to the 15th); a sale of the store and item on a
-- day of the period counts as promoted.
insert into t_rm_spec_price (branch_no, item_no, start_date, end_date, spe_price, special_type, other3) values
    ('001', '6901001', strftime('%Y-%m-%d 00:00:00.000', 'now', 'localtime', 'start of month'),
                       strftime('%Y-%m-%d 23:59:59.000', 'now', 'localtime', '+10 days'), 4.5, '1', ''),
    ('002', '6902001', strftime('%Y-%m-%d 00:00:00.000', 'now', 'localtime', 'start of month'),
                       strftime('%Y-%m-%d 23:59:59.000', 'now', 'localtime', '+10 days'), 10, '1', ''),
    ('003', '6901002', strftime('%Y-%m-%d 00:00:00.000', 'now', 'localtime', 'start of month', '-1 month', '+5 days'),
                       strftime('%Y-%m-%d 23:59:59.000', 'now', 'localtime', 'start of month', '-1 month', '+14 days'), 5.5, '1', '');
