-- Stand-in seed for the member (VIP) reports of the VipManage area (Report/ExportExcel and print with
-- QueryAddress Business/MemberList/FindData and Business/MemberType/FindData, MimeLio.VipMember.Business).
-- Two card types and three cards; card_status codes as MemberListService.FindData names them (0 正常, 2 挂失).
insert into t_rm_vip_type (type_id, type_name, sale_way, discount, saving_flag, memo) values
    ('01', '普通卡', '2', 0.95, '0', null),
    ('02', '金卡', '1', 0.9, '1', null);
insert into t_rm_vip_info (card_id, card_flowno, card_type, vip_name, card_status, vip_start_date, vip_end_date,
                           use_num, vip_tax, residual_amt, acc_num, oper_id, oper_date) values
    ('V0001', '1', '01', '张三', '0', '2020-01-01', '2030-12-31', 3, 0, 0, 120, '1001', '2020-01-01 09:30:00'),
    ('V0002', '2', '02', '李四', '0', '2020-01-01', '2030-12-31', 5, 0, 0, 860.5, '1001', '2020-01-01 15:30:00'),
    ('V1001', '3', '01', '王五', '2', '2020-01-01', '2030-12-31', 0, 0, 0, 0, '1001', '2020-02-01 10:00:00');
