<%@ Control Language="C#" Inherits="userControls_units" %>
<h3>وحدات القياس</h3>
<dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid_units" DataSourceID="SqlDataSource1" KeyFieldName="id"
    AutoGenerateColumns="False" OnCellEditorInitialize="ASPxGridView1_CellEditorInitialize">
  <SettingsEditing Mode="Inline" />
  <SettingsDataSecurity AllowInsert="False" AllowEdit="False" AllowDelete="False" />
  <Columns>
    <dx:GridViewCommandColumn ShowNewButtonInHeader="True" ShowEditButton="True" />
    <dx:GridViewDataTextColumn FieldName="name" Caption="الوحدة" />
    <dx:GridViewDataTextColumn FieldName="code" Caption="الرمز" />
  </Columns>
</dx:ASPxGridView>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select id, name, code from units order by id"
  InsertCommand="insert into units (name, code) values (?, ?)"
  UpdateCommand="update units set name = ?, code = ? where id = ?">
  <InsertParameters>
    <asp:Parameter Name="name" Type="String" />
    <asp:Parameter Name="code" Type="String" />
  </InsertParameters>
  <UpdateParameters>
    <asp:Parameter Name="name" Type="String" />
    <asp:Parameter Name="code" Type="String" />
    <asp:Parameter Name="id" Type="Int32" />
  </UpdateParameters>
</asp:SqlDataSource>
