-- Schema of the site: companies, branches, users, roles and page rights, settings, licence and log.
create table companies (id int primary key, name text not null, address text, gsm text, tax_no text, logo bytea);
create table branches (id int primary key, comp_id int not null references companies(id), name text not null, is_active int not null default 1);
create table roles (id serial primary key, name text not null);
create table pages (id int primary key, name text not null);
create table page_privilege (id serial primary key, page_id int not null references pages(id), priv_id int not null, unique (page_id, priv_id));
create table role_privilege (role_id int not null references roles(id), page_priv_id int not null references page_privilege(id));
create table users (id serial primary key, name text not null unique, password text not null, comp_id int not null references companies(id),
  br_id int not null references branches(id), role_id int not null references roles(id), is_active int not null default 1, all_br int not null default 0);
create table sys_conf (id int primary key, value_ text);
create table hd_valid (f1 text, f2 text, f3 text);
create table logs (id serial primary key, log_date timestamp not null default now(), log_text text);

-- Chart of accounts (shared by the companies) and their accounts; cost centres per company.
create table account_tree (id int primary key, name text not null, parent_id int not null default 0, p int not null default 1, admin int not null default 0);
create sequence customers_id_seq;
create table customers (id int not null default nextval('customers_id_seq'), id_no serial unique, comp_id int not null references companies(id),
  name text not null, acc_p_id int references account_tree(id), acc_no bigint, gsm text, email text, address text, vat_no text,
  primary key (comp_id, id), unique (comp_id, name));
create table cc_account_tree (id int not null, name text not null, parent_id int not null default 0, p int not null default 1,
  comp_id int not null references companies(id), admin int not null default 0, primary key (comp_id, id));
create sequence cc_customers_id_seq;
create table cc_customers (id int not null default nextval('cc_customers_id_seq'), id_no serial unique, comp_id int not null references companies(id),
  name text not null, acc_p_id int, acc_no bigint, gsm text, email text, address text, primary key (comp_id, id), unique (comp_id, name));

-- Currencies (0 is the local one) and their rate periods; transaction and bill types.
create table currency (id serial primary key, name text not null unique, code_name text);
create table currency_price (curr_id int not null references currency(id), f_date date not null, t_date date, price numeric not null);
create table tran_type (id int primary key, name text not null);
create table bill_type (id int primary key, name text not null);

-- Items, their types, units, unit factors and prices.
create table item_type (id serial primary key, name text not null, comp_id int);
create table units (id serial primary key, name text not null unique, code text);
create table items (id serial primary key, name text not null, item_type_id int references item_type(id), comp_id int not null references companies(id),
  o_br_id int, is_active int not null default 1, o_qty numeric default 0, o_cost numeric default 0, o_date date, e_date date, remarks text,
  unit_id int references units(id), barcode text, curr_id int default 0, u_val numeric default 1, unique (comp_id, name));
create table unit_item (id serial primary key, item_id int not null references items(id) on delete cascade, unit_id int not null references units(id),
  u_val numeric not null default 1, barcode text, unique (item_id, unit_id));
create table item_price (item_id int not null references items(id) on delete cascade, unit_id int, sls_u_price numeric, date_ date, curr_id int);

-- Bill lines and voucher scratch lines, as far as the screens above read or update them.
create table bill_transactions (bill_id int, item_id int, item_type_id int, qty numeric, qty_t numeric, qty_pr numeric, cost_price numeric default 0,
  sls_u_price numeric default 0, curr_id int, remark text, unit_id int, u_val numeric, base_unit int, tax_id int, t_val numeric default 0,
  tax_type_id int, discount_id int, d_val numeric default 0, e_date date);
create table tr_p_temps (no_ serial primary key, p_id numeric, p_amount numeric, date_ date, p_date date, p_remarks text, p_ref_no numeric,
  cus_id int, t_cus_id int default 0, out numeric, in_ numeric, curr_id int, p_curr_id int, bill_id int, remarks text, tr_type int, cash_id int,
  curr_price numeric default 0, p_curr_price numeric default 0, curr_mod int default 0, param1 text, param2 text, session_id text, user_id int,
  cc_cus_id int, p_cc_cus_id int, pay_id int, cheque_no text, cheque_date date);

-- Notices of a new version, shown to the users.
create table app_notif (id serial primary key, action_type int not null, action_det text, remarks text, url text);
