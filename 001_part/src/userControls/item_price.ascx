<%@ Control Language="C#" Inherits="userControls_item_price" %>
<dx:ASPxHiddenField ID="hf" runat="server" ClientInstanceName="hf" />
<p>الشركة
  <dx:ASPxComboBox ID="ASPxComboBox1" runat="server" DataSourceID="SqlDataSource_comps" TextField="name" ValueField="id" ValueType="System.Int32">
    <ClientSideEvents ValueChanged="function(s,e){ grid.Refresh(); }" />
  </dx:ASPxComboBox>
</p>
<dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid" DataSourceID="SqlDataSource1" KeyFieldName="item_id;unit_id"
    AutoGenerateColumns="False" OnCellEditorInitialize="grid_CellEditorInitialize" OnInitNewRow="ASPxGridView1_InitNewRow"
    OnRowValidating="ASPxGridView1_RowValidating" OnRowInserting="ASPxGridView1_RowInserting" OnRowUpdating="ASPxGridView1_RowUpdating"
    OnToolbarItemClick="Grid_ToolbarItemClick">
  <ClientSideEvents FocusedRowChanged="function(s,e){ var k = s.GetRowKey(s.GetFocusedRowIndex()); if (k == null) return; k = k.split(';')[0]; hf.Set('cbVal', k); callbackPanel.PerformCallback(k); }" />
  <SettingsBehavior AllowFocusedRow="True" />
  <SettingsDataSecurity AllowInsert="True" AllowEdit="True" AllowDelete="False" />
  <Toolbars>
    <dx:GridViewToolbar Name="toolbar">
      <Items>
        <dx:GridViewToolbarItem Name="New" Text="جديد" Command="New" />
        <dx:GridViewToolbarItem Name="Edit" Text="تعديل" Command="Edit" />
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
      <PropertiesComboBox DataSourceID="SqlDataSource_all_units" TextField="name" ValueField="id" ValueType="System.Int32" />
    </dx:GridViewDataComboBoxColumn>
    <dx:GridViewDataSpinEditColumn FieldName="sls_u_price" Caption="سعر البيع للوحدة الأساسية">
      <PropertiesSpinEdit DisplayFormatString="#,##0.####" />
    </dx:GridViewDataSpinEditColumn>
    <dx:GridViewDataComboBoxColumn FieldName="curr_id" Caption="العملة">
      <PropertiesComboBox DataSourceID="SqlDataSource_curr" TextField="name" ValueField="id" ValueType="System.Int32" />
    </dx:GridViewDataComboBoxColumn>
    <dx:GridViewDataDateColumn FieldName="date_" Caption="التاريخ" />
  </Columns>
</dx:ASPxGridView>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" FileName="item_price" />
<script>
  // A new price's item chosen: its units fill the unit list (the list's callback, cmbCity_OnCallback).
  document.addEventListener('change', function (ev) {
    var t = ev.target;
    if (!t.name || !/ASPxGridView1\$item_id$/.test(t.name)) return;
    var u = document.getElementsByName(t.name.replace(/item_id$/, 'unit_id'))[0];
    var c = u && (dxs.get(u.id) || dxs.get(u.id.replace(/_I$/, '')));
    if (c) c.PerformCallback(t.value);
  });
</script>
<h3>وحدات الصنف</h3>
<dx:ASPxCallbackPanel ID="callbackPanel" runat="server" ClientInstanceName="callbackPanel" OnCallback="callbackPanel_Callback">
  <PanelCollection>
    <dx:PanelContent>
      <dx:ASPxGridView ID="ASPxGridView4" runat="server" ClientInstanceName="grid4" DataSourceID="SqlDataSource_unit_item" KeyFieldName="id;item_id"
          AutoGenerateColumns="False" OnInitNewRow="ASPxGridView4_InitNewRow" OnCellEditorInitialize="ASPxGridView4_CellEditorInitialize"
          OnRowInserting="ASPxGridView4_RowInserting" OnRowUpdating="ASPxGridView4_RowUpdating" OnRowDeleting="ASPxGridView4_RowDeleting">
        <ClientSideEvents EndCallback="function(s,e){ if (s.cpUpdate) callbackPanel.PerformCallback('-1'); }" />
        <SettingsEditing Mode="Inline" />
        <SettingsDataSecurity AllowInsert="True" AllowEdit="True" AllowDelete="True" />
        <Columns>
          <dx:GridViewCommandColumn ShowNewButtonInHeader="True" ShowEditButton="True" ShowDeleteButton="True" />
          <dx:GridViewDataTextColumn FieldName="item_name" Caption="الصنف" ReadOnly="True" />
          <dx:GridViewDataComboBoxColumn FieldName="unit_id" Caption="الوحدة">
            <PropertiesComboBox DataSourceID="SqlDataSource_all_units" TextField="name" ValueField="id" ValueType="System.Int32" />
          </dx:GridViewDataComboBoxColumn>
          <dx:GridViewDataSpinEditColumn FieldName="u_val" Caption="المعامل" />
        </Columns>
      </dx:ASPxGridView>
    </dx:PanelContent>
  </PanelCollection>
</dx:ASPxCallbackPanel>
<asp:SqlDataSource ID="SqlDataSource_comps" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select id, name from companies order by id" />
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select p.item_id, p.unit_id, p.sls_u_price, p.curr_id, p.date_, i.item_type_id, i.name, u.name unit
    from item_price p join items i on i.id = p.item_id left join units u on u.id = p.unit_id where i.comp_id = ? order by i.name, p.unit_id">
  <SelectParameters>
    <asp:ControlParameter Name="comp_id" ControlID="ASPxComboBox1" PropertyName="Value" Type="Int32" DefaultValue="0" />
  </SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_items" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select id, name from items where comp_id = ? order by name">
  <SelectParameters>
    <asp:ControlParameter Name="comp_id" ControlID="ASPxComboBox1" PropertyName="Value" Type="Int32" DefaultValue="0" />
  </SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_units" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select u.id, u.name from unit_item a join units u on u.id = a.unit_id where a.item_id = ? order by a.u_val, u.id">
  <SelectParameters>
    <asp:Parameter Name="item_id" Type="Int32" DefaultValue="0" />
  </SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_all_units" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select id, name from units order by id" />
<asp:SqlDataSource ID="SqlDataSource_curr" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select id, name from currency order by id" />
<asp:SqlDataSource ID="SqlDataSource_unit_item" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select a.id, a.item_id, i.name item_name, a.unit_id, u.name unit_name, a.u_val
    from unit_item a join items i on i.id = a.item_id join units u on u.id = a.unit_id where a.item_id = ? order by a.id">
  <SelectParameters>
    <asp:Parameter Name="item_id" Type="Int32" DefaultValue="0" />
  </SelectParameters>
</asp:SqlDataSource>
