-- pr_rep_vip_info (CompanySituationService.GetVipInfoForChart, page 企业概况: 会员情况, a column of vip_cnt by
-- month_no; @flag_no '1'). For each of the last six months (yyyy-MM, this one included) the till receipts
-- (t_standin_pos_flow) paid with a member card of t_rm_vip_info.
SELECT substr(f.oper_date, 1, 7) AS month_no, count(*) AS vip_cnt
FROM t_standin_pos_flow f JOIN t_rm_vip_info v ON v.card_id = f.card_id
WHERE substr(f.oper_date, 1, 10) >= date('now', 'localtime', 'start of month', '-5 months')
GROUP BY substr(f.oper_date, 1, 7)
ORDER BY month_no
