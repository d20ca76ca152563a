-- Stand-in data for the store sheets portal (Bills area, login system Sheet): the web user B00001
-- signs in as operator 1002 of store 001 (seed.sql). Each sheet list has more than one sheet of that
-- store, one of them approved, and one sheet without lines. Sheet numbers carry '99' so that they stay
-- apart from the other areas' rows. Dates are relative to the day the database is made (the pickers
-- of purchase orders and stocktaking batches list the last month only).

-- a distribution centre (BCommonService branch picker "dc": trade_type 3)
insert or ignore into t_bd_branch_info (branch_no, branch_name, property, trade_type, display_flag) values
    ('099', '配送中心', '3', '3', '1');

-- goods, their class and brand, prices of the store, the head office and the centre, stock
insert or ignore into t_bd_item_cls (item_clsno, item_clsname, item_flag, cls_parent, display_flag) values
    ('99', '单据测试类', '0', '', '1');
insert into t_bd_item_brand (item_brandno, item_brandname) values
    ('B99', '单据测试品牌');
insert into t_bd_item_info (item_no, item_subno, item_name, item_subname, item_size, unit_no, item_clsno, item_brand,
                            item_brandname, main_supcust, purchase_spec, purchase_tax, price, sale_price, base_price,
                            item_sup_flag, item_counter, status) values
    ('9900000000011', '99011', '单据测试饼干', '饼干', '200g', '袋', '99', 'B99', '单据测试品牌', 'S001', 12, 0.13, 5, 8.5, 6, 'A', '01', '1'),
    ('9900000000028', '99028', '单据测试牛奶', '牛奶', '250ml', '盒', '99', 'B99', '单据测试品牌', 'S001', 24, 0.13, 2.5, 3.5, 3, 'A', '01', '1'),
    ('9900000000035', '99035', '单据测试面包', '面包', '100g', '个', '99', 'B99', '单据测试品牌', 'S001', 10, 0.13, 3, 4.5, 3.5, 'A', '02', '1');
insert into t_pc_branch_price (branch_no, item_no, price, sale_price, base_price, vip_price, sale_flag, status, item_stock) values
    ('001', '9900000000011', 5, 8, 6, 7.5, '0', '1', 0),
    ('001', '9900000000028', 2.5, 3.5, 3, 3.3, '0', '1', 0),
    ('001', '9900000000035', 3, 4.5, 3.5, 4.2, '0', '1', 1),
    ('000', '9900000000011', 4.8, 7.8, 5.8, 7.2, '0', '1', 0),
    ('000', '9900000000028', 2.4, 3.4, 2.9, 3.2, '0', '1', 0),
    ('099', '9900000000011', 4.6, 7.6, 5.6, 7, '0', '1', 0);
insert into t_im_branch_stock (branch_no, item_no, stock_qty) values
    ('001', '9900000000011', 36),
    ('00101', '9900000000011', 4),
    ('001', '9900000000028', 48);

-- store requisitions (YH) of operator 1002, store 001, to the centre 099: two open (one without lines), one approved
insert into t_pm_sheet_master (sheet_no, trans_no, db_no, branch_no, d_branch_no, supcust_no, order_man, oper_id,
                               confirm_man, oper_date, valid_date, work_date, approve_flag, order_status, sheet_amt, other4) values
    ('YH0019900001', 'YH', '+', '001', '099', '1002', '1001', '1001', null,
     strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-2 days'), strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '+28 days'), null, '0', '0', 90, 'WEB'),
    ('YH0019900002', 'YH', '+', '001', '099', '1002', '1001', '1001', null,
     strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-1 days'), strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '+29 days'), null, '0', '0', 0, 'WEB'),
    ('YH0019900003', 'YH', '+', '001', '099', '1002', '1001', '1001', '1001',
     strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-5 days'), strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '+25 days'),
     strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-4 days'), '1', '2', 42, 'WEB');
insert into t_pm_sheet_detail (flow_id, sheet_no, item_no, large_qty, real_qty, valid_price, sub_amt, other3) values
    (1, 'YH0019900001', '9900000000011', 1, 12, 5, 60, ''),
    (2, 'YH0019900001', '9900000000028', 0.5, 12, 2.5, 30, ''),
    (1, 'YH0019900003', '9900000000035', 1, 10, 3, 30, ''),
    (2, 'YH0019900003', '9900000000011', 0, 2.4, 5, 12, '');

-- purchase orders (PO) of store 001, approved and not fully received: what the receiving picker lists
insert into t_pm_sheet_master (sheet_no, trans_no, db_no, branch_no, supcust_no, oper_id, confirm_man, oper_date, valid_date,
                               approve_flag, order_status, sheet_amt) values
    ('PO0019900001', 'PO', '+', '001', 'S001', '1001', '1001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-6 days'),
     strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '+7 days'), '1', '0', 120),
    ('PO0019900002', 'PO', '+', '001', 'S001', '1001', '1001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-3 days'),
     strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '+10 days'), '1', '1', 70);
insert into t_pm_sheet_detail (flow_id, sheet_no, item_no, large_qty, real_qty, send_qty, valid_price, sale_price, sub_amt, tax) values
    (1, 'PO0019900001', '9900000000011', 2, 24, 0, 5, 8, 120, 0.13),
    (1, 'PO0019900002', '9900000000028', 1, 24, 0, 2.5, 3.5, 60, 0.13),
    (2, 'PO0019900002', '9900000000035', 0, 2, 0, 5, 4.5, 10, 0.13);

-- goods received (PI) of store 001 made on the web (other4 WEB): two open (one without lines), one approved
insert into t_pm_sheet_master (sheet_no, trans_no, db_no, branch_no, supcust_no, oper_id, confirm_man, oper_date, work_date,
                               approve_flag, order_status, sheet_amt, voucher_no, other1, other4) values
    ('PI0019900001', 'PI', '+', '001', 'S001', '1001', null, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-2 days'), null,
     '0', '0', 96, 'PO0019900001', '第一批', 'WEB'),
    ('PI0019900002', 'PI', '+', '001', 'S001', '1001', null, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-1 days'), null,
     '0', '0', 0, '', '', 'WEB'),
    ('PI0019900003', 'PI', '+', '001', 'S001', '1001', '1001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-8 days'),
     strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-7 days'), '1', '0', 60, 'PO0019900002', '', 'WEB');
insert into t_pm_sheet_detail (flow_id, sheet_no, item_no, large_qty, real_qty, send_qty, valid_price, sale_price, sub_amt, tax, num3) values
    (1, 'PI0019900001', '9900000000011', 1, 12, 1, 5, 8, 60, 0.13, 8),
    (2, 'PI0019900001', '9900000000028', 0.5, 12, 0, 3, 3.5, 36, 0.13, 3.5),
    (1, 'PI0019900003', '9900000000028', 1, 24, 0, 2.5, 3.5, 60, 0.13, 3.5);

-- stocktaking (CR, other4 = 1) of store 001: two open (one without lines), one approved; and two batches
-- (t_im_check_init) still to be counted
insert into t_im_check_master (sheet_no, check_no, trans_no, branch_no, oper_range, check_cls, oper_id, confirm_man,
                               oper_date, work_date, approve_flag, other1, shelf_no, sheet_amt, other4) values
    ('CR0019900001', 'PD0019900001', 'CR', '001', '0', '', '1001', null, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-2 days'),
     null, '0', '月末盘点', 'A01', 0, 1),
    ('CR0019900002', 'PD0019900002', 'CR', '001', '2', '99', '1001', null, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-1 days'),
     null, '0', '', 'A02', 0, 1),
    ('CR0019900003', 'PD0019900003', 'CR', '001', '1', '', '1001', '1001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-9 days'),
     strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-8 days'), '1', '', 'A01', 0, 1);
insert into t_im_check_detail (flow_id, sheet_no, item_no, real_qty, recheck_qty, in_price, sale_price) values
    (99001, 'CR0019900001', '9900000000011', 35, 36, 5, 8),
    (99002, 'CR0019900001', '9900000000028', 48, 47, 2.5, 3.5),
    (99003, 'CR0019900003', '9900000000035', 10, 10, 3, 4.5);
insert into t_im_check_init (sheet_no, branch_no, oper_range, check_cls, other1, oper_date, approve_flag, memo) values
    ('PD0019900004', '001', '0', '', '全场', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-3 days'), '0', '季度盘点'),
    ('PD0019900005', '001', '2', '99', '', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-1 days'), '0', '类别盘点');

-- transfers out of the centre to store 001 (IO, approved) and their confirmations (IQ, branch_flag = the
-- store): IO0019900001 is confirmed by the approved IQ0019900003, so the picker lists IO0019900002 only
insert into t_im_sheet_master (sheet_no, trans_no, db_no, branch_no, d_branch_no, oper_id, confirm_man, oper_date, work_date,
                               approve_flag, sheet_amt, voucher_no, branch_flag, other1) values
    ('IO0019900001', 'IO', '-', '099', '001', '1001', '1001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-6 days'),
     strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-6 days'), '1', 60, '', null, ''),
    ('IO0019900002', 'IO', '-', '099', '001', '1001', '1001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-2 days'),
     strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-2 days'), '1', 55, '', null, ''),
    ('IQ0019900001', 'IQ', '', '001', '099', '1001', null, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-1 days'),
     null, '0', 55, 'IO0019900002', '001', '待确认'),
    ('IQ0019900002', 'IQ', '', '001', '099', '1001', null, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-1 days'),
     null, '0', 0, '', '001', ''),
    ('IQ0019900003', 'IQ', '', '001', '099', '1001', '1001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-5 days'),
     strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-5 days'), '1', 60, 'IO0019900001', '001', '');
insert into t_im_sheet_detail (sheet_no, item_no, large_qty, real_qty, order_qty, valid_price, sub_amt, other1) values
    ('IO0019900001', '9900000000011', 1, 12, 12, 5, 60, ''),
    ('IO0019900002', '9900000000011', 0.5, 6, 6, 5, 30, ''),
    ('IO0019900002', '9900000000028', 1, 10, 10, 2.5, 25, ''),
    ('IQ0019900001', '9900000000011', 0.5, 6, 6, 5, 30, ''),
    ('IQ0019900001', '9900000000028', 1, 10, 10, 2.5, 25, ''),
    ('IQ0019900003', '9900000000011', 1, 12, 12, 5, 60, '');
