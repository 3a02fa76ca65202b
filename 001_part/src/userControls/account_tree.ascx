<%@ Control Language="C#" Inherits="userControls_account_tree" %>
<script>
  // In the new-row form: choosing the parent or the kind asks the server for the next account number ("parent|kind").
  document.addEventListener('change', function (ev) {
    var f = ev.target.form, m = /^(.*ASPxGridView1\$)(parent_id|acc_type)$/.exec(ev.target.name || '');
    if (m && grid_accounts.IsNewRowEditing()) grid_accounts.PerformCallback(f.elements[m[1] + 'parent_id'].value + '|' + f.elements[m[1] + 'acc_type'].value);
  });
</script>
<p>الشركة
  <dx:ASPxComboBox ID="ASPxComboBox1" runat="server" DataSourceID="SqlDataSource_comps" TextField="name" ValueField="id" ValueType="System.Int32">
    <ClientSideEvents ValueChanged="function(s,e){ grid_accounts.PerformCallback('-1'); }" />
  </dx:ASPxComboBox>
</p>
<dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid_accounts" DataSourceID="SqlDataSource1" KeyFieldName="acc_id"
    AutoGenerateColumns="False" OnRowInserting="ASPxGridView1_RowInserting" OnRowUpdating="ASPxGridView1_RowUpdating"
    OnRowDeleting="ASPxGridView1_RowDeleting" OnDetailRowGetButtonVisibility="ASPxGridView1_DetailRowGetButtonVisibility"
    OnDataBinding="ASPxGridView1_DataBinding" OnCellEditorInitialize="ASPxGridView1_CellEditorInitialize"
    OnCustomCallback="ASPxGridView1_CustomCallback" OnToolbarItemClick="ASPxGridView1_ToolbarItemClick"
    OnFocusedRowChanged="ASPxGridView1_FocusedRowChanged">
  <SettingsBehavior AllowFocusedRow="True" ProcessFocusedRowChangedOnServer="True" />
  <SettingsPager PageSize="50" />
  <SettingsDetail ShowDetailRow="True" />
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
    <dx:GridViewDataTextColumn FieldName="acc_no" Caption="رقم الحساب" />
    <dx:GridViewDataTextColumn FieldName="acc_name" Caption="اسم الحساب" />
    <dx:GridViewDataComboBoxColumn FieldName="acc_type" Caption="النوع">
      <PropertiesComboBox ValueType="System.Int32">
        <Items><dx:ListEditItem Text="رئيسي" Value="0" /><dx:ListEditItem Text="فرعي" Value="1" /></Items>
      </PropertiesComboBox>
    </dx:GridViewDataComboBoxColumn>
    <dx:GridViewDataComboBoxColumn FieldName="parent_id" Caption="الحساب الرئيسي" Visible="False" EditFormSettings-Visible="True">
      <PropertiesComboBox DataSourceID="SqlDataSource_account_parent" TextField="name" ValueField="id" ValueType="System.Int32" />
    </dx:GridViewDataComboBoxColumn>
    <dx:GridViewDataTextColumn FieldName="acc_parent" Caption="الحساب الرئيسي" EditFormSettings-Visible="False" />
    <dx:GridViewDataTextColumn FieldName="phone" Caption="الجوال" />
    <dx:GridViewDataTextColumn FieldName="address" Caption="العنوان" />
    <dx:GridViewDataTextColumn FieldName="email" Caption="البريد الإلكتروني" />
    <dx:GridViewDataTextColumn FieldName="vat_no" Caption="الرقم الضريبي" />
  </Columns>
  <Templates>
    <DetailRow>
      <asp:HiddenField ID="hf_parent" runat="server" Value='<%# Container.KeyValue %>' />
      <dx:ASPxGridView ID="ASPxGridView2" runat="server" DataSourceID="ObjectDataSource_children" KeyFieldName="acc_id" AutoGenerateColumns="False">
        <Columns>
          <dx:GridViewDataTextColumn FieldName="acc_name" Caption="اسم الحساب" />
          <dx:GridViewDataTextColumn FieldName="acc_type" Caption="النوع" />
          <dx:GridViewDataTextColumn FieldName="phone" Caption="الجوال" />
          <dx:GridViewDataTextColumn FieldName="email" Caption="البريد الإلكتروني" />
          <dx:GridViewDataTextColumn FieldName="address" Caption="العنوان" />
        </Columns>
      </dx:ASPxGridView>
      <asp:ObjectDataSource ID="ObjectDataSource_children" runat="server" TypeName="userControls_account_tree" SelectMethod="GetData">
        <SelectParameters>
          <asp:ControlParameter Name="reportsTo" ControlID="hf_parent" PropertyName="Value" Type="Int32" />
          <asp:ControlParameter Name="comp_id" ControlID="ASPxComboBox1" PropertyName="Value" Type="Int32" />
        </SelectParameters>
      </asp:ObjectDataSource>
    </DetailRow>
  </Templates>
</dx:ASPxGridView>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" />
<asp:SqlDataSource ID="SqlDataSource_comps" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select id, name from companies order by id" />
<asp:SqlDataSource ID="SqlDataSource_account_parent" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select 0 id, '-' as name union all select id, id || ' - ' || name from account_tree order by 1" />
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select * from (select a.id acc_id, a.id::bigint acc_no, a.name acc_name, a.parent_id, (select b.name from account_tree b where b.id=a.parent_id) acc_parent,
    0 acc_type, '' phone, '' address, '' email, '' vat_no from account_tree a
    union all select a.id_no, a.acc_no, a.name, a.acc_p_id, (select b.name from account_tree b where b.id=a.acc_p_id), 1, a.gsm, a.address, a.email, a.vat_no
    from customers a where a.comp_id=?) a order by acc_no::text">
  <SelectParameters><asp:ControlParameter Name="comp_id" ControlID="ASPxComboBox1" PropertyName="Value" Type="Int32" /></SelectParameters>
</asp:SqlDataSource>
