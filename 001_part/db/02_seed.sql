-- One company and branch, the admin (password admin) whose role 0 has every right on every page, the settings rows.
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
insert into users (name, password, comp_id, br_id, role_id, all_br) values ('admin', 'admin', 1, 0, 0, 1);
insert into sys_conf (id, value_) select g, '0' from generate_series(1, 25) g;
update sys_conf set value_ = '-3' where id = 1;
update sys_conf set value_ = '' where id in (8, 12);
update sys_conf set value_ = 'receipt' where id = 9;
update sys_conf set value_ = '1' where id = 17;
update sys_conf set value_ = '-20' where id = 24;
