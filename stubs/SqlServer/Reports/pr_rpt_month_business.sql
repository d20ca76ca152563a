-- pr_rpt_month_business (BranchQueryService.GetMonthBusinessData and ForChart, page 月度经营情况): each store's
-- business of the month @yearmonth (yyyy-MM, as the page's Month field sends it; yyyymm works too): amount, gross
-- profit (amount less the goods at purchase price), profit rate (profit / amount, %), customers (till receipts),
-- and the amount against the same month of last year (last_pos_amt; pos_amt_ratio: growth, %); @branch_no one
-- store, or all when empty.
SELECT c.branch_no, b.branch_name, c.pos_amt, c.pos_profit, round(c.pos_profit * 100.0 / nullif(c.pos_amt, 0), 2) AS pos_profit_rate,
       c.pos_sum,
       l.pos_amt AS last_pos_amt, round((c.pos_amt - l.pos_amt) * 100.0 / nullif(l.pos_amt, 0), 2) AS pos_amt_ratio
FROM (SELECT d.branch_no, sum(d.sale_amt - d.ret_amt) AS pos_amt,
             sum(d.sale_amt - d.ret_amt - (d.sale_qty - d.ret_qty) * i.price) AS pos_profit,
             (SELECT count(*) FROM t_standin_pos_flow f WHERE f.branch_no = d.branch_no
                 AND replace(substr(f.oper_date, 1, 7), '-', '') = replace(@yearmonth, '-', '')) AS pos_sum
      FROM t_rm_daysum d JOIN t_bd_item_info i ON i.item_no = d.item_no
      WHERE replace(substr(d.oper_date, 1, 7), '-', '') = replace(@yearmonth, '-', '')
        AND d.branch_no LIKE isnull(nullif(@branch_no, ''), '%')
      GROUP BY d.branch_no) c
JOIN t_bd_branch_info b ON b.branch_no = c.branch_no
LEFT JOIN (SELECT d.branch_no, sum(d.sale_amt - d.ret_amt) AS pos_amt FROM t_rm_daysum d
           WHERE cast(replace(substr(d.oper_date, 1, 7), '-', '') AS int) = cast(replace(@yearmonth, '-', '') AS int) - 100
           GROUP BY d.branch_no) l ON l.branch_no = c.branch_no
ORDER BY c.branch_no
