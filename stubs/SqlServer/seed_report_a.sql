-- Stand-in seed for the dashboards (the report procedures pr_rep_sale_total_query and pr_rep_sale_num_query in
-- Reports/), dated relative to the day the database is made.
-- The daily sales of supplier S001's goods (seed_supplier.sql) in stores 001 and 002, every day from the first
-- of last month to today: 1 to 6 units at the sale price, with a return now and then (kept negative, as
-- seed_supplier.sql keeps them), so that the supplier dashboard's today / this week / this month show figures.
-- The goods' sale prices are those of seed_supplier.sql, which runs after this file.
with recursive days(d) as (
    select date('now', 'localtime', 'start of month', '-1 month')
    union all select date(d, '+1 day') from days where d < date('now', 'localtime')),
stores(branch_no, n) as (values ('001', 1), ('002', 2)),
goods(item_no, n, sale_price) as (values ('690001', 1, 8.0), ('690002', 2, 9.0), ('690003', 3, 1.5))
insert into t_da_jxc_daysum (branch_no, item_no, main_sup, oper_date, pos_qty, pos_amt, pos_ret_qty, pos_ret_amt, pos_send_qty, so_qty, so_amt, sale_price)
select x.branch_no, x.item_no, 'S001', x.d || ' 00:00:00.000', x.q, x.q * x.sale_price, -x.r, -x.r * x.sale_price, 0, 0, 0, x.sale_price
from (select d, s.branch_no, g.item_no, g.sale_price, (cast(julianday(d) as int) * 5 + s.n * 2 + g.n * 3) % 6 + 1 as q,
             case when (cast(julianday(d) as int) + s.n + g.n) % 13 = 0 then 1 else 0 end as r
      from days, stores s, goods g) x;

-- Each day's sale of one of S001's goods in a store (above) is one till receipt (t_standin_pos_flow), of an hour
-- from 9 to 20, paid in cash: the supplier dashboard's customers and hourly chart count them.
insert into t_standin_pos_flow (flow_no, branch_no, item_no, oper_date, sale_qty, sale_amt, pay_way, card_id)
select branch_no || replace(substr(oper_date, 1, 10), '-', '') || item_no, branch_no, item_no,
       datetime(oper_date, '+' || (9 + (cast(julianday(oper_date) as int) + cast(pos_qty as int)) % 12) || ' hours'),
       pos_qty + pos_ret_qty, pos_amt + pos_ret_amt, 'RMB', null
from t_da_jxc_daysum where main_sup = 'S001';
