-- pr_rpt_promotion_goods (ComprehensiveService.GetPromotionGoodsAnalysisData and ...DataChart, page 促销分析): the
-- sales (t_rm_daysum) of goods on a store's special price (t_rm_spec_price, the day within start_date..end_date)
-- between @beginDate and @endDate (yyyy-MM-dd, both included; open-ended when not sent), by store and item:
-- amount and gross profit (amount less the goods at purchase price), with the item's section and supplier;
-- @branch_no and @item_no one store / item, or all when empty or %.
SELECT d.branch_no, b.branch_name, d.item_no, i.item_name, i.item_deptclsno AS dept_clsno, c.item_deptclsname AS dept_clsname,
       d.supcust_no, s.sup_name AS supcust_name, sum(d.sale_amt - d.ret_amt) AS pos_amt,
       sum(d.sale_amt - d.ret_amt - (d.sale_qty - d.ret_qty) * i.price) AS pos_profit
FROM t_rm_daysum d JOIN t_bd_branch_info b ON b.branch_no = d.branch_no JOIN t_bd_item_info i ON i.item_no = d.item_no
     LEFT JOIN t_bd_item_deptcls c ON c.item_deptclsno = i.item_deptclsno LEFT JOIN t_bd_supcust_info s ON s.supcust_no = d.supcust_no
WHERE EXISTS (SELECT 1 FROM t_rm_spec_price p
              WHERE p.branch_no = d.branch_no AND p.item_no = d.item_no AND d.oper_date >= p.start_date AND d.oper_date <= p.end_date)
  AND substr(d.oper_date, 1, 10) >= isnull(@beginDate, '') AND substr(d.oper_date, 1, 10) <= isnull(@endDate, '9999')
  AND d.branch_no LIKE isnull(nullif(@branch_no, ''), '%') AND d.item_no LIKE isnull(nullif(@item_no, ''), '%')
GROUP BY d.branch_no, b.branch_name, d.item_no, i.item_name, i.item_deptclsno, c.item_deptclsname, d.supcust_no, s.sup_name
ORDER BY d.branch_no, d.item_no
