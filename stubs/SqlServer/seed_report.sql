-- Stand-in seed for the report system (ReportSys area, login system Report; web user R00001, operator 1001).
-- t_sys_report_web: one row per report page. The report services send the page's Url as the filter rule
-- "Url" and ReportWebService.GetProNameByUrl looks up exe_url -> exe_procedure; LoadReportWeb gives the
-- page its name, chart axes (gr_xcolumn/gr_ycolumn), paging flag (is_page) and saved query (query_condition).
-- The procedures belong to the customer's ERP database; these names stand for the ones that database's
-- t_sys_report_web holds, and the stand-in holds a plain stand-in for each (stubs/SqlServer/Reports).
insert into t_sys_report_web (flow_id, report_name, exe_url, exe_procedure, gr_xcolumn, gr_ycolumn, is_page, query_day, query_condition) values
    (1, '销售达成率(门店)', '/ReportSys/Reports/AchievingSalesRate/ByBranch', 'pr_rpt_achieve_branch', 'branch_name', 'pos_amt', '1', 0, null),
    (2, '销售达成率(类别)', '/ReportSys/Reports/AchievingSalesRate/ByClass', 'pr_rpt_achieve_cls', 'bigcls_name', 'pos_amt', '1', 0, null),
    (3, '销售达成率(课组)', '/ReportSys/Reports/AchievingSalesRate/ByDept', 'pr_rpt_achieve_dept', 'bigdept_clsname', 'pos_amt', '1', 0, null),
    (4, '历年销售汇总表', '/ReportSys/Reports/BranchQuery/HistoryYear', 'pr_rpt_history_year', 'branch_name', '1_pos_amt', '1', 0, null),
    (5, '年度经营情况', '/ReportSys/Reports/BranchQuery/AnnualBusiness', 'pr_rpt_annual_business', 'branch_name', 'pos_amt', '1', 0, null),
    (6, '年度类别销售汇总表', '/ReportSys/Reports/BranchQuery/AnnualCls', 'pr_rpt_annual_cls', 'cls_name', 'pos_amt', '1', 0, null),
    (7, '全年经营情况表', '/ReportSys/Reports/BranchQuery/YearBusiness', 'pr_rpt_year_business', 'branch_name', '1_pos_amt', '1', 0, null),
    (8, '月度销售汇总表', '/ReportSys/Reports/BranchQuery/SaleMonth', 'pr_rpt_sale_month', 'branch_name', 'pos_amt', '1', 0, null),
    (9, '月度经营情况', '/ReportSys/Reports/BranchQuery/MonthBusiness', 'pr_rpt_month_business', 'branch_name', 'pos_amt', '1', 0, null),
    (10, '月度类别销售汇总表', '/ReportSys/Reports/BranchQuery/MonthCls', 'pr_rpt_month_cls', 'cls_name', 'pos_amt', '1', 0, null),
    (11, '周销售汇总表', '/ReportSys/Reports/BranchQuery/SaleWeek', 'pr_rpt_sale_week', 'branch_name', 'pos_amt', '1', 0, null),
    (12, '月度促销门店情况表', '/ReportSys/Reports/BranchQuery/MonthPromotion', 'pr_rpt_month_promotion', 'branch_name', 'pos_amt', '1', 0, null),
    (13, '单品促销情况表', '/ReportSys/Reports/BranchQuery/ItemPromotion', 'pr_rpt_item_promotion', 'item_name', '001_pos_amt', '1', 0, null),
    (14, '收银对账', '/ReportSys/Reports/CashQuery/List', 'pr_zendalio_test1', 'branch_name', 'pos_amt', '1', 0, null),
    (15, '销售日报表', '/ReportSys/Reports/Comprehensive/DailySales', 'pr_rpt_daily_sales', 'branch_name', 'pos_amt', '1', 0, null),
    (16, '客单价统计', '/ReportSys/Reports/Comprehensive/SingleCustomerPriceAnalysis', 'pr_rpt_customer_price', 'pos_price_level', 'pos_sum', '1', 0, null),
    (17, '促销分析', '/ReportSys/Reports/Comprehensive/PromotionGoodsAnalysis', 'pr_rpt_promotion_goods', 'branch_name', 'pos_amt', '1', 0, null),
    (18, '销售月报', '/ReportSys/Reports/Comprehensive/SalesMonthly', 'pr_rpt_sales_monthly', 'branch_name', 'pos_amt', '1', 0, null),
    (19, '无销售商品统计', '/ReportSys/Reports/Exception/NoSaleGoods', 'pr_rpt_no_sale_goods', 'branch_name', 'stock_qty', '1', 0, null),
    (20, '负毛利统计', '/ReportSys/Reports/Exception/NegativeMargin', 'pr_rpt_negative_margin', 'branch_name', 'pos_profit', '1', 0, null),
    (21, '供应商送货状况', '/ReportSys/Reports/InvoicingAndDistribution/SupplierDeliveryStatus', 'pr_rpt_supplier_delivery', 'supcust_name', 'order_amt', '1', 0, null),
    (22, '每月店际调拨汇总表', '/ReportSys/Reports/InvoicingAndDistribution/MonthlyBranchTransferSum', 'pr_rpt_branch_transfer', 'branch_name', 'sheet_amt', '1', 0, null),
    (23, '收货汇总表', '/ReportSys/Reports/InvoicingAndDistribution/ReceivingSummary', 'pr_rpt_receiving_summary', 'supcust_name', 'sheet_amt', '1', 0, null),
    (24, '本月至今进销存报表', '/ReportSys/Reports/InvoicingAndDistribution/MonthInvoicingStatements', 'pr_rpt_month_invoicing', 'branch_name', 'sale_amt', '1', 0, null),
    (25, '库存更正/盘点日报', '/ReportSys/Reports/InvoicingAndDistribution/InventoryCorrectionsDaily', 'pr_rpt_stock_correct', 'branch_name', 'sheet_amt', '1', 0, null),
    (26, '本月业绩(门店)', '/ReportSys/Reports/MonthPerformance/ByBranch', 'pr_rpt_month_per_branch', 'branch_name', 'pos_amt', '1', 0, null),
    (27, '本月业绩(类别)', '/ReportSys/Reports/MonthPerformance/ByType', 'pr_rpt_month_per_type', 'bigcls_name', 'pos_amt', '1', 0, null),
    (28, '本月业绩(课组)', '/ReportSys/Reports/MonthPerformance/BySection', 'pr_rpt_month_per_section', 'bigdept_clsname', 'pos_amt', '1', 0, null);

-- the pickers (RCommonService.GetCommonData, GetBranchAll): stores and a warehouse (property 2, left out of
-- GetBranchAll and the "noWarehouse" picker), operators of type 用户, suppliers, classes, sections, goods,
-- receipts (PI) and transfers (MO/DO); the sheets and sales are of this seed's store 003 and supplier S002 only
insert or ignore into t_bd_branch_info (branch_no, branch_name, property, trade_type, display_flag) values
    ('002', '二号门店', '1', '1', '1'),
    ('003', '三号门店', '1', '1', '1'),
    ('009', '配送仓库', '2', '1', '1');
insert or ignore into t_sys_operator (oper_id, oper_name, oper_pw, oper_status, oper_type, branch_no, data_grant, oper_range) values
    ('1003', '收银员甲', '', '1', '用户', '001', '0', '0');
insert or ignore into t_bd_supcust_info (supcust_no, sup_name, supcust_flag, sale_way, display_flag, status) values
    ('S002', '第二供应商', 'S', 'A', '1', '1');
insert or ignore into t_bd_item_cls (item_clsno, item_clsname, item_flag, cls_parent, display_flag) values
    ('01', '食品', '0', '', '1'),
    ('02', '日化', '0', '', '1'),
    ('0101', '饼干', '0', '01', '1'),
    ('0201', '洗涤', '0', '02', '1');
insert or ignore into t_bd_item_deptcls (item_deptclsno, item_deptclsname, deptcls_parent) values
    ('10', '食品课', ''),
    ('20', '日化课', '');
insert or ignore into t_bd_item_info (item_no, item_name, item_clsno, item_deptclsno, main_supcust, price, sale_price, unit_no, status) values
    ('6901001', '苏打饼干', '0101', '10', 'S002', 3.5, 5, '包', '1'),
    ('6901002', '夹心饼干', '0101', '10', 'S002', 4, 6, '包', '1'),
    ('6902001', '洗衣粉', '0201', '20', 'S002', 9, 12.5, '袋', '1');
insert or ignore into t_pm_sheet_master (sheet_no, trans_no, branch_no, supcust_no, oper_date, sheet_amt, approve_flag) values
    ('PI00010001', 'PI', '003', 'S002', '2017-03-02 09:10:00', 350, '1'),
    ('PI00010002', 'PI', '003', 'S002', '2017-03-05 14:20:00', 900, '1');
insert or ignore into t_im_sheet_master (sheet_no, trans_no, branch_no, d_branch_no, oper_date, sheet_amt, approve_flag) values
    ('MO00010001', 'MO', '003', '009', '2017-03-03 10:00:00', 120, '1'),
    ('DO00010001', 'DO', '009', '003', '2017-03-04 16:30:00', 480, '1');

-- the demo chart (CashQueryService.GetDemoData: sales of 2017-02-01..2017-04-30 by second-level class;
-- gl_itm_cls_nolen = 2 takes the first 2 * 2 characters of the item's class)
insert or ignore into t_sys_system (sys_var_id, sys_var_value, sys_var_name) values
    ('gl_itm_cls_nolen', '2', '类别编码每级长度');
insert into t_rm_daysum (branch_no, item_no, supcust_no, oper_date, sale_qty, sale_amt, ret_qty, ret_amt, giv_qty, giv_amt) values
    ('003', '6901001', 'S002', '2017-03-01 00:00:00', 10, 50, 0, 0, 0, 0),
    ('003', '6901002', 'S002', '2017-03-02 00:00:00', 5, 30, 1, 6, 0, 0),
    ('003', '6902001', 'S002', '2017-03-02 00:00:00', 4, 50, 0, 0, 1, 12.5),
    ('003', '6901001', 'S002', '2017-05-02 00:00:00', 99, 495, 0, 0, 0, 0);

-- the sales that the reporting procedures (stubs/SqlServer/Reports) total: every day from the start of last year
-- to the day the database is made, each store (001-003) sells each of the three goods above, 1 to 9 units at its
-- sale price, with a return now and then; each such sale is one till receipt (t_standin_pos_flow) of an hour from
-- 8 to 21, paid by cash (RMB), bank card (CRD) or stored-value card (SAV), with a member card on half of them;
-- the plans give each store and big class a monthly figure from last January to this December
insert into t_bd_payment_info (pay_way, pay_name, pay_flag) values ('CRD', '银行卡', '0'), ('SAV', '储值卡', '0');
with recursive days(d) as (
    select date('now', 'localtime', 'start of year', '-1 year')
    union all select date(d, '+1 day') from days where d < date('now', 'localtime')),
stores(branch_no, n) as (values ('001', 1), ('002', 2), ('003', 3)),
goods(item_no, n) as (values ('6901001', 1), ('6901002', 2), ('6902001', 3))
insert into t_rm_daysum (branch_no, item_no, supcust_no, oper_date, sale_qty, sale_amt, ret_qty, ret_amt, giv_qty, giv_amt)
select s.branch_no, g.item_no, i.main_supcust, d || ' 00:00:00.000', q, q * i.sale_price, r, r * i.sale_price, 0, 0
from (select d, s.branch_no, g.item_no, (cast(julianday(d) as int) * 7 + s.n * 3 + g.n * 5) % 9 + 1 as q,
             case when (cast(julianday(d) as int) + g.n) % 11 = s.n then 1 else 0 end as r
      from days, stores s, goods g) x
join stores s on s.branch_no = x.branch_no join goods g on g.item_no = x.item_no join t_bd_item_info i on i.item_no = x.item_no;
insert into t_standin_pos_flow (flow_no, branch_no, item_no, oper_date, sale_qty, sale_amt, pay_way, card_id)
select d.branch_no || replace(substr(d.oper_date, 1, 10), '-', '') || d.item_no, d.branch_no, d.item_no,
       datetime(d.oper_date, '+' || (8 + (cast(julianday(d.oper_date) as int) + length(d.item_no) * d.sale_qty) % 14) || ' hours'),
       d.sale_qty - d.ret_qty, d.sale_amt - d.ret_amt,
       case cast(julianday(d.oper_date) as int) % 3 when 0 then 'RMB' when 1 then 'CRD' else 'SAV' end,
       case cast(d.sale_qty as int) % 4 when 0 then 'V0001' when 1 then 'V0002' else null end
from t_rm_daysum d where d.oper_date >= date('now', 'localtime', 'start of year', '-1 year');
with recursive months(m) as (
    select date('now', 'localtime', 'start of year', '-1 year')
    union all select date(m, '+1 month') from months where m < date('now', 'localtime', 'start of year', '+11 months'))
insert into t_standin_sale_plan (branch_no, item_clsno, plan_month, plan_amt)
select s.branch_no, c.item_clsno, strftime('%Y%m', m), 1500 + 300 * s.branch_no + 400 * c.item_clsno
from months, (select branch_no from t_bd_branch_info where branch_no in ('001', '002', '003')) s,
     (select item_clsno from t_bd_item_cls where item_clsno in ('01', '02')) c;
