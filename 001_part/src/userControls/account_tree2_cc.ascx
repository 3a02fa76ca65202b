<%@ Control Language="C#" Inherits="userControls_account_tree2_cc" %>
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
    <ClientSideEvents ValueChanged="function(s,e){ cp_cc.PerformCallback('1'); }" />
  </dx:ASPxComboBox>
  بحث
  <dx:ASPxComboBox ID="ASPxComboBox2" runat="server" TextField="acc_name" ValueField="acc_parent" IncrementalFilteringMode="Contains"
      OnItemsRequestedByFilterCondition="ASPxComboBox_OnItemsRequestedByFilterCondition_SQL" OnItemRequestedByValue="ASPxComboBox_OnItemRequestedByValue_SQL">
    <ClientSideEvents ValueChanged="function(s,e){ grid_cc.PerformCallback(s.GetValue()); }" />
  </dx:ASPxComboBox>
</p>
<table class="tree-layout"><tr>
<td style="vertical-align:top">
  <dx:ASPxCallbackPanel ID="ASPxCallbackPanel1" runat="server" ClientInstanceName="cp_cc" OnCallback="ASPxCallbackPanel1_Callback">
    <PanelCollection>
      <dx:PanelContent>
        <dx:ASPxTreeView ID="treeView" runat="server" ClientInstanceName="treeView_cc" OnVirtualModeCreateChildren="treeView_VirtualModeCreateChildren"
            OnExpandedChanging="treeView_ExpandedChanging">
          <ClientSideEvents NodeClick="function(s,e){ e.processOnServer = false; grid_cc.PerformCallback(e.node.GetText()); }" />
        </dx:ASPxTreeView>
      </dx:PanelContent>
    </PanelCollection>
  </dx:ASPxCallbackPanel>
</td>
<td style="vertical-align:top">
  <dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid_cc" DataSourceID="SqlDataSource1" KeyFieldName="acc_id"
      AutoGenerateColumns="False" OnRowInserting="ASPxGridView1_RowInserting" OnRowUpdating="ASPxGridView1_RowUpdating"
      OnDetailRowGetButtonVisibility="ASPxGridView1_DetailRowGetButtonVisibility" OnDataBinding="ASPxGridView1_DataBinding"
      OnCellEditorInitialize="ASPxGridView1_CellEditorInitialize" OnCustomCallback="ASPxGridView1_CustomCallback"
      OnInitNewRow="ASPxGridView1_InitNewRow">
    <ClientSideEvents EndCallback="function(s,e){ if (s.cpParentValue != null) cp_cc.PerformCallback('1'); }" />
    <SettingsPager PageSize="50" />
    <Columns>
      <dx:GridViewCommandColumn ShowNewButtonInHeader="True" ShowEditButton="True" />
      <dx:GridViewDataTextColumn FieldName="acc_no" Caption="الرقم" ReadOnly="True" EditFormSettings-Visible="False" />
      <dx:GridViewDataTextColumn FieldName="acc_name" Caption="الاسم" />
      <dx:GridViewDataComboBoxColumn FieldName="acc_type" Caption="النوع">
        <PropertiesComboBox ValueType="System.Int32">
          <Items><dx:ListEditItem Text="مجموعة" Value="0" /><dx:ListEditItem Text="مركز تكلفة" Value="1" /></Items>
        </PropertiesComboBox>
      </dx:GridViewDataComboBoxColumn>
      <dx:GridViewDataComboBoxColumn FieldName="parent_id" Caption="المجموعة">
        <PropertiesComboBox DataSourceID="SqlDataSource_account_parent" TextField="name" ValueField="id" ValueType="System.Int32" />
      </dx:GridViewDataComboBoxColumn>
    </Columns>
  </dx:ASPxGridView>
</td>
</tr></table>
<asp:SqlDataSource ID="SqlDataSource_comps" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select id, name from companies order by id" />
<asp:SqlDataSource ID="SqlDataSource_account_parent" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select 0 id, '-' as name union all select id, id || ' - ' || name from cc_account_tree where comp_id=? order by 1">
  <SelectParameters><asp:ControlParameter Name="comp_id" ControlID="ASPxComboBox1" PropertyName="Value" Type="Int32" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select * from (select a.id_no acc_id, a.acc_no, a.name acc_name, a.acc_p_id parent_id, 1 acc_type from cc_customers a where a.acc_p_id=? and a.comp_id=?
    union all select a.id, a.id, a.name, a.parent_id, 0 from cc_account_tree a where a.parent_id=? and a.comp_id=?) a order by acc_no::text">
  <SelectParameters>
    <asp:Parameter Name="acc_p_id" DefaultValue="0" Type="Int32" />
    <asp:ControlParameter Name="comp_id" ControlID="ASPxComboBox1" PropertyName="Value" Type="Int32" />
    <asp:Parameter Name="parent_id" DefaultValue="0" Type="Int32" />
    <asp:ControlParameter Name="comp_id2" ControlID="ASPxComboBox1" PropertyName="Value" Type="Int32" />
  </SelectParameters>
</asp:SqlDataSource>
