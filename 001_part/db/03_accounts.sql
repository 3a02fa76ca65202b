-- Next account numbers: a new sub-account (customers) or cost centre (cc_customers) of a company under a parent,
-- numbered after the last one there, or the parent's number followed by 1 (121 -> 1211, 1212, ...).
create function get_acc_no(p_parent int, p_comp int) returns bigint language sql stable as $$
  select coalesce(max(acc_no), p_parent::bigint * 10) + 1 from customers where acc_p_id = p_parent and comp_id = p_comp
$$;
create function get_acc_no_cc(p_parent int, p_comp int) returns bigint language sql stable as $$
  select coalesce(max(acc_no), p_parent::bigint * 10) + 1 from cc_customers where acc_p_id = p_parent and comp_id = p_comp
$$;

-- The chart-of-accounts grids list main accounts (keyed by account_tree.id) and sub-accounts (keyed by id_no) together:
-- the row numbers of sub-accounts and cost centres start past the account numbers, so no key is both.
alter sequence customers_id_no_seq restart with 1000001;
update customers set id_no = nextval('customers_id_no_seq');
alter sequence cc_customers_id_no_seq restart with 1000001;
