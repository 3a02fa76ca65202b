<%@ Control Language="C#" Inherits="userControls_offer_list" %>
<dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid" DataSourceID="SqlDataSource1" KeyFieldName="id" AutoGenerateColumns="False"
    OnToolbarItemClick="Grid_ToolbarItemClick" OnCustomCallback="ASPxGridView1_CustomCallback" OnRowDeleting="ASPxGridView1_RowDeleting"
    OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText">
  <ClientSideEvents RowDblClick="function(s,e){ s.PerformCallback('1'); }" />
  <SettingsBehavior AllowFocusedRow="True" ConfirmDelete="True" />
  <SettingsDataSecurity AllowInsert="False" AllowEdit="False" AllowDelete="True" />
  <Toolbars>
    <dx:GridViewToolbar Name="toolbar">
      <Items>
        <dx:GridViewToolbarItem Name="New" Text="جديد" />
        <dx:GridViewToolbarItem Name="Edit" Text="تعديل" />
        <dx:GridViewToolbarItem Name="Delete" Text="حذف" Command="Delete" />
        <dx:GridViewToolbarItem Name="Print" Text="طباعة" />
        <dx:GridViewToolbarItem Name="ExportToPDF" Text="PDF" />
        <dx:GridViewToolbarItem Name="ExportToXLS" Text="XLS" />
        <dx:GridViewToolbarItem Name="ExportToXLSX" Text="XLSX" />
      </Items>
    </dx:GridViewToolbar>
  </Toolbars>
  <Columns>
    <dx:GridViewDataTextColumn FieldName="bill_no2" Caption="رقم العرض" />
    <dx:GridViewDataDateColumn FieldName="date_" Caption="التاريخ" />
    <dx:GridViewDataTextColumn FieldName="cus_name" Caption="العميل" />
    <dx:GridViewDataTextColumn FieldName="amount" Caption="المبلغ" />
    <dx:GridViewDataTextColumn FieldName="remarks" Caption="ملاحظات" />
  </Columns>
</dx:ASPxGridView>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" FileName="offers" />
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select b.id, b.bill_no2, b.date_, coalesce(c.name, b.param2) cus_name, b.amount, b.remarks from bills2 b
    left join customers c on c.id = b.cus_id and c.comp_id = b.comp_id where b.tr_type = 8 and b.comp_id = ? order by b.id desc">
  <SelectParameters>
    <asp:SessionParameter Name="comp_id" SessionField="comp_id" Type="Int32" DefaultValue="0" />
  </SelectParameters>
</asp:SqlDataSource>
