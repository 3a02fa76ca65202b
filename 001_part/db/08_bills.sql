-- The bill editor's line arithmetic: base-unit price, tax and discount of a line, and the selling price a sale leaves on the item.

-- The price of one base unit of an item when its unit (by name) is sold or bought at p_price.
create function get_item_base_price(p_item int, p_unit text, p_price numeric) returns numeric language sql stable as $$
  select p_price / coalesce((select nullif(u.u_val, 0) from unit_item u join units n on n.id = u.unit_id where u.item_id = p_item and n.name = p_unit), 1)
$$;

-- The tax of a line amount: added on top (type 1), or contained in the amount and given negative (type 2); 0 without a tax.
create function get_tax_value(p_tax int, p_amount numeric) returns numeric language sql stable as $$
  select coalesce((select case when t.tax_type_id = 2 then -(p_amount - p_amount / (1 + t.value_ / 100)) else p_amount * t.value_ / 100 end
    from tax t where t.id = p_tax), 0)
$$;

-- A line's discount: a percentage of its amount (type 0), else the amount given.
create function get_disc_value(p_type int, p_value numeric, p_amount numeric) returns numeric language sql immutable as $$
  select case when p_type = 0 then p_amount * p_value / 100 else p_value end
$$;

-- A sale at another price than the item's latest one for that unit and currency becomes its price from today (per base unit).
create function update_item_price(p_item int, p_unit text, p_curr int, p_price numeric) returns void language plpgsql as $$
declare
  v_unit int := (select id from units where name = p_unit);
  v_price numeric := get_item_base_price(p_item, p_unit, p_price);
begin
  if (select p.sls_u_price from item_price p where p.item_id = p_item and p.unit_id is not distinct from v_unit and coalesce(p.curr_id, 0) = p_curr
      order by p.date_ desc nulls last limit 1) is not distinct from v_price then
    return;
  end if;
  delete from item_price where item_id = p_item and unit_id is not distinct from v_unit and coalesce(curr_id, 0) = p_curr and date_ = current_date;
  insert into item_price (item_id, unit_id, sls_u_price, date_, curr_id) values (p_item, v_unit, v_price, current_date, p_curr);
end $$;

-- Sales (tr_type 1) and purchases (2) post to the ledger: the party (the customer of a credit bill, the fund of a cash one)
-- for the amount, against sales (-4) or purchases (-5) for the amount less its tax (with the bill's cost centre) and VAT (-6)
-- for the tax; a sale debits the party, a purchase credits it, a return goes the other way round. One line an account.
insert into customers (id, comp_id, name, acc_p_id, acc_no) values (-4, 1, 'حساب المبيعات', 41, 411), (-5, 1, 'حساب المشتريات', 3, 31),
  (-6, 1, 'ضريبة القيمة المضافة', 22, 221);
create function post_bill() returns trigger language plpgsql as $$
begin
  if tg_op <> 'INSERT' then delete from transactions where bill_id = old.id and tr_type in (1, 2); end if;
  if tg_op <> 'DELETE' and new.tr_type in (1, 2) then
    insert into transactions (p_id, p_amount, cus_id, out, "in", curr_id, p_curr_id, bill_id, tr_type, cash_id, date_, p_date, curr_price,
      p_curr_price, remarks, user_id, r_user_id, comp_id, cc_cus_id)
    select new.id, new.amount, l.acc, l.amt, l.side * (case when new.tr_type = 1 then 1 else -1 end) * (case when new.is_back = 1 then -1 else 1 end),
      coalesce(new.curr_id, 0), coalesce(new.curr_id, 0), new.id, new.tr_type, p.id, new.date_, new.date_, r.rate, r.rate, new.remarks, new.user_id,
      new.r_user_id, new.comp_id, l.cc
    from (select case when new.bill_type = 2 then new.cus_id else new.cash_id end id) p,
      (select get_curr_price(coalesce(new.curr_id, 0), new.date_) rate) r,
      lateral (values (p.id, new.amount, 1, null::int), (case when new.tr_type = 1 then -4 else -5 end, new.amount - coalesce(new.tax_amount, 0), -1, new.cc_cus_id),
        (-6, new.tax_amount, -1, null)) l(acc, amt, side, cc)
    where coalesce(l.amt, 0) <> 0;
  end if;
  return null;
end $$;
create trigger post_bill after insert or update or delete on bills for each row execute function post_bill();
