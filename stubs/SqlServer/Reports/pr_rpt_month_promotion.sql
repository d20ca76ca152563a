-- pr_rpt_month_promotion (BranchQueryService.GetMonthPromotionData and ForChart, page 月度促销门店情况表): each
-- store's promoted sales of the month @beginDate (yyyy-MM, as the page's Month field sends it; yyyymm works too):
-- the sales of an item on a day that falls in one of the store's special-price periods for it (t_rm_spec_price,
-- start_date..end_date by day): promoted items, amount, gross profit (amount less the goods at purchase price),
-- customers (till receipts of those sales) and the promoted share of the store's amount that month (pos_amt_rate,
-- %); @branch_no one store, or all when empty.
SELECT d.branch_no, b.branch_name, count(DISTINCT d.item_no) AS item_count, sum(d.sale_amt - d.ret_amt) AS pos_amt,
       sum(d.sale_amt - d.ret_amt - (d.sale_qty - d.ret_qty) * i.price) AS pos_profit,
       (SELECT count(*) FROM t_standin_pos_flow f WHERE f.branch_no = d.branch_no
           AND replace(substr(f.oper_date, 1, 7), '-', '') = replace(@beginDate, '-', '')
           AND EXISTS (SELECT 1 FROM t_rm_spec_price p WHERE p.branch_no = f.branch_no AND p.item_no = f.item_no
                          AND substr(f.oper_date, 1, 10) BETWEEN substr(p.start_date, 1, 10) AND substr(p.end_date, 1, 10))) AS pos_sum,
       round(sum(d.sale_amt - d.ret_amt) * 100.0 / (SELECT nullif(sum(a.sale_amt - a.ret_amt), 0) FROM t_rm_daysum a
           WHERE a.branch_no = d.branch_no AND replace(substr(a.oper_date, 1, 7), '-', '') = replace(@beginDate, '-', '')), 2) AS pos_amt_rate
FROM t_rm_daysum d JOIN t_bd_branch_info b ON b.branch_no = d.branch_no JOIN t_bd_item_info i ON i.item_no = d.item_no
WHERE replace(substr(d.oper_date, 1, 7), '-', '') = replace(@beginDate, '-', '')
  AND d.branch_no LIKE isnull(nullif(@branch_no, ''), '%')
  AND EXISTS (SELECT 1 FROM t_rm_spec_price p WHERE p.branch_no = d.branch_no AND p.item_no = d.item_no
                 AND substr(d.oper_date, 1, 10) BETWEEN substr(p.start_date, 1, 10) AND substr(p.end_date, 1, 10))
GROUP BY d.branch_no, b.branch_name
ORDER BY d.branch_no
