<%@ Control Language="C#" Inherits="userControls_users" %>
<dx:ASPxGridView ID="grid" runat="server" ClientInstanceName="grid_users" DataSourceID="SqlDataSource1" KeyFieldName="id" AutoGenerateColumns="False"
  OnCellEditorInitialize="grid_CellEditorInitialize" OnInitNewRow="grid_InitNewRow">
  <Columns>
    <dx:GridViewCommandColumn ShowNewButtonInHeader="true" ShowEditButton="true" />
    <dx:GridViewDataTextColumn FieldName="id" Caption="#" ReadOnly="true" />
    <dx:GridViewDataTextColumn FieldName="name" Caption="اسم المستخدم" />
    <dx:GridViewDataTextColumn FieldName="password" Caption="كلمة المرور" />
    <dx:GridViewDataComboBoxColumn FieldName="role_id" Caption="الدور">
      <PropertiesComboBox DataSourceID="SqlDataSource_roles" ValueField="id" TextField="name" ValueType="System.Int32" />
    </dx:GridViewDataComboBoxColumn>
    <dx:GridViewDataComboBoxColumn FieldName="comp_id" Caption="الشركة">
      <PropertiesComboBox DataSourceID="SqlDataSource_comp" ValueField="id" TextField="name" ValueType="System.Int32" />
    </dx:GridViewDataComboBoxColumn>
    <dx:GridViewDataComboBoxColumn FieldName="br_id" Caption="الفرع">
      <PropertiesComboBox DataSourceID="SqlDataSource_branches" ValueField="id" TextField="name" ValueType="System.Int32" />
    </dx:GridViewDataComboBoxColumn>
    <dx:GridViewDataCheckColumn FieldName="is_active" Caption="فعال">
      <PropertiesCheckEdit ValueType="System.Int32" ValueChecked="1" ValueUnchecked="0" />
    </dx:GridViewDataCheckColumn>
    <dx:GridViewDataCheckColumn FieldName="all_br" Caption="كل الفروع">
      <PropertiesCheckEdit ValueType="System.Int32" ValueChecked="1" ValueUnchecked="0" />
    </dx:GridViewDataCheckColumn>
  </Columns>
</dx:ASPxGridView>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select id, name, password, role_id, comp_id, br_id, is_active, all_br from users order by id"
  InsertCommand="insert into users (name, password, role_id, comp_id, br_id, is_active, all_br) values (?, ?, ?, ?, ?, ?, ?)"
  UpdateCommand="update users set name = ?, password = ?, role_id = ?, comp_id = ?, br_id = ?, is_active = ?, all_br = ? where id = ?">
  <InsertParameters>
    <asp:Parameter Name="name" /><asp:Parameter Name="password" /><asp:Parameter Name="role_id" Type="Int32" /><asp:Parameter Name="comp_id" Type="Int32" />
    <asp:Parameter Name="br_id" Type="Int32" /><asp:Parameter Name="is_active" Type="Int32" /><asp:Parameter Name="all_br" Type="Int32" />
  </InsertParameters>
  <UpdateParameters>
    <asp:Parameter Name="name" /><asp:Parameter Name="password" /><asp:Parameter Name="role_id" Type="Int32" /><asp:Parameter Name="comp_id" Type="Int32" />
    <asp:Parameter Name="br_id" Type="Int32" /><asp:Parameter Name="is_active" Type="Int32" /><asp:Parameter Name="all_br" Type="Int32" />
    <asp:Parameter Name="id" Type="Int32" />
  </UpdateParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_roles" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select id, name from roles order by id" />
<asp:SqlDataSource ID="SqlDataSource_comp" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select id, name from companies order by id" />
<asp:SqlDataSource ID="SqlDataSource_branches" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select id, name from branches where cast(? as int) in (comp_id, -1) order by id">
  <SelectParameters><asp:Parameter Name="comp_id" DefaultValue="-1" /></SelectParameters>
</asp:SqlDataSource>
