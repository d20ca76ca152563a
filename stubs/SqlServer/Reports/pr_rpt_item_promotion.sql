-- pr_rpt_item_promotion (BranchQueryService.GetItemPromotionData and ForChart, page 单品促销情况表): the promoted
-- sales of each store and item from @beginDate to @endDate (yyyy-MM-dd, the page's date fields): the sales of an
-- item on a day that falls in one of the store's special-price periods for it (t_rm_spec_price, start_date..end_date
-- by day; an empty date leaves that end open): quantity, amount, and the store's stock of the item (pos_stock, t_im_branch_stock); @branch_no one store,
-- or all when empty. The caller pivots the rows into one row per item with two columns per store (001_pos_amt,
-- 001_pos_stock ...), so the totals are per store and flow_count and paging count items.
-- total by: branch_no
-- page by: item_no
SELECT d.branch_no, b.branch_name, d.item_no, i.item_name, sum(d.sale_qty - d.ret_qty) AS pos_qty, sum(d.sale_amt - d.ret_amt) AS pos_amt,
       isnull((SELECT sum(s.stock_qty) FROM t_im_branch_stock s WHERE s.branch_no = d.branch_no AND s.item_no = d.item_no), 0) AS pos_stock
FROM t_rm_daysum d JOIN t_bd_branch_info b ON b.branch_no = d.branch_no JOIN t_bd_item_info i ON i.item_no = d.item_no
WHERE substr(d.oper_date, 1, 10) BETWEEN isnull(nullif(@beginDate, ''), '0000') AND isnull(nullif(@endDate, ''), '9999')
  AND d.branch_no LIKE isnull(nullif(@branch_no, ''), '%')
  AND EXISTS (SELECT 1 FROM t_rm_spec_price p WHERE p.branch_no = d.branch_no AND p.item_no = d.item_no
                 AND substr(d.oper_date, 1, 10) BETWEEN substr(p.start_date, 1, 10) AND substr(p.end_date, 1, 10))
GROUP BY d.branch_no, b.branch_name, d.item_no, i.item_name
ORDER BY d.item_no, d.branch_no
