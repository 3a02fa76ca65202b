-- Stock reports over the ledger items_cost_calc (rebuilt by recreate_items_calc()). Dates come as text, '%' (or '') = no bound
-- (rpt_date, 12_account_reports.sql); a line without a date (an item's opening stock without o_date) comes before every date.
-- The stock balances (items_balance_list): per item and branch, f2 the quantity before the period, f3 the base unit, f4 / f5 the
-- quantity in / out in the period, f6 the balance at its end, f7 the unit cost and f8 the value then, f9 the cost of the goods
-- sold in the period (sales at their cost, less returns at the cost they bring back).
create function get_items_balance(comp int, f_date text, t_date text)
returns table (id int, br_id int, f1 text, _id text, f2 numeric, f3 text, f4 numeric, f5 numeric, f6 numeric, f7 numeric, f8 numeric, f9 numeric)
language sql stable as $$
  select c.id, b.id, c.name, b.name,
    sum(case when d < coalesce(rpt_date($2), '-infinity') then a.i_q - a.o_q else 0 end),
    coalesce((select u.name from units u where u.id = c.unit_id), ''),
    sum(case when d >= coalesce(rpt_date($2), '-infinity') then a.i_q else 0 end),
    sum(case when d >= coalesce(rpt_date($2), '-infinity') then a.o_q else 0 end),
    sum(a.i_q - a.o_q),
    (array_agg(a.n_u order by a.seq desc))[1],
    (array_agg(a.n_t order by a.seq desc))[1],
    sum(case when d >= coalesce(rpt_date($2), '-infinity') and a.tr_type = 1 then (case when a.is_back = 1 then -a.i_q * a.r_u else a.o_q * a.n_u end) else 0 end)
  from items_cost_calc a join items c on c.id = a.item_id join branches b on b.id = a.br_id,
    lateral (select coalesce(a.date_, '-infinity'::date) d) x
  where c.comp_id = $1 and d <= coalesce(rpt_date($3), 'infinity')
  group by c.id, b.id, c.name, b.name, c.unit_id
  order by c.name, b.id
$$;

-- Report 12: per branch, item and expiry date (f11, '' for none) the quantity in (f2), out (f4) and their difference (f5) in the
-- period, with the base unit (f10).
create function get_items_det_e_date(comp int, f_date text, t_date text)
returns table (_id text, f1 text, f2 numeric, f4 numeric, f5 numeric, f10 text, f11 text, br_id int, id int)
language sql stable as $$
  select b.name, c.name, sum(a.i_q), sum(a.o_q), sum(a.i_q) - sum(a.o_q),
    coalesce((select u.name from units u where u.id = c.unit_id), ''), coalesce(a.e_date::text, ''), b.id, c.id
  from items_cost_calc a join items c on c.id = a.item_id join branches b on b.id = a.br_id
  where c.comp_id = $1 and coalesce(a.date_, '-infinity'::date) between coalesce(rpt_date($2), '-infinity') and coalesce(rpt_date($3), 'infinity')
  group by b.id, b.name, c.id, c.name, c.unit_id, coalesce(a.e_date::text, '')
  order by b.id, c.name, 7
$$;
