<%@ Control Language="C#" Inherits="userControls_adj_list" %>
<h2>التسويات المخزنية</h2>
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
        <dx:GridViewToolbarItem Name="ExportToPDF" Text="PDF" />
        <dx:GridViewToolbarItem Name="ExportToXLS" Text="XLS" />
        <dx:GridViewToolbarItem Name="ExportToXLSX" Text="XLSX" />
      </Items>
    </dx:GridViewToolbar>
  </Toolbars>
  <Columns>
    <dx:GridViewDataTextColumn FieldName="bill_no2" Caption="الرقم" />
    <dx:GridViewDataDateColumn FieldName="date_" Caption="التاريخ" />
    <dx:GridViewDataTextColumn FieldName="adj_name" Caption="النوع" />
    <dx:GridViewDataTextColumn FieldName="br_name" Caption="الفرع" />
    <dx:GridViewDataTextColumn FieldName="amount" Caption="المبلغ" />
    <dx:GridViewDataTextColumn FieldName="remarks" Caption="ملاحظات" />
  </Columns>
</dx:ASPxGridView>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" FileName="adj" />
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select b.id, b.bill_no2, b.date_, case b.adj_id when 1 then 'تسوية بالنقص' when 2 then 'تسوية بالزيادة' when 3 then 'إخراج' when 4 then 'إدخال' else '' end adj_name,
    r.name br_name, b.amount, b.remarks from bills b left join branches r on r.id = b.br_id
    where b.tr_type = 4 and b.comp_id = ? order by b.date_ desc, b.id desc">
  <SelectParameters>
    <asp:SessionParameter Name="comp_id" SessionField="comp_id" Type="Int32" DefaultValue="0" />
  </SelectParameters>
</asp:SqlDataSource>
