-- pr_rpt_customer_price (ComprehensiveService.GetSingleCustomerPriceAnalysisData and ...DataChart, page 客单价统计):
-- the till receipts (t_standin_pos_flow) of @beginDate to @endDate (yyyy-MM-dd, both days included; open-ended
-- when not sent) by price band of the receipt's amount: the band (pos_price_level), the receipts in it (pos_sum)
-- and their amount (pos_amt), bands from the lowest; @branch_no one store, or all when empty or %.
SELECT pos_price_level, count(*) AS pos_sum, sum(sale_amt) AS pos_amt
FROM (SELECT CASE WHEN f.sale_amt < 20 THEN '0-20' WHEN f.sale_amt < 50 THEN '20-50'
                  WHEN f.sale_amt < 100 THEN '50-100' ELSE '100以上' END AS pos_price_level, f.sale_amt
      FROM t_standin_pos_flow f
      WHERE substr(f.oper_date, 1, 10) >= isnull(@beginDate, '') AND substr(f.oper_date, 1, 10) <= isnull(@endDate, '9999')
        AND f.branch_no LIKE isnull(nullif(@branch_no, ''), '%')) AS r
GROUP BY pos_price_level
ORDER BY min(sale_amt)
