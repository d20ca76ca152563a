-- pr_rpt_hot_item (CompanySituationService.GetHotItem, page 企业概况 ReportSys/Reports/CompanySituation/Index:
-- 热销商品排行, the rows shown as they come). The ten goods most sold (quantity net of returns, then amount)
-- in the stores (t_rm_daysum) in the period @flag_no: '1' (what the caller sends) this month, other values this year.
SELECT TOP 10 i.item_no, i.item_name, sum(d.sale_qty - d.ret_qty) AS sale_qty, sum(d.sale_amt - d.ret_amt) AS sale_amt
FROM t_rm_daysum d JOIN t_bd_item_info i ON i.item_no = d.item_no
WHERE substr(d.oper_date, 1, 10) >= CASE @flag_no WHEN '1' THEN date('now', 'localtime', 'start of month') ELSE date('now', 'localtime', 'start of year') END
GROUP BY i.item_no, i.item_name
ORDER BY sum(d.sale_qty - d.ret_qty) DESC, sum(d.sale_amt - d.ret_amt) DESC, i.item_no
