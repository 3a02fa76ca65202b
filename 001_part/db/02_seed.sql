-- One company and branch, the admin (user 0, password admin) whose role 0 has every right on every page, the settings rows.
insert into companies (id, name, address, gsm, tax_no) values (1, 'الشركة', 'العنوان', '0000000000', '300000000000003');
insert into branches (id, comp_id, name) values (0, 1, 'الفرع الرئيسي');
insert into roles (id, name) values (0, 'مدير النظام');
insert into pages (id, name) values
 (1, 'الحسابات'), (2, 'السندات'), (3, 'القيود اليومية'), (4, 'القيود الافتتاحية'), (5, 'الإعدادات العامة'), (6, 'التحويل المخزني'),
 (7, 'التسويات المخزنية'), (8, 'الجرد'), (9, 'الأصناف'), (10, 'أسعار الأصناف'), (11, 'الوحدات'), (12, 'وحدات الأصناف'),
 (13, 'عروض الأسعار'), (14, 'العملات'), (15, 'المبيعات'), (16, 'المشتريات'), (17, 'حركة الصندوق'), (18, 'التقارير'),
 (19, 'ميزان المراجعة'), (20, 'قائمة الدخل'), (21, 'الميزانية العمومية'), (22, 'المستخدمون'), (23, 'الإعدادات والنسخ الاحتياطي'),
 (24, 'الشركات والفروع'), (25, 'تقارير أخرى'), (26, 'الصلاحيات'), (27, 'مراكز التكلفة');
insert into page_privilege (page_id, priv_id) select p.id, g from pages p, generate_series(1, 4) g order by p.id, g;
insert into role_privilege (role_id, page_priv_id) select 0, id from page_privilege;
insert into users (id, name, password, comp_id, br_id, role_id, all_br) values (0, 'admin', 'admin', 1, 0, 0, 1);
insert into sys_conf (id, value_) select g, '0' from generate_series(1, 25) g;
update sys_conf set value_ = '-3' where id = 1;
update sys_conf set value_ = '' where id in (8, 12);
update sys_conf set value_ = 'receipt' where id = 9;
update sys_conf set value_ = '1' where id = 17;
update sys_conf set value_ = '-20' where id = 24;

-- The chart of accounts the code relies on (123 customers, 221 suppliers, 1 assets, 2 liabilities) and the fixed accounts.
insert into account_tree (id, name, parent_id, admin) values
 (1, 'الأصول', 0, 1), (11, 'الأصول الثابتة', 1, 1), (12, 'الأصول المتداولة', 1, 1), (121, 'النقدية', 12, 1), (122, 'البنوك', 12, 1), (123, 'العملاء', 12, 1),
 (2, 'الخصوم وحقوق الملكية', 0, 1), (21, 'حقوق الملكية', 2, 1), (211, 'رأس المال', 21, 1), (22, 'الخصوم المتداولة', 2, 1), (221, 'الموردون', 22, 1),
 (3, 'المصروفات', 0, 1), (31, 'المصروفات العمومية', 3, 1), (4, 'الإيرادات', 0, 1), (41, 'المبيعات', 4, 1);
insert into customers (id, comp_id, name, acc_p_id, acc_no) values (-3, 1, 'الصندوق', 121, 1211), (-20, 1, 'البنك', 122, 1221), (-14, 1, 'الأرباح المرحلة', 211, 2111);
insert into currency (id, name, code_name) values (0, 'ريال', 'SAR');
insert into tran_type (id, name) values (-3, 'سند'), (-2, 'قيد يومية'), (-1, 'قيد افتتاحي'), (0, 'رصيد أول المدة'), (1, 'مبيعات'), (2, 'مشتريات'),
 (3, 'تحويل مخزني'), (4, 'تسوية مخزنية'), (5, 'سند قبض'), (6, 'سند صرف'), (7, 'جرد'), (8, 'عرض سعر');
insert into bill_type (id, name) values (0, 'مخزني'), (1, 'نقدي'), (2, 'آجل');
