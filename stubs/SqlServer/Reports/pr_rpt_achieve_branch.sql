-- pr_rpt_achieve_branch (AchievingSalesRateService.GetReportByBranch and GetDataByBranchForChart, page
-- 销售达成率(门店)): each store's sales of the year @oper_nm (yyyy) against its plan: amount (t_rm_daysum, net of
-- returns), gross profit (amount less the goods at purchase price), customers (till receipts, t_standin_pos_flow),
-- the year's plan (t_standin_sale_plan, all classes) and the achievement rate amount / plan; @branch_no one store,
-- or all when '%' or empty.
SELECT t.*, round(1.0 * t.pos_amt / nullif(t.plan_amt, 0), 4) AS achieve_rate
FROM (SELECT d.branch_no, b.branch_name, sum(d.sale_amt - d.ret_amt) AS pos_amt,
             sum(d.sale_amt - d.ret_amt - (d.sale_qty - d.ret_qty) * i.price) AS pos_profit,
             (SELECT count(*) FROM t_standin_pos_flow f
              WHERE f.branch_no = d.branch_no AND substr(f.oper_date, 1, 4) = @oper_nm) AS pos_sum,
             (SELECT isnull(sum(p.plan_amt), 0) FROM t_standin_sale_plan p
              WHERE p.branch_no = d.branch_no AND substr(p.plan_month, 1, 4) = @oper_nm) AS plan_amt
      FROM t_rm_daysum d JOIN t_bd_branch_info b ON b.branch_no = d.branch_no JOIN t_bd_item_info i ON i.item_no = d.item_no
      WHERE substr(d.oper_date, 1, 4) = @oper_nm AND d.branch_no LIKE isnull(nullif(@branch_no, ''), '%')
      GROUP BY d.branch_no, b.branch_name) t
ORDER BY t.branch_no
