-- pr_rpt_receiving_summary (InvoicingAndDistributionService.GetReceivingSummaryData and ForChart, page 收货汇总表):
-- the lines of the approved receipts (t_pm_sheet_master/detail trans_no PI) from @beginDate to @endDate
-- (yyyy-MM-dd, all days when not sent), one row per receipt and item: quantity and amount (sub_amt);
-- @branch_no the store, @orderNo the receipt, @item_no the item, @supcust_no the supplier ('%' all).
SELECT m.sheet_no, substr(m.oper_date, 1, 10) AS oper_date, m.branch_no, b.branch_name, m.supcust_no, s.sup_name AS supcust_name,
       d.item_no, i.item_name, sum(d.real_qty) AS real_qty, sum(d.sub_amt) AS sheet_amt
FROM t_pm_sheet_master m JOIN t_pm_sheet_detail d ON d.sheet_no = m.sheet_no
     LEFT JOIN t_bd_branch_info b ON b.branch_no = m.branch_no LEFT JOIN t_bd_supcust_info s ON s.supcust_no = m.supcust_no
     LEFT JOIN t_bd_item_info i ON i.item_no = d.item_no
WHERE m.trans_no = 'PI' AND m.approve_flag = '1'
  AND substr(m.oper_date, 1, 10) >= isnull(@beginDate, '') AND substr(m.oper_date, 1, 10) <= isnull(@endDate, '9999')
  AND m.branch_no LIKE isnull(nullif(@branch_no, ''), '%') AND m.sheet_no LIKE isnull(nullif(@orderNo, ''), '%')
  AND d.item_no LIKE isnull(nullif(@item_no, ''), '%') AND m.supcust_no LIKE isnull(nullif(@supcust_no, ''), '%')
GROUP BY m.sheet_no, m.oper_date, m.branch_no, b.branch_name, m.supcust_no, s.sup_name, d.item_no, i.item_name
ORDER BY m.sheet_no, d.item_no
