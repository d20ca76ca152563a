-- pr_rpt_no_sale_goods (ExceptionService.GetNoSaleGoodsData and GetNoSaleGoodsForChart, page 无销售商品统计): the
-- goods a store holds in stock (t_im_branch_stock, quantity above 0) that it did not sell (no t_rm_daysum sale)
-- between @beginDate and @endDate (yyyy-MM-dd, both included; open-ended when not sent), with the item's section,
-- big class (the first 2 characters of its class), supplier and the stock; @branch_no, @supcust_no, @dept_clsno,
-- @bigcls_no and @item_no one store / supplier / section / big class / item, or all when empty or %.
SELECT k.branch_no, b.branch_name, i.item_deptclsno AS dept_clsno, dc.item_deptclsname AS dept_clsname,
       substr(i.item_clsno, 1, 2) AS bigcls_no, c.item_clsname AS bigcls_name, k.item_no, i.item_name,
       i.main_supcust AS supcust_no, s.sup_name AS supcust_name, sum(k.stock_qty) AS stock_qty
FROM t_im_branch_stock k JOIN t_bd_item_info i ON i.item_no = k.item_no LEFT JOIN t_bd_branch_info b ON b.branch_no = k.branch_no
     LEFT JOIN t_bd_item_deptcls dc ON dc.item_deptclsno = i.item_deptclsno LEFT JOIN t_bd_item_cls c ON c.item_clsno = substr(i.item_clsno, 1, 2)
     LEFT JOIN t_bd_supcust_info s ON s.supcust_no = i.main_supcust
WHERE NOT EXISTS (SELECT 1 FROM t_rm_daysum d
                  WHERE d.branch_no = k.branch_no AND d.item_no = k.item_no AND d.sale_qty > 0
                    AND substr(d.oper_date, 1, 10) >= isnull(@beginDate, '') AND substr(d.oper_date, 1, 10) <= isnull(@endDate, '9999'))
  AND k.branch_no LIKE isnull(nullif(@branch_no, ''), '%') AND k.item_no LIKE isnull(nullif(@item_no, ''), '%')
  AND isnull(i.main_supcust, '') LIKE isnull(nullif(@supcust_no, ''), '%') AND isnull(i.item_deptclsno, '') LIKE isnull(nullif(@dept_clsno, ''), '%')
  AND substr(i.item_clsno, 1, 2) LIKE isnull(nullif(@bigcls_no, ''), '%')
GROUP BY k.branch_no, b.branch_name, i.item_deptclsno, dc.item_deptclsname, i.item_clsno, c.item_clsname, k.item_no, i.item_name, i.main_supcust, s.sup_name
HAVING sum(k.stock_qty) > 0
ORDER BY k.branch_no, k.item_no
