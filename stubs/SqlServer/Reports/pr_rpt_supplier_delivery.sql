-- pr_rpt_supplier_delivery (InvoicingAndDistributionService.GetSupplierDeliveryStatusData and ForChart, page
-- 供应商送货状况): per supplier, its approved purchase orders (t_pm_sheet_master trans_no PO: order_count,
-- order_amt) and approved receipts (PI: receive_count, sheet_amt) from @beginDate to @endDate (yyyy-MM-dd, all
-- days when not sent) of the store @branch_no and the supplier @supcust_no ('%' all); receive_rate = received
-- per 100 ordered.
SELECT m.supcust_no, s.sup_name AS supcust_name,
       sum(CASE WHEN m.trans_no = 'PO' THEN 1 ELSE 0 END) AS order_count,
       sum(CASE WHEN m.trans_no = 'PO' THEN m.sheet_amt ELSE 0 END) AS order_amt,
       sum(CASE WHEN m.trans_no = 'PI' THEN 1 ELSE 0 END) AS receive_count,
       sum(CASE WHEN m.trans_no = 'PI' THEN m.sheet_amt ELSE 0 END) AS sheet_amt,
       round(100.0 * sum(CASE WHEN m.trans_no = 'PI' THEN m.sheet_amt ELSE 0 END)
             / nullif(sum(CASE WHEN m.trans_no = 'PO' THEN m.sheet_amt ELSE 0 END), 0), 2) AS receive_rate
FROM t_pm_sheet_master m LEFT JOIN t_bd_supcust_info s ON s.supcust_no = m.supcust_no
WHERE m.trans_no IN ('PO', 'PI') AND m.approve_flag = '1'
  AND substr(m.oper_date, 1, 10) >= isnull(@beginDate, '') AND substr(m.oper_date, 1, 10) <= isnull(@endDate, '9999')
  AND m.branch_no LIKE isnull(nullif(@branch_no, ''), '%') AND m.supcust_no LIKE isnull(nullif(@supcust_no, ''), '%')
GROUP BY m.supcust_no, s.sup_name
ORDER BY m.supcust_no
