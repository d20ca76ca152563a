-- pr_rep_sale_info (CompanySituationService.GetSaleInfo, page 企业概况 ReportSys/Reports/CompanySituation/Index:
-- 销售概况; @flag_no '1'). One row: before_sale / curr_sale yesterday's / today's till receipts
-- (t_standin_pos_flow), before_saleamt / curr_saleamt yesterday's / today's sales of the stores (t_rm_daysum,
-- net of returns), curr_avg_price today's sales per receipt, month_daleamt this month's sales.
-- The caller reads every column as decimal: the first, empty SELECT gives the columns the type of
-- t_rm_daysum.sale_amt (numeric), which a UNION's columns take from its first SELECT.
SELECT sale_amt AS before_sale, sale_amt AS before_saleamt, sale_amt AS curr_sale, sale_amt AS curr_saleamt,
       sale_amt AS curr_avg_price, sale_amt AS month_daleamt
FROM t_rm_daysum WHERE 1 = 0
UNION ALL
SELECT x.before_sale, x.before_saleamt, x.curr_sale, x.curr_saleamt,
       round(isnull(x.curr_saleamt / nullif(x.curr_sale, 0), 0), 2), x.month_daleamt
FROM (SELECT (SELECT count(*) FROM t_standin_pos_flow WHERE substr(oper_date, 1, 10) = date('now', 'localtime', '-1 day')) AS before_sale,
             (SELECT isnull(sum(sale_amt - ret_amt), 0) FROM t_rm_daysum WHERE substr(oper_date, 1, 10) = date('now', 'localtime', '-1 day')) AS before_saleamt,
             (SELECT count(*) FROM t_standin_pos_flow WHERE substr(oper_date, 1, 10) = date('now', 'localtime')) AS curr_sale,
             (SELECT isnull(sum(sale_amt - ret_amt), 0) FROM t_rm_daysum WHERE substr(oper_date, 1, 10) = date('now', 'localtime')) AS curr_saleamt,
             (SELECT isnull(sum(sale_amt - ret_amt), 0) FROM t_rm_daysum WHERE substr(oper_date, 1, 10) >= date('now', 'localtime', 'start of month')) AS month_daleamt) x
