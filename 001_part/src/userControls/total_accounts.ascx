<%@ Control Language="C#" Inherits="userControls_total_accounts" %>
<asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
<script>
  // The item costs are recalculated in the background first: start it, then ask every second until it is done.
  function startCalc() { setTimeout(function () { cpCalc.PerformCallback('start'); }, 0); }
  function calcEnded(s) {
    var m = document.getElementById('calc_msg');
    if (s.cpStatus == 'running') { m.textContent = 'جارٍ حساب تكلفة الأصناف...'; setTimeout(function () { cpCalc.PerformCallback('poll'); }, 1000); }
    else m.textContent = s.cpStatus == 'error' ? s.cpMsg : '';
  }
</script>
<dx:ASPxCallbackPanel ID="cpCalc" runat="server" ClientInstanceName="cpCalc" OnCallback="cpCalc_Callback">
  <ClientSideEvents EndCallback="function(s,e){ calcEnded(s); }" />
  <PanelCollection><dx:PanelContent><p id="calc_msg" style="color:red"></p></dx:PanelContent></PanelCollection>
</dx:ASPxCallbackPanel>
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
    <dx:GridViewBandColumn Name="title" Caption="تقرير قائمة الدخل" />
    <dx:GridViewDataTextColumn FieldName="f1" Caption="الحساب" />
    <dx:GridViewDataTextColumn FieldName="db_l" Caption="الإيرادات" />
    <dx:GridViewDataTextColumn FieldName="cr_l" Caption="المصروفات" />
  </Columns>
</dx:ASPxGridView>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" />
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select * from income_statement(?::text,?,?)">
  <SelectParameters>
    <asp:SessionParameter Name="comp_id" SessionField="comp_id" />
    <asp:Parameter Name="f_date" DefaultValue="%" />
    <asp:Parameter Name="t_date" DefaultValue="%" />
  </SelectParameters>
</asp:SqlDataSource>
