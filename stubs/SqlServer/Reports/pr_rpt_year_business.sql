-- pr_rpt_year_business (BranchQueryService.GetYearBusinessData and ForChart, page 全年经营情况表): each store's
-- sales of each month of the year @beginDate (yyyy), one row per store and month (month_no '01'..'12'), which the
-- caller pivots into one row per store: amount and gross profit (amount less the goods at purchase price), the
-- store's share of the month's amount and profit of the stores shown (amt_percentage, profit_percentage, %) and
-- its profit rate (profit / amount, %); @branch_no one store, or all when empty. Totals per month (the caller's
-- footer); flow_count and paging count stores.
-- total by: month_no
-- page by: branch_no
SELECT c.branch_no, b.branch_name, c.year_no, c.month_no,
       c.pos_amt, round(c.pos_amt * 100.0 / nullif(m.pos_amt, 0), 2) AS amt_percentage,
       c.pos_profit, round(c.pos_profit * 100.0 / nullif(m.pos_profit, 0), 2) AS profit_percentage,
       round(c.pos_profit * 100.0 / nullif(c.pos_amt, 0), 2) AS profit_rate
FROM (SELECT d.branch_no, substr(d.oper_date, 1, 4) AS year_no, substr(d.oper_date, 6, 2) AS month_no,
             sum(d.sale_amt - d.ret_amt) AS pos_amt, sum(d.sale_amt - d.ret_amt - (d.sale_qty - d.ret_qty) * i.price) AS pos_profit
      FROM t_rm_daysum d JOIN t_bd_item_info i ON i.item_no = d.item_no
      WHERE substr(d.oper_date, 1, 4) = @beginDate AND d.branch_no LIKE isnull(nullif(@branch_no, ''), '%')
      GROUP BY d.branch_no, substr(d.oper_date, 1, 4), substr(d.oper_date, 6, 2)) c
JOIN t_bd_branch_info b ON b.branch_no = c.branch_no
JOIN (SELECT substr(d.oper_date, 6, 2) AS month_no,
             sum(d.sale_amt - d.ret_amt) AS pos_amt, sum(d.sale_amt - d.ret_amt - (d.sale_qty - d.ret_qty) * i.price) AS pos_profit
      FROM t_rm_daysum d JOIN t_bd_item_info i ON i.item_no = d.item_no
      WHERE substr(d.oper_date, 1, 4) = @beginDate AND d.branch_no LIKE isnull(nullif(@branch_no, ''), '%')
      GROUP BY substr(d.oper_date, 6, 2)) m ON m.month_no = c.month_no
ORDER BY c.branch_no, c.month_no
