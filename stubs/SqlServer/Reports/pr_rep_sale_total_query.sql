-- pr_rep_sale_total_query (the dashboards' sales figures: SCommonService.GetIndexTotal, supplier portal
-- Supplier/Home/PortalIndex, and RCommonService.GetIndexTotal, report system ReportSys/Home/PortalIndex).
-- The period @query_type: 1 today, 2 this week (from Monday), 3 this month, other values this year.
-- For a supplier (@oper_id is its supcust_no, as the supplier portal's operator id is) the sales of its goods
-- (t_da_jxc_daysum, main_sup; amount pos + so + returns as its sales list counts it); for an operator of the
-- report system the stores' sales (t_rm_daysum). @branch_no one store, or all when '', NULL or '%'.
-- pos_amt sales, porfit_amt gross profit (sales less the goods at purchase price t_bd_item_info.price),
-- ys_amt those goods at purchase price, pos_sum till receipts (t_standin_pos_flow) holding such goods,
-- pos_amt_rate the store's share (%) of those sales in all stores.
SELECT round(isnull(sum(CASE WHEN s.branch_no LIKE isnull(nullif(@branch_no, ''), '%') THEN s.amt END), 0), 2) AS pos_amt,
       round(isnull(sum(CASE WHEN s.branch_no LIKE isnull(nullif(@branch_no, ''), '%') THEN s.amt - s.cost END), 0), 2) AS porfit_amt,
       (SELECT count(*) FROM t_standin_pos_flow f JOIN t_bd_item_info i ON i.item_no = f.item_no
        WHERE substr(f.oper_date, 1, 10) >= p.since AND f.branch_no LIKE isnull(nullif(@branch_no, ''), '%')
          AND (i.main_supcust = @oper_id OR NOT EXISTS (SELECT 1 FROM t_bd_supcust_info u WHERE u.supcust_no = @oper_id AND u.supcust_flag = 'S'))) AS pos_sum,
       round(isnull(sum(CASE WHEN s.branch_no LIKE isnull(nullif(@branch_no, ''), '%') THEN s.cost END), 0), 2) AS ys_amt,
       round(isnull(100.0 * sum(CASE WHEN s.branch_no LIKE isnull(nullif(@branch_no, ''), '%') THEN s.amt END) / nullif(sum(s.amt), 0), 0), 2) AS pos_amt_rate
FROM (SELECT CASE cast(@query_type AS int) WHEN 1 THEN date('now', 'localtime') WHEN 2 THEN date('now', 'localtime', '-6 days', 'weekday 1')
                              WHEN 3 THEN date('now', 'localtime', 'start of month') ELSE date('now', 'localtime', 'start of year') END AS since) p
LEFT JOIN (SELECT d.branch_no, d.oper_date, d.sale_amt - d.ret_amt AS amt, (d.sale_qty - d.ret_qty) * i.price AS cost
           FROM t_rm_daysum d JOIN t_bd_item_info i ON i.item_no = d.item_no
           WHERE NOT EXISTS (SELECT 1 FROM t_bd_supcust_info u WHERE u.supcust_no = @oper_id AND u.supcust_flag = 'S')
           UNION ALL
           SELECT j.branch_no, j.oper_date, j.pos_amt + j.so_amt + j.pos_ret_amt, (j.pos_qty + j.so_qty + j.pos_ret_qty) * i.price
           FROM t_da_jxc_daysum j JOIN t_bd_item_info i ON i.item_no = j.item_no
           WHERE j.main_sup = @oper_id) s ON substr(s.oper_date, 1, 10) >= p.since
GROUP BY p.since
