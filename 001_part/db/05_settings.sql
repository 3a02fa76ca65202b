-- Currency rate periods and their use in the entries; what the settings, currency and user screens need beyond 01_schema.sql.

-- One rate per currency and start date; a rate holds from f_date until the day before the next one (t_date null: still in force).
alter table currency_price add unique (curr_id, f_date);

create function currency_price_periods() returns trigger language plpgsql as $$
begin
  update currency_price p set t_date = n.t_date
    from (select curr_id, f_date, lead(f_date) over (partition by curr_id order by f_date) - 1 t_date from currency_price) n
   where p.curr_id = n.curr_id and p.f_date = n.f_date and p.t_date is distinct from n.t_date;
  return null;
end $$;
create trigger currency_price_periods after insert or update or delete on currency_price
  for each statement when (pg_trigger_depth() = 0) execute function currency_price_periods();

-- The rate of a currency on a day: 1 for the local currency (id 0), 0 when no period covers the day.
create function get_curr_price(p_curr_id int, p_date date) returns numeric language sql stable as $$
  select case when p_curr_id = 0 then 1
    else coalesce((select price from currency_price where curr_id = p_curr_id and p_date between f_date and coalesce(t_date, p_date)), 0) end
$$;

-- Entries being written take the rates of their dates, unless a rate was set by hand (curr_mod = 1).
create function tr_p_temps_rates() returns trigger language plpgsql as $$
begin
  if coalesce(new.curr_mod, 0) = 0 then
    new.curr_price := get_curr_price(coalesce(new.curr_id, 0), coalesce(new.date_, new.p_date, current_date));
    new.p_curr_price := get_curr_price(coalesce(new.p_curr_id, 0), coalesce(new.p_date, new.date_, current_date));
  end if;
  return new;
end $$;
create trigger tr_p_temps_rates before insert or update on tr_p_temps for each row execute function tr_p_temps_rates();

-- After the rates changed: the entries being written, and the stored entries once their table exists, take the new rates.
create function update_curr_trs() returns void language plpgsql as $$
begin
  update tr_p_temps set curr_mod = curr_mod where coalesce(curr_mod, 0) = 0 and (curr_id <> 0 or p_curr_id <> 0);
  if to_regclass('transactions') is not null then
    execute 'update transactions set curr_price = get_curr_price(curr_id, coalesce(date_, p_date)),
      p_curr_price = get_curr_price(p_curr_id, coalesce(p_date, date_)) where coalesce(curr_mod, 0) = 0 and (curr_id <> 0 or p_curr_id <> 0)';
  end if;
end $$;
