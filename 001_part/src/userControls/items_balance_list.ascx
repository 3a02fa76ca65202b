<%@ Control Language="C#" Inherits="userControls_items_balance_list" %>
<script type="text/javascript">
  // The balances are computed on the server in the background: start, then ask every second until done.
  function startCalc() { window.addEventListener('load', function () { cpCalc.PerformCallback('start'); }); }
  function calcEnd(s) {
    var m = document.getElementById('calc_msg');
    if (s.cpStatus == 'running') { m.textContent = 'جاري احتساب أرصدة الأصناف ...'; setTimeout(function () { cpCalc.PerformCallback('poll'); }, 1000); }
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
      <dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid" DataSourceID="SqlDataSource1" KeyFieldName="id;br_id"
          AutoGenerateColumns="False" OnToolbarItemClick="ASPxGridView1_ToolbarItemClick" OnCustomCallback="ASPxGridView1_CustomCallback"
          OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText" OnSummaryDisplayText="ASPxGridView1_SummaryDisplayText">
        <ClientSideEvents RowDblClick="function(s,e){ s.PerformCallback('1'); }" />
        <SettingsBehavior AllowFocusedRow="True" />
        <Toolbars>
          <dx:GridViewToolbar Name="toolbar">
            <Items>
              <dx:GridViewToolbarItem Name="Edit" Text="حركة الصنف" />
              <dx:GridViewToolbarItem Name="Refresh" Text="تحديث" />
              <dx:GridViewToolbarItem Name="ExportToPDF" Text="PDF" />
              <dx:GridViewToolbarItem Name="ExportToXLS" Text="XLS" />
              <dx:GridViewToolbarItem Name="ExportToXLSX" Text="XLSX" />
            </Items>
          </dx:GridViewToolbar>
        </Toolbars>
        <Columns>
          <dx:GridViewBandColumn Name="title" Caption="تقرير حركة الأصناف">
            <Columns>
              <dx:GridViewDataTextColumn FieldName="f1" Caption="الصنف" />
              <dx:GridViewDataTextColumn FieldName="_id" Caption="الفرع" />
              <dx:GridViewDataTextColumn FieldName="f3" Caption="الوحدة" />
              <dx:GridViewDataSpinEditColumn FieldName="f2" Caption="رصيد أول المدة" />
              <dx:GridViewDataSpinEditColumn FieldName="f4" Caption="الوارد" />
              <dx:GridViewDataSpinEditColumn FieldName="f5" Caption="المنصرف" />
              <dx:GridViewDataSpinEditColumn FieldName="f6" Caption="الرصيد" />
              <dx:GridViewDataSpinEditColumn FieldName="f7" Caption="متوسط التكلفة" />
              <dx:GridViewDataSpinEditColumn FieldName="f8" Caption="قيمة المخزون" />
              <dx:GridViewDataSpinEditColumn FieldName="f9" Caption="تكلفة المباع" />
            </Columns>
          </dx:GridViewBandColumn>
        </Columns>
        <TotalSummary>
          <dx:ASPxSummaryItem FieldName="f8" SummaryType="Sum" />
          <dx:ASPxSummaryItem FieldName="f9" SummaryType="Sum" />
        </TotalSummary>
      </dx:ASPxGridView>
    </dx:PanelContent>
  </PanelCollection>
</dx:ASPxCallbackPanel>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" />
<%-- comp_id is set once the calculation is done, so no rows show before it. --%>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select * from get_items_balance(?,?,?)">
  <SelectParameters>
    <asp:Parameter Name="comp_id" DefaultValue="-1" />
    <asp:Parameter Name="f_date" DefaultValue="%" />
    <asp:Parameter Name="t_date" DefaultValue="%" />
  </SelectParameters>
</asp:SqlDataSource>
