<%@ Control Language="C#" Inherits="userControls_trail_balance" %>
<p>من تاريخ <dx:ASPxDateEdit ID="f_date" runat="server" OnInit="f_date_Load" />
  إلى تاريخ <dx:ASPxDateEdit ID="t_date" runat="server" OnInit="t_date_Load" /></p>
<dx:ASPxGridView ID="ASPxGridView1" runat="server" DataSourceID="SqlDataSource1" AutoGenerateColumns="False"
    OnToolbarItemClick="ASPxGridView1_ToolbarItemClick" OnCustomCallback="ASPxGridView1_CustomCallback"
    OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText" OnSummaryDisplayText="ASPxGridView1_SummaryDisplayText"
    OnCustomSummaryCalculate="ASPxGridView1_CustomSummaryCalculate">
  <ClientSideEvents RowDblClick="function(s,e){ s.PerformCallback('1'); }" />
  <SettingsBehavior AllowFocusedRow="True" />
  <SettingsPager Mode="ShowAllRecords" />
  <Toolbars>
    <dx:GridViewToolbar Name="toolbar">
      <Items>
        <dx:GridViewToolbarItem Name="New" Text="قيد جديد" />
        <dx:GridViewToolbarItem Name="Edit" Text="كشف الحساب" />
        <dx:GridViewToolbarItem Name="Import" Text="استيراد" />
        <dx:GridViewToolbarItem Name="Refresh" Text="عرض" />
        <dx:GridViewToolbarItem Name="ExportToPDF" Text="PDF" />
        <dx:GridViewToolbarItem Name="ExportToXLS" Text="XLS" />
        <dx:GridViewToolbarItem Name="ExportToXLSX" Text="XLSX" />
      </Items>
    </dx:GridViewToolbar>
  </Toolbars>
  <TotalSummary><dx:ASPxSummaryItem FieldName="cr_l" SummaryType="Custom" /></TotalSummary>
  <Columns>
    <dx:GridViewBandColumn Name="title" Caption="تقرير ميزان المراجعة" />
    <dx:GridViewDataTextColumn FieldName="f1" Caption="الحساب" />
    <dx:GridViewDataTextColumn FieldName="cr_l" Caption="مدين" />
    <dx:GridViewDataTextColumn FieldName="db_l" Caption="دائن" />
    <dx:GridViewDataTextColumn FieldName="cr_f" Caption="مدين (بالعملة)" />
    <dx:GridViewDataTextColumn FieldName="db_f" Caption="دائن (بالعملة)" />
  </Columns>
</dx:ASPxGridView>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" />
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select * from trial_balance(?::text,?,?)">
  <SelectParameters>
    <asp:SessionParameter Name="comp_id" SessionField="comp_id" />
    <asp:Parameter Name="f_date" DefaultValue="%" />
    <asp:Parameter Name="t_date" DefaultValue="%" />
  </SelectParameters>
</asp:SqlDataSource>
