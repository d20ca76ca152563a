-- pr_rpt_month_per_type (MonthPerService.GetReportByType and GetDataByTypeForChart, page 本月业绩(类别)): each big
-- class's performance in the month @oper_nm (yyyymm; every month, one row each, when empty): amount
-- (t_rm_daysum, net of returns), gross profit (amount less the goods at purchase price), customers (till
-- receipts of the class's goods, t_standin_pos_flow), the month's plan of the class (t_standin_sale_plan) and the
-- achievement rate amount / plan; the big class is the parent (t_bd_item_cls.cls_parent) of the item's class;
-- oper_date is the month (yyyy-MM); @branch_no one store and @bigcls_no one big class, or all when '%' or empty.
SELECT t.oper_date, t.bigcls_no, t.bigcls_name, t.pos_amt, t.pos_profit,
       (SELECT count(*) FROM t_standin_pos_flow f JOIN t_bd_item_info fi ON fi.item_no = f.item_no
        JOIN t_bd_item_cls fc ON fc.item_clsno = fi.item_clsno
        WHERE fc.cls_parent = t.bigcls_no AND substr(f.oper_date, 1, 7) = t.oper_date
          AND f.branch_no LIKE isnull(nullif(@branch_no, ''), '%')) AS pos_sum,
       p.plan_amt, round(1.0 * t.pos_amt / nullif(p.plan_amt, 0), 4) AS achieve_rate
FROM (SELECT substr(d.oper_date, 1, 7) AS oper_date, g.item_clsno AS bigcls_no, g.item_clsname AS bigcls_name,
             sum(d.sale_amt - d.ret_amt) AS pos_amt, sum(d.sale_amt - d.ret_amt - (d.sale_qty - d.ret_qty) * i.price) AS pos_profit
      FROM t_rm_daysum d JOIN t_bd_item_info i ON i.item_no = d.item_no
      JOIN t_bd_item_cls c ON c.item_clsno = i.item_clsno JOIN t_bd_item_cls g ON g.item_clsno = c.cls_parent
      WHERE replace(substr(d.oper_date, 1, 7), '-', '') LIKE isnull(nullif(@oper_nm, ''), '%')
        AND d.branch_no LIKE isnull(nullif(@branch_no, ''), '%') AND g.item_clsno LIKE isnull(nullif(@bigcls_no, ''), '%')
      GROUP BY substr(d.oper_date, 1, 7), g.item_clsno, g.item_clsname) t
LEFT JOIN (SELECT item_clsno, plan_month, sum(plan_amt) AS plan_amt FROM t_standin_sale_plan
           WHERE branch_no LIKE isnull(nullif(@branch_no, ''), '%') GROUP BY item_clsno, plan_month) p
       ON p.item_clsno = t.bigcls_no AND p.plan_month = replace(t.oper_date, '-', '')
ORDER BY t.oper_date, t.bigcls_no
