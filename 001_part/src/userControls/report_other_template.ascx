<%@ Control Language="C#" Inherits="userControls_report_other_template" %>
<script type="text/javascript">
  // The stock ledger is rebuilt on the server in the background: start, then ask every second until done.
  function startCalc() { window.addEventListener('load', function () { cpCalc.PerformCallback('start'); }); }
  function calcEnd(s) {
    var m = document.getElementById('calc_msg');
    if (s.cpStatus == 'running') { m.textContent = 'جاري احتساب تكلفة الأصناف ...'; setTimeout(function () { cpCalc.PerformCallback('poll'); }, 1000); }
    else m.textContent = s.cpStatus == 'error' ? s.cpMsg : '';
  }
</script>
<p>من تاريخ <dx:ASPxDateEdit ID="f_date_" runat="server" OnInit="f_date__Load" />
  إلى تاريخ <dx:ASPxDateEdit ID="t_date" runat="server" OnInit="t_date_Load" /></p>
<p id="calc_msg" class="error"></p>
<dx:ASPxCallbackPanel ID="cpCalc" runat="server" ClientInstanceName="cpCalc" OnCallback="cpCalc_Callback">
  <ClientSideEvents EndCallback="function(s,e){ calcEnd(s); }" />
  <PanelCollection>
    <dx:PanelContent>
      <%-- The report's columns, SQL, key and totals are set by code in the band (Columns[0]). --%>
      <dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid" AutoGenerateColumns="False"
          OnToolbarItemClick="ASPxGridView1_ToolbarItemClick" OnCustomCallback="ASPxGridView1_CustomCallback"
          OnCustomSummaryCalculate="ASPxGridView1_CustomSummaryCalculate" OnSummaryDisplayText="ASPxGridView1_SummaryDisplayText"
          OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText">
        <ClientSideEvents RowDblClick="function(s,e){ s.PerformCallback('1'); }" />
        <SettingsBehavior AllowFocusedRow="True" />
        <Toolbars>
          <dx:GridViewToolbar Name="toolbar">
            <Items>
              <dx:GridViewToolbarItem Name="Refresh" Text="تحديث" />
              <dx:GridViewToolbarItem Name="ExportToPDF" Text="PDF" />
              <dx:GridViewToolbarItem Name="ExportToXLS" Text="XLS" />
              <dx:GridViewToolbarItem Name="ExportToXLSX" Text="XLSX" />
            </Items>
          </dx:GridViewToolbar>
        </Toolbars>
        <Columns>
          <dx:GridViewBandColumn />
        </Columns>
      </dx:ASPxGridView>
    </dx:PanelContent>
  </PanelCollection>
</dx:ASPxCallbackPanel>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" />
<%-- The report's select and parameters are set by code; the empty collection is made here, for Mono's view state of it. --%>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>">
  <SelectParameters></SelectParameters>
</asp:SqlDataSource>
