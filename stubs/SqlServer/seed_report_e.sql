-- Stand-in seed for the purchasing, sales and distribution reports (InvoicingAndDistributionService;
-- procedures stubs/SqlServer/Reports/pr_rpt_supplier_delivery, _receiving_summary, _branch_transfer,
-- _month_invoicing, _stock_correct). Dated relative to the day the database is made, so each page's default
-- filter (this month, from its 1st) shows rows, and the previous month gives a second filter:
--  purchase orders (PO) and their receipts (PI) of stores 002 and 003 from supplier S002 (t_pm_sheet_*),
--  store-to-store transfers (MO; DO from the warehouse 009) with their lines (t_im_sheet_*),
--  approved stocktakes (CR) with their counted lines (t_im_check_*),
--  the stores' stock of the three goods of seed_report.sql (t_im_branch_stock).
-- Sheet numbers carry R17 so they stay apart from the other seeds' (and from the pickers' PI0001%).
insert into t_im_branch_stock (branch_no, item_no, stock_qty) values
    ('001', '6901001', 40), ('001', '6901002', 25), ('001', '6902001', 12),
    ('002', '6901001', 18), ('002', '6901002', 30), ('002', '6902001', 9),
    ('003', '6901001', 22), ('003', '6901002', 14), ('003', '6902001', 6);

-- orders of this month (one of store 002 not approved), receipts against them; a receipt of last month
insert into t_pm_sheet_master (sheet_no, trans_no, db_no, branch_no, supcust_no, oper_id, confirm_man, oper_date, work_date,
                               approve_flag, order_status, sheet_amt, order_amt, voucher_no) values
    ('PO002R170001', 'PO', '+', '002', 'S002', '1001', '1001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', 'start of month', '+9 hours'),
     strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', 'start of month', '+9 hours'), '1', '1', 160, 160, ''),
    ('PO002R170002', 'PO', '+', '002', 'S002', '1001', null, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', 'start of month', '+10 hours'),
     null, '0', '0', 45, 45, ''),
    ('PO003R170001', 'PO', '+', '003', 'S002', '1001', '1001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', 'start of month', '+9 hours'),
     strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', 'start of month', '+9 hours'), '1', '2', 120, 120, ''),
    ('PI002R170001', 'PI', '+', '002', 'S002', '1001', '1001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', 'start of month', '+15 hours'),
     strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', 'start of month', '+15 hours'), '1', '0', 142, null, 'PO002R170001'),
    ('PI003R170001', 'PI', '+', '003', 'S002', '1001', '1001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', 'start of month', '+16 hours'),
     strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', 'start of month', '+16 hours'), '1', '0', 120, null, 'PO003R170001'),
    ('PI002R170002', 'PI', '+', '002', 'S002', '1001', '1001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', 'start of month', '-5 days', '+11 hours'),
     strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', 'start of month', '-5 days', '+11 hours'), '1', '0', 63, null, '');
insert into t_pm_sheet_detail (flow_id, sheet_no, item_no, large_qty, real_qty, send_qty, valid_price, sale_price, sub_amt, tax) values
    (1, 'PO002R170001', '6901001', 1, 20, 20, 3.5, 5, 70, 0.13),
    (2, 'PO002R170001', '6902001', 1, 10, 8, 9, 12.5, 90, 0.13),
    (1, 'PO002R170002', '6902001', 0, 5, 0, 9, 12.5, 45, 0.13),
    (1, 'PO003R170001', '6901002', 1, 30, 30, 4, 6, 120, 0.13),
    (1, 'PI002R170001', '6901001', 1, 20, 0, 3.5, 5, 70, 0.13),
    (2, 'PI002R170001', '6902001', 1, 8, 0, 9, 12.5, 72, 0.13),
    (1, 'PI003R170001', '6901002', 1, 30, 0, 4, 6, 120, 0.13),
    (1, 'PI002R170002', '6902001', 0, 7, 0, 9, 12.5, 63, 0.13);

-- transfers of this month between the stores (and from the warehouse), one of last month
insert into t_im_sheet_master (sheet_no, trans_no, db_no, branch_no, d_branch_no, oper_id, confirm_man, oper_date, work_date,
                               approve_flag, sheet_amt) values
    ('MO001R170001', 'MO', '-', '001', '002', '1001', '1001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', 'start of month', '+10 hours'),
     strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', 'start of month', '+10 hours'), '1', 53),
    ('MO003R170001', 'MO', '-', '003', '001', '1001', '1001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', 'start of month', '+11 hours'),
     strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', 'start of month', '+11 hours'), '1', 24),
    ('DO009R170001', 'DO', '-', '009', '003', '1001', '1001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', 'start of month', '+12 hours'),
     strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', 'start of month', '+12 hours'), '1', 45),
    ('MO002R170001', 'MO', '-', '002', '003', '1001', '1001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', 'start of month', '-3 days', '+10 hours'),
     strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', 'start of month', '-3 days', '+10 hours'), '1', 30);
insert into t_im_sheet_detail (sheet_no, item_no, large_qty, real_qty, order_qty, valid_price, sub_amt, other1) values
    ('MO001R170001', '6901001', 0, 10, 10, 3.5, 35, ''),
    ('MO001R170001', '6902001', 0, 2, 2, 9, 18, ''),
    ('MO003R170001', '6901002', 0, 6, 6, 4, 24, ''),
    ('DO009R170001', '6902001', 0, 5, 5, 9, 45, ''),
    ('MO002R170001', '6901002', 0, 3, 3, 4, 12, ''),
    ('MO002R170001', '6902001', 0, 2, 2, 9, 18, '');

-- approved stocktakes: stores 002 and 003 on the 1st of this month, store 001 on the last day of last month
insert into t_im_check_master (sheet_no, check_no, trans_no, branch_no, oper_range, check_cls, oper_id, confirm_man,
                               oper_date, work_date, approve_flag, other1, shelf_no, sheet_amt, other4) values
    ('CR002R170001', 'PD002R170001', 'CR', '002', '0', '', '1001', '1001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', 'start of month', '+8 hours'),
     strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', 'start of month', '+8 hours'), '1', '月初盘点', 'A01', 0, 1),
    ('CR003R170001', 'PD003R170001', 'CR', '003', '0', '', '1001', '1001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', 'start of month', '+8 hours'),
     strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', 'start of month', '+8 hours'), '1', '月初盘点', 'A01', 0, 1),
    ('CR001R170001', 'PD001R170001', 'CR', '001', '0', '', '1001', '1001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', 'start of month', '-1 days', '+20 hours'),
     strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', 'start of month', '-1 days', '+20 hours'), '1', '月末盘点', 'A01', 0, 1);
insert into t_im_check_detail (flow_id, sheet_no, item_no, real_qty, recheck_qty, in_price, sale_price) values
    (17001, 'CR002R170001', '6901001', 18, 18, 3.5, 5),
    (17002, 'CR002R170001', '6901002', 31, 30, 4, 6),
    (17003, 'CR002R170001', '6902001', 9, 9, 9, 12.5),
    (17004, 'CR003R170001', '6901002', 14, 14, 4, 6),
    (17005, 'CR003R170001', '6902001', 6, 6, 9, 12.5),
    (17006, 'CR001R170001', '6901001', 40, 40, 3.5, 5),
    (17007, 'CR001R170001', '6902001', 12, 12, 9, 12.5);
