-- pr_rpt_daily_sales (ComprehensiveService.GetDailySalesData and GetDailySalesDataChart, page 销售日报表): each store's
-- sales by section (课组) on the day @beginDate (yyyy-MM-dd; today when not sent) from t_rm_daysum: amount, gross
-- profit (amount less the goods at purchase price) and customers (the section's till receipts, t_standin_pos_flow);
-- @branch_no one store, or all when empty or %.
SELECT d.branch_no, b.branch_name, i.item_deptclsno AS bigdept_clsno, c.item_deptclsname AS bigdept_clsname,
       sum(d.sale_amt - d.ret_amt) AS pos_amt,
       sum(d.sale_amt - d.ret_amt - (d.sale_qty - d.ret_qty) * i.price) AS pos_profit,
       (SELECT count(*) FROM t_standin_pos_flow f JOIN t_bd_item_info fi ON fi.item_no = f.item_no
        WHERE f.branch_no = d.branch_no AND fi.item_deptclsno = i.item_deptclsno
          AND substr(f.oper_date, 1, 10) = isnull(@beginDate, date('now', 'localtime'))) AS pos_sum
FROM t_rm_daysum d JOIN t_bd_branch_info b ON b.branch_no = d.branch_no JOIN t_bd_item_info i ON i.item_no = d.item_no
     LEFT JOIN t_bd_item_deptcls c ON c.item_deptclsno = i.item_deptclsno
WHERE substr(d.oper_date, 1, 10) = isnull(@beginDate, date('now', 'localtime'))
  AND d.branch_no LIKE isnull(nullif(@branch_no, ''), '%')
GROUP BY d.branch_no, b.branch_name, i.item_deptclsno, c.item_deptclsname
ORDER BY d.branch_no, i.item_deptclsno
