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
