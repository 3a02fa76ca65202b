<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<nav class="menu">
  <a href="~/Default.aspx" runat="server">الرئيسية</a>
  <details><summary>الحسابات</summary>
    <a href="~/pages/add_account_tree.aspx" runat="server">دليل الحسابات</a>
    <a href="~/pages/account_tree2.aspx" runat="server">شجرة الحسابات</a>
    <a href="~/pages/account_tree2_cc.aspx" runat="server">شجرة مراكز التكلفة</a>
    <a href="~/pages/report_accounts.aspx" runat="server">الحسابات</a>
    <a href="~/pages/report_costs.aspx" runat="server">مراكز التكلفة</a>
    <a href="~/pages/report_customer_details.aspx" runat="server">كشف حساب</a>
    <a href="~/pages/report_customer_details2.aspx" runat="server">حركة الصندوق</a>
    <a href="~/pages/report_cost_details.aspx" runat="server">كشف مركز التكلفة</a>
    <a href="~/pages/add_doc.aspx?t=5" runat="server">سند قبض</a>
    <a href="~/pages/add_doc.aspx?t=6" runat="server">سند صرف</a>
    <a href="~/pages/report_docs.aspx" runat="server">السندات</a>
    <a href="~/pages/add_daily.aspx" runat="server">قيد يومية</a>
    <a href="~/pages/report_daily.aspx" runat="server">القيود اليومية</a>
    <a href="~/pages/add_open_tr.aspx" runat="server">قيد افتتاحي</a>
    <a href="~/pages/report_opening.aspx" runat="server">القيود الافتتاحية</a>
  </details>
  <details><summary>المبيعات والمشتريات</summary>
    <a href="~/pages/add_bill.aspx?t=1" runat="server">فاتورة مبيعات</a>
    <a href="~/pages/report_bills.aspx?t=1" runat="server">المبيعات</a>
    <a href="~/pages/add_bill.aspx?t=2" runat="server">فاتورة مشتريات</a>
    <a href="~/pages/report_bills.aspx?t=2" runat="server">المشتريات</a>
    <a href="~/pages/add_offer.aspx" runat="server">عرض سعر</a>
    <a href="~/pages/report_offer.aspx" runat="server">عروض الأسعار</a>
  </details>
  <details><summary>المخزون</summary>
    <a href="~/pages/items.aspx" runat="server">الأصناف</a>
    <a href="~/pages/unit_item.aspx" runat="server">وحدات الأصناف</a>
    <a href="~/pages/item_price.aspx" runat="server">أسعار الأصناف</a>
    <a href="~/pages/excel_import.aspx" runat="server">استيراد الأصناف</a>
    <a href="~/pages/excel_import_account.aspx" runat="server">استيراد الحسابات</a>
    <a href="~/pages/add_move.aspx" runat="server">تحويل مخزني</a>
    <a href="~/pages/report_move.aspx" runat="server">التحويلات المخزنية</a>
    <a href="~/pages/add_adj.aspx" runat="server">تسوية مخزنية</a>
    <a href="~/pages/report_adj.aspx" runat="server">التسويات المخزنية</a>
    <a href="~/pages/add_inv.aspx" runat="server">جرد</a>
    <a href="~/pages/add_inv_check.aspx" runat="server">مطابقة الجرد</a>
    <a href="~/pages/report_inv.aspx" runat="server">الجرد</a>
    <a href="~/pages/report_items_balance.aspx" runat="server">أرصدة الأصناف</a>
  </details>
  <details><summary>التقارير</summary>
    <a href="~/pages/report_trail_balance.aspx" runat="server">ميزان المراجعة</a>
    <a href="~/pages/report_total_accounts.aspx" runat="server">قائمة الدخل</a>
    <a href="~/pages/report_balance_sheet.aspx" runat="server">الميزانية العمومية</a>
    <a href="~/pages/reports_others.aspx" runat="server">تقارير أخرى</a>
    <a href="~/pages/report_other_template.aspx" runat="server">قالب التقارير</a>
  </details>
  <details><summary>الإعدادات</summary>
    <a href="~/pages/others.aspx" runat="server">الإعدادات العامة</a>
    <a href="~/pages/currency.aspx" runat="server">العملات</a>
    <a href="~/pages/users.aspx" runat="server">المستخدمون والصلاحيات</a>
    <a href="~/pages/backup_db.aspx" runat="server">النسخ الاحتياطي</a>
    <a href="~/pages/logs.aspx" runat="server">السجل</a>
    <a href="~/pages/under.aspx" runat="server">قيد الإنشاء</a>
    <a href="~/pages/contact_us.aspx" runat="server">التواصل والتفعيل</a>
    <a href="~/Account/Login.aspx" runat="server">تسجيل الدخول</a>
  </details>
</nav>
