-- pr_rpt_sale_week (BranchQueryService.GetSaleWeekData and ForChart, page 周销售汇总表): each store's sales of the
-- month @beginDate (yyyy-MM, as the page's Month field sends it; yyyymm works too) by week of the month (week_no '1'
-- for days 1-7, '2' for days 8-14, ... '5' for days 29-31, with the week's first and last day of sales): amount,
-- gross profit (amount less the goods at purchase price) and customers (till receipts); @branch_no one store, or
-- all when empty. The chart adds up a store's weeks.
SELECT d.branch_no, b.branch_name, cast(cast((cast(substr(d.oper_date, 9, 2) AS int) - 1) / 7 AS int) + 1 AS varchar(1)) AS week_no,
       min(substr(d.oper_date, 1, 10)) AS begin_date, max(substr(d.oper_date, 1, 10)) AS end_date,
       sum(d.sale_amt - d.ret_amt) AS pos_amt, sum(d.sale_amt - d.ret_amt - (d.sale_qty - d.ret_qty) * i.price) AS pos_profit,
       (SELECT count(*) FROM t_standin_pos_flow f WHERE f.branch_no = d.branch_no
           AND replace(substr(f.oper_date, 1, 7), '-', '') = replace(@beginDate, '-', '')
           AND cast((cast(substr(f.oper_date, 9, 2) AS int) - 1) / 7 AS int) = cast((cast(substr(d.oper_date, 9, 2) AS int) - 1) / 7 AS int)) AS pos_sum
FROM t_rm_daysum d JOIN t_bd_branch_info b ON b.branch_no = d.branch_no JOIN t_bd_item_info i ON i.item_no = d.item_no
WHERE replace(substr(d.oper_date, 1, 7), '-', '') = replace(@beginDate, '-', '')
  AND d.branch_no LIKE isnull(nullif(@branch_no, ''), '%')
GROUP BY d.branch_no, b.branch_name, cast((cast(substr(d.oper_date, 9, 2) AS int) - 1) / 7 AS int)
ORDER BY d.branch_no, week_no
