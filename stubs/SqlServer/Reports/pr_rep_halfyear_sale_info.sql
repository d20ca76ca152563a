-- pr_rep_halfyear_sale_info (CompanySituationService.GetHalfyearSaleInfoForChart, page 企业概况: 半年销售 pie of
-- sale_amt and 半年促销 pie of sepc_amt by month_no; @flag_no '1'). For each of the last six months (yyyy-MM,
-- this one included) the stores' sales net of returns (t_rm_daysum) and, of them, the sales of goods on a
-- special price (t_rm_spec_price of the store and item, the day between start_date and end_date).
SELECT substr(d.oper_date, 1, 7) AS month_no, sum(d.sale_amt - d.ret_amt) AS sale_amt,
       sum(CASE WHEN EXISTS (SELECT 1 FROM t_rm_spec_price s WHERE s.branch_no = d.branch_no AND s.item_no = d.item_no
                             AND substr(d.oper_date, 1, 10) BETWEEN substr(s.start_date, 1, 10) AND substr(s.end_date, 1, 10))
                THEN d.sale_amt - d.ret_amt ELSE 0 END) AS sepc_amt
FROM t_rm_daysum d
WHERE substr(d.oper_date, 1, 10) >= date('now', 'localtime', 'start of month', '-5 months')
GROUP BY substr(d.oper_date, 1, 7)
ORDER BY month_no
