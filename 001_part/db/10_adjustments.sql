-- Stock adjustments, stock counts and the inventory check.

-- The inventory check of a branch: the view inv_check_v_<branch> puts the counted quantities of the stock counts (bills2,
-- tr_type 7) p_f..p_t of that branch beside the quantities booked there up to p_date (items_cost_calc, in base units),
-- with the moving-average cost the difference is posted at and the item's latest price.
create or replace function create_inv_check_view(p_br int, p_f int, p_t int, p_date date) returns int language plpgsql as $$
begin
  execute format($v$create or replace view inv_check_v_%s as
    select c.item_id, c.br_id, c.e_date, i.name item_name, u.name unit_item, c.inv_qty, coalesce(b.br_qty,0) br_qty,
      c.inv_qty - coalesce(b.br_qty,0) diff_qty, coalesce(b.item_cost, i.o_cost, 0) item_cost,
      coalesce((select p.sls_u_price from item_price p where p.item_id=c.item_id order by p.date_ desc nulls last limit 1),0) item_price
    from (select l.item_id, h.br_id, coalesce(to_char(max(l.e_date),'yyyy-mm-dd'),'') e_date, sum(l.qty*coalesce(l.u_val,1)) inv_qty
          from bills2 h join bill_transactions2 l on l.bill_id=h.id
          where h.tr_type=7 and h.br_id=%s and h.id between %s and %s group by l.item_id, h.br_id) c
    join items i on i.id=c.item_id left join units u on u.id=i.unit_id
    left join lateral (select sum(k.i_q-k.o_q) br_qty, (array_agg(k.n_u order by k.seq desc))[1] item_cost from items_cost_calc k
          where k.item_id=c.item_id and k.br_id=c.br_id and coalesce(k.date_,'1900-01-01')<=%L::date) b on true$v$,
    p_br, p_br, p_f, p_t, coalesce(p_date, '1900-01-01'));
  return 1;
end $$;

-- The stock-count editor writes its lines without a price; the count's print and totals read it as 0.
alter table items_temp alter column price set default 0;
