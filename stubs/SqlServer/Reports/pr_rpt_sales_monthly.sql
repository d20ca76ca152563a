-- pr_rpt_sales_monthly (ComprehensiveService.GetSalesMonthlyData and GetSalesMonthlyForChart, page 销售月报): each
-- store's sales in the month of @beginDate (yyyy-MM-dd, its first 7 characters; this month when not sent) from
-- t_rm_daysum: amount, gross profit (amount less the goods at purchase price) and customers (till receipts,
-- t_standin_pos_flow); @branch_no one store, or all when empty or %.
SELECT d.branch_no, b.branch_name, sum(d.sale_amt - d.ret_amt) AS pos_amt,
       sum(d.sale_amt - d.ret_amt - (d.sale_qty - d.ret_qty) * i.price) AS pos_profit,
       (SELECT count(*) FROM t_standin_pos_flow f
        WHERE f.branch_no = d.branch_no AND substr(f.oper_date, 1, 7) = substr(isnull(@beginDate, date('now', 'localtime')), 1, 7)) AS pos_sum
FROM t_rm_daysum d JOIN t_bd_branch_info b ON b.branch_no = d.branch_no JOIN t_bd_item_info i ON i.item_no = d.item_no
WHERE substr(d.oper_date, 1, 7) = substr(isnull(@beginDate, date('now', 'localtime')), 1, 7)
  AND d.branch_no LIKE isnull(nullif(@branch_no, ''), '%')
GROUP BY d.branch_no, b.branch_name
ORDER BY d.branch_no
