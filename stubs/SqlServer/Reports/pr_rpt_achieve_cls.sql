-- pr_rpt_achieve_cls (AchievingSalesRateService.GetReportByClass and GetDataByClassForChart, page
-- 销售达成率(类别)): each big class's sales of the year @oper_nm (yyyy) against its plan: amount (t_rm_daysum, net
-- of returns), gross profit (amount less the goods at purchase price), customers (till receipts of the class's
-- goods, t_standin_pos_flow), the year's plan of the class (t_standin_sale_plan) and the achievement rate
-- amount / plan; the big class is the parent (t_bd_item_cls.cls_parent) of the item's class; @branch_no one store
-- and @bigcls_no one big class, or all when '%' or empty.
SELECT t.*, round(1.0 * t.pos_amt / nullif(t.plan_amt, 0), 4) AS achieve_rate
FROM (SELECT g.item_clsno AS bigcls_no, g.item_clsname AS bigcls_name, sum(d.sale_amt - d.ret_amt) AS pos_amt,
             sum(d.sale_amt - d.ret_amt - (d.sale_qty - d.ret_qty) * i.price) AS pos_profit,
             (SELECT count(*) FROM t_standin_pos_flow f JOIN t_bd_item_info fi ON fi.item_no = f.item_no
              JOIN t_bd_item_cls fc ON fc.item_clsno = fi.item_clsno
              WHERE fc.cls_parent = g.item_clsno AND substr(f.oper_date, 1, 4) = @oper_nm
                AND f.branch_no LIKE isnull(nullif(@branch_no, ''), '%')) AS pos_sum,
             (SELECT isnull(sum(p.plan_amt), 0) FROM t_standin_sale_plan p
              WHERE p.item_clsno = g.item_clsno AND substr(p.plan_month, 1, 4) = @oper_nm
                AND p.branch_no LIKE isnull(nullif(@branch_no, ''), '%')) AS plan_amt
      FROM t_rm_daysum d JOIN t_bd_item_info i ON i.item_no = d.item_no
      JOIN t_bd_item_cls c ON c.item_clsno = i.item_clsno JOIN t_bd_item_cls g ON g.item_clsno = c.cls_parent
      WHERE substr(d.oper_date, 1, 4) = @oper_nm AND d.branch_no LIKE isnull(nullif(@branch_no, ''), '%')
        AND g.item_clsno LIKE isnull(nullif(@bigcls_no, ''), '%')
      GROUP BY g.item_clsno, g.item_clsname) t
ORDER BY t.bigcls_no
