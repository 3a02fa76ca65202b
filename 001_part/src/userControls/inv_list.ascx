<%@ Control Language="C#" Inherits="userControls_inv_list" %>
<h2>الجرد</h2>
<dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid" DataSourceID="SqlDataSource1" KeyFieldName="id"
    AutoGenerateColumns="False" OnToolbarItemClick="Grid_ToolbarItemClick" OnCustomCallback="ASPxGridView1_CustomCallback"
    OnRowDeleting="ASPxGridView1_RowDeleting" OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText">
  <ClientSideEvents RowDblClick="function(s,e){ s.PerformCallback('1'); }" />
  <SettingsBehavior AllowFocusedRow="True" ConfirmDelete="True" />
  <SettingsDataSecurity AllowInsert="True" AllowEdit="True" AllowDelete="True" />
  <Toolbars>
    <dx:GridViewToolbar Name="toolbar">
      <Items>
        <dx:GridViewToolbarItem Name="New" Text="جديد" />
        <dx:GridViewToolbarItem Name="Edit" Text="تعديل" />
        <dx:GridViewToolbarItem Name="Delete" Text="حذف" Command="Delete" />
        <dx:GridViewToolbarItem Name="Print" Text="طباعة" />
        <dx:GridViewToolbarItem Name="Post" Text="مطابقة الجرد" />
        <dx:GridViewToolbarItem Name="ExportToPDF" Text="PDF" />
        <dx:GridViewToolbarItem Name="ExportToXLS" Text="XLS" />
        <dx:GridViewToolbarItem Name="ExportToXLSX" Text="XLSX" />
      </Items>
    </dx:GridViewToolbar>
  </Toolbars>
  <Columns>
    <dx:GridViewDataTextColumn FieldName="bill_no2" Caption="الرقم" />
    <dx:GridViewDataDateColumn FieldName="date_" Caption="التاريخ" />
    <dx:GridViewDataTextColumn FieldName="br_name" Caption="الفرع" />
    <dx:GridViewDataTextColumn FieldName="amount" Caption="المبلغ" />
    <dx:GridViewDataTextColumn FieldName="remarks" Caption="ملاحظات" />
  </Columns>
</dx:ASPxGridView>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" FileName="inv" />
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select b.id, b.bill_no2, b.date_, r.name br_name, b.amount, b.remarks from bills2 b left join branches r on r.id = b.br_id
    where b.tr_type = 7 and b.comp_id = ? order by b.date_ desc, b.id desc">
  <SelectParameters>
    <asp:SessionParameter Name="comp_id" SessionField="comp_id" Type="Int32" DefaultValue="0" />
  </SelectParameters>
</asp:SqlDataSource>
