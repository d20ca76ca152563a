-- pr_rpt_month_invoicing (InvoicingAndDistributionService.GetMonthInvoicingStatementsData and
-- GetMonthInvoicingStatementsForData, page 本月至今进销存报表): per store and big class (the first two characters
-- of the item's class) the month @oper_nm (yyyymm; this month when not sent) to date: goods received (approved
-- receipts PI, t_pm_sheet_*: in_qty, in_amt), sales net of returns (t_rm_daysum: sale_qty, sale_amt) and the
-- store's present stock of the class (t_im_branch_stock at purchase price: stock_qty, stock_amt); the stores and
-- classes that received or sold in the month; @branch_no the store, @bigcls_no the class ('%' all).
SELECT k.branch_no, b.branch_name, k.bigcls_no, c.item_clsname AS bigcls_name,
       sum(k.in_qty) AS in_qty, sum(k.in_amt) AS in_amt, sum(k.sale_qty) AS sale_qty, sum(k.sale_amt) AS sale_amt,
       (SELECT isnull(sum(st.stock_qty), 0) FROM t_im_branch_stock st JOIN t_bd_item_info si ON si.item_no = st.item_no
        WHERE st.branch_no = k.branch_no AND substr(si.item_clsno, 1, 2) = k.bigcls_no) AS stock_qty,
       (SELECT isnull(sum(st.stock_qty * si.price), 0) FROM t_im_branch_stock st JOIN t_bd_item_info si ON si.item_no = st.item_no
        WHERE st.branch_no = k.branch_no AND substr(si.item_clsno, 1, 2) = k.bigcls_no) AS stock_amt
FROM (SELECT d.branch_no, substr(i.item_clsno, 1, 2) AS bigcls_no, 0 AS in_qty, 0 AS in_amt,
             d.sale_qty - d.ret_qty AS sale_qty, d.sale_amt - d.ret_amt AS sale_amt
      FROM t_rm_daysum d JOIN t_bd_item_info i ON i.item_no = d.item_no
      WHERE replace(substr(d.oper_date, 1, 7), '-', '') = isnull(@oper_nm, strftime('%Y%m', 'now', 'localtime'))
        AND i.item_clsno LIKE isnull(nullif(@bigcls_no, ''), '') + '%'
      UNION ALL
      SELECT m.branch_no, substr(i.item_clsno, 1, 2), pd.real_qty, pd.sub_amt, 0, 0
      FROM t_pm_sheet_master m JOIN t_pm_sheet_detail pd ON pd.sheet_no = m.sheet_no JOIN t_bd_item_info i ON i.item_no = pd.item_no
      WHERE m.trans_no = 'PI' AND m.approve_flag = '1'
        AND replace(substr(m.oper_date, 1, 7), '-', '') = isnull(@oper_nm, strftime('%Y%m', 'now', 'localtime'))
        AND i.item_clsno LIKE isnull(nullif(@bigcls_no, ''), '') + '%') k
     LEFT JOIN t_bd_branch_info b ON b.branch_no = k.branch_no LEFT JOIN t_bd_item_cls c ON c.item_clsno = k.bigcls_no
WHERE k.branch_no LIKE isnull(nullif(@branch_no, ''), '%')
GROUP BY k.branch_no, b.branch_name, k.bigcls_no, c.item_clsname
ORDER BY k.branch_no, k.bigcls_no
