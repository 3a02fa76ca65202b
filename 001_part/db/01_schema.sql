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
