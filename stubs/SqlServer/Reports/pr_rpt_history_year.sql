-- pr_rpt_history_year (BranchQueryService.GetHistoryYearData and ForChart, page 历年销售汇总表): each store's sales
-- of each month of the year @beginDate (yyyy), one row per store and month (month_no '01'..'12'), which the caller
-- pivots into one row per store: amount, gross profit (amount less the goods at purchase price), profit rate
-- (profit / amount, %), customers (till receipts), and each against the same month of the year before (*_ratio:
-- growth over last year, %). The caller sends the store in @bigcls_no; empty means all stores. Totals per month
-- (the caller's footer); flow_count and paging count stores.
-- total by: month_no
-- page by: branch_no
SELECT c.branch_no, b.branch_name, c.year_no, c.month_no,
       c.pos_amt, round((c.pos_amt - l.pos_amt) * 100.0 / nullif(l.pos_amt, 0), 2) AS pos_amt_ratio,
       c.pos_profit, round((c.pos_profit - l.pos_profit) * 100.0 / nullif(l.pos_profit, 0), 2) AS pos_profit_ratio,
       round(c.pos_profit * 100.0 / nullif(c.pos_amt, 0), 2) AS pos_profit_rate,
       round((c.pos_profit * 1.0 / nullif(c.pos_amt, 0) - l.pos_profit * 1.0 / nullif(l.pos_amt, 0)) * 100.0
             / nullif(l.pos_profit * 1.0 / nullif(l.pos_amt, 0), 0), 2) AS pos_profit_rate_ratio,
       c.pos_sum, round((c.pos_sum - l.pos_sum) * 100.0 / nullif(l.pos_sum, 0), 2) AS pos_sum_ratio
FROM (SELECT d.branch_no, substr(d.oper_date, 1, 4) AS year_no, substr(d.oper_date, 6, 2) AS month_no,
             sum(d.sale_amt - d.ret_amt) AS pos_amt, sum(d.sale_amt - d.ret_amt - (d.sale_qty - d.ret_qty) * i.price) AS pos_profit,
             (SELECT count(*) FROM t_standin_pos_flow f WHERE f.branch_no = d.branch_no
                 AND substr(f.oper_date, 1, 7) = substr(d.oper_date, 1, 7)) AS pos_sum
      FROM t_rm_daysum d JOIN t_bd_item_info i ON i.item_no = d.item_no
      WHERE substr(d.oper_date, 1, 4) = @beginDate AND d.branch_no LIKE isnull(nullif(@bigcls_no, ''), '%')
      GROUP BY d.branch_no, substr(d.oper_date, 1, 4), substr(d.oper_date, 6, 2), substr(d.oper_date, 1, 7)) c
JOIN t_bd_branch_info b ON b.branch_no = c.branch_no
LEFT JOIN (SELECT d.branch_no, substr(d.oper_date, 6, 2) AS month_no,
                  sum(d.sale_amt - d.ret_amt) AS pos_amt, sum(d.sale_amt - d.ret_amt - (d.sale_qty - d.ret_qty) * i.price) AS pos_profit,
                  (SELECT count(*) FROM t_standin_pos_flow f WHERE f.branch_no = d.branch_no
                      AND substr(f.oper_date, 1, 7) = substr(d.oper_date, 1, 7)) AS pos_sum
           FROM t_rm_daysum d JOIN t_bd_item_info i ON i.item_no = d.item_no
           WHERE cast(substr(d.oper_date, 1, 4) AS int) = cast(@beginDate AS int) - 1
           GROUP BY d.branch_no, substr(d.oper_date, 6, 2), substr(d.oper_date, 1, 7)) l
       ON l.branch_no = c.branch_no AND l.month_no = c.month_no
ORDER BY c.branch_no, c.month_no
