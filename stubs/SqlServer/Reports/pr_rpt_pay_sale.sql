-- pr_rpt_pay_sale (CompanySituationService.GetPaySaleForChart, page 企业概况: 付款方式销售, a pie of pay_pret by
-- payawy_name, the caller's spelling). The till receipts' amounts (t_standin_pos_flow) by payment way
-- (t_bd_payment_info.pay_name) and their share (%) of all receipts, in the period @flag_no: '1' (what the
-- caller sends) this month, other values this year.
SELECT f.pay_way, isnull((SELECT max(w.pay_name) FROM t_bd_payment_info w WHERE w.pay_way = f.pay_way), f.pay_way) AS payawy_name,
       sum(f.sale_amt) AS pay_amt,
       round(100.0 * sum(f.sale_amt) / (SELECT sum(a.sale_amt) FROM t_standin_pos_flow a WHERE substr(a.oper_date, 1, 10) >= p.since), 2) AS pay_pret
FROM (SELECT CASE @flag_no WHEN '1' THEN date('now', 'localtime', 'start of month') ELSE date('now', 'localtime', 'start of year') END AS since) p
JOIN t_standin_pos_flow f ON substr(f.oper_date, 1, 10) >= p.since
GROUP BY f.pay_way, p.since
ORDER BY f.pay_way
