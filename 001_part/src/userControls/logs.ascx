<%@ Control Language="C#" Inherits="userControls_logs" %>
<dx:ASPxGridView ID="ASPxGridView1" runat="server" DataSourceID="SqlDataSource1" KeyFieldName="id" AutoGenerateColumns="False">
  <Columns>
    <dx:GridViewDataTextColumn FieldName="id" Caption="#" />
    <dx:GridViewDataTextColumn FieldName="log_date" Caption="التاريخ" />
    <dx:GridViewDataTextColumn FieldName="log_text" Caption="البيان" />
  </Columns>
</dx:ASPxGridView>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select id, to_char(log_date,'yyyy-mm-dd HH24:MI:SS') log_date, log_text from logs order by id desc" />
