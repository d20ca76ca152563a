-- pr_rpt_month_per_section (MonthPerService.GetReportBySection and GetDataBySectionForChart, page 本月业绩(课组)):
-- each section's (课组, t_bd_item_info.item_deptclsno) performance in the month @oper_nm (yyyymm; every month, one
-- row each, when empty): amount (t_rm_daysum, net of returns), gross profit (amount less the goods at purchase
-- price), customers (till receipts of the section's goods, t_standin_pos_flow), the month's plan and the
-- achievement rate amount / plan. The plans are kept by big class (t_standin_sale_plan): a section's plan is that
-- of the big classes (t_bd_item_cls.cls_parent of the item's class) of its goods. oper_date is the month
-- (yyyy-MM); @branch_no one store and @bigdept_clsno one section, or all when '%' or empty.
SELECT u.*, round(1.0 * u.pos_amt / nullif(u.plan_amt, 0), 4) AS achieve_rate
FROM (SELECT t.oper_date, t.bigdept_clsno, t.bigdept_clsname, t.pos_amt, t.pos_profit,
             (SELECT count(*) FROM t_standin_pos_flow f JOIN t_bd_item_info fi ON fi.item_no = f.item_no
              WHERE fi.item_deptclsno = t.bigdept_clsno AND substr(f.oper_date, 1, 7) = t.oper_date
                AND f.branch_no LIKE isnull(nullif(@branch_no, ''), '%')) AS pos_sum,
             (SELECT isnull(sum(p.plan_amt), 0) FROM t_standin_sale_plan p
              WHERE p.item_clsno IN (SELECT pc.cls_parent FROM t_bd_item_info ii JOIN t_bd_item_cls pc ON pc.item_clsno = ii.item_clsno
                                     WHERE ii.item_deptclsno = t.bigdept_clsno)
                AND p.plan_month = replace(t.oper_date, '-', '') AND p.branch_no LIKE isnull(nullif(@branch_no, ''), '%')) AS plan_amt
      FROM (SELECT substr(d.oper_date, 1, 7) AS oper_date, s.item_deptclsno AS bigdept_clsno, s.item_deptclsname AS bigdept_clsname,
                   sum(d.sale_amt - d.ret_amt) AS pos_amt, sum(d.sale_amt - d.ret_amt - (d.sale_qty - d.ret_qty) * i.price) AS pos_profit
            FROM t_rm_daysum d JOIN t_bd_item_info i ON i.item_no = d.item_no
            JOIN t_bd_item_deptcls s ON s.item_deptclsno = i.item_deptclsno
            WHERE replace(substr(d.oper_date, 1, 7), '-', '') LIKE isnull(nullif(@oper_nm, ''), '%')
              AND d.branch_no LIKE isnull(nullif(@branch_no, ''), '%') AND s.item_deptclsno LIKE isnull(nullif(@bigdept_clsno, ''), '%')
            GROUP BY substr(d.oper_date, 1, 7), s.item_deptclsno, s.item_deptclsname) t) u
ORDER BY u.oper_date, u.bigdept_clsno
