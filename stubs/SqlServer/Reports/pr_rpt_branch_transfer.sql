-- pr_rpt_branch_transfer (InvoicingAndDistributionService.GetMonthlyBranchTransferSumData and ForChart, page
-- 每月店际调拨汇总表): the approved transfers (t_im_sheet_master/detail trans_no MO and DO, from branch_no to
-- d_branch_no) from @beginDate to @endDate (yyyy-MM-dd, all days when not sent), summed per store, other store
-- and item: quantity and amount (sub_amt, or quantity x price); @branch_no the store, @d_branch_no the other
-- store, @item_no the item, @orderNo the transfer ('%' all).
SELECT m.branch_no, b.branch_name, m.d_branch_no, db.branch_name AS d_branch_name, d.item_no, i.item_name,
       sum(d.real_qty) AS real_qty, sum(isnull(d.sub_amt, d.real_qty * d.valid_price)) AS sheet_amt
FROM t_im_sheet_master m JOIN t_im_sheet_detail d ON d.sheet_no = m.sheet_no
     LEFT JOIN t_bd_branch_info b ON b.branch_no = m.branch_no LEFT JOIN t_bd_branch_info db ON db.branch_no = m.d_branch_no
     LEFT JOIN t_bd_item_info i ON i.item_no = d.item_no
WHERE m.trans_no IN ('MO', 'DO') AND m.approve_flag = '1'
  AND substr(m.oper_date, 1, 10) >= isnull(@beginDate, '') AND substr(m.oper_date, 1, 10) <= isnull(@endDate, '9999')
  AND m.branch_no LIKE isnull(nullif(@branch_no, ''), '%') AND m.d_branch_no LIKE isnull(nullif(@d_branch_no, ''), '%')
  AND d.item_no LIKE isnull(nullif(@item_no, ''), '%') AND m.sheet_no LIKE isnull(nullif(@orderNo, ''), '%')
GROUP BY m.branch_no, b.branch_name, m.d_branch_no, db.branch_name, d.item_no, i.item_name
ORDER BY m.branch_no, m.d_branch_no, d.item_no
