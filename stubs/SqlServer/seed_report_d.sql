-- Stand-in seed for the comprehensive and exception reports (stubs/SqlServer/Reports/
-- pr_rpt_no_sale_goods, pr_rpt_negative_margin; the promotions are seed_report_b.sql's), dated relative to the day
-- the database is made so that each page's default filter (this month) shows rows. It uses only its own goods and
-- the classes, sections, supplier and stores of seed_report.sql, which runs before it:
-- * 6909002 洗洁精 (class 0201 洗涤 of 02 日化, section 20 日化课, supplier S002) is in stock at stores 001 and 002
--   (t_im_branch_stock) and never sold, while the goods of seed_report.sql (in stock too, seed_report_e.sql)
--   sell every day;
-- * 6909001 临期饼干 (class 0101 饼干 of 01 食品, section 10 食品课, supplier S002) is bought at 6 and sold at 4.5:
--   stores 001 and 002 sell 1 to 9 of it every day of the last 40 days (t_rm_daysum), each a till receipt
--   (t_standin_pos_flow) as seed_report.sql makes them.
insert or ignore into t_bd_item_info (item_no, item_name, item_clsno, item_deptclsno, main_supcust, price, sale_price, unit_no, status) values
    ('6909001', '临期饼干', '0101', '10', 'S002', 6, 4.5, '包', '1'),
    ('6909002', '洗洁精', '0201', '20', 'S002', 7, 9.9, '瓶', '1');

insert into t_im_branch_stock (branch_no, item_no, stock_qty) values
    ('001', '6909002', 24),
    ('002', '6909002', 12);

with recursive days(d) as (
    select date('now', 'localtime', '-39 days')
    union all select date(d, '+1 day') from days where d < date('now', 'localtime')),
stores(branch_no, n) as (values ('001', 1), ('002', 2))
insert into t_rm_daysum (branch_no, item_no, supcust_no, oper_date, sale_qty, sale_amt, ret_qty, ret_amt, giv_qty, giv_amt)
select s.branch_no, i.item_no, i.main_supcust, d || ' 00:00:00.000', q, q * i.sale_price, 0, 0, 0, 0
from (select d, s.branch_no, (cast(julianday(d) as int) * 5 + s.n * 4) % 9 + 1 as q from days, stores s) x
join stores s on s.branch_no = x.branch_no join t_bd_item_info i on i.item_no = '6909001';
insert into t_standin_pos_flow (flow_no, branch_no, item_no, oper_date, sale_qty, sale_amt, pay_way, card_id)
select d.branch_no || replace(substr(d.oper_date, 1, 10), '-', '') || d.item_no, d.branch_no, d.item_no,
       datetime(d.oper_date, '+' || (8 + (cast(julianday(d.oper_date) as int) + length(d.item_no) * d.sale_qty) % 14) || ' hours'),
       d.sale_qty - d.ret_qty, d.sale_amt - d.ret_amt,
       case cast(julianday(d.oper_date) as int) % 3 when 0 then 'RMB' when 1 then 'CRD' else 'SAV' end,
       case cast(d.sale_qty as int) % 4 when 0 then 'V0001' when 1 then 'V0002' else null end
from t_rm_daysum d
where d.item_no = '6909001';
