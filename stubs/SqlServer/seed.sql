-- Stand-in for the SQL Server database the site attaches to: the smallest data with which one web user
-- of each login system signs in and finds its operator: Supplier, Report, Wholesale, Sheet (Bills) and
-- Branch (Franchisee). Every password is 123456, stored as AlvaTo.Utils.SIEncrypt.Encrypt("123456")
-- = '<9630-' (computed by running SIEncrypt.cs; MimeLio.Common.WebUserService.ValidateLogin compares
-- web_name and the encrypted web_pwd, web_status '1').

-- system parameters read at start (DatabaseUpgradeTask.GetLastBaseVersion, EVMETORContext.CheckVersion)
-- and by SysParameterService.GetSysCommonModel; the upgrade itself writes 'web_version'
insert into t_sys_system (sys_var_id, sys_var_value, sys_var_name) values
    ('DataBase_Version', '20190417', '基础数据库版本'),
    ('MoneyMask', '0.00', '金额格式'),
    ('NumberMask', '0.00', '数量格式');

-- a head office and one store (FOperatorService: the Branch login is a branch_no)
insert into t_bd_branch_info (branch_no, branch_name, property, trade_type, display_flag) values
    ('000', '总部', '0', '1', '1'),
    ('001', '一号门店', '1', '1', '1');

-- ERP operators (ROperatorService reads t_sys_operator by oper_id for the Report and Sheet logins)
insert into t_sys_operator (oper_id, oper_name, oper_pw, oper_status, oper_type, branch_no, data_grant, oper_range) values
    ('1001', '报表操作员', '', '1', '用户', '000', '0', '0'),
    ('1002', '单据操作员', '', '1', '用户', '001', '0', '0');

-- a supplier (SOperatorService: supcust_flag 'S', its sale_way selects the class 'S' menus) and a
-- wholesale customer (WOperatorService: supcust_flag 'C')
insert into t_bd_supcust_info (supcust_no, sup_name, supcust_flag, sale_way, display_flag, status) values
    ('S001', '示例供应商', 'S', 'A', '1', '1'),
    ('C001', '示例批发客户', 'C', 'A', '1', '1');

-- web users, one per login system; web_name is what the login form takes
insert into t_sys_webuser (web_id, web_name, web_pwd, supcust_flag, report_flag, wholesale_flag, sheet_flag, branch_flag,
                           login_supcust, login_report, login_wholesale, login_sheet, login_branch, sheet_branch,
                           index_flag, user_ip, web_status) values
    ('S00001', 'S00001', '<9630-', '1', '0', '0', '0', '0', 'S001', null, null, null, null, null, '1', null, '1'),
    ('R00001', 'R00001', '<9630-', '0', '1', '0', '0', '0', null, '1001', null, null, null, null, '1', null, '1'),
    ('W00001', 'W00001', '<9630-', '0', '0', '1', '0', '0', null, null, 'C001', null, null, null, '1', null, '1'),
    ('B00001', 'B00001', '<9630-', '0', '0', '0', '1', '0', null, null, null, '1002', null, '001', '1', null, '1'),
    ('F00001', 'F00001', '<9630-', '0', '0', '0', '0', '1', null, null, null, null, '001', null, '1', null, '1');

-- menus. Supplier: class 'S', other1 lists the sale_way codes that see the entry (SOperatorService.
-- GetOperatorMenus). Report: the fixed entry M000 (ROperatorService.GetOperatorMenus). Sheet, Wholesale
-- and Branch: the classes 'B', 'W' and 'F' (WebUserService.GetUserMenuList).
-- Roots have parent_id '-1'; menu_type 1 = title, 2 = link.
insert into t_web_menu (menu_id, menu_name, menu_type, menu_class, menu_icon, menu_url, parent_id, is_show_page, is_show_admin, sort_no, other1) values
    ('S100', '业务查询', '1', 'S', null, '', '-1', 1, 0, 100, 'ABCDEF'),
    ('S101', '采购订单', '2', 'S', null, '/Supplier/Business/Order/Index', 'S100', 1, 0, 101, 'ABCDEF'),
    ('S102', '商品查询', '2', 'S', null, '/Supplier/Business/Product/Index', 'S100', 1, 0, 102, 'ABCDEF'),
    ('S103', '库存查询', '2', 'S', null, '/Supplier/Business/Stock/Index', 'S100', 1, 0, 103, 'ABCDEF'),
    ('S104', '结算单', '2', 'S', null, '/Supplier/Business/Statement/Index', 'S100', 1, 0, 104, 'ABCDEF'),
    ('M000', '报表中心', '2', 'R', null, '/ReportSys/Home/Index', '-1', 1, 0, 1, null),
    ('B100', '门店单据', '1', 'B', null, '', '-1', 1, 0, 200, null),
    ('B101', '要货申请', '2', 'B', null, '/Bills/Business/Requisition/List', 'B100', 1, 0, 201, null),
    ('B102', '门店收货', '2', 'B', null, '/Bills/Business/Receiving/List', 'B100', 1, 0, 202, null),
    ('B103', '配送确认', '2', 'B', null, '/Bills/Business/Confirma/List', 'B100', 1, 0, 203, null),
    ('B104', '存货盘点', '2', 'B', null, '/Bills/Business/Checking/Stocktaking', 'B100', 1, 0, 204, null),
    ('W100', '批发业务', '1', 'W', null, '', '-1', 1, 0, 300, null),
    ('W101', '批发订单', '2', 'W', null, '/Wholesale/Business/Order/List', 'W100', 1, 0, 301, null),
    ('W102', '结算单', '2', 'W', null, '/Wholesale/Business/Settlement/List', 'W100', 1, 0, 302, null),
    ('F100', '加盟业务', '1', 'F', null, '', '-1', 1, 0, 400, null),
    ('F101', '要货申请', '2', 'F', null, '/Franchisee/Business/Requisition/List', 'F100', 1, 0, 401, null),
    ('F102', '对账单', '2', 'F', null, '/Franchisee/Business/Statement/List', 'F100', 1, 0, 402, null);
