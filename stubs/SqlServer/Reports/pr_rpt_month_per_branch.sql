-- pr_rpt_month_per_branch (MonthPerService.GetReportByBranch and GetDataByBranchForChart, page 本月业绩(门店)):
-- each store's performance in the month @oper_nm (yyyymm; every month, one row each, when empty): amount
-- (t_rm_daysum, net of returns), gross profit (amount less the goods at purchase price), customers (till
-- receipts, t_standin_pos_flow), the month's plan (t_standin_sale_plan, all classes) and the achievement rate
-- amount / plan; oper_date is the month (yyyy-MM); @branch_no one store, or all when '%' or empty.
SELECT t.oper_date, t.branch_no, t.branch_name, t.pos_amt, t.pos_profit,
       (SELECT count(*) FROM t_standin_pos_flow f WHERE f.branch_no = t.branch_no AND substr(f.oper_date, 1, 7) = t.oper_date) AS pos_sum,
       p.plan_amt, round(1.0 * t.pos_amt / nullif(p.plan_amt, 0), 4) AS achieve_rate
FROM (SELECT substr(d.oper_date, 1, 7) AS oper_date, d.branch_no, b.branch_name, sum(d.sale_amt - d.ret_amt) AS pos_amt,
             sum(d.sale_amt - d.ret_amt - (d.sale_qty - d.ret_qty) * i.price) AS pos_profit
      FROM t_rm_daysum d JOIN t_bd_branch_info b ON b.branch_no = d.branch_no JOIN t_bd_item_info i ON i.item_no = d.item_no
      WHERE replace(substr(d.oper_date, 1, 7), '-', '') LIKE isnull(nullif(@oper_nm, ''), '%')
        AND d.branch_no LIKE isnull(nullif(@branch_no, ''), '%')
      GROUP BY substr(d.oper_date, 1, 7), d.branch_no, b.branch_name) t
LEFT JOIN (SELECT branch_no, plan_month, sum(plan_amt) AS plan_amt FROM t_standin_sale_plan GROUP BY branch_no, plan_month) p
       ON p.branch_no = t.branch_no AND p.plan_month = replace(t.oper_date, '-', '')
ORDER BY t.oper_date, t.branch_no
