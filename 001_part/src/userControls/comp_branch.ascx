<%@ Control Language="C#" Inherits="userControls_comp_branch" %>
<dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="gv_comps" DataSourceID="SqlDataSource_comps" KeyFieldName="id" AutoGenerateColumns="False"
  OnCellEditorInitialize="ASPxGridView1_CellEditorInitialize" OnHtmlRowCreated="ASPxGridView1_HtmlRowCreated">
  <Columns>
    <dx:GridViewCommandColumn Name="new" ShowNewButtonInHeader="true" ShowEditButton="true" />
    <dx:GridViewDataTextColumn FieldName="id" Caption="#" ReadOnly="true" />
    <dx:GridViewDataTextColumn FieldName="name" Caption="الشركة" />
    <dx:GridViewDataTextColumn FieldName="address" Caption="العنوان" />
    <dx:GridViewDataTextColumn FieldName="gsm" Caption="الجوال" />
    <dx:GridViewDataTextColumn FieldName="tax_no" Caption="الرقم الضريبي" />
  </Columns>
</dx:ASPxGridView>
<h3>الفروع</h3>
<dx:ASPxGridView ID="ASPxGridView2" runat="server" ClientInstanceName="gv_branches" DataSourceID="SqlDataSource_branches" KeyFieldName="id" AutoGenerateColumns="False"
  OnCellEditorInitialize="ASPxGridView2_CellEditorInitialize" OnInitNewRow="ASPxGridView2_InitNewRow">
  <Columns>
    <dx:GridViewCommandColumn ShowNewButtonInHeader="true" ShowEditButton="true" />
    <dx:GridViewDataTextColumn FieldName="id" Caption="#" ReadOnly="true" />
    <dx:GridViewDataComboBoxColumn FieldName="comp_id" Caption="الشركة">
      <PropertiesComboBox DataSourceID="SqlDataSource_comps" ValueField="id" TextField="name" ValueType="System.Int32" />
    </dx:GridViewDataComboBoxColumn>
    <dx:GridViewDataTextColumn FieldName="name" Caption="الفرع" />
    <dx:GridViewDataCheckColumn FieldName="is_active" Caption="فعال">
      <PropertiesCheckEdit ValueType="System.Int32" ValueChecked="1" ValueUnchecked="0" />
    </dx:GridViewDataCheckColumn>
  </Columns>
</dx:ASPxGridView>
<asp:SqlDataSource ID="SqlDataSource_comps" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select id, name, address, gsm, tax_no from companies order by id"
  InsertCommand="insert into companies (id, name, address, gsm, tax_no) values ((select coalesce(max(id), 0) + 1 from companies), ?, ?, ?, ?)"
  UpdateCommand="update companies set name = ?, address = ?, gsm = ?, tax_no = ? where id = ?">
  <InsertParameters>
    <asp:Parameter Name="name" /><asp:Parameter Name="address" /><asp:Parameter Name="gsm" /><asp:Parameter Name="tax_no" />
  </InsertParameters>
  <UpdateParameters>
    <asp:Parameter Name="name" /><asp:Parameter Name="address" /><asp:Parameter Name="gsm" /><asp:Parameter Name="tax_no" /><asp:Parameter Name="id" Type="Int32" />
  </UpdateParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_branches" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select id, comp_id, name, is_active from branches order by comp_id, id"
  InsertCommand="insert into branches (id, comp_id, name, is_active) values ((select coalesce(max(id), -1) + 1 from branches), ?, ?, ?)"
  UpdateCommand="update branches set comp_id = ?, name = ?, is_active = ? where id = ?">
  <InsertParameters>
    <asp:Parameter Name="comp_id" Type="Int32" /><asp:Parameter Name="name" /><asp:Parameter Name="is_active" Type="Int32" />
  </InsertParameters>
  <UpdateParameters>
    <asp:Parameter Name="comp_id" Type="Int32" /><asp:Parameter Name="name" /><asp:Parameter Name="is_active" Type="Int32" /><asp:Parameter Name="id" Type="Int32" />
  </UpdateParameters>
</asp:SqlDataSource>
<script type="text/javascript">
  // Enter in an editor saves the company (editor_KeyDown) or the branch (editor_KeyDown2).
  function editor_KeyDown(s, e) { if (e.htmlEvent.keyCode == 13) { e.htmlEvent.preventDefault(); gv_comps.UpdateEdit(); } }
  function editor_KeyDown2(s, e) { if (e.htmlEvent.keyCode == 13) { e.htmlEvent.preventDefault(); gv_branches.UpdateEdit(); } }
</script>
