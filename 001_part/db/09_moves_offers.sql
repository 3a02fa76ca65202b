-- Stock transfers and price offers: the stock the document editors read (the line price, tax and discount functions are in 08_bills.sql).

-- An item added from an editor's add_item popup gets the base unit 0, so that its lines have a unit (items_base_unit).
alter table items alter column unit_id set default 0;

-- Stock movements in base units (+ in, - out) per item, branch and expiry date: the items' opening stock and the bill lines,
-- read as recreate_items_calc() reads them (a sale or purchase return turns round; a transfer leaves br_id and enters to_br_id).
create or replace view items_moves_v as
  select i.id item_id, i.o_br_id br_id, i.e_date, i.o_qty qty, null::int bill_id from items i where coalesce(i.o_qty,0)<>0
  union all
  select l.item_id, b.br_id, l.e_date, l.qty*coalesce(l.u_val,1)*case when (b.tr_type=2 and coalesce(b.is_back,0)=0)
      or (b.tr_type=1 and b.is_back=1) or (b.tr_type=4 and b.adj_id in (2,4)) then 1 else -1 end, b.id
    from bills b join bill_transactions l on l.bill_id=b.id where b.tr_type in (1,2,3,4)
  union all
  select l.item_id, b.to_br_id, l.e_date, l.qty*coalesce(l.u_val,1), b.id
    from bills b join bill_transactions l on l.bill_id=b.id where b.tr_type=3;

