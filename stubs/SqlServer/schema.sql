-- Stand-in for the SQL Server database the site attaches to: the schema of the tables the project's code
-- reads and writes (the union of the columns its SQL and entity mappings use),
-- written directly as SQLite DDL. Types follow the columns' use: *_date/oper_date datetime (held as
-- 'yyyy-MM-dd HH:mm:ss.fff' text; "collate rtrim" is a name the sqlite3 CLI knows, and the stand-in puts
-- SQL Server's comparison of a datetime with a text in its place, TSqlFunctions.DateText), quantities/prices/amounts numeric(16,4), flags char(1), codes and
-- names varchar. The ERP tables (t_bd_*, t_fm_*, t_im_*, t_pc_*, t_pm_*, t_rm_*, t_sys_*, t_wm_*,
-- t_da_*) belong to the customer's database; t_sys_webuser and the t_web_* tables below are the web
-- site's own tables that no upgrade package creates. t_standin_sheet_no is the stand-in's own: the last serial
-- that its pr_getsheetno (Procedures.cs) gave for each sheet type and branch; t_standin_pos_flow (the till
-- receipts: hour, payment and member card of each sale), t_standin_pos_cashier (which cashier keeps a store's
-- till at which hours), t_standin_sale_plan (monthly sales plans per store and class) and
-- t_bd_item_info.item_deptclsno (the item's section) hold the figures that the stand-in's reporting procedures
-- (Reports.cs) need and no table of the project's holds.
-- Not here: t_web_version_log, t_web_supp_sheet_detail_info, t_web_article, t_web_article_read and
-- t_web_article_comment; the start-up upgrade (MimeLio.Preparation.DatabaseUpgradeTask) creates them.
PRAGMA journal_mode = WAL;
create table t_bd_base_code (
    code_id varchar(20), code_name varchar(60), type_no varchar(20)
);
create table t_bd_branch_info (
    branch_name varchar(30), branch_no varchar(6), property char(1), trade_type char(1), account char(1),
    address varchar(40), area numeric(16,4), branch_email varchar(40), branch_fax varchar(18),
    branch_ip varchar(20), branch_man varchar(16), branch_tel varchar(18), check_branch_no varchar(6),
    check_flag char(1), check_sheet_no varchar(20), com_date_down datetime collate rtrim, com_date_up datetime collate rtrim,
    com_grant char(1), com_init char(1), com_no numeric(16,4), com_oper_down varchar(4),
    com_oper_up varchar(4), dc_no varchar(6), display_flag char(1), dj_yw char(1), dm_cost char(1),
    indep_bal char(1), init_date datetime collate rtrim, other1 varchar(20), other2 varchar(20), other3 varchar(20),
    price_rate numeric(16,4), price_type char(1), sheet_tag varchar(2), tran_flag varchar(20),
    yh_branch_no varchar(6), zip varchar(10), primary key (branch_no)
);
create table t_bd_charge_info (
    charge_name varchar(60), charge_no varchar(20)
);
create table t_bd_cust_type (
    price_type char(1), type_id varchar(20)
);
create table t_bd_item_brand (
    item_brandname varchar(60), item_brandno varchar(20)
);
create table t_bd_item_cls (
    cls_parent varchar(12), comp_rate numeric(16,4), display_flag char(1), item_clsname varchar(20),
    item_clsno varchar(12), item_flag char(1), profit_rate numeric(16,4), trans_flag char(1),
    primary key (item_clsno, item_flag)
);
create table t_bd_item_deptcls (
    item_deptclsname varchar(50), item_deptclsno varchar(12), deptcls_parent varchar(12),
    primary key (item_deptclsno)
);
create table t_bd_item_info (
    base_price numeric(16,4), build_man varchar(20), item_brand varchar(20), item_brandname varchar(20),
    item_clsno varchar(20), item_counter varchar(20), item_name varchar(20), item_no varchar(20),
    item_size varchar(20), item_subname varchar(20), item_subno varchar(20), item_sup_flag varchar(20),
    main_supcust varchar(20), num2 numeric(16,4), other1 varchar(20), price numeric(16,4),
    product_area varchar(20), purchase_spec numeric(16,4), purchase_tax numeric(16,4),
    sale_min_price numeric(16,4), sale_price numeric(16,4), status varchar(20), storeplace_no varchar(20),
    unit_no varchar(20), combine_sta varchar(20), display_flag varchar(20), other2 varchar(20),
    other3 varchar(20), num1 numeric(16,4), num3 numeric(16,4), po_cycle int, so_cycle int,
    automin_flag varchar(20), en_dis varchar(20), direct varchar(20), change_price varchar(20),
    sale_tax numeric(16,4), shipment_spec numeric(16,4), item_supcust varchar(20), lose_rate numeric(16,4),
    item_stock varchar(20), sup_ly_rate numeric(16,4), build_date datetime collate rtrim, modify_date datetime collate rtrim,
    stop_date datetime collate rtrim, return_rate numeric(16,4), abc varchar(20), branch_price varchar(20),
    item_rem varchar(20), vip_price numeric(16,4), branch_no varchar(20), cost_compute varchar(20),
    com_flag varchar(20), base_price1 numeric(16,4), base_price2 numeric(16,4), base_price3 numeric(16,4),
    vip_acc_flag varchar(20), vip_acc_num numeric(16,4), dpfm_type varchar(20), trans_price numeric(16,4),
    vip_price1 numeric(16,4), vip_price2 numeric(16,4), base_price4 numeric(16,4), last_modi_man varchar(20),
    order_man_rate numeric(16,4), auto_flag varchar(20), main_sale_flag varchar(20), trial_s_date datetime collate rtrim,
    trial_e_date datetime collate rtrim, trial_amt numeric(16,4), trial_reg varchar(20), branch_sale varchar(20),
    card_discount varchar(20), item_deptclsno varchar(12), primary key (item_no)
);
create table t_bd_payment_info (
    pay_flag char(1), pay_name varchar(60), pay_way varchar(20)
);
create table t_bd_place_item_info (
    item_no varchar(20), place_no varchar(20)
);
create table t_bd_storeplace_info (
    place_name varchar(60), place_no varchar(20)
);
create table t_bd_supcust_info (
    cust_clsno varchar(10), sale_way char(1), sup_acct_back varchar(100), sup_acct_no varchar(50),
    sup_addr varchar(40), sup_name varchar(60), sup_tax_no varchar(20), supcust_flag char(1),
    supcust_no varchar(8), acc_level char(1), check_out_date numeric(16,4), check_out_day numeric(16,4),
    check_out_flag char(1), com_flag char(1), credit_amt numeric(16,4), display_flag char(1), fk_flag char(1),
    fm_e_date datetime collate rtrim, fm_s_date datetime collate rtrim, mobile varchar(20), modify_date datetime collate rtrim, oper_id varchar(4),
    order_flag char(1), other1 varchar(80), other2 varchar(80), other3 varchar(80), pay_flag char(1),
    po_cycle int, purchase_day int, purchase_week varchar(7), rebate_way char(1), reg_type char(1),
    region_no varchar(8), settle_branch varchar(6), shopcard varchar(20), status char(1), sub_no varchar(20),
    sup_email varchar(30), sup_fax varchar(18), sup_ly_amt numeric(16,4), sup_ly_rate numeric(16,4),
    sup_man varchar(18), sup_tel varchar(18), sup_type varchar(4), valid_date datetime collate rtrim, zip varchar(10),
    primary key (supcust_no)
);
create table t_bd_supcust_item (
    appointed_price numeric(16,4), branch_no varchar(20), item_no varchar(20), last_price numeric(16,4),
    supcust_no varchar(20)
);
create table t_da_jxc_daysum (
    branch_no varchar(20), item_no varchar(20), main_sup varchar(20), oper_date datetime collate rtrim,
    pos_amt numeric(16,4), pos_qty numeric(16,4), pos_ret_amt numeric(16,4), pos_ret_qty numeric(16,4),
    pos_send_qty numeric(16,4), sale_price numeric(16,4), so_amt numeric(16,4), so_qty numeric(16,4)
);
create table t_fm_charge_detail (
    charge_no varchar(20), flow_id numeric(16,4), remark varchar(255), sheet_no varchar(20),
    sub_amt numeric(16,4)
);
create table t_fm_charge_master (
    branch_no varchar(20), inout_flag char(1), memo varchar(255), oper_date datetime collate rtrim, pay_date datetime collate rtrim,
    sheet_no varchar(20), supcust_no varchar(20), trans_no varchar(20)
);
create table t_fm_internal_flow (
    already_amt numeric(16,4), memo varchar(255), oper_date datetime collate rtrim, other3 varchar(20),
    paid_sheetno varchar(20), should_amt numeric(16,4), voucher_no varchar(20)
);
create table t_fm_recpay_detail (
    chr_selected varchar(20), memo2 varchar(255), other1 varchar(20), other3 varchar(20),
    other_amt numeric(16,4), sheet_amt_native numeric(16,4), sheet_no varchar(20), voucher_no varchar(20)
);
create table t_fm_recpay_dx_detail_v6 (
    al_qty numeric(16,4), batch_no varchar(20), branch_no varchar(20), cur_qty numeric(16,4),
    dx_qty numeric(16,4), in_price numeric(16,4), item_no varchar(20), num2 numeric(16,4), oper_date datetime collate rtrim,
    out_amt numeric(16,4), out_price numeric(16,4), out_qty numeric(16,4), sheet_no varchar(20),
    tax numeric(16,4), trans_no varchar(20), voucher_no varchar(20)
);
create table t_fm_recpay_dx_master_v6 (
    branch_no varchar(20), check_out_day numeric(16,4), check_out_flag char(1), confirm_man varchar(20),
    dct_amount numeric(16,4), end_date datetime collate rtrim, get_amt numeric(16,4), get_amt_sub1 numeric(16,4),
    get_amt_sub2 numeric(16,4), get_amt_sub3 numeric(16,4), notax_amt numeric(16,4), num1 numeric(16,4),
    oper_date datetime collate rtrim, oper_id varchar(20), other1 varchar(20), pay_way varchar(20), sheet_no varchar(20),
    start_date datetime collate rtrim, sub_amt numeric(16,4), sum_amount numeric(16,4), sup_no varchar(20),
    tax_amt numeric(16,4), withtax_amt numeric(16,4), work_date datetime collate rtrim
);
create table t_fm_recpay_flow (
    acc_date datetime collate rtrim, already_amt numeric(16,4), already_amt2 numeric(16,4), branch_no varchar(20),
    oper_date datetime collate rtrim, other3 varchar(20), other_amt numeric(16,4), paid_sheetno varchar(20),
    should_amt numeric(16,4), trans_no varchar(20), voucher_no varchar(20)
);
create table t_fm_recpay_kldx_detail (
    branch_no varchar(20), item_no varchar(20), oper_date datetime collate rtrim, sale_amount numeric(16,4),
    sale_qty numeric(16,4), sheet_no varchar(20), sup_kldx_rate numeric(16,4), tax numeric(16,4)
);
create table t_fm_recpay_kldx_master (
    branch_no varchar(20), check_out_day numeric(16,4), check_out_flag char(1), confirm_man varchar(20),
    dct_amount numeric(16,4), end_date datetime collate rtrim, fixed_rent numeric(16,4), get_amt_sub2 numeric(16,4),
    get_amt_sub3 numeric(16,4), halfyear_rebate_amt numeric(16,4), month_rebate_amt numeric(16,4),
    notax_amt numeric(16,4), num1 numeric(16,4), num2 numeric(16,4), oper_date datetime collate rtrim, oper_id varchar(20),
    other1 varchar(20), other2 varchar(20), season_rebate_amt numeric(16,4), sheet_no varchar(20),
    start_date datetime collate rtrim, sub_amt numeric(16,4), sum_amount numeric(16,4), sup_no varchar(20),
    tax_amt numeric(16,4), withtax_amt numeric(16,4), work_date datetime collate rtrim, year_rebate_amt numeric(16,4)
);
create table t_fm_recpay_ly_detail (
    branch_no varchar(20), item_no varchar(20), oper_date datetime collate rtrim, sale_amount numeric(16,4),
    sale_qty numeric(16,4), sheet_no varchar(20), sup_ly_rate numeric(16,4), tax numeric(16,4)
);
create table t_fm_recpay_ly_master (
    branch_no varchar(20), check_out_day numeric(16,4), check_out_flag char(1), confirm_man varchar(20),
    end_date datetime collate rtrim, fixed_rent numeric(16,4), get_amt_sub2 numeric(16,4), get_amt_sub3 numeric(16,4),
    halfyear_rebate_amt numeric(16,4), month_rebate_amt numeric(16,4), notax_amt numeric(16,4),
    num1 numeric(16,4), num2 numeric(16,4), oper_date datetime collate rtrim, oper_id varchar(20), other1 varchar(20),
    other2 varchar(20), pay_way varchar(20), season_rebate_amt numeric(16,4), sheet_no varchar(20),
    start_date datetime collate rtrim, sub_amt numeric(16,4), sum_amount numeric(16,4), sup_no varchar(20),
    tax_amt numeric(16,4), withtax_amt numeric(16,4), work_date datetime collate rtrim, year_rebate_amt numeric(16,4)
);
create table t_fm_recpay_master (
    approve_acc varchar(20), approve_acc_desc varchar(20), approve_flag char(1), branch_no varchar(20),
    check_out_day numeric(16,4), check_out_flag char(1), confirm_man varchar(20), dct_amount numeric(16,4),
    end_date datetime collate rtrim, memo varchar(255), num1 numeric(16,4), oper_date datetime collate rtrim, oper_id varchar(20),
    other1 varchar(20), pay_way varchar(20), ro_amt numeric(16,4), settle_date datetime collate rtrim,
    sheet_amt numeric(16,4), sheet_no varchar(20), start_date datetime collate rtrim, sum_amount numeric(16,4),
    sup_no varchar(20), supcust_no varchar(20), tax_amt numeric(16,4), trans_no varchar(20),
    work_date datetime collate rtrim
);
create table t_fm_recpay_zl_detail (
    branch_no varchar(20), item_no varchar(20), oper_date datetime collate rtrim, sale_amount numeric(16,4),
    sale_qty numeric(16,4), sheet_no varchar(20)
);
create table t_fm_recpay_zl_master (
    branch_no varchar(20), confirm_man varchar(20), contract_no varchar(20), counter_id numeric(16,4),
    end_date datetime collate rtrim, fixed_rent numeric(16,4), halfyear_rebate_amt numeric(16,4), oper_date datetime collate rtrim,
    oper_id varchar(20), other1 varchar(20), other2 varchar(20), sheet_no varchar(20), start_date datetime collate rtrim,
    sum_amount numeric(16,4), sup_no varchar(20), work_date datetime collate rtrim, year_rebate_amt numeric(16,4)
);
create table t_fm_supcust_dp (
    comments varchar(255), confirm_date datetime collate rtrim, confirm_flag char(1), confirm_man varchar(20),
    sheet_no varchar(20), supcust_no varchar(20), trans_no varchar(20)
);
create table t_fm_supcust_weblog (
    computer_name varchar(60), memo varchar(255), oper_date datetime collate rtrim, supcust_no varchar(20),
    userid varchar(20)
);
create table t_im_batch (
    branch_no varchar(20), item_no varchar(20), settle_qty numeric(16,4), supcust_no varchar(20)
);
create table t_im_branch_stock (
    branch_no varchar(20), item_no varchar(20), stock_qty numeric(16,4)
);
create table t_im_check_detail (
    in_price numeric(16,4), item_no varchar(20), real_qty numeric(16,4), recheck_qty numeric(16,4),
    sale_price numeric(16,4), sheet_no varchar(20), flow_id numeric(16,4), check_date datetime collate rtrim,
    memo varchar(255), other1 varchar(40), other2 varchar(40), other3 numeric(16,4), other4 numeric(16,4),
    primary key (flow_id)
);
create table t_im_check_init (
    approve_flag char(1), branch_no varchar(20), check_cls varchar(20), memo varchar(255), oper_date datetime collate rtrim,
    oper_range varchar(20), other1 varchar(20), sheet_no varchar(20)
);
create table t_im_check_master (
    approve_flag char(1), branch_no varchar(6), check_cls varchar(256), check_no varchar(20),
    confirm_man varchar(4), dept_id varchar(4), dup_process char(1), oper_date datetime collate rtrim, oper_id varchar(4),
    oper_range char(1), other1 varchar(40), other2 varchar(40), other4 numeric(16,4), sheet_amt numeric(16,4),
    sheet_no varchar(20), shelf_no varchar(20), trans_no varchar(2), work_date datetime collate rtrim,
    branch_flag varchar(6), com_flag char(1), meno varchar(40), num1 numeric(16,4), num2 numeric(16,4),
    other3 numeric(16,4), primary key (sheet_no)
);
create table t_im_sheet_detail (
    item_no varchar(20), large_qty numeric(16,4), num1 numeric(16,4), num2 numeric(16,4),
    order_qty numeric(16,4), other1 varchar(20), real_qty numeric(16,4), sheet_no varchar(20),
    sub_amt numeric(16,4), valid_price numeric(16,4)
);
create table t_im_sheet_master (
    approve_flag char(1), branch_flag char(1), branch_no varchar(20), coin_no varchar(20),
    confirm_man varchar(20), d_branch_no varchar(20), db_no varchar(20), kb_type varchar(20),
    oper_date datetime collate rtrim, oper_id varchar(20), order_man varchar(20), other1 varchar(20), other2 varchar(20),
    other3 varchar(20), pay_date datetime collate rtrim, sheet_amt numeric(16,4), sheet_no varchar(20),
    supcust_no varchar(20), trans_no varchar(20), voucher_no varchar(20), work_date datetime collate rtrim
);
create table t_pc_branch_price (
    base_price numeric(16,4), base_price1 numeric(16,4), base_price2 numeric(16,4), base_price3 numeric(16,4),
    base_price4 numeric(16,4), branch_no varchar(20), item_no varchar(20), item_stock numeric(16,4),
    price numeric(16,4), sale_flag char(1), sale_price numeric(16,4), scheme_price numeric(16,4),
    status char(1), sup_ly_rate numeric(16,4), supcust_no varchar(20), vip_price numeric(16,4)
);
create table t_pc_price_flow_detail (
    item_no varchar(20), new_price numeric(16,4), new_price1 numeric(16,4), new_price2 numeric(16,4),
    new_price3 numeric(16,4), new_price4 numeric(16,4), old_price numeric(16,4), old_price1 numeric(16,4),
    old_price2 numeric(16,4), old_price3 numeric(16,4), old_price4 numeric(16,4), sheet_no varchar(20),
    stock_qty numeric(16,4)
);
create table t_pc_price_flow_master (
    approve_flag char(1), branch_list varchar(20), branch_no varchar(6), chgtype varchar(10),
    end_date datetime collate rtrim, memo varchar(255), oper_date datetime collate rtrim, oper_id varchar(4), other1 varchar(20),
    other2 varchar(20), sale_way char(1), sheet_no varchar(20), supcust_no varchar(8), trans_no varchar(2),
    valid_date datetime collate rtrim, work_date datetime collate rtrim, branch_flag varchar(6), branchlist varchar(255),
    cls_brand_list varchar(255), com_flag char(1), confirm_man varchar(4), dept_id varchar(4),
    end_date1 datetime collate rtrim, noitem_list varchar(1000), num1 numeric(16,4), num2 numeric(16,4), other3 varchar(20),
    sheet_amt numeric(16,4), start_date1 datetime collate rtrim, valid_flag char(1), week varchar(7), primary key (sheet_no)
);
create table t_pm_sheet_detail (
    come_num numeric(16,4), flow_id numeric(16,4), item_no varchar(20), large_qty numeric(16,4),
    memo varchar(255), num2 numeric(16,4), num3 numeric(16,4), order_qty numeric(16,4),
    orgi_price numeric(16,4), other3 varchar(20), real_qty numeric(16,4), route_qty numeric(16,4),
    sale_price numeric(16,4), send_qty numeric(16,4), sheet_no varchar(20), sub_amt numeric(16,4),
    tax numeric(16,4), valid_price numeric(16,4), yh_qty numeric(16,4), valid_date datetime collate rtrim,
    other1 varchar(20), other2 varchar(20), num1 numeric(16,4), dh_branch_no varchar(6), stop_flag char(1),
    fk_flow_id numeric(16,4), primary key (flow_id, sheet_no, item_no)
);
create table t_pm_sheet_master (
    approve_flag char(1), branch_no varchar(6), coin_no varchar(3), confirm_man varchar(4),
    d_branch_no varchar(6), db_no char(1), first_cx char(1), memo varchar(255), oper_date datetime collate rtrim,
    oper_id varchar(4), order_amt numeric(16,4), order_man varchar(4), order_status char(1),
    other1 varchar(255), other2 varchar(255), other4 varchar(255), pay_date datetime collate rtrim, rebate_flag char(1),
    relate_sheet_no varchar(20), sale_way char(1), sheet_amt numeric(16,4), sheet_no varchar(20),
    supcust_no varchar(8), trans_no varchar(2), valid_date datetime collate rtrim, voucher_no varchar(20),
    work_date datetime collate rtrim, acct_flag char(1), bl_flag char(1), branch_flag varchar(6), com_flag char(1),
    dept_flag char(1), dept_id varchar(4), direct_flag char(1), mp_flag char(1), num1 numeric(16,4),
    num2 numeric(16,4), other3 varchar(20), pay_way varchar(3), reverse_flag char(1),
    reverse_sheet varchar(20), trans_flag char(1), primary key (sheet_no)
);
create table t_rm_counter (
    counter_id varchar(20), counter_name varchar(60)
);
create table t_rm_daysum (
    branch_no varchar(20), giv_amt numeric(16,4), giv_qty numeric(16,4), item_no varchar(20),
    oper_date datetime collate rtrim, ret_amt numeric(16,4), ret_qty numeric(16,4), sale_amt numeric(16,4),
    sale_qty numeric(16,4), supcust_no varchar(20)
);
create table t_rm_saving_plus_record (
    branch_no varchar(20), card_id varchar(20), old_count numeric(16,4), oper_date datetime collate rtrim,
    oper_id varchar(20), other1 varchar(20), plus_count numeric(16,4)
);
create table t_rm_spec_price (
    branch_no varchar(20), end_date datetime collate rtrim, item_no varchar(20), other3 varchar(20),
    spe_price numeric(16,4), special_type varchar(20), start_date datetime collate rtrim
);
create table t_rm_vip_consume (
    branch_no varchar(20), card_id varchar(20), com_flag char(1), vip_acc_amount numeric(16,4),
    vip_cur_acc_amount numeric(16,4), vip_minus_total numeric(16,4)
);
create table t_rm_vip_good_flow (
    memo varchar(255), vgf_branch_no varchar(20), vgf_date datetime collate rtrim, vgf_flag char(1),
    vgf_item_no varchar(20), vgf_item_num numeric(16,4), vgf_oper varchar(20), vgf_vip_no varchar(20),
    vgf_vip_num numeric(16,4)
);
create table t_rm_vip_info (
    acc_num numeric(16,4), birthday datetime collate rtrim, blood_type varchar(20), bth_flag char(1),
    card_flowno varchar(20), card_id varchar(20), card_status char(1), card_type varchar(20),
    cardid_source varchar(20), company varchar(20), dec_num numeric(16,4), degree varchar(20),
    duty varchar(20), favor varchar(20), height numeric(16,4), homeplace varchar(20), live_place varchar(20),
    marriage varchar(20), memo varchar(255), mobile varchar(20), nation varchar(20), oper_date datetime collate rtrim,
    oper_id varchar(20), other2 varchar(20), pass varchar(20), photo_file varchar(20), reg_place varchar(20),
    residual_amt numeric(16,4), salary_level numeric(16,4), social_id varchar(20), use_num numeric(16,4),
    vip_add varchar(20), vip_email varchar(20), vip_end_date datetime collate rtrim, vip_name varchar(60),
    vip_sex varchar(20), vip_start_date datetime collate rtrim, vip_tax numeric(16,4), vip_tel varchar(20),
    vip_zip varchar(20), weight numeric(16,4)
);
create table t_rm_vip_type (
    discount numeric(16,4), memo varchar(255), sale_way varchar(20), saving_flag char(1), type_id varchar(20),
    type_name varchar(60)
);
create table t_sys_branch_grant (
    branch_no varchar(20), data_grant varchar(20), oper_id varchar(20)
);
create table t_sys_grant_other (
    data_grant varchar(20), data_no varchar(20), data_type varchar(20), oper_id varchar(20)
);
create table t_sys_oper_web (
    oper_id varchar(4), report_flowid numeric(16,4), web_repflag varchar(40)
);
create table t_sys_operator (
    oper_id varchar(20), oper_name varchar(60), oper_pw varchar(20), oper_status char(1),
    oper_type varchar(20), branch_no varchar(20), confirm_pw varchar(20), data_grant varchar(20),
    last_time datetime collate rtrim, oper_range varchar(20), output_rate numeric(16,4), save_discount numeric(16,4),
    primary key (oper_id)
);
create table t_sys_operator_log (
    computer_name varchar(60), description varchar(255), memo varchar(255), oper_date datetime collate rtrim,
    oper_id varchar(20), trans_no varchar(20)
);
create table t_sys_report_web (
    exe_url varchar(200), query_condition varchar(1000), exe_procedure varchar(60), flow_id numeric(16,4),
    gr_xcolumn varchar(20), gr_ycolumn varchar(20), is_page varchar(20), query_day numeric(16,4),
    report_name varchar(60), primary key (flow_id)
);
create table t_sys_sheet_detail_info (
    column_code varchar(20), display_flag char(1), dw_name varchar(60), head_code varchar(20),
    head_name varchar(60), main_name varchar(60), oper_id varchar(20), order_no varchar(20),
    print_flag char(1), template_name varchar(60), title_label varchar(20)
);
create table t_sys_system (
    sys_var_id varchar(20), sys_var_name varchar(60), sys_var_value varchar(60), is_changed varchar(20),
    sys_var_desc varchar(100), sys_ver_flag char(1), sys_inited varchar(20), memo varchar(255), vch_file text,
    primary key (sys_var_id)
);
create table t_web_chopgoods_info (
    approve_flag char(1), begin_date datetime collate rtrim, confirm_status char(1), delivery_cycle numeric(16,4),
    end_date datetime collate rtrim, item_no varchar(20), item_size varchar(20), main_sup varchar(20), memo varchar(255),
    oper_date datetime collate rtrim, oper_id varchar(20), purchase_qty numeric(16,4), read_flag char(1),
    sheet_no varchar(20), usertype varchar(20), primary key (sheet_no)
);
create table t_web_cutgoods_read (
    read_date datetime collate rtrim, read_sheet varchar(20), read_use varchar(20)
);
create table t_web_menu (
    menu_icon varchar(30), menu_id varchar(10), menu_name varchar(100), menu_type char(1),
    menu_url varchar(200), parent_id varchar(10), sort_no numeric(16,4), menu_class varchar(5),
    is_show_page bit, is_show_admin bit, other1 varchar(30), other2 varchar(30), other3 varchar(30),
    other4 varchar(30), other5 varchar(30), primary key (menu_id)
);
create table t_web_release_item_info (
    approve_flag char(1), contact_mode varchar(20), delivery_mode varchar(20), item_name varchar(60),
    item_no varchar(20), item_picture varchar(200), item_size varchar(20), item_status char(1),
    item_sup_flag char(1), memo varchar(255), oper_date datetime collate rtrim, popularize_price numeric(16,4),
    product_area varchar(20), promotion_begin datetime collate rtrim, promotion_end datetime collate rtrim, sale_price numeric(16,4),
    sheet_no varchar(20), shelf_life varchar(20), sup_no varchar(20)
);
create table t_web_supplier_reply (
    confirm varchar(20), flag char(1), main_sup varchar(20), memo varchar(255), promotion_flag char(1),
    purchase_price numeric(16,4), sheet_no varchar(20)
);
create table t_wm_sheet_detail (
    item_no varchar(20), large_qty numeric(16,4), num2 numeric(16,4), other1 varchar(20),
    real_qty numeric(16,4), sheet_no varchar(20), sub_amt numeric(16,4), valid_price numeric(16,4),
    flow_id numeric(16,4), orgi_price numeric(16,4), order_qty numeric(16,4), tax numeric(16,4),
    cost_price numeric(16,4), other2 varchar(20), other3 varchar(20), num1 numeric(16,4), num3 numeric(16,4),
    sale_discount numeric(16,4), primary key (flow_id)
);
create table t_wm_sheet_master (
    branch_no varchar(6), db_no char(1), oper_date datetime collate rtrim, oper_id varchar(4), order_man varchar(4),
    order_status char(1), other1 varchar(60), other2 varchar(20), other3 varchar(20), other4 varchar(255),
    sheet_amt numeric(16,4), sheet_no varchar(20), supcust_no varchar(8), trans_no varchar(2),
    valid_date datetime collate rtrim, voucher_no varchar(20), acct_flag char(1), all_s_pay numeric(16,4),
    approve_flag char(1), branch_flag varchar(6), card_no varchar(20), coin_no varchar(3), com_flag char(1),
    confirm_man varchar(4), credit_amt numeric(16,4), dept_id varchar(4), discount numeric(16,4),
    mp_flag char(1), now_a_pay numeric(16,4), now_s_pay numeric(16,4), num1 numeric(16,4), num2 numeric(16,4),
    paid_amt numeric(16,4), pay_date datetime collate rtrim, pay_way varchar(3), reverse_flag char(1),
    reverse_sheet varchar(20), sale_way char(1), trans_flag char(1), weixin_flag char(1), work_date datetime collate rtrim,
    primary key (sheet_no)
);
create table t_sys_webuser (
    web_id varchar(6), web_name varchar(30), web_pwd varchar(20), supcust_flag char(1), report_flag char(1),
    wholesale_flag char(1), sheet_flag char(1), branch_flag char(1), login_supcust varchar(20),
    login_report varchar(20), login_wholesale varchar(20), login_sheet varchar(20), sheet_branch varchar(10),
    login_branch varchar(20), index_flag char(1), user_ip varchar(16), login_itme datetime collate rtrim,
    web_status char(1), valid_date datetime collate rtrim, primary key (web_id)
);
create table t_standin_sheet_no (
    sheet_id varchar(30), branch_no varchar(6), last_no int, primary key (sheet_id, branch_no)
);
create table t_standin_pos_flow (
    flow_no varchar(30), branch_no varchar(6), item_no varchar(20), oper_date datetime collate rtrim, sale_qty numeric(16,4),
    sale_amt numeric(16,4), pay_way varchar(20), card_id varchar(20)
);
create table t_standin_sale_plan (
    branch_no varchar(6), item_clsno varchar(12), plan_month char(6), plan_amt numeric(16,4)
);
create table t_standin_pos_cashier (
    branch_no varchar(6), oper_id varchar(4), begin_hour int, end_hour int
);
