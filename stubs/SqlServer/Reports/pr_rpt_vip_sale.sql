-- pr_rpt_vip_sale (CompanySituationService.GetVipSaleForChart, page 企业概况: 会员销售, a pie of vip_pret by
-- vip_cls). The till receipts' amounts (t_standin_pos_flow) by the card type (t_rm_vip_type) of their member
-- card (t_rm_vip_info), receipts without one as 非会员, and their share (%) of all receipts, in the period
-- @flag_no: '1' (what the caller sends) this month, other values this year.
SELECT isnull(t.type_name, '非会员') AS vip_cls, sum(f.sale_amt) AS vip_amt,
       round(100.0 * sum(f.sale_amt) / (SELECT sum(a.sale_amt) FROM t_standin_pos_flow a WHERE substr(a.oper_date, 1, 10) >= p.since), 2) AS vip_pret
FROM (SELECT CASE @flag_no WHEN '1' THEN date('now', 'localtime', 'start of month') ELSE date('now', 'localtime', 'start of year') END AS since) p
JOIN t_standin_pos_flow f ON substr(f.oper_date, 1, 10) >= p.since
LEFT JOIN t_rm_vip_info v ON v.card_id = f.card_id
LEFT JOIN t_rm_vip_type t ON t.type_id = v.card_type
GROUP BY isnull(t.type_name, '非会员'), p.since
ORDER BY vip_cls
