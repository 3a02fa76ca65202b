<%@ Control Language="C#" Inherits="userControls_bills_list" %>
<dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid" DataSourceID="SqlDataSource1" KeyFieldName="id"
    AutoGenerateColumns="False" OnToolbarItemClick="Grid_ToolbarItemClick" OnCustomCallback="ASPxGridView1_CustomCallback"
    OnRowDeleting="ASPxGridView1_RowDeleting" OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText">
  <ClientSideEvents RowDblClick="function(s,e){ s.PerformCallback('1'); }" />
  <SettingsBehavior AllowFocusedRow="True" ConfirmDelete="True" AllowSort="True" />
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
    <dx:GridViewDataTextColumn FieldName="bill_no2" Caption="رقم الفاتورة" />
    <dx:GridViewDataDateColumn FieldName="date_" Caption="التاريخ" />
    <dx:GridViewDataTextColumn FieldName="cus_name" Caption="الحساب" />
    <dx:GridViewDataTextColumn FieldName="bill_type_name" Caption="النوع" />
    <dx:GridViewDataTextColumn FieldName="t_amount" Caption="المبلغ" />
    <dx:GridViewDataTextColumn FieldName="d_amount" Caption="الخصم" />
    <dx:GridViewDataTextColumn FieldName="remarks" Caption="ملاحظات" />
    <dx:GridViewDataTextColumn FieldName="xml_" Caption="XML" Visible="False">
      <DataItemTemplate><dx:ASPxHyperLink ID="hl_xml" runat="server" OnInit="hyperLink_Init" /></DataItemTemplate>
    </dx:GridViewDataTextColumn>
  </Columns>
</dx:ASPxGridView>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" FileName="bills" />
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select b.id, b.bill_no2, b.date_, coalesce(c.name, b.param2, '') cus_name, t.name bill_type_name, b.amount t_amount, b.d_amount,
    b.remarks, b.xml_file, b.xml_file xml_
    from bills b left join customers c on c.id = b.cus_id and c.comp_id = b.comp_id left join bill_type t on t.id = b.bill_type
    where b.comp_id = ? and b.tr_type = ? order by b.id desc">
  <SelectParameters>
    <asp:SessionParameter Name="comp_id" SessionField="comp_id" Type="Int32" DefaultValue="0" />
    <asp:QueryStringParameter Name="tr_type" QueryStringField="t" Type="Int32" DefaultValue="1" />
  </SelectParameters>
</asp:SqlDataSource>
