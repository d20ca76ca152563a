-- pr_rep_timesale_info (CompanySituationService.GetTimesaleInfoForChart, page 企业概况: 分时段销售, a column of
-- sale_amt by time_name). The till receipts' amounts (t_standin_pos_flow) by hour of the day (time_name 'HH时')
-- in the period @flag_no: '1' (what the caller sends) this month, other values this year.
SELECT substr(f.oper_date, 12, 2) + '时' AS time_name, sum(f.sale_amt) AS sale_amt
FROM t_standin_pos_flow f
WHERE substr(f.oper_date, 1, 10) >= CASE @flag_no WHEN '1' THEN date('now', 'localtime', 'start of month') ELSE date('now', 'localtime', 'start of year') END
GROUP BY substr(f.oper_date, 12, 2)
ORDER BY substr(f.oper_date, 12, 2)
