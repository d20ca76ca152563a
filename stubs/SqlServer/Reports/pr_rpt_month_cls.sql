-- pr_rpt_month_cls (BranchQueryService.GetMonthClsData and ForChart, page 月度类别销售汇总表): the sales of the
-- month @beginDate (yyyy-MM, as the page's Month field sends it; yyyymm works too) by big class (the first level of
-- t_bd_item_cls, cls_code/cls_name): amount and gross profit (amount less the goods at purchase price);
-- @branch_no one store, or all when empty.
SELECT c.item_clsno AS cls_code, c.item_clsname AS cls_name, sum(d.sale_amt - d.ret_amt) AS pos_amt,
       sum(d.sale_amt - d.ret_amt - (d.sale_qty - d.ret_qty) * i.price) AS pos_profit
FROM t_rm_daysum d JOIN t_bd_item_info i ON i.item_no = d.item_no
JOIN t_bd_item_cls c ON c.item_clsno = substr(i.item_clsno, 1, 2) AND c.item_flag = '0'
WHERE replace(substr(d.oper_date, 1, 7), '-', '') = replace(@beginDate, '-', '')
  AND d.branch_no LIKE isnull(nullif(@branch_no, ''), '%')
GROUP BY c.item_clsno, c.item_clsname
ORDER BY c.item_clsno
