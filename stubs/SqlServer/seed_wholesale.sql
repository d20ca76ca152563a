-- Stand-in data for the Wholesale portal (web user W00001 -> customer C001) and the Franchisee portal
-- (web user F00001 -> branch 001): goods and prices, wholesale orders (t_wm_sheet_master 'SS', one in each
-- state the order jobs check), settlement statements ('RP'), store requisitions (t_pm_sheet_master 'YH'),
-- store statements ('ZP'), a charge sheet ('NG') and a stock transfer ('MO'). Each portal also has a sheet of
-- another customer/branch that its user must not see. Dates are a few days before the day the database is
-- made, so the pages' default date range (this month and the last) shows them. No menu rows: the Wholesale
-- and Branch logins have no t_web_menu class (their portal page, where Home/PortalIndex sends them, links
-- the pages).

-- the default warehouse (SystemJoinContext.DefaultWarehouse) is also the distribution centre (trade_type 3)
-- that a store orders from; a second store
insert or ignore into t_bd_branch_info (branch_no, branch_name, property, trade_type, display_flag) values
    ('000001', '总部仓库', '3', '3', '1'),
    ('002', '二号门店', '1', '1', '1');

-- the wholesale customer's price type: 1 = base_price1 (WCommonService.GetProductData); a second customer
insert into t_bd_cust_type (type_id, price_type) values ('C1', '1');
update t_bd_supcust_info set cust_clsno = 'C1', sup_addr = '批发路1号' where supcust_no = 'C001';
insert or ignore into t_bd_supcust_info (supcust_no, sup_name, supcust_flag, sale_way, display_flag, status, cust_clsno) values
    ('C002', '另一批发客户', 'C', 'A', '1', '1', 'C1');

insert or ignore into t_bd_item_cls (item_clsno, item_clsname, item_flag, cls_parent, display_flag) values
    ('03', '饮品', '0', '', '1'),
    ('0301', '果汁', '0', '03', '1'),
    ('030101', '鲜果汁', '0', '0301', '1'),
    ('04', '纸品', '0', '', '1');

insert into t_bd_item_info (item_no, item_subno, item_name, item_subname, item_clsno, item_brand, item_brandname,
                            unit_no, item_size, purchase_spec, purchase_tax, sale_price, main_supcust, status) values
    ('10001', '6900000000011', '橙汁', '橙汁', '030101', 'B1', '鲜果', '瓶', '1L', 12, 13, 9.9, 'S001', '2'),
    ('10002', '6900000000028', '苹果汁', '苹果汁', '030101', 'B1', '鲜果', '瓶', '1L', 12, 13, 8.9, 'S001', '2'),
    ('20001', '6900000000035', '纸巾', '纸巾', '04', 'B2', '柔柔', '包', '10抽', 24, 13, 5.5, 'S001', '2');

-- prices at the head office ('000' = left(warehouse, 3)) and at store 001
insert into t_pc_branch_price (branch_no, item_no, price, sale_price, base_price, base_price1, vip_price, status, sale_flag, supcust_no) values
    ('000', '10001', 6.5, 9.9, 8.0, 7.5, 9.5, '2', '0', 'S001'),
    ('000', '10002', 5.5, 8.9, 7.0, 6.5, 8.5, '2', '0', 'S001'),
    ('000', '20001', 3.0, 5.5, 4.5, 4.0, 5.0, '2', '0', 'S001'),
    ('001', '10001', 7.0, 9.9, 8.0, 7.5, 9.5, '2', '0', 'S001'),
    ('001', '10002', 6.0, 8.9, 7.0, 6.5, 8.5, '2', '0', 'S001');
insert into t_im_branch_stock (branch_no, item_no, stock_qty) values
    ('000', '10001', 120), ('000', '10002', 80), ('000', '20001', 300);

-- wholesale orders of C001, other2: 0 not submitted, 1 awaiting shipment, 2 shipped (awaiting receipt),
-- 3 received, 9 returned, D cancelled (may be submitted again); SO0000000004 is the shipment of SS0000000004 (a refund needs it) and is unpaid;
-- SS0000000007, received with its shipment SO0000000007, is the one the refund job returns
insert into t_wm_sheet_master (sheet_no, branch_no, trans_no, db_no, order_man, oper_date, valid_date, oper_id,
                               supcust_no, sheet_amt, other1, other2, other3, other4, order_status, voucher_no) values
    ('SS0000000001', '000001', 'SS', '-', '1001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-5 days'), strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '+5 days'), '1001', 'C001', 150, '新订单', '0', 'WEB', '批发路1号', '0', null),
    ('SS0000000002', '000001', 'SS', '-', '1001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-4 days'), strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '+6 days'), '1001', 'C001', 78, '已提交', '1', 'WEB', '批发路1号', '0', null),
    ('SS0000000003', '000001', 'SS', '-', '1001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-3 days'), strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '+7 days'), '1001', 'C001', 96, '已发货', '2', 'WEB', '批发路1号', '0', null),
    ('SS0000000004', '000001', 'SS', '-', '1001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-2 days'), strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '+8 days'), '1001', 'C001', 48, '已收货', '3', 'WEB', '批发路1号', '0', null),
    ('SS0000000005', '000001', 'SS', '-', '1001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-1 days'), strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '+9 days'), '1001', 'C001', 24, '已退货', '9', 'WEB', '批发路1号', '0', null),
    ('SS0000000006', '000001', 'SS', '-', '1001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-1 days'), strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '+9 days'), '1001', 'C001', 30, '作废后重提', 'D', 'WEB', '批发路1号', '0', null),
    ('SS0000000009', '000001', 'SS', '-', '1001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-2 days'), null, '1001', 'C002', 60, '别的客户', '0', 'WEB', '', '0', null),
    ('SO0000000004', '000001', 'SO', '-', '1001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-2 days'), null, '1001', 'C001', 48, '', '', '', '', '0', 'SS0000000004'),
    ('SS0000000007', '000001', 'SS', '-', '1001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-2 days'), strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '+8 days'), '1001', 'C001', 24, '待退货', '3', 'WEB', '批发路1号', '0', null),
    ('SO0000000007', '000001', 'SO', '-', '1001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-2 days'), null, '1001', 'C001', 24, '', '', '', '', '0', 'SS0000000007');
insert into t_wm_sheet_detail (flow_id, sheet_no, item_no, real_qty, large_qty, valid_price, sub_amt, other1, num2) values
    (1, 'SS0000000001', '10001', 12, 1, 7.5, 90, '', 90),
    (2, 'SS0000000001', '10002', 12, 1, 5, 60, '', 60),
    (3, 'SS0000000002', '10002', 12, 1, 6.5, 78, '', 78),
    (4, 'SS0000000003', '20001', 24, 1, 4, 96, '', 96),
    (5, 'SS0000000004', '20001', 12, 0.5, 4, 48, '', 48),
    (6, 'SS0000000005', '20001', 6, 0.25, 4, 24, '', 24),
    (7, 'SS0000000009', '10001', 8, 0.6667, 7.5, 60, '', 60),
    (8, 'SS0000000006', '20001', 6, 0.25, 5, 30, '', 30),
    (9, 'SS0000000007', '20001', 6, 0.25, 4, 24, '', 24);
insert into t_fm_recpay_flow (voucher_no, trans_no, branch_no, oper_date, should_amt, already_amt, other_amt, paid_sheetno, other3) values
    ('SO0000000004', 'SO', '000001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-2 days'), 48, 0, 0, null, 'C001');

-- settlement statements of C001 ('RP'): RP01 open (no reply yet), RP02 already answered (agreed),
-- RP03 approved; RP09 belongs to C002. RP01 settles two shipments, one of them half paid.
insert into t_fm_recpay_master (sheet_no, trans_no, supcust_no, sheet_amt, oper_id, oper_date, approve_flag, other1) values
    ('RP0000000001', 'RP', 'C001', 198, '1001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-3 days'), '0', '本月结算'),
    ('RP0000000002', 'RP', 'C001', 78, '1001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-2 days'), '0', ''),
    ('RP0000000003', 'RP', 'C001', 96, '1001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-1 days'), '1', ''),
    ('RP0000000009', 'RP', 'C002', 60, '1001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-1 days'), '0', '');
insert into t_fm_recpay_detail (sheet_no, voucher_no, other1) values
    ('RP0000000001', 'SO0000000101', ''),
    ('RP0000000001', 'SO0000000102', '');
insert into t_fm_recpay_flow (voucher_no, trans_no, branch_no, oper_date, should_amt, already_amt, other_amt, paid_sheetno, other3) values
    ('SO0000000101', 'SO', '000001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-6 days'), 120, 60, 0, null, 'C001'),
    ('SO0000000102', 'SO', '000001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-5 days'), 78, 0, 0, null, 'C001');
insert into t_fm_supcust_dp (sheet_no, trans_no, supcust_no, confirm_man, confirm_date, confirm_flag, comments) values
    ('RP0000000002', 'RP', 'C001', 'C001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-1 days'), '2', '无误');

-- store requisitions ('YH') of branch 001 from the distribution centre 000001: YH01 not approved,
-- YH02 approved; YH09 belongs to store 002
insert into t_pm_sheet_master (sheet_no, trans_no, db_no, branch_no, d_branch_no, order_man, oper_id, oper_date, valid_date,
                               supcust_no, sheet_amt, approve_flag, order_status, other4) values
    ('YH0000000001', 'YH', '+', '001', '000001', '1001', '1001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-3 days'), strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '+27 days'), '', 144, '0', '0', 'WEB'),
    ('YH0000000002', 'YH', '+', '001', '000001', '1001', '1001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-2 days'), strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '+28 days'), '', 72, '1', '2', 'WEB'),
    ('YH0000000009', 'YH', '+', '002', '000001', '1001', '1001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-2 days'), strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '+28 days'), '', 36, '0', '0', 'WEB');
insert into t_pm_sheet_detail (flow_id, sheet_no, item_no, large_qty, real_qty, valid_price, sub_amt, other3) values
    (1, 'YH0000000001', '10001', 1, 12, 6.5, 78, ''),
    (2, 'YH0000000001', '10002', 1, 12, 5.5, 66, ''),
    (3, 'YH0000000002', '10002', 1, 12, 6, 72, ''),
    (4, 'YH0000000009', '20001', 0.5, 12, 3, 36, '');

-- store statements ('ZP', supcust_no = the branch): ZP01 and ZP04 open, ZP02 confirmed, ZP03 approved;
-- ZP09 belongs to store 002. ZP01 (made at 15:30, remark with an '&') settles a stock transfer ('MO',
-- partly paid) and a charge sheet ('NG'), which its page opens.
insert into t_bd_payment_info (pay_way, pay_name, pay_flag) values ('RMB', '人民币', '0');
insert into t_fm_recpay_master (sheet_no, trans_no, supcust_no, sheet_amt, oper_id, oper_date, approve_flag, pay_way, other1) values
    ('ZP0000000001', 'ZP', '001', 200, '1001', date('now', 'localtime', '-3 days') || ' 15:30:00.000', '0', 'RMB', '配送&结算'),
    ('ZP0000000002', 'ZP', '001', 72, '1001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-2 days'), '0', 'RMB', ''),
    ('ZP0000000003', 'ZP', '001', 36, '1001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-1 days'), '1', 'RMB', ''),
    ('ZP0000000004', 'ZP', '001', 50, '1001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-1 days'), '0', 'RMB', '费用结算'),
    ('ZP0000000009', 'ZP', '002', 36, '1001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-1 days'), '0', 'RMB', '');
insert into t_fm_recpay_detail (sheet_no, voucher_no, other1) values
    ('ZP0000000001', 'MO0000000001', ''),
    ('ZP0000000001', 'NG0000000001', '');
insert into t_fm_internal_flow (voucher_no, oper_date, should_amt, already_amt, paid_sheetno, other3, memo) values
    ('MO0000000001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-4 days'), 150, 44, null, '001', '调拨'),
    ('NG0000000001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-4 days'), 50, 0, null, '001', '费用');
insert into t_fm_supcust_dp (sheet_no, trans_no, supcust_no, confirm_man, confirm_date, confirm_flag, comments) values
    ('ZP0000000002', 'ZP', '001', '001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-1 days'), '1', '已核对');

-- the charge sheet ('NG') and the stock transfer ('MO') of ZP01; NG09 is settled by store 002's ZP09
insert into t_bd_charge_info (charge_no, charge_name) values ('F01', '物流费'), ('F02', '管理费');
insert into t_fm_charge_master (sheet_no, trans_no, supcust_no, branch_no, oper_date, inout_flag, pay_date, memo) values
    ('NG0000000001', 'NG', 'S001', '001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-4 days'), '1', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '+26 days'), '月度费用'),
    ('NG0000000009', 'NG', 'S001', '002', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-4 days'), '1', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '+26 days'), '月度费用');
insert into t_fm_recpay_detail (sheet_no, voucher_no, other1) values ('ZP0000000009', 'NG0000000009', '');
insert into t_fm_charge_detail (flow_id, sheet_no, charge_no, sub_amt, remark) values
    (1, 'NG0000000001', 'F01', 30, ''), (2, 'NG0000000001', 'F02', 20, '');
insert into t_im_sheet_master (sheet_no, trans_no, branch_no, d_branch_no, oper_id, oper_date, approve_flag, other3) values
    ('MO0000000001', 'MO', '000001', '001', '1001', strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-4 days'), '1', '调拨');
insert into t_im_sheet_detail (sheet_no, item_no, large_qty, real_qty, valid_price) values
    ('MO0000000001', '10001', 1, 12, 6.5),
    ('MO0000000001', '20001', 1, 24, 3);
