<%@ Control Language="C#" Inherits="userControls_items" %>
<dx:ASPxHiddenField ID="hf" runat="server" ClientInstanceName="hf" />
<p>الشركة
  <dx:ASPxComboBox ID="ASPxComboBox1" runat="server" DataSourceID="SqlDataSource_comps" TextField="name" ValueField="id" ValueType="System.Int32">
    <ClientSideEvents ValueChanged="function(s,e){ grid.Refresh(); }" />
  </dx:ASPxComboBox>
  <dx:ASPxButton ID="ASPxButton1" runat="server" Text="نوع صنف جديد" OnClick="ASPxButton1_Click" />
</p>
<p id="items_msg" style="color:red"></p>
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel1" runat="server" ClientInstanceName="cp" OnCallback="ASPxCallbackPanel1_Callback">
  <PanelCollection>
    <dx:PanelContent>
      <dx:ASPxPopupControl ID="popup_add" runat="server" ClientInstanceName="popup_add" HeaderText="نوع صنف جديد" Modal="True">
        <ContentCollection>
          <dx:PopupControlContentControl runat="server">
            الاسم <dx:ASPxTextBox ID="item_type_add" runat="server" />
            <dx:ASPxButton ID="btn_type_add" runat="server" Text="حفظ" AutoPostBack="false">
              <ClientSideEvents Click="function(s,e){ cp.PerformCallback('1'); }" />
            </dx:ASPxButton>
          </dx:PopupControlContentControl>
        </ContentCollection>
      </dx:ASPxPopupControl>
      <dx:ASPxPopupControl ID="ASPxPopupControl2" runat="server" ClientInstanceName="popup_unit" HeaderText="وحدة جديدة" Modal="True">
        <ContentCollection>
          <dx:PopupControlContentControl runat="server">
            الاسم <dx:ASPxTextBox ID="unit_add" runat="server" />
            <dx:ASPxButton ID="btn_unit_add" runat="server" Text="حفظ" AutoPostBack="false">
              <ClientSideEvents Click="function(s,e){ cp.PerformCallback('2'); }" />
            </dx:ASPxButton>
          </dx:PopupControlContentControl>
        </ContentCollection>
      </dx:ASPxPopupControl>
    </dx:PanelContent>
  </PanelCollection>
</dx:ASPxCallbackPanel>
<dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid" DataSourceID="SqlDataSource1" KeyFieldName="id;unit_item_id_no"
    AutoGenerateColumns="False" OnCellEditorInitialize="ASPxGridView1_CellEditorInitialize" OnInitNewRow="ASPxGridView1_InitNewRow"
    OnRowValidating="ASPxGridView1_RowValidating" OnRowInserting="ASPxGridView1_RowInserting" OnRowUpdating="ASPxGridView1_RowUpdating"
    OnRowDeleting="ASPxGridView1_RowDeleting" OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText"
    OnToolbarItemClick="Grid_ToolbarItemClick">
  <ClientSideEvents
    FocusedRowChanged="function(s,e){ var k = s.GetRowKey(s.GetFocusedRowIndex()); if (k == null) return; k = k.split(';')[0]; hf.Set('cbVal', k); callbackPanel.PerformCallback(k); }"
    ToolbarItemClick="function(s,e){ if (e.item.name == 'New2') { e.processOnServer = false; popup_unit.Show(); } }"
    EndCallback="function(s,e){ if (s.cpError === true) document.getElementById('items_msg').textContent = 'لا يمكن حذف الصنف: له حركات في الفواتير'; }" />
  <SettingsBehavior AllowFocusedRow="True" ConfirmDelete="True" />
  <SettingsDataSecurity AllowInsert="True" AllowEdit="True" AllowDelete="True" />
  <Toolbars>
    <dx:GridViewToolbar Name="toolbar">
      <Items>
        <dx:GridViewToolbarItem Name="New" Text="جديد" Command="New" />
        <dx:GridViewToolbarItem Name="New2" Text="وحدة جديدة" />
        <dx:GridViewToolbarItem Name="Edit" Text="تعديل" Command="Edit" />
        <dx:GridViewToolbarItem Name="Delete" Text="حذف" Command="Delete" />
        <dx:GridViewToolbarItem Name="Import" Text="استيراد" />
        <dx:GridViewToolbarItem Name="barcode_a4" Text="باركود A4" />
        <dx:GridViewToolbarItem Name="barcode_thr" Text="باركود حراري" />
        <dx:GridViewToolbarItem Name="ExportToPDF" Text="PDF" />
        <dx:GridViewToolbarItem Name="ExportToXLS" Text="XLS" />
        <dx:GridViewToolbarItem Name="ExportToXLSX" Text="XLSX" />
      </Items>
    </dx:GridViewToolbar>
  </Toolbars>
  <Columns>
    <dx:GridViewDataTextColumn FieldName="name" Caption="الصنف" />
    <dx:GridViewDataComboBoxColumn FieldName="item_type_id" Caption="النوع">
      <PropertiesComboBox DataSourceID="SqlDataSource_item_type" TextField="name" ValueField="id" ValueType="System.Int32" />
    </dx:GridViewDataComboBoxColumn>
    <dx:GridViewDataComboBoxColumn FieldName="unit_id" Caption="الوحدة">
      <PropertiesComboBox DataSourceID="SqlDataSource_units" TextField="name" ValueField="id" ValueType="System.Int32" />
    </dx:GridViewDataComboBoxColumn>
    <dx:GridViewDataTextColumn FieldName="barcode" Caption="الباركود" />
    <dx:GridViewDataSpinEditColumn FieldName="o_qty" Caption="الكمية الافتتاحية" />
    <dx:GridViewDataSpinEditColumn FieldName="o_cost" Caption="التكلفة الافتتاحية" />
    <dx:GridViewDataDateColumn FieldName="o_date" Caption="تاريخ الافتتاح" />
    <dx:GridViewDataDateColumn FieldName="e_date" Caption="تاريخ الانتهاء" />
    <dx:GridViewDataComboBoxColumn FieldName="unit_item_id" Caption="الوحدة الثانية">
      <PropertiesComboBox DataSourceID="SqlDataSource_units" TextField="name" ValueField="id" ValueType="System.Int32" />
    </dx:GridViewDataComboBoxColumn>
    <dx:GridViewDataSpinEditColumn FieldName="unit_item_val" Caption="معامل الوحدة الثانية" />
    <dx:GridViewDataCheckColumn FieldName="is_active" Caption="فعال">
      <PropertiesCheckEdit ValueType="System.Int32" ValueChecked="1" ValueUnchecked="0" />
    </dx:GridViewDataCheckColumn>
    <dx:GridViewDataTextColumn FieldName="remarks" Caption="ملاحظات" />
  </Columns>
</dx:ASPxGridView>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" FileName="items" />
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
            <PropertiesComboBox DataSourceID="SqlDataSource_units" TextField="name" ValueField="id" ValueType="System.Int32" />
          </dx:GridViewDataComboBoxColumn>
          <dx:GridViewDataSpinEditColumn FieldName="u_val" Caption="المعامل" />
          <dx:GridViewDataTextColumn FieldName="barcode" Caption="الباركود" />
        </Columns>
      </dx:ASPxGridView>
    </dx:PanelContent>
  </PanelCollection>
</dx:ASPxCallbackPanel>
<asp:SqlDataSource ID="SqlDataSource_comps" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select id, name from companies order by id" />
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select a.id, a.name, a.item_type_id, a.is_active, a.o_qty, a.o_cost, a.o_date, a.e_date, a.remarks, a.unit_id, a.barcode,
    b.id unit_item_id_no, b.unit_id unit_item_id, b.u_val unit_item_val
    from items a left join lateral (select u.id, u.unit_id, u.u_val from unit_item u where u.item_id = a.id and u.unit_id is distinct from a.unit_id
      order by u.id limit 1) b on true
    where a.comp_id = ? order by a.id">
  <SelectParameters>
    <asp:ControlParameter Name="comp_id" ControlID="ASPxComboBox1" PropertyName="Value" Type="Int32" DefaultValue="0" />
  </SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_item_type" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select id, name from item_type where comp_id = ? or id = 0 order by id">
  <SelectParameters>
    <asp:ControlParameter Name="comp_id" ControlID="ASPxComboBox1" PropertyName="Value" Type="Int32" DefaultValue="0" />
  </SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_units" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select id, name from units order by id" />
<asp:SqlDataSource ID="SqlDataSource_unit_item" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select a.id, a.item_id, i.name item_name, a.unit_id, u.name unit_name, a.u_val, a.barcode
    from unit_item a join items i on i.id = a.item_id join units u on u.id = a.unit_id where a.item_id = ? order by a.id">
  <SelectParameters>
    <asp:Parameter Name="item_id" Type="Int32" DefaultValue="0" />
  </SelectParameters>
</asp:SqlDataSource>
