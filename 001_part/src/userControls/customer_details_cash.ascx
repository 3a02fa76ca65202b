<%@ Control Language="C#" Inherits="userControls_customer_details_cash" %>
<p>الصندوق <dx:ASPxComboBox ID="ASPxComboBox1" runat="server" DataSourceID="SqlDataSource_funds" TextField="name" ValueField="id">
    <ClientSideEvents ValueChanged="function(s,e){ grid_cash.PerformCallback('-1'); }" />
  </dx:ASPxComboBox>
  اليوم <dx:ASPxCalendar ID="ASPxCalendar1" runat="server">
    <ClientSideEvents ValueChanged="function(s,e){ grid_cash.PerformCallback('-1'); }" />
  </dx:ASPxCalendar></p>
<dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid_cash" DataSourceID="SqlDataSource1" KeyFieldName="_id"
    AutoGenerateColumns="False" OnToolbarItemClick="ASPxGridView1_ToolbarItemClick" OnCustomCallback="ASPxGridView1_CustomCallback"
    OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText" OnSummaryDisplayText="ASPxGridView1_SummaryDisplayText"
    OnCustomSummaryCalculate="ASPxGridView1_CustomSummaryCalculate">
  <ClientSideEvents RowDblClick="function(s,e){ s.PerformCallback('1'); }" />
  <SettingsBehavior AllowFocusedRow="True" />
  <SettingsPager Mode="ShowAllRecords" />
  <Toolbars>
    <dx:GridViewToolbar Name="toolbar">
      <Items>
        <dx:GridViewToolbarItem Name="Edit" Text="فتح المستند" />
        <dx:GridViewToolbarItem Name="Import" Text="استيراد" />
        <dx:GridViewToolbarItem Name="ExportToPDF" Text="PDF" />
        <dx:GridViewToolbarItem Name="ExportToXLS" Text="XLS" />
        <dx:GridViewToolbarItem Name="ExportToXLSX" Text="XLSX" />
      </Items>
    </dx:GridViewToolbar>
  </Toolbars>
  <GroupSummary><dx:ASPxSummaryItem FieldName="bal" SummaryType="Custom" /></GroupSummary>
  <Columns>
    <dx:GridViewBandColumn Name="title" Caption="حركة الصندوق" />
    <dx:GridViewDataTextColumn FieldName="org_p_id" Caption="رقم المستند" />
    <dx:GridViewDataTextColumn FieldName="org_remarks" Caption="البيان" />
    <dx:GridViewDataTextColumn FieldName="other_account" Caption="الحساب المقابل" />
    <dx:GridViewDataTextColumn FieldName="cr" Caption="مدين" />
    <dx:GridViewDataTextColumn FieldName="db" Caption="دائن" />
    <dx:GridViewDataTextColumn FieldName="bal" Caption="الرصيد" />
    <dx:GridViewDataTextColumn FieldName="curr_name" Caption="العملة" Visible="False" />
  </Columns>
</dx:ASPxGridView>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" />
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select * from account_statement(?::text,?::text,?,?,0)">
  <SelectParameters>
    <asp:ControlParameter Name="fund_id" ControlID="ASPxComboBox1" PropertyName="Value" DefaultValue="-3" />
    <asp:SessionParameter Name="comp_id" SessionField="comp_id" />
    <asp:Parameter Name="f_date" DefaultValue="%" />
    <asp:Parameter Name="t_date" DefaultValue="%" />
  </SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_funds" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select id, name from customers where comp_id=? and acc_p_id in (121,122) order by acc_no, name">
  <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" Type="Int32" /></SelectParameters>
</asp:SqlDataSource>
