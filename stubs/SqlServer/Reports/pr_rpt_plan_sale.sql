-- pr_rpt_plan_sale (CompanySituationService.GetPlanSaleForChart, page 企业概况: 计划销售, pies of plan_amt and
-- finish_amt by plan_cls). For each big class (t_bd_item_cls without parent) the stores' plan
-- (t_standin_sale_plan) and their sales net of returns (t_rm_daysum, items whose class begins with the big
-- class's code) in the period @flag_no: '1' (what the caller sends) this month, other values this year so far.
SELECT c.item_clsno AS cls_no, c.item_clsname AS plan_cls,
       (SELECT isnull(sum(s.plan_amt), 0) FROM t_standin_sale_plan s
        WHERE s.item_clsno = c.item_clsno AND s.plan_month BETWEEN strftime('%Y%m', p.since) AND strftime('%Y%m', 'now', 'localtime')) AS plan_amt,
       (SELECT isnull(sum(d.sale_amt - d.ret_amt), 0) FROM t_rm_daysum d JOIN t_bd_item_info i ON i.item_no = d.item_no
        WHERE i.item_clsno LIKE c.item_clsno + '%' AND substr(d.oper_date, 1, 10) >= p.since) AS finish_amt
FROM (SELECT CASE @flag_no WHEN '1' THEN date('now', 'localtime', 'start of month') ELSE date('now', 'localtime', 'start of year') END AS since) p
JOIN t_bd_item_cls c ON c.item_clsno IN (SELECT item_clsno FROM t_standin_sale_plan)
ORDER BY c.item_clsno
