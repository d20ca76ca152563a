-- pr_rpt_achieve_dept (AchievingSalesRateService.GetReportByDept and GetDataByDeptForChart, page
-- 销售达成率(课组)): each section's (课组, t_bd_item_info.item_deptclsno) sales of the year @oper_nm (yyyy) against
-- its plan: amount (t_rm_daysum, net of returns), gross profit (amount less the goods at purchase price),
-- customers (till receipts of the section's goods, t_standin_pos_flow), the year's plan and the achievement rate
-- amount / plan. The plans are kept by big class (t_standin_sale_plan): a section's plan is that of the big
-- classes (t_bd_item_cls.cls_parent of the item's class) of its goods. @branch_no one store and @bigdept_clsno
-- one section, or all when '%' or empty.
SELECT t.*, round(1.0 * t.pos_amt / nullif(t.plan_amt, 0), 4) AS achieve_rate
FROM (SELECT s.item_deptclsno AS bigdept_clsno, s.item_deptclsname AS bigdept_clsname, sum(d.sale_amt - d.ret_amt) AS pos_amt,
             sum(d.sale_amt - d.ret_amt - (d.sale_qty - d.ret_qty) * i.price) AS pos_profit,
             (SELECT count(*) FROM t_standin_pos_flow f JOIN t_bd_item_info fi ON fi.item_no = f.item_no
              WHERE fi.item_deptclsno = s.item_deptclsno AND substr(f.oper_date, 1, 4) = @oper_nm
                AND f.branch_no LIKE isnull(nullif(@branch_no, ''), '%')) AS pos_sum,
             (SELECT isnull(sum(p.plan_amt), 0) FROM t_standin_sale_plan p
              WHERE p.item_clsno IN (SELECT pc.cls_parent FROM t_bd_item_info ii JOIN t_bd_item_cls pc ON pc.item_clsno = ii.item_clsno
                                     WHERE ii.item_deptclsno = s.item_deptclsno)
                AND substr(p.plan_month, 1, 4) = @oper_nm AND p.branch_no LIKE isnull(nullif(@branch_no, ''), '%')) AS plan_amt
      FROM t_rm_daysum d JOIN t_bd_item_info i ON i.item_no = d.item_no
      JOIN t_bd_item_deptcls s ON s.item_deptclsno = i.item_deptclsno
      WHERE substr(d.oper_date, 1, 4) = @oper_nm AND d.branch_no LIKE isnull(nullif(@branch_no, ''), '%')
        AND s.item_deptclsno LIKE isnull(nullif(@bigdept_clsno, ''), '%')
      GROUP BY s.item_deptclsno, s.item_deptclsname) t
ORDER BY t.bigdept_clsno
