-- Account and cost-centre reports: the ledger per account and per cost centre, statements, movement, trial balance,
-- income statement, the unposted profit and the inventory value at cost. Dates come as text: '%' (or '') = no bound.

-- One row a transaction line per account it touches: the line's account (cus_id) on the line's side ("in": 1 debit,
-- -1 credit), the counter-account (t_cus_id) on the credit side. out_: the amount in local currency (a rate of 0 counts
-- as 1); amt / amt_f: the signed amount for b_id (+ debit, - credit), local / in the line's currency.
create view cus_tr_curr_view as
select t.*, t.out*r.rate out_, b.id b_id, b.name b_name, b.acc_p_id f_id, at.name f_name, at.id a_id, cur.id d_id, cur.name d_name,
  null::int m_account, r.sgn*t.out*r.rate amt, r.sgn*t.out amt_f
from transactions t join customers b on (b.id=t.cus_id or b.id=t.t_cus_id) and b.comp_id=t.comp_id
  left join account_tree at on at.id=b.acc_p_id left join currency cur on cur.id=t.curr_id
  cross join lateral (select case when coalesce(t.curr_price,0)=0 then 1 else t.curr_price end rate,
    case when t.t_cus_id=b.id then -1 else coalesce(t."in",0) end sgn) r;

-- The lines charged to a cost centre: the line's own (cc_cus_id), else the document's (p_cc_cus_id, on the fund's line).
create view cc_transactions as
select t.id, t.p_id, t.bill_id, t.tr_type, t.date_, t.comp_id, t.cus_id, t.t_cus_id, t.cash_id, t.curr_id, t.out, t."in", t.remarks,
  t.p_remarks, coalesce(t.cc_cus_id, t.p_cc_cus_id) cc_cus_id, coalesce(t.p_cc_cus_id, 0) cc_t_cus_id,
  coalesce(t."in",0)*t.out*(case when coalesce(t.curr_price,0)=0 then 1 else t.curr_price end) amt, coalesce(t."in",0)*t.out amt_f
from transactions t where coalesce(t.cc_cus_id, t.p_cc_cus_id) is not null;

create function rpt_date(d text) returns date language sql immutable as $$ select nullif(nullif(trim(d),'%'),'')::date $$;

-- Movement of every account (p_cc 0) or cost centre (p_cc 1) of a company: debit and credit before the period (cr1, db1)
-- and in it (cr_, db_), the period's balance and the balance at its end (net_bal). As the screens read them, cr is the
-- debit (مدين) side and db the credit (دائن) side.
create function account_movement(p_comp text, p_f text, p_t text, p_cc int default 0)
returns table (id int, id_no int, name text, acc_no bigint, cr1 numeric, db1 numeric, cr_ numeric, db_ numeric, balance numeric, net_bal numeric)
language sql stable as $$
  select m.id, m.id_no, m.name, m.acc_no, m.db1, m.cr1, m.db_, m.cr_, m.db_-m.cr_, m.db1-m.cr1+m.db_-m.cr_ from (
    select a.id, a.id_no, a.name, a.acc_no,
      coalesce(sum(l.amt) filter (where l.amt>0 and l.date_<rpt_date(p_f)),0) db1,
      coalesce(-sum(l.amt) filter (where l.amt<0 and l.date_<rpt_date(p_f)),0) cr1,
      coalesce(sum(l.amt) filter (where l.amt>0 and (rpt_date(p_f) is null or l.date_>=rpt_date(p_f))),0) db_,
      coalesce(-sum(l.amt) filter (where l.amt<0 and (rpt_date(p_f) is null or l.date_>=rpt_date(p_f))),0) cr_
    from (select c.id, c.id_no, c.name, c.acc_no, c.comp_id from customers c where p_cc=0
          union all select c.id, c.id_no, c.name, c.acc_no, c.comp_id from cc_customers c where p_cc=1) a
    left join (select v.b_id k, v.comp_id, v.date_, v.amt from cus_tr_curr_view v where p_cc=0
               union all select v.cc_cus_id, v.comp_id, v.date_, v.amt from cc_transactions v where p_cc=1) l
      on l.k=a.id and l.comp_id=a.comp_id and (rpt_date(p_t) is null or l.date_<=rpt_date(p_t))
    where a.comp_id=p_comp::int group by a.id, a.id_no, a.name, a.acc_no) m
  order by m.acc_no, m.name
$$;

-- The statement of an account (p_cc 0) or cost centre (p_cc 1): its lines in the period with the running balance per
-- currency (bal, from the first line on), in the lines' currencies, cr debit and db credit; p_id is the line's id, org_p_id
-- its document's number.
create function account_statement(p_acc text, p_comp text, p_f text, p_t text, p_cc int default 0)
returns table (_id int, b_id int, name text, other_account text, f_name text, fund_name text, date_ date, cr numeric, db numeric,
  bal numeric, curr_name text, cc_name text, org_remarks text, bill_id int, bill_tr_type int, org_p_id numeric, p_id int)
language sql stable as $$
  with l as (
    select v.id, v.b_id k, v.cus_id, v.t_cus_id, v.cash_id, v.curr_id, v.date_, v.amt_f, v.remarks, v.p_remarks, v.bill_id, v.tr_type, v.p_id,
      v.cc_cus_id from cus_tr_curr_view v where p_cc=0 and v.b_id=p_acc::int and v.comp_id=p_comp::int
    union all
    select v.id, v.cus_id, v.cus_id, v.t_cus_id, v.cash_id, v.curr_id, v.date_, v.amt_f, v.remarks, v.p_remarks, v.bill_id, v.tr_type, v.p_id,
      v.cc_cus_id from cc_transactions v where p_cc=1 and v.cc_cus_id=p_acc::int and v.comp_id=p_comp::int)
  select s.* from (
    select l.id, b.id, b.name,
      coalesce(case when l.t_cus_id=l.k then c.name when l.t_cus_id<>0 then t.name when l.cash_id<>l.k then f.name end, ''),
      coalesce(at.name,''), coalesce(f.name,''), l.date_, greatest(l.amt_f,0), greatest(-l.amt_f,0),
      sum(l.amt_f) over (partition by l.curr_id order by l.date_, l.id), coalesce(cur.name,''), coalesce(cc.name,''),
      coalesce(nullif(l.remarks,''), l.p_remarks, ''), l.bill_id, l.tr_type, l.p_id, l.id
    from l join customers b on b.id=l.k and b.comp_id=p_comp::int
      left join customers c on c.id=l.cus_id and c.comp_id=b.comp_id left join customers t on t.id=l.t_cus_id and t.comp_id=b.comp_id
      left join customers f on f.id=l.cash_id and f.comp_id=b.comp_id left join account_tree at on at.id=b.acc_p_id
      left join currency cur on cur.id=l.curr_id left join cc_customers cc on cc.id=l.cc_cus_id and cc.comp_id=b.comp_id
    where rpt_date(p_t) is null or l.date_<=rpt_date(p_t)) s(_id, b_id, name, other_account, f_name, fund_name, date_, cr, db, bal,
      curr_name, cc_name, org_remarks, bill_id, bill_tr_type, org_p_id, p_id)
  where rpt_date(p_f) is null or s.date_>=rpt_date(p_f)
  order by s.curr_name, s.date_, s._id
$$;

-- The inventory value at cost up to a date ('%' = no bound): the last value (n_t) of each item and branch by seq.
create function get_items_cost_total(p_t text, p_comp int) returns numeric language sql stable as $$
  select coalesce(sum(n_t),0) from (
    select distinct on (c.item_id, c.br_id) c.n_t from items_cost_calc c join items i on i.id=c.item_id
    where i.comp_id=p_comp and (rpt_date(p_t) is null or coalesce(c.date_,'-infinity')<=rpt_date(p_t))
    order by c.item_id, c.br_id, c.seq desc) s
$$;

-- The accounts off the balance sheet (not under 1 or 2, or -14) in the period, net credit (db) first, and the goods: the
-- inventory at the end of the period less the one before it.
create function income_lines(p_comp int, p_f text, p_t text)
returns table (id int, f1 text, f5 int, f_id int, db_l numeric, cr_l numeric) language sql stable as $$
  select v.b_id, v.b_name, 2, v.f_id, greatest(-sum(v.amt),0), greatest(sum(v.amt),0) from cus_tr_curr_view v
  where v.comp_id=p_comp and (rpt_date(p_f) is null or v.date_>=rpt_date(p_f)) and (rpt_date(p_t) is null or v.date_<=rpt_date(p_t))
    and not (coalesce(v.f_id::text,'') ~ '^[12]' and v.b_id<>-14)
  group by v.b_id, v.b_name, v.f_id
  union all select -1000000, 'مخزون آخر المدة', 1, null, get_items_cost_total(p_t, p_comp), 0
  union all select -1000001, 'مخزون أول المدة', 1, null, 0, get_items_cost_total((rpt_date(p_f)-1)::text, p_comp) where rpt_date(p_f) is not null
$$;

-- The profit or loss not yet posted for the period: what the balance sheet leaves out, so that it balances.
create function get_accounts_total_report(p_comp int, p_f text, p_t text) returns numeric language sql stable as $$
  select coalesce(sum(db_l-cr_l),0) from income_lines(p_comp, p_f, p_t)
$$;

-- Income statement: each parent account (f5 1, summed) above its accounts (f5 2), then the goods.
create function income_statement(p_comp text, p_f text, p_t text)
returns table (id int, f1 text, f5 int, db_l numeric, cr_l numeric) language sql stable as $$
  select id, f1, f5, db_l, cr_l from (
    select l.f_id id, coalesce(at.name,'') f1, 1 f5, greatest(sum(l.db_l-l.cr_l),0) db_l, greatest(sum(l.cr_l-l.db_l),0) cr_l, l.f_id k, 0 o
      from income_lines(p_comp::int, p_f, p_t) l left join account_tree at on at.id=l.f_id where l.f5=2 group by l.f_id, at.name
    union all select l.id, l.f1, 2, l.db_l, l.cr_l, l.f_id, 1 from income_lines(p_comp::int, p_f, p_t) l where l.f5=2
    union all select l.id, l.f1, 1, l.db_l, l.cr_l, 999999999, 2 from income_lines(p_comp::int, p_f, p_t) l where l.f5=1) s
  order by k nulls first, o, f1
$$;

-- Trial balance of the period: each parent account's balance (f5 1, summed) above its accounts' (f5 2), as debit or
-- credit (cr debit, db credit), local (_l) and in the lines' currencies (_f).
create function trial_balance(p_comp text, p_f text, p_t text)
returns table (id int, f1 text, f5 int, cr_l numeric, db_l numeric, cr_f numeric, db_f numeric) language sql stable as $$
  with a as (
    select v.b_id, v.b_name, v.f_id, sum(v.amt) n, sum(v.amt_f) nf from cus_tr_curr_view v
    where v.comp_id=p_comp::int and (rpt_date(p_f) is null or v.date_>=rpt_date(p_f)) and (rpt_date(p_t) is null or v.date_<=rpt_date(p_t))
    group by v.b_id, v.b_name, v.f_id)
  select id, f1, f5, greatest(n,0), greatest(-n,0), greatest(nf,0), greatest(-nf,0) from (
    select a.f_id id, coalesce(at.name,'') f1, 1 f5, sum(a.n) n, sum(a.nf) nf, a.f_id k from a left join account_tree at on at.id=a.f_id
    group by a.f_id, at.name
    union all select a.b_id, a.b_name, 2, a.n, a.nf, a.f_id from a) s
  order by k::text nulls first, f5, f1
$$;
