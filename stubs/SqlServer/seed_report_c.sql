-- Stand-in seed for the sales achievement, cash query and month performance reports (seed after seed_report.sql).
-- The till receipts (t_standin_pos_flow) name no cashier,
-- and the cash query (收银对账, pr_zendalio_test1) filters them by the cashier chosen: t_standin_pos_cashier, a
-- stand-in table, tells which operator kept each store's till at which hours (begin_hour to end_hour, whole
-- hours of the receipt's time): store 001 has a morning and an afternoon cashier, 002 and 003 one each.
insert or ignore into t_sys_operator (oper_id, oper_name, oper_pw, oper_status, oper_type, branch_no, data_grant, oper_range) values
    ('1004', '收银员乙', '', '1', '用户', '001', '0', '0'),
    ('1005', '收银员丙', '', '1', '用户', '002', '0', '0'),
    ('1006', '收银员丁', '', '1', '用户', '003', '0', '0');
insert into t_standin_pos_cashier (branch_no, oper_id, begin_hour, end_hour) values
    ('001', '1003', 0, 14),
    ('001', '1004', 15, 23),
    ('002', '1005', 0, 23),
    ('003', '1006', 0, 23);
