-- Items: the base unit row every item needs, the Excel import log and the two import functions, the bills the receipt reads.

-- Every item has a unit_item row for its base unit (factor 1, the item's barcode): the editors read u_val and barcode from it.
create function items_base_unit() returns trigger language plpgsql as $$
begin
  if new.unit_id is not null then
    insert into unit_item (item_id, unit_id, u_val, barcode) values (new.id, new.unit_id, 1, new.barcode)
      on conflict (item_id, unit_id) do nothing;
  end if;
  return new;
end $$;
create trigger items_base_unit after insert or update of unit_id on items for each row execute function items_base_unit();

-- The unit and item type a new item starts with (the items and prices screens default them to 0).
insert into units (id, name, code) values (0, 'حبة', 'حبة');
insert into item_type (id, name, comp_id) values (0, 'عام', 1);

-- Rows of an uploaded workbook (one per sheet row, f1.. = its cells), with what validation found wrong.
create table if not exists excel_log (id serial, f1 text, f2 text, f3 text, f4 text, f5 text, f6 text, f7 text, f8 text, user_id integer, error text,
  f9 text, f10 text);

create function excel_number(v text) returns boolean language sql immutable as $$
  select coalesce(trim(v), '') = '' or trim(v) ~ '^-?[0-9]+(\.[0-9]+)?$' $$;

-- Items workbook: f1 name, f2 item type, f3 opening qty, f4 opening cost, f5 unit, f6 barcode, f7 sale price,
-- f8 second unit, f9 its factor. Marks each bad row in error; with none, imports every row. Returns the number of bad rows.
create function validate_excel(comp int, usr int) returns int language plpgsql as $$
declare
  bad int;
  r record;
  new_id int;
begin
  update excel_log set error = null where user_id = usr;
  update excel_log l set error = case
      when coalesce(trim(l.f1), '') = '' then 'اسم الصنف فارغ'
      when (select count(*) from excel_log d where d.user_id = usr and trim(d.f1) = trim(l.f1)) > 1 then 'الصنف مكرر في الملف'
      when exists (select 1 from items i where i.comp_id = comp and i.name = trim(l.f1)) then 'الصنف موجود مسبقاً'
      when not (excel_number(l.f3) and excel_number(l.f4) and excel_number(l.f7) and excel_number(l.f9)) then 'قيمة غير رقمية'
      when coalesce(trim(l.f8), '') <> '' and (coalesce(trim(l.f5), '') = '' or coalesce(nullif(trim(l.f9), '')::numeric, 0) = 0)
        then 'الوحدة الثانية تحتاج وحدة أساسية ومعاملاً'
    end
    where l.user_id = usr;
  select count(*) into bad from excel_log where user_id = usr and error is not null;
  if bad > 0 then
    return bad;
  end if;

  insert into item_type (name, comp_id)
    select distinct trim(f2), comp from excel_log l where l.user_id = usr and coalesce(trim(l.f2), '') <> ''
      and not exists (select 1 from item_type t where t.name = trim(l.f2) and t.comp_id = comp);
  insert into units (name, code)
    select distinct u, u from (select trim(f5) u from excel_log where user_id = usr union select trim(f8) from excel_log where user_id = usr) x
      where coalesce(u, '') <> '' and not exists (select 1 from units where name = u);

  for r in select * from excel_log where user_id = usr order by id loop
    insert into items (name, item_type_id, comp_id, o_br_id, o_qty, o_cost, o_date, unit_id, barcode)
      values (trim(r.f1), (select min(id) from item_type where name = trim(r.f2) and comp_id = comp), comp,
        (select id from branches where comp_id = comp and id >= 0 order by id limit 1),
        coalesce(nullif(trim(r.f3), '')::numeric, 0), coalesce(nullif(trim(r.f4), '')::numeric, 0), current_date,
        (select id from units where name = trim(r.f5)), nullif(trim(r.f6), ''))
      returning id into new_id;
    if coalesce(trim(r.f8), '') <> '' then
      insert into unit_item (item_id, unit_id, u_val) values (new_id, (select id from units where name = trim(r.f8)), abs(trim(r.f9)::numeric))
        on conflict (item_id, unit_id) do nothing;
    end if;
    if coalesce(trim(r.f7), '') <> '' then
      insert into item_price (item_id, unit_id, sls_u_price, date_, curr_id)
        values (new_id, (select id from units where name = trim(r.f5)), abs(trim(r.f7)::numeric), current_date, 0);
    end if;
  end loop;
  return 0;
end $$;

-- Accounts workbook: f1 name, f2 parent account (its number or name in account_tree), f3 mobile, f4 and f5 (set to 0 by the
-- upload), f6 address. Marks each bad row in error; with none, adds every row as an account. Returns the number of bad rows.
create function validate_excel_account(comp int, usr int) returns int language plpgsql as $$
declare
  bad int;
  r record;
  parent int;
  no_ bigint;
begin
  update excel_log set error = null where user_id = usr;
  update excel_log l set error = case
      when coalesce(trim(l.f1), '') = '' then 'اسم الحساب فارغ'
      when (select count(*) from excel_log d where d.user_id = usr and trim(d.f1) = trim(l.f1)) > 1 then 'الحساب مكرر في الملف'
      when exists (select 1 from customers c where c.comp_id = comp and c.name = trim(l.f1)) then 'الحساب موجود مسبقاً'
      when not exists (select 1 from account_tree a where a.id::text = trim(l.f2) or a.name = trim(l.f2)) then 'الحساب الرئيسي غير موجود'
    end
    where l.user_id = usr;
  select count(*) into bad from excel_log where user_id = usr and error is not null;
  if bad > 0 then
    return bad;
  end if;

  for r in select * from excel_log where user_id = usr order by id loop
    select id into parent from account_tree a where a.id::text = trim(r.f2) or a.name = trim(r.f2) order by (a.id::text = trim(r.f2)) desc, id limit 1;
    no_ := (parent::text || (select count(*) + 1 from customers where acc_p_id = parent and comp_id = comp)::text)::bigint;
    while exists (select 1 from customers where acc_no = no_ and comp_id = comp) loop
      no_ := no_ + 1;
    end loop;
    insert into customers (comp_id, name, acc_p_id, acc_no, gsm, address)
      values (comp, trim(r.f1), parent, no_, nullif(trim(r.f3), ''), nullif(trim(r.f6), ''));
  end loop;
  return 0;
end $$;

-- Bills (headers of bill_transactions), as far as the thermal receipt reads them.
create table if not exists bills (id int primary key, tr_type int, date_ date, due_date date, amount numeric, d_amount numeric, tax_amount numeric,
  discount_id int, cus_id int, tran_status int, bill_type int, bill_no2 numeric, remarks text, curr_id int, br_id int, cash_id int,
  is_back int default 0, bill_no int default 0, comp_id int, user_id int, r_user_id int, param2 text, cc_cus_id int, time_ text, xml_file text,
  adj_id int, to_br_id int);
