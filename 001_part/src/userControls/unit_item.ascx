<%@ Control Language="C#" Inherits="userControls_unit_item" %>
<h3>وحدات الأصناف</h3>
<p>الشركة
  <dx:ASPxComboBox ID="ASPxComboBox1" runat="server" DataSourceID="SqlDataSource_comps" TextField="name" ValueField="id" ValueType="System.Int32">
    <ClientSideEvents ValueChanged="function(s,e){ grid_unit_item.Refresh(); }" />
  </dx:ASPxComboBox>
</p>
<dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid_unit_item" DataSourceID="SqlDataSource1" KeyFieldName="id"
    AutoGenerateColumns="False" OnCellEditorInitialize="ASPxGridView1_CellEditorInitialize" OnToolbarItemClick="ASPxGridView1_ToolbarItemClick">
  <SettingsBehavior AllowFocusedRow="True" ConfirmDelete="True" />
  <SettingsDataSecurity AllowInsert="True" AllowEdit="True" AllowDelete="True" />
  <Toolbars>
    <dx:GridViewToolbar Name="toolbar">
      <Items>
        <dx:GridViewToolbarItem Name="New" Text="جديد" Command="New" />
        <dx:GridViewToolbarItem Name="Edit" Text="تعديل" Command="Edit" />
        <dx:GridViewToolbarItem Name="Delete" Text="حذف" Command="Delete" />
        <dx:GridViewToolbarItem Name="Import" Text="استيراد" />
        <dx:GridViewToolbarItem Name="ExportToPDF" Text="PDF" />
        <dx:GridViewToolbarItem Name="ExportToXLS" Text="XLS" />
        <dx:GridViewToolbarItem Name="ExportToXLSX" Text="XLSX" />
      </Items>
    </dx:GridViewToolbar>
  </Toolbars>
  <Columns>
    <dx:GridViewDataComboBoxColumn FieldName="item_id" Caption="الصنف">
      <PropertiesComboBox DataSourceID="SqlDataSource_items" TextField="name" ValueField="id" ValueType="System.Int32" />
    </dx:GridViewDataComboBoxColumn>
    <dx:GridViewDataComboBoxColumn FieldName="unit_id" Caption="الوحدة">
      <PropertiesComboBox DataSourceID="SqlDataSource_units" TextField="name" ValueField="id" ValueType="System.Int32" />
    </dx:GridViewDataComboBoxColumn>
    <dx:GridViewDataSpinEditColumn FieldName="u_val" Caption="المعامل" />
    <dx:GridViewDataTextColumn FieldName="barcode" Caption="الباركود" />
  </Columns>
</dx:ASPxGridView>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" FileName="unit_item" />
<asp:SqlDataSource ID="SqlDataSource_comps" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select id, name from companies order by id" />
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select a.id, a.item_id, a.unit_id, a.u_val, a.barcode from unit_item a join items i on i.id = a.item_id where i.comp_id = ? order by i.name, a.u_val"
  InsertCommand="insert into unit_item (item_id, unit_id, u_val, barcode) values (?, ?, abs(?), ?)"
  UpdateCommand="update unit_item set item_id = ?, unit_id = ?, u_val = abs(?), barcode = ? where id = ?"
  DeleteCommand="delete from unit_item where id = ?">
  <SelectParameters>
    <asp:ControlParameter Name="comp_id" ControlID="ASPxComboBox1" PropertyName="Value" Type="Int32" DefaultValue="0" />
  </SelectParameters>
  <InsertParameters>
    <asp:Parameter Name="item_id" Type="Int32" />
    <asp:Parameter Name="unit_id" Type="Int32" />
    <asp:Parameter Name="u_val" Type="Decimal" />
    <asp:Parameter Name="barcode" Type="String" />
  </InsertParameters>
  <UpdateParameters>
    <asp:Parameter Name="item_id" Type="Int32" />
    <asp:Parameter Name="unit_id" Type="Int32" />
    <asp:Parameter Name="u_val" Type="Decimal" />
    <asp:Parameter Name="barcode" Type="String" />
    <asp:Parameter Name="id" Type="Int32" />
  </UpdateParameters>
  <DeleteParameters>
    <asp:Parameter Name="id" Type="Int32" />
  </DeleteParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_items" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select id, name from items where comp_id = ? order by name">
  <SelectParameters>
    <asp:ControlParameter Name="comp_id" ControlID="ASPxComboBox1" PropertyName="Value" Type="Int32" DefaultValue="0" />
  </SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_units" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select id, name from units order by id" />
