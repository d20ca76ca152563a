-- pr_rpt_cls_sale (CompanySituationService.GetClsSaleForChart, page 企业概况: 类别销售, a pie of sale_pret by
-- cls_name). Each big class's (t_bd_item_cls, the first gl_itm_cls_nolen = 2 characters of the item's class)
-- sales net of returns (t_rm_daysum) and their share (%) of all sales, in the period @flag_no: '1' (what the
-- caller sends) this month, other values this year.
SELECT substr(i.item_clsno, 1, 2) AS cls_no,
       (SELECT max(c.item_clsname) FROM t_bd_item_cls c WHERE c.item_clsno = substr(i.item_clsno, 1, 2)) AS cls_name,
       sum(d.sale_amt - d.ret_amt) AS sale_amt,
       round(100.0 * sum(d.sale_amt - d.ret_amt) / (SELECT sum(a.sale_amt - a.ret_amt) FROM t_rm_daysum a WHERE substr(a.oper_date, 1, 10) >= p.since), 2) AS sale_pret
FROM (SELECT CASE @flag_no WHEN '1' THEN date('now', 'localtime', 'start of month') ELSE date('now', 'localtime', 'start of year') END AS since) p
JOIN t_rm_daysum d ON substr(d.oper_date, 1, 10) >= p.since
JOIN t_bd_item_info i ON i.item_no = d.item_no
GROUP BY substr(i.item_clsno, 1, 2), p.since
ORDER BY cls_no
