-- pr_rep_sale_branch_info (CompanySituationService.GetBranchInfoForChart, page 企业概况: 门店销售分析, a bar of
-- sale_amt by branch_no). Each store's sales net of returns (t_rm_daysum) in the period @flag_no: '1' (what the
-- caller sends) this month, other values this year.
SELECT d.branch_no, b.branch_name, sum(d.sale_amt - d.ret_amt) AS sale_amt
FROM t_rm_daysum d JOIN t_bd_branch_info b ON b.branch_no = d.branch_no
WHERE substr(d.oper_date, 1, 10) >= CASE @flag_no WHEN '1' THEN date('now', 'localtime', 'start of month') ELSE date('now', 'localtime', 'start of year') END
GROUP BY d.branch_no, b.branch_name
ORDER BY d.branch_no
