-- Stand-in seed for the Supplier portal (Areas/Supplier, MimeLio.Supplier.*): what the seeded supplier
-- user S00001 (supplier S001, sale_way 'A') needs to see its pages work. Dates are relative to the day
-- the database is made, so the pages' default date range (the last 30 days) finds them.
-- The article tables are made by the start-up upgrade (SqlUpgrade_1_08_21), which runs after this seed;
-- they are created here first, as the stand-in makes them from the upgrade's DDL, so that articles can
-- be seeded (the upgrade then finds them and leaves them alone).
create table if not exists t_web_article (
    article_id INTEGER PRIMARY KEY AUTOINCREMENT, article_title varchar(50) not null, article_digest varchar(200) null,
    article_content varchar not null, oper_id varchar(30) not null, oper_date datetime collate rtrim not null,
    article_type char(1) not null, user_type varchar(10) not null, article_status char(1) not null,
    update_oper_id varchar(30) not null, update_date datetime collate rtrim not null
);
create table if not exists t_web_article_read (
    article_id numeric(14,0) not null, userid varchar(10) not null,
    read_date datetime collate rtrim not null default (strftime('%Y-%m-%d %H:%M:%f','now','localtime')),
    constraint PK_T_WEB_ARTICLE_READ primary key (article_id, userid)
);
create table if not exists t_web_article_comment (
    flow_id INTEGER PRIMARY KEY AUTOINCREMENT, article_id numeric(14,0) not null, article_comment varchar(1000) null,
    comment_level numeric(2,1) not null, oper_id varchar(10) not null, oper_date datetime collate rtrim not null,
    audit_status char(1) not null, audit_id varchar(10) not null, audit_date datetime collate rtrim not null
);

-- menus of the supplier pages (class 'S', seen by every sale_way); S100-S104 are in seed.sql
insert into t_web_menu (menu_id, menu_name, menu_type, menu_class, menu_icon, menu_url, parent_id, is_show_page, is_show_admin, sort_no, other1) values
    ('S105', '线上采购订单', '2', 'S', null, '/Supplier/Business/Onlineorder/Index', 'S100', 1, 0, 105, 'ABCDEF'),
    ('S106', '采购调价单', '2', 'S', null, '/Supplier/Business/PurchasePrice/Index', 'S100', 1, 0, 106, 'ABCDEF'),
    ('S107', '采购收货单', '2', 'S', null, '/Supplier/Business/Receiving/Index', 'S100', 1, 0, 107, 'ABCDEF'),
    ('S108', '采购退货单', '2', 'S', null, '/Supplier/Business/ReturnOrder/Index', 'S100', 1, 0, 108, 'ABCDEF'),
    ('S109', '商品销售', '2', 'S', null, '/Supplier/Business/Sale/Index', 'S100', 1, 0, 109, 'ABCDEF'),
    ('S110', '商品销售汇总', '2', 'S', null, '/Supplier/Business/SaleSum/Index', 'S100', 1, 0, 110, 'ABCDEF'),
    ('S200', '信息交流', '1', 'S', null, '', '-1', 1, 0, 200, 'ABCDEF'),
    ('S201', '商品发布', '2', 'S', null, '/Supplier/Business/Release/Index', 'S200', 1, 0, 201, 'ABCDEF'),
    ('S202', '切货回复', '2', 'S', null, '/Supplier/Business/CutRevert/Index', 'S200', 1, 0, 202, 'ABCDEF'),
    ('S203', '切货申报', '2', 'S', null, '/Supplier/Sys/Cutgoods/Index', 'S200', 1, 0, 203, 'ABCDEF'),
    ('S204', '新品通知书', '2', 'S', null, '/Supplier/Sys/Introduce/Index', 'S200', 1, 0, 204, 'ABCDEF'),
    ('S205', '公告', '2', 'S', null, '/Supplier/Sys/Article/Index', 'S200', 1, 0, 205, 'ABCDEF'),
    ('S206', '公告列表', '2', 'S', null, '/Supplier/Sys/Article/List', 'S200', 1, 0, 206, 'ABCDEF'),
    ('S207', '评论', '2', 'S', null, '/Supplier/Sys/Comment/Index', 'S200', 1, 0, 207, 'ABCDEF');

-- the supplier's goods, brand, classes, store prices and stock (codes of its own: the other areas'
-- seeds add rows for supplier S001 too)
insert into t_bd_item_brand (item_brandno, item_brandname) values ('SB1', '示例品牌');
insert into t_bd_item_cls (item_clsno, item_clsname, cls_parent, item_flag, display_flag) values
    ('S1', '供应商食品', null, '0', '1'), ('S101', '饮料', 'S1', '0', '1'), ('S10101', '果汁', 'S101', '0', '1');
insert into t_bd_item_info (item_no, item_subno, item_name, item_size, unit_no, item_clsno, item_brand, main_supcust, price, sale_price, purchase_spec, status) values
    ('690001', '0001', '苹果汁', '1L', '瓶', 'S10101', 'SB1', 'S001', 5.5, 8.0, 12, '1'),
    ('690002', '0002', '橙汁', '1L', '瓶', 'S10101', 'SB1', 'S001', 6.0, 9.0, 12, '1'),
    ('690003', '0003', '矿泉水', '550ml', '瓶', 'S101', 'SB1', 'S001', 0.8, 1.5, 24, '1');
insert into t_pc_branch_price (branch_no, item_no, supcust_no, price, sale_price, sale_flag) values
    ('001', '690001', 'S001', 5.5, 8.0, '0'), ('001', '690002', 'S001', 6.0, 9.0, '0'),
    ('000', '690001', 'S001', 5.5, 8.5, '1'), ('000', '690003', 'S001', 0.8, 1.5, '0');
insert into t_im_branch_stock (branch_no, item_no, stock_qty) values
    ('001', '690001', 120), ('001', '690002', 36), ('000', '690001', 48), ('000', '690003', 240);
insert into t_im_batch (branch_no, item_no, supcust_no, settle_qty) values ('001', '690001', 'S001', 60);
insert into t_sys_operator (oper_id, oper_name, oper_pw, oper_status, oper_type, branch_no, data_grant, oper_range) values
    ('S901', '采购员甲', '', '1', '用户', '000', '0', '0');
insert into t_sys_branch_grant (oper_id, branch_no, data_grant) values ('S001', '001', '1'), ('S001', '000', '1');
insert into t_sys_grant_other (data_grant, data_no, data_type, oper_id) values ('1', 'S001', 'S', 'S001'), ('1', '10', 'D', 'S001');

-- purchase orders PO (approved ones within the date range, one not approved), online orders WP
-- (one not approved, one approved that became PO001S0004), a receipt PI and a return RO
insert into t_pm_sheet_master (sheet_no, trans_no, supcust_no, branch_no, approve_flag, order_status, order_man, oper_date, work_date, valid_date, sheet_amt, order_amt, memo, voucher_no, other1, other2) values
    ('PO001S0001', 'PO', 'S001', '001', '1', '0', 'S901', strftime('%Y-%m-%d %H:%M:%f','now','localtime','-5 days'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','-5 days'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','+25 days'), 138, 138, '首批补货', null, null, null),
    ('PO001S0002', 'PO', 'S001', '000', '1', '1', 'S901', strftime('%Y-%m-%d %H:%M:%f','now','localtime','-3 days'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','-3 days'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','+27 days'), 72, 72, null, null, null, null),
    ('PO001S0003', 'PO', 'S001', '001', '0', '0', 'S901', strftime('%Y-%m-%d %H:%M:%f','now','localtime','-1 days'), null, strftime('%Y-%m-%d %H:%M:%f','now','localtime','+29 days'), 19.2, 19.2, null, null, null, null),
    ('PO001S0004', 'PO', 'S001', '001', '1', '0', 'S901', strftime('%Y-%m-%d %H:%M:%f','now','localtime','-2 days'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','-2 days'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','+28 days'), 66, 66, null, 'WP001S0002', null, null),
    ('WP001S0001', 'WP', 'S001', '001', '0', '0', '', strftime('%Y-%m-%d %H:%M:%f','now','localtime','-2 days'), null, strftime('%Y-%m-%d %H:%M:%f','now','localtime','+28 days'), 55, 55, null, null, '线上下单', '供应商[S001]自助制单'),
    ('WP001S0002', 'WP', 'S001', '001', '1', '0', '', strftime('%Y-%m-%d %H:%M:%f','now','localtime','-4 days'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','-2 days'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','+26 days'), 66, 66, null, null, null, '供应商[S001]自助制单'),
    ('PI001S0001', 'PI', 'S001', '001', '1', null, 'S901', strftime('%Y-%m-%d %H:%M:%f','now','localtime','-4 days'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','-4 days'), null, 110, null, '到货', 'PO001S0001', null, null),
    ('RO001S0001', 'RO', 'S001', '001', '1', null, 'S901', strftime('%Y-%m-%d %H:%M:%f','now','localtime','-2 days'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','-2 days'), null, 11, null, '破损退货', 'PI001S0001', null, null);
insert into t_pm_sheet_detail (flow_id, sheet_no, item_no, valid_price, orgi_price, real_qty, large_qty, send_qty, sub_amt, other3) values
    (1, 'PO001S0001', '690001', 5.5, 5.5, 12, 1, 0, 66, null),
    (2, 'PO001S0001', '690002', 6.0, 6.0, 12, 1, 0, 72, null),
    (1, 'PO001S0002', '690002', 6.0, 6.0, 12, 1, 12, 72, null),
    (1, 'PO001S0003', '690003', 0.8, 0.8, 24, 1, 0, 19.2, null),
    (1, 'PO001S0004', '690001', 5.5, 5.5, 12, 1, 0, 66, null),
    (1, 'WP001S0001', '690001', 5.5, 5.5, 10, 0, 0, 55, '加急'),
    (1, 'WP001S0002', '690001', 5.5, 5.5, 12, 1, 0, 66, null),
    (1, 'PI001S0001', '690001', 5.5, 5.5, 20, 0, 0, 110, null),
    (1, 'RO001S0001', '690001', 5.5, 5.5, 2, 0, 0, 11, null);

-- purchase price adjustments IP: one not submitted, one submitted
insert into t_pc_price_flow_master (sheet_no, trans_no, supcust_no, branch_no, approve_flag, chgtype, oper_date, valid_date, memo, other1, other2) values
    ('IP001S0001', 'IP', 'S001', '001', '0', '100000', strftime('%Y-%m-%d %H:%M:%f','now','localtime','-3 days'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','+7 days'), '原料涨价', null, null),
    ('IP001S0002', 'IP', 'S001', '001', '1', '100000', strftime('%Y-%m-%d %H:%M:%f','now','localtime','-6 days'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','+1 days'), null, null, null);
insert into t_pc_price_flow_detail (sheet_no, item_no, stock_qty, old_price, new_price) values
    ('IP001S0001', '690001', 120, 5.5, 5.8), ('IP001S0001', '690002', 36, 6.0, 6.3), ('IP001S0002', '690003', 240, 0.8, 0.85);

-- statements CP (one waiting for the supplier's answer, one answered), the settlement DP the
-- portal lists, and the vouchers their lines name (a receipt, a return and a charge sheet)
insert into t_fm_recpay_master (sheet_no, trans_no, supcust_no, branch_no, approve_flag, approve_acc, approve_acc_desc, oper_date, work_date, settle_date, sheet_amt, sum_amount, memo, pay_way, oper_id) values
    ('CP001S0001', 'CP', 'S001', '001', '0', '1', null, strftime('%Y-%m-%d %H:%M:%f','now','localtime','-1 days'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','-1 days'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','+10 days'), 89, 89, '本月对账', 'S1', 'S901'),
    ('CP001S0002', 'CP', 'S001', 'ALL', '0', '2', '金额无误', strftime('%Y-%m-%d %H:%M:%f','now','localtime','-8 days'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','-8 days'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','+2 days'), 66, 66, null, 'S1', 'S901'),
    ('DP001S0001', 'DP', 'S001', '001', '0', '1', null, strftime('%Y-%m-%d %H:%M:%f','now','localtime','-1 days'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','-1 days'), null, 89, 89, null, 'S1', 'S901');
insert into t_fm_recpay_detail (sheet_no, voucher_no, sheet_amt_native, other_amt, memo2, chr_selected) values
    ('CP001S0001', 'PI001S0001', 110, 0, null, '1'),
    ('CP001S0001', 'RO001S0001', -11, 0, null, '1'),
    ('CP001S0001', 'FG001S0001', -10, 0, '促销费', '1'),
    ('CP001S0002', 'PO001S0004', 66, 0, null, '1');
insert into t_fm_recpay_flow (voucher_no, branch_no, trans_no, should_amt, already_amt, other_amt, oper_date, acc_date) values
    ('PI001S0001', '001', 'PI', 110, 0, 0, strftime('%Y-%m-%d %H:%M:%f','now','localtime','-4 days'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','-4 days')),
    ('RO001S0001', '001', 'RO', -11, 0, 0, strftime('%Y-%m-%d %H:%M:%f','now','localtime','-2 days'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','-2 days')),
    ('FG001S0001', '001', 'FG', -10, 0, 0, strftime('%Y-%m-%d %H:%M:%f','now','localtime','-2 days'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','-2 days')),
    ('PO001S0004', '001', 'PO', 66, 66, 0, strftime('%Y-%m-%d %H:%M:%f','now','localtime','-8 days'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','-8 days'));
insert into t_bd_payment_info (pay_way, pay_name, pay_flag) values ('S1', '转账', '2'), ('SF', '促销费', '4');
insert into t_fm_charge_master (sheet_no, trans_no, supcust_no, branch_no, inout_flag, memo, oper_date, pay_date) values
    ('FG001S0001', 'FG', 'S001', '001', '1', '端午促销', strftime('%Y-%m-%d %H:%M:%f','now','localtime','-2 days'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','+10 days'));
insert into t_fm_charge_detail (sheet_no, flow_id, charge_no, sub_amt, remark) values ('FG001S0001', 1, 'SF', 10, '堆头费');
-- one sheet of each other kind a statement line can name: charge PB, deduction KB, consignment DX,
-- rate consignment KL, joint operation LY, lease ZL
insert into t_fm_charge_master (sheet_no, trans_no, supcust_no, branch_no, inout_flag, memo, oper_date, pay_date) values
    ('PB001S0001', 'PB', 'S001', '001', '1', '补差', strftime('%Y-%m-%d %H:%M:%f','now','localtime','-2 days'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','-2 days'));
insert into t_fm_charge_detail (sheet_no, flow_id, charge_no, sub_amt, remark) values ('PB001S0001', 1, 'SF', 5, '价差');
insert into t_im_sheet_master (sheet_no, trans_no, supcust_no, branch_no, kb_type, oper_date, pay_date, other1) values
    ('KB001S0001', 'KB', 'S001', '001', '0', strftime('%Y-%m-%d %H:%M:%f','now','localtime','-2 days'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','-2 days'), '库存扣补');
insert into t_im_sheet_detail (sheet_no, item_no, num1, num2, valid_price, real_qty, other1) values ('KB001S0001', '690001', 2, 0, 5.5, 2, null);
insert into t_fm_recpay_dx_master_v6 (sheet_no, sup_no, branch_no, start_date, end_date, sum_amount, oper_id, oper_date, work_date, pay_way) values
    ('DX001S0001', 'S001', '001', strftime('%Y-%m-%d %H:%M:%f','now','localtime','-2 days'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','-2 days'), 120, 'S901', strftime('%Y-%m-%d %H:%M:%f','now','localtime','-2 days'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','-2 days'), 'S1');
insert into t_fm_recpay_dx_detail_v6 (sheet_no, branch_no, item_no, dx_qty, in_price, out_qty, out_price, out_amt, oper_date, trans_no, voucher_no) values
    ('DX001S0001', '001', '690001', 20, 5.5, 20, 8, 160, strftime('%Y-%m-%d %H:%M:%f','now','localtime','-2 days'), 'SO', 'PI001S0001');
insert into t_fm_recpay_kldx_master (sheet_no, sup_no, branch_no, start_date, end_date, sum_amount, oper_id, oper_date, work_date) values
    ('KL001S0001', 'S001', '001', strftime('%Y-%m-%d %H:%M:%f','now','localtime','-2 days'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','-2 days'), 80, 'S901', strftime('%Y-%m-%d %H:%M:%f','now','localtime','-2 days'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','-2 days'));
insert into t_fm_recpay_kldx_detail (sheet_no, branch_no, item_no, sale_qty, sale_amount, sup_kldx_rate, oper_date) values
    ('KL001S0001', '001', '690002', 10, 90, 20, strftime('%Y-%m-%d %H:%M:%f','now','localtime','-2 days'));
insert into t_fm_recpay_ly_master (sheet_no, sup_no, branch_no, start_date, end_date, sum_amount, oper_id, oper_date, work_date, pay_way) values
    ('LY001S0001', 'S001', '001', strftime('%Y-%m-%d %H:%M:%f','now','localtime','-2 days'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','-2 days'), 70, 'S901', strftime('%Y-%m-%d %H:%M:%f','now','localtime','-2 days'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','-2 days'), 'S1');
insert into t_fm_recpay_ly_detail (sheet_no, branch_no, item_no, sale_qty, sale_amount, sup_ly_rate, oper_date) values
    ('LY001S0001', '001', '690003', 100, 150, 15, strftime('%Y-%m-%d %H:%M:%f','now','localtime','-2 days'));
insert into t_fm_recpay_zl_master (sheet_no, sup_no, branch_no, start_date, end_date, sum_amount, fixed_rent, oper_id, oper_date, work_date) values
    ('ZL001S0001', 'S001', '001', strftime('%Y-%m-%d %H:%M:%f','now','localtime','-2 days'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','-2 days'), 500, 500, 'S901', strftime('%Y-%m-%d %H:%M:%f','now','localtime','-2 days'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','-2 days'));
insert into t_fm_recpay_zl_detail (sheet_no, branch_no, item_no, sale_qty, sale_amount, oper_date) values
    ('ZL001S0001', '001', '690003', 100, 150, strftime('%Y-%m-%d %H:%M:%f','now','localtime','-2 days'));

-- chop-goods requests: one open to all suppliers, one not submitted, one the supplier already replied to,
-- an old one made at a fixed afternoon time (the export's time formats are read from it), an old one
-- whose second-cheapest reply was confirmed, and one confirmed within the confirm list's last three months
insert into t_web_chopgoods_info (sheet_no, item_no, item_size, purchase_qty, delivery_cycle, begin_date, end_date, oper_date, oper_id, usertype, approve_flag, confirm_status, read_flag, main_sup, memo) values
    ('CG0001', '690001', '1L', 500, 7, strftime('%Y-%m-%d %H:%M:%f','now','localtime','-3 days'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','+10 days'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','-3 days'), 'S901', '0', '1', '0', '0', null, '节日备货'),
    ('CG0002', '690003', '550ml', 1000, 5, strftime('%Y-%m-%d %H:%M:%f','now','localtime','-2 days'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','+8 days'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','-2 days'), 'S901', '0', '0', '0', '0', null, null),
    ('CG0003', '690002', '1L', 300, 3, strftime('%Y-%m-%d %H:%M:%f','now','localtime','-6 days'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','+4 days'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','-6 days'), 'S901', 'A', '1', '0', '0', null, null),
    ('CG0004', '690003', '550ml', 200, 3, '2020-06-01 15:30:00.000', '2020-06-10 15:30:00.000', '2020-06-01 15:30:00.000', 'S901', '0', '0', '0', '0', null, '一张旧单 (下午的时刻)'),
    ('CG0005', '690002', '1L', 100, 3, '2020-05-01 10:00:00.000', '2020-05-10 10:00:00.000', '2020-05-01 10:00:00.000', 'S901', '0', '1', '1', '0', 'S002', '已确认'),
    ('CG0006', '690001', '1L', 200, 5, strftime('%Y-%m-%d %H:%M:%f','now','localtime','-40 days'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','-30 days'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','-40 days'), 'S901', '0', '1', '1', '0', 'S001', null);
insert into t_web_supplier_reply (sheet_no, main_sup, purchase_price, flag, promotion_flag, confirm, memo) values
    ('CG0003', 'S001', 5.9, 1, '买十送一', '0', '三天到货'),
    ('CG0005', 'S001', 5.0, 0, null, '0', null),
    ('CG0005', 'S002', 6.0, 0, null, '1', null),
    ('CG0006', 'S001', 5.2, 0, null, '1', '一周到货');

-- new-product release sheets of the supplier: one not submitted, one submitted (seen as a notice)
insert into t_web_release_item_info (sheet_no, sup_no, item_no, item_name, item_size, product_area, shelf_life, sale_price, popularize_price, promotion_begin, promotion_end, oper_date, approve_flag, item_status, item_sup_flag, delivery_mode, contact_mode, memo) values
    ('RL0001', 'S001', '690101', '葡萄汁', '1L', '烟台', 12, 9.5, 8.8, strftime('%Y-%m-%d %H:%M:%f','now','localtime','-1 days'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','+30 days'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','-1 days'), '0', '0', 'A', '配送', '13800000000', null),
    ('RL0002', 'S001', '690102', '芒果汁', '1L', '海南', 12, 10, 9.2, strftime('%Y-%m-%d %H:%M:%f','now','localtime','-5 days'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','+25 days'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','-5 days'), '1', '0', 'A', '配送', '13800000000', '新品');

-- articles: a submitted news item with two comments, a draft, a submitted announcement
insert into t_web_article (article_id, article_title, article_digest, article_content, oper_id, oper_date, article_type, user_type, article_status, update_oper_id, update_date) values
    (1, '供应商大会通知', '下月召开', '<p>下月召开供应商大会。</p>', 'S901', strftime('%Y-%m-%d %H:%M:%f','now','localtime','-4 days'), '1', '0', '1', 'S901', strftime('%Y-%m-%d %H:%M:%f','now','localtime','-4 days')),
    (2, '对账流程调整（草稿）', null, '<p>草稿</p>', 'S901', strftime('%Y-%m-%d %H:%M:%f','now','localtime','-2 days'), '2', '0', '0', 'S901', strftime('%Y-%m-%d %H:%M:%f','now','localtime','-2 days')),
    (3, '春节送货安排', null, '<p>春节期间送货时间调整。</p>', 'S901', strftime('%Y-%m-%d %H:%M:%f','now','localtime','-1 days'), '2', 'A', '1', 'S901', strftime('%Y-%m-%d %H:%M:%f','now','localtime','-1 days'));
insert into t_web_article_comment (article_id, article_comment, comment_level, oper_id, oper_date, audit_status, audit_id, audit_date) values
    (1, '会准时参加', 5, 'S001', strftime('%Y-%m-%d %H:%M:%f','now','localtime','-3 days'), '0', '', '2000-01-01 00:00:00.000'),
    (1, '请提前发议程', 4, 'S001', strftime('%Y-%m-%d %H:%M:%f','now','localtime','-2 days'), '0', '', '2000-01-01 00:00:00.000');
insert into t_web_article_read (article_id, userid, read_date) values (3, 'S001', strftime('%Y-%m-%d %H:%M:%f','now','localtime','-1 days'));
-- the daily sales of S001's goods that the sales and sales summary lists total (SaleService, SaleSumService)
insert into t_da_jxc_daysum (branch_no, item_no, main_sup, oper_date, pos_qty, pos_amt, pos_ret_qty, pos_ret_amt, pos_send_qty, so_qty, so_amt, sale_price) values
    ('001', '690001', 'S001', strftime('%Y-%m-%d 00:00:00.000','now','localtime','-3 days'), 10, 80, 0, 0, 0, 0, 0, 8),
    ('001', '690001', 'S001', strftime('%Y-%m-%d 00:00:00.000','now','localtime','-2 days'), 6, 48, -1, -8, 0, 0, 0, 8);
