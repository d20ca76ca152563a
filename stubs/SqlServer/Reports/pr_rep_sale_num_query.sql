-- pr_rep_sale_num_query (the dashboards' hourly customer chart: SCommonService.GetIndexChart, supplier portal
-- Supplier/Home/PortalIndex, and RCommonService.GetIndexChart, report system ReportSys/Home/PortalIndex).
-- Two rows, today_flag '0' yesterday and '1' today, with h1..h24 the till receipts (t_standin_pos_flow) of
-- the hours 00-01 .. 23-24; @branch_no one store, or all when '', NULL or '%'. For a supplier (@oper_id is its
-- supcust_no) only the receipts holding its goods (t_bd_item_info.main_supcust).
SELECT d.today_flag,
       sum(CASE WHEN f.hr = 0 THEN 1 ELSE 0 END) AS h1, sum(CASE WHEN f.hr = 1 THEN 1 ELSE 0 END) AS h2,
       sum(CASE WHEN f.hr = 2 THEN 1 ELSE 0 END) AS h3, sum(CASE WHEN f.hr = 3 THEN 1 ELSE 0 END) AS h4,
       sum(CASE WHEN f.hr = 4 THEN 1 ELSE 0 END) AS h5, sum(CASE WHEN f.hr = 5 THEN 1 ELSE 0 END) AS h6,
       sum(CASE WHEN f.hr = 6 THEN 1 ELSE 0 END) AS h7, sum(CASE WHEN f.hr = 7 THEN 1 ELSE 0 END) AS h8,
       sum(CASE WHEN f.hr = 8 THEN 1 ELSE 0 END) AS h9, sum(CASE WHEN f.hr = 9 THEN 1 ELSE 0 END) AS h10,
       sum(CASE WHEN f.hr = 10 THEN 1 ELSE 0 END) AS h11, sum(CASE WHEN f.hr = 11 THEN 1 ELSE 0 END) AS h12,
       sum(CASE WHEN f.hr = 12 THEN 1 ELSE 0 END) AS h13, sum(CASE WHEN f.hr = 13 THEN 1 ELSE 0 END) AS h14,
       sum(CASE WHEN f.hr = 14 THEN 1 ELSE 0 END) AS h15, sum(CASE WHEN f.hr = 15 THEN 1 ELSE 0 END) AS h16,
       sum(CASE WHEN f.hr = 16 THEN 1 ELSE 0 END) AS h17, sum(CASE WHEN f.hr = 17 THEN 1 ELSE 0 END) AS h18,
       sum(CASE WHEN f.hr = 18 THEN 1 ELSE 0 END) AS h19, sum(CASE WHEN f.hr = 19 THEN 1 ELSE 0 END) AS h20,
       sum(CASE WHEN f.hr = 20 THEN 1 ELSE 0 END) AS h21, sum(CASE WHEN f.hr = 21 THEN 1 ELSE 0 END) AS h22,
       sum(CASE WHEN f.hr = 22 THEN 1 ELSE 0 END) AS h23, sum(CASE WHEN f.hr = 23 THEN 1 ELSE 0 END) AS h24
FROM (SELECT '0' AS today_flag, date('now', 'localtime', '-1 day') AS day
      UNION ALL SELECT '1', date('now', 'localtime')) d
LEFT JOIN (SELECT f.oper_date, cast(substr(f.oper_date, 12, 2) AS int) AS hr
           FROM t_standin_pos_flow f JOIN t_bd_item_info i ON i.item_no = f.item_no
           WHERE f.branch_no LIKE isnull(nullif(@branch_no, ''), '%')
             AND (i.main_supcust = @oper_id OR NOT EXISTS (SELECT 1 FROM t_bd_supcust_info u WHERE u.supcust_no = @oper_id AND u.supcust_flag = 'S'))) f
       ON substr(f.oper_date, 1, 10) = d.day
GROUP BY d.today_flag
ORDER BY d.today_flag
