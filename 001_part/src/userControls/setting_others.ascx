<%@ Control Language="C#" Inherits="userControls_setting_others" %>
<table>
  <tr><td>طريقة الطباعة</td><td>
    <dx:ASPxRadioButtonList ID="printer_type" runat="server" RepeatDirection="Horizontal">
      <Items>
        <dx:ListEditItem Value="0" Text="معاينة" />
        <dx:ListEditItem Value="1" Text="طباعة مباشرة" />
        <dx:ListEditItem Value="2" Text="طابعة حرارية" />
      </Items>
    </dx:ASPxRadioButtonList></td></tr>
  <tr><td>طريقة حساب التكلفة</td><td>
    <dx:ASPxRadioButtonList ID="avg_type" runat="server" RepeatDirection="Horizontal">
      <Items>
        <dx:ListEditItem Value="0" Text="متوسط التكلفة" />
        <dx:ListEditItem Value="1" Text="آخر سعر شراء" />
      </Items>
    </dx:ASPxRadioButtonList></td></tr>
  <tr><td>الصندوق الافتراضي</td><td>
    <dx:ASPxRadioButtonList ID="cash_type_rl" runat="server" DataSourceID="SqlDataSource_cash" ValueField="id" TextField="name" RepeatDirection="Horizontal" /></td></tr>
  <tr><td>البنك الافتراضي</td><td>
    <dx:ASPxRadioButtonList ID="bank_type_rl" runat="server" DataSourceID="SqlDataSource_bank" ValueField="id" TextField="name" RepeatDirection="Horizontal" /></td></tr>
  <tr><td>الطابعة الحرارية</td><td><dx:ASPxComboBox ID="thermal_printer_name" runat="server" /></td></tr>
  <tr><td>تذييل الإيصال الحراري</td><td><dx:ASPxTextBox ID="thermal_remarks" runat="server" Width="400px" /></td></tr>
  <tr><td>تذييل كشف الحساب</td><td><dx:ASPxTextBox ID="account_remarks" runat="server" Width="400px" /></td></tr>
  <tr><td colspan="2">
    <dx:ASPxCheckBox ID="qty_nevgative" runat="server" Text="السماح بالبيع بكمية سالبة" /><br />
    <dx:ASPxCheckBox ID="cost_price" runat="server" Text="السماح بالبيع بأقل من التكلفة" /><br />
    <dx:ASPxCheckBox ID="doc_negative" runat="server" Text="السماح بالصرف بأكثر من رصيد الصندوق" /><br />
    <dx:ASPxCheckBox ID="item_price_edit" runat="server" Text="تعديل سعر الصنف وحفظ آخر سعر بيع" /><br />
    <dx:ASPxCheckBox ID="paid_amount" runat="server" Text="إظهار المبلغ المدفوع" /><br />
    <dx:ASPxCheckBox ID="bill_type" runat="server" Text="الفاتورة نقدية افتراضيا" /><br />
    <dx:ASPxCheckBox ID="qr_bill" runat="server" Text="الفاتورة الضريبية (رمز QR)" /><br />
    <dx:ASPxCheckBox ID="print_bill" runat="server" Text="الطباعة بعد الحفظ" /><br />
    <dx:ASPxCheckBox ID="cost_center" runat="server" Text="مراكز التكلفة" /><br />
    <dx:ASPxCheckBox ID="end_date" runat="server" Text="تواريخ انتهاء الصلاحية" />
  </td></tr>
</table>
<dx:ASPxButton ID="ASPxFormLayout1_E2" runat="server" Text="حفظ" OnClick="ASPxFormLayout1_E2_Click" />
<asp:SqlDataSource ID="SqlDataSource_cash" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select id, name from customers where acc_p_id = 121 and comp_id = ? order by id">
  <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_bank" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select id, name from customers where acc_p_id = 122 and comp_id = ? order by id">
  <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /></SelectParameters>
</asp:SqlDataSource>
