-- pr_rpt_sale_month (BranchQueryService.GetSaleMonthData and ForChart, page 月度销售汇总表): each store's sales of
-- the month @yearmonth (yyyy-MM, as the page's Month field sends it; yyyymm works too): quantity, amount, gross
-- profit (amount less the goods at purchase price) and customers (till receipts); @branch_no one store, or all
-- when empty.
SELECT d.branch_no, b.branch_name, sum(d.sale_qty - d.ret_qty) AS pos_qty, sum(d.sale_amt - d.ret_amt) AS pos_amt,
       sum(d.sale_amt - d.ret_amt - (d.sale_qty - d.ret_qty) * i.price) AS pos_profit,
       (SELECT count(*) FROM t_standin_pos_flow f WHERE f.branch_no = d.branch_no
           AND replace(substr(f.oper_date, 1, 7), '-', '') = replace(@yearmonth, '-', '')) AS pos_sum
FROM t_rm_daysum d JOIN t_bd_branch_info b ON b.branch_no = d.branch_no JOIN t_bd_item_info i ON i.item_no = d.item_no
WHERE replace(substr(d.oper_date, 1, 7), '-', '') = replace(@yearmonth, '-', '')
  AND d.branch_no LIKE isnull(nullif(@branch_no, ''), '%')
GROUP BY d.branch_no, b.branch_name
ORDER BY d.branch_no
