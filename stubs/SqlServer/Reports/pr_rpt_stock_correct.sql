-- pr_rpt_stock_correct (InvoicingAndDistributionService.GetInventoryCorrectionsDailyData and ForChart, page
-- 库存更正/盘点日报): the approved stocktakes (t_im_check_master/detail trans_no CR) of the day @beginDate
-- (yyyy-MM-dd, the caller sends no other date; today when not sent), per store, class and item: the counted
-- quantity (the recount, or the count) and its amount at the purchase price (in_price); @branch_no the store.
SELECT m.branch_no, b.branch_name, i.item_clsno AS cls_no, c.item_clsname AS cls_name, d.item_no, i.item_name,
       sum(isnull(d.recheck_qty, d.real_qty)) AS check_qty, sum(isnull(d.recheck_qty, d.real_qty) * d.in_price) AS sheet_amt
FROM t_im_check_master m JOIN t_im_check_detail d ON d.sheet_no = m.sheet_no
     LEFT JOIN t_bd_branch_info b ON b.branch_no = m.branch_no LEFT JOIN t_bd_item_info i ON i.item_no = d.item_no
     LEFT JOIN t_bd_item_cls c ON c.item_clsno = i.item_clsno
WHERE m.trans_no = 'CR' AND m.approve_flag = '1'
  AND substr(m.oper_date, 1, 10) = isnull(@beginDate, date('now', 'localtime'))
  AND m.branch_no LIKE isnull(nullif(@branch_no, ''), '%')
GROUP BY m.branch_no, b.branch_name, i.item_clsno, c.item_clsname, d.item_no, i.item_name
ORDER BY m.branch_no, i.item_clsno, d.item_no
