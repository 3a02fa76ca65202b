-- Documents: the scratch lines of the editors, offers and stock counts, posted accounting lines, taxes, the thermal JSON.
-- check_user: the row is the current user's (or has no owner), or the current user has role 0 (the administrators).
create function check_user(row_user int, cur_user int) returns boolean language sql stable as $$
  select $1 is null or $1 = $2 or exists (select 1 from users where id = $2 and role_id = 0)
$$;

create table tax (id int primary key, name text not null, tax_type_id int not null default 1, value_ numeric not null default 0);
insert into tax (id, name, tax_type_id, value_) values (1, 'ضريبة القيمة المضافة 15%', 1, 15);

-- One row a line being edited, per session.
create table items_temp (no_ serial primary key, item_id int, item_type_id int, qty numeric, qty_t numeric, qty_pr numeric, price numeric,
  curr_id int, remark text, unit_id int, u_val numeric, base_unit int, tax_id int, t_val numeric default 0, tax_type_id int, discount_id int,
  d_val numeric default 0, e_date date, session_id text, user_id int);

-- Offers (tr_type 8) and stock counts (tr_type 7), and their lines.
create table bills2 (id int primary key, tr_type int, date_ date, amount numeric, discount_id int, d_amount numeric, tax_amount numeric,
  cus_id int, tran_status int, bill_type int, bill_no2 numeric, remarks text, curr_id int, br_id int, cash_id int, is_back int default 0,
  bill_no int default 0, comp_id int, user_id int, param2 text, r_user_id int);
create table bill_transactions2 (bill_id int, item_id int, item_type_id int, qty numeric, qty_t numeric, qty_pr numeric, cost_price numeric default 0,
  sls_u_price numeric default 0, curr_id int, remark text, unit_id int, u_val numeric, base_unit int, tax_id int, t_val numeric default 0,
  discount_id int, d_val numeric default 0, e_date date);

-- The next id of bills or bills2 (t), handed out under a lock and past both the rows there and the ids already
-- handed out, so two documents saved at the same time get two ids.
create sequence bills_id_seq minvalue 0 start 0;
create sequence bills2_id_seq minvalue 0 start 0;
create function next_id(t text) returns int language plpgsql as $$
declare n int;
begin
  perform pg_advisory_xact_lock(hashtext(t));
  execute format('select greatest(coalesce(max(id),0), (select last_value from %I)) + 1 from %I', t || '_id_seq', t) into n;
  perform setval(t || '_id_seq', n);
  return n;
end $$;

-- Posted accounting lines (bill_id: >0 a bill, -1 opening balance, -2 journal entry, -3 voucher).
create table transactions (id serial primary key, p_id numeric, p_amount numeric, date_ date, p_date date, p_remarks text, p_ref_no numeric,
  cus_id int, t_cus_id int default 0, out numeric, "in" numeric, curr_id int, p_curr_id int, bill_id int, remarks text, tr_type int, cash_id int,
  curr_price numeric default 0, p_curr_price numeric default 0, curr_mod int default 0, param1 text, param2 text, user_id int, r_user_id int,
  comp_id int, cc_cus_id int, p_cc_cus_id int, pay_id int, cheque_no text, cheque_date date);
create view transactions_v as select t.*, t.cash_id as fund_id from transactions t;

-- The thermal-printer client's JSON of a bill.
create table thr_bills (user_id int, session_id text, json_ text, file_name int);

-- The stock and cost ledger the reports read, rebuilt by recreate_items_calc(): one row a document line per item and branch
-- (a transfer gives two: out of br_id, into to_br_id), quantities in base units, prices per base unit, the moving average cost.
-- o_q/o_u: quantity and price out; i_q/i_u: in; n_u: unit cost (the average before an outgoing line, after an incoming one);
-- n_q/n_t: the branch's quantity and value after the line; r_u: the unit cost a sales return brings back; seq: the ledger's order.
create table items_cost_calc (seq serial, item_id int, br_id int, tr_type int, is_back int, adj_id int, bill_id int, bill_no2 numeric, name text,
  date_ date, e_date date, o_q numeric default 0, o_u numeric default 0, i_q numeric default 0, i_u numeric default 0,
  n_u numeric default 0, n_q numeric default 0, n_t numeric default 0, r_u numeric default 0);

create function recreate_items_calc() returns void language plpgsql as $$
declare
  r record; br int; s_q numeric; s_t numeric; avg_ numeric; incoming boolean;
begin
  lock table items_cost_calc in exclusive mode;   -- one rebuild at a time
  truncate items_cost_calc restart identity;
  create temp table if not exists calc_state (item_id int, br_id int, n_q numeric, n_t numeric, n_u numeric, primary key (item_id, br_id)) on commit drop;
  truncate calc_state;
  for r in
    select * from (
      select i.id item_id, i.o_br_id br_id, 0 tr_type, 0 is_back, 0 adj_id, 0 bill_id, null::numeric bill_no2, ''::text name, i.o_date date_,
             i.e_date, i.o_qty q, coalesce(i.o_cost,0) price, null::int to_br_id
        from items i where coalesce(i.o_qty,0)<>0
      union all
      select l.item_id, b.br_id, b.tr_type, coalesce(b.is_back,0), coalesce(b.adj_id,0), b.id, b.bill_no2, coalesce(c.name,b.param2,''), b.date_,
             l.e_date, l.qty*coalesce(l.u_val,1), coalesce(l.cost_price,0)+coalesce(l.sls_u_price,0), b.to_br_id
        from bills b join bill_transactions l on l.bill_id=b.id left join customers c on c.id=b.cus_id and c.comp_id=b.comp_id
        where b.tr_type in (1,2,3,4)) s
    order by item_id, coalesce(date_,'1900-01-01'), tr_type<>0, bill_id
  loop
    foreach br in array case when r.tr_type=3 then array[r.br_id, r.to_br_id] else array[r.br_id] end loop
      continue when br is null;   -- a document without its branch moves no stock
      select n_q, n_t, n_u into s_q, s_t, avg_ from calc_state where item_id=r.item_id and br_id=br;
      if not found then
        s_q := 0; s_t := 0;
        -- a branch's first line takes the unit cost the item has in another branch
        select coalesce((select n_u from calc_state where item_id=r.item_id order by n_q desc limit 1), 0) into avg_;
      end if;
      if s_q > 0 then avg_ := s_t/s_q; end if;
      incoming := case r.tr_type when 0 then true when 2 then r.is_back=0 when 1 then r.is_back=1
                  when 4 then r.adj_id in (2,4) else br is distinct from r.br_id end;
      if r.tr_type=3 and incoming then
        -- into the target branch at the source branch's cost, taken when the same line left it
        s_q := s_q + r.q; s_t := s_t + r.q*r.price;
        insert into items_cost_calc (item_id, br_id, tr_type, is_back, adj_id, bill_id, bill_no2, name, date_, e_date, i_q, i_u, n_u, n_q, n_t)
          values (r.item_id, br, 3, r.is_back, r.adj_id, r.bill_id, r.bill_no2, r.name, r.date_, r.e_date, r.q, r.price,
                  case when s_q>0 then s_t/s_q else r.price end, s_q, s_t);
      elsif incoming then
        s_q := s_q + r.q;
        s_t := s_t + r.q*(case when r.tr_type=1 then avg_ else r.price end);
        insert into items_cost_calc (item_id, br_id, tr_type, is_back, adj_id, bill_id, bill_no2, name, date_, e_date, i_q, i_u, n_u, n_q, n_t, r_u)
          values (r.item_id, br, r.tr_type, r.is_back, r.adj_id, r.bill_id, r.bill_no2, r.name, r.date_, r.e_date, r.q, r.price,
                  case when s_q>0 then s_t/s_q else avg_ end, s_q, s_t, case when r.tr_type=1 then avg_ else 0 end);
      else
        s_q := s_q - r.q; s_t := s_t - r.q*avg_;
        insert into items_cost_calc (item_id, br_id, tr_type, is_back, adj_id, bill_id, bill_no2, name, date_, e_date, o_q, o_u, n_u, n_q, n_t)
          values (r.item_id, br, r.tr_type, r.is_back, r.adj_id, r.bill_id, r.bill_no2, r.name, r.date_, r.e_date, r.q,
                  case when r.tr_type=3 then avg_ else r.price end, avg_, s_q, s_t);
        if r.tr_type=3 then r.price := avg_; end if;   -- the cost the target branch receives
      end if;
      insert into calc_state values (r.item_id, br, s_q, s_t, case when s_q>0 then s_t/s_q else avg_ end)
        on conflict (item_id, br_id) do update set n_q=excluded.n_q, n_t=excluded.n_t, n_u=excluded.n_u;
    end loop;
  end loop;
end $$;
