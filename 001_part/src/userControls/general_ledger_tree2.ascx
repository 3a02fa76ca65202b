<%@ Control Language="C#" Inherits="userControls_account_tree2" %>
<script>
  // Enter in an editor moves on to the next field, as Tab does.
  window.editor_KeyDown = window.editor_KeyDown || function (s, e) {
    var ev = e.htmlEvent || window.event, f = ev.target.form, i = Array.prototype.indexOf.call(f.elements, ev.target);
    if (ev.keyCode !== 13) return;
    ev.preventDefault();
    while (++i < f.elements.length) if (f.elements[i].type !== 'hidden' && f.elements[i].offsetParent) return f.elements[i].focus();
  };
</script>
<p>الشركة
  <dx:ASPxComboBox ID="ASPxComboBox1" runat="server" DataSourceID="SqlDataSource_comps" TextField="name" ValueField="id" ValueType="System.Int32">
    <ClientSideEvents ValueChanged="function(s,e){ cp_tree.PerformCallback('1'); }" />
  </dx:ASPxComboBox>
  بحث
  <dx:ASPxComboBox ID="ASPxComboBox2" runat="server" TextField="acc_name" ValueField="acc_parent" IncrementalFilteringMode="Contains"
      OnItemsRequestedByFilterCondition="ASPxComboBox_OnItemsRequestedByFilterCondition_SQL" OnItemRequestedByValue="ASPxComboBox_OnItemRequestedByValue_SQL">
    <ClientSideEvents ValueChanged="function(s,e){ grid_tree.PerformCallback(s.GetValue()); }" />
  </dx:ASPxComboBox>
</p>
<table class="tree-layout"><tr>
<td style="vertical-align:top">
  <dx:ASPxCallbackPanel ID="ASPxCallbackPanel1" runat="server" ClientInstanceName="cp_tree" OnCallback="ASPxCallbackPanel1_Callback">
    <PanelCollection>
      <dx:PanelContent>
        <dx:ASPxTreeView ID="treeView" runat="server" ClientInstanceName="treeView" OnVirtualModeCreateChildren="treeView_VirtualModeCreateChildren"
            OnExpandedChanging="treeView_ExpandedChanging">
          <ClientSideEvents NodeClick="function(s,e){ e.processOnServer = false; grid_tree.PerformCallback(e.node.GetText()); }" />
        </dx:ASPxTreeView>
      </dx:PanelContent>
    </PanelCollection>
  </dx:ASPxCallbackPanel>
</td>
<td style="vertical-align:top">
  <dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid_tree" DataSourceID="SqlDataSource1" KeyFieldName="acc_id"
      AutoGenerateColumns="False" OnRowInserting="ASPxGridView1_RowInserting" OnRowUpdating="ASPxGridView1_RowUpdating"
      OnDetailRowGetButtonVisibility="ASPxGridView1_DetailRowGetButtonVisibility" OnDataBinding="ASPxGridView1_DataBinding"
      OnCellEditorInitialize="ASPxGridView1_CellEditorInitialize" OnCustomCallback="ASPxGridView1_CustomCallback"
      OnInitNewRow="ASPxGridView1_InitNewRow" OnCommandButtonInitialize="ASPxGridView1_CommandButtonInitialize">
    <ClientSideEvents EndCallback="function(s,e){ if (s.cpParentValue != null) cp_tree.PerformCallback('1'); }" />
    <SettingsPager PageSize="50" />
    <Columns>
      <dx:GridViewCommandColumn ShowNewButtonInHeader="True" ShowEditButton="True" />
      <dx:GridViewDataTextColumn FieldName="acc_no" Caption="رقم الحساب" ReadOnly="True" EditFormSettings-Visible="False" />
      <dx:GridViewDataTextColumn FieldName="acc_name" Caption="اسم الحساب" />
      <dx:GridViewDataComboBoxColumn FieldName="acc_type" Caption="النوع">
        <PropertiesComboBox ValueType="System.Int32">
          <Items><dx:ListEditItem Text="رئيسي" Value="0" /><dx:ListEditItem Text="فرعي" Value="1" /></Items>
        </PropertiesComboBox>
      </dx:GridViewDataComboBoxColumn>
      <dx:GridViewDataComboBoxColumn FieldName="parent_id" Caption="الحساب الرئيسي">
        <PropertiesComboBox DataSourceID="SqlDataSource_account_parent" TextField="name" ValueField="id" ValueType="System.Int32" />
      </dx:GridViewDataComboBoxColumn>
      <dx:GridViewDataTextColumn FieldName="phone" Caption="الجوال" />
      <dx:GridViewDataTextColumn FieldName="address" Caption="العنوان" />
      <dx:GridViewDataTextColumn FieldName="email" Caption="البريد الإلكتروني" />
      <dx:GridViewDataTextColumn FieldName="vat_no" Caption="الرقم الضريبي" />
    </Columns>
  </dx:ASPxGridView>
</td>
</tr></table>
<asp:SqlDataSource ID="SqlDataSource_comps" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select id, name from companies order by id" />
<asp:SqlDataSource ID="SqlDataSource_account_parent" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select 0 id, '-' as name union all select id, id || ' - ' || name from account_tree order by 1" />
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select * from (select a.id_no acc_id, a.acc_no, a.name acc_name, a.acc_p_id parent_id, 1 acc_type, a.gsm phone, a.address, a.email, a.vat_no
    from customers a where a.acc_p_id=? and a.comp_id=?
    union all select a.id, a.id, a.name, a.parent_id, 0, '', '', '', '' from account_tree a where a.parent_id=?) a order by acc_no::text">
  <SelectParameters>
    <asp:Parameter Name="acc_p_id" DefaultValue="0" Type="Int32" />
    <asp:ControlParameter Name="comp_id" ControlID="ASPxComboBox1" PropertyName="Value" Type="Int32" />
    <asp:Parameter Name="parent_id" DefaultValue="0" Type="Int32" />
  </SelectParameters>
</asp:SqlDataSource>
