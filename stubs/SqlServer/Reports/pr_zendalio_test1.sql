-- pr_zendalio_test1 (CashQueryService.CashDetailQuery, page 收银对账 /ReportSys/Reports/CashQuery/List): the
-- cashier reconciliation of the month @oper_nm (yyyymm; every month when empty): the till receipts
-- (t_standin_pos_flow) summed by day, store, cashier and payment: column1 (项目) is the payment's name
-- (t_bd_payment_info), pos_sum the receipts and pos_amt their amount. The receipts name no cashier: the stand-in
-- table t_standin_pos_cashier (seed_report_c.sql) tells which operator kept each store's till at the receipt's
-- hour. @oper_id one cashier and @branch_no one store, or all when NULL, '' or '%'.
SELECT p.pay_name AS column1, substr(f.oper_date, 1, 10) AS oper_date, f.branch_no, b.branch_name, c.oper_id, o.oper_name,
       f.pay_way, count(*) AS pos_sum, sum(f.sale_amt) AS pos_amt
FROM t_standin_pos_flow f JOIN t_bd_branch_info b ON b.branch_no = f.branch_no
JOIN t_standin_pos_cashier c ON c.branch_no = f.branch_no
 AND cast(substr(f.oper_date, 12, 2) AS int) BETWEEN c.begin_hour AND c.end_hour
LEFT JOIN t_sys_operator o ON o.oper_id = c.oper_id
LEFT JOIN t_bd_payment_info p ON p.pay_way = f.pay_way
WHERE replace(substr(f.oper_date, 1, 7), '-', '') LIKE isnull(nullif(@oper_nm, ''), '%')
  AND f.branch_no LIKE isnull(nullif(@branch_no, ''), '%') AND c.oper_id LIKE isnull(nullif(@oper_id, ''), '%')
GROUP BY substr(f.oper_date, 1, 10), f.branch_no, b.branch_name, c.oper_id, o.oper_name, f.pay_way, p.pay_name
ORDER BY substr(f.oper_date, 1, 10), f.branch_no, c.oper_id, f.pay_way
