-- pr_rpt_negative_margin (ExceptionService.GetNegativeMarginData and GetNegativeMarginForChart, page 负毛利统计): the
-- goods each store sold below cost between @beginDate and @endDate (yyyy-MM-dd, both included; open-ended when not
-- sent): its sales (t_rm_daysum) by store and item with the amount and the gross profit (amount less the goods at
-- purchase price, t_bd_item_info.price), kept where that profit is below 0; @branch_no, @bigcls_no (the first 2
-- characters of the item's class) and @item_no one store / big class / item, or all when empty or %.
SELECT d.branch_no, b.branch_name, i.item_clsno, c.item_clsname, d.item_no, i.item_name, sum(d.sale_amt - d.ret_amt) AS pos_amt,
       sum(d.sale_amt - d.ret_amt - (d.sale_qty - d.ret_qty) * i.price) AS pos_profit
FROM t_rm_daysum d JOIN t_bd_branch_info b ON b.branch_no = d.branch_no JOIN t_bd_item_info i ON i.item_no = d.item_no
     LEFT JOIN t_bd_item_cls c ON c.item_clsno = i.item_clsno
WHERE substr(d.oper_date, 1, 10) >= isnull(@beginDate, '') AND substr(d.oper_date, 1, 10) <= isnull(@endDate, '9999')
  AND d.branch_no LIKE isnull(nullif(@branch_no, ''), '%') AND d.item_no LIKE isnull(nullif(@item_no, ''), '%')
  AND substr(i.item_clsno, 1, 2) LIKE isnull(nullif(@bigcls_no, ''), '%')
GROUP BY d.branch_no, b.branch_name, i.item_clsno, c.item_clsname, d.item_no, i.item_name
HAVING sum(d.sale_amt - d.ret_amt - (d.sale_qty - d.ret_qty) * i.price) < 0
ORDER BY d.branch_no, d.item_no
