<%@ Control Language="C#" Inherits="userControls_balance_sheet" %>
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
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel1" runat="server" ClientInstanceName="cp_sheet" OnCallback="ASPxCallbackPanel1_Callback">
  <ClientSideEvents EndCallback="function(s,e){ calcEnded(s); }" />
  <PanelCollection>
    <dx:PanelContent>
      <p>من تاريخ <dx:ASPxDateEdit ID="f_date" runat="server" OnInit="f_date_Load" />
        إلى تاريخ <dx:ASPxDateEdit ID="t_date" runat="server" OnInit="t_date_Load" />
        <dx:ASPxButton ID="btn_show" runat="server" Text="عرض" AutoPostBack="false"><ClientSideEvents Click="function(s,e){ cp_sheet.PerformCallback('100'); }" /></dx:ASPxButton></p>
    </dx:PanelContent>
  </PanelCollection>
</dx:ASPxCallbackPanel>
<dx:ASPxGridView ID="ASPxGridView1" runat="server" DataSourceID="SqlDataSource_sheet" KeyFieldName="id" AutoGenerateColumns="False"
    OnToolbarItemClick="ASPxGridView1_ToolbarItemClick" OnCustomCallback="ASPxGridView1_CustomCallback">
  <SettingsBehavior AllowFocusedRow="True" />
  <Toolbars>
    <dx:GridViewToolbar Name="toolbar">
      <Items>
        <dx:GridViewToolbarItem Name="ExportToPDF" Text="PDF" />
        <dx:GridViewToolbarItem Name="ExportToXLS" Text="XLS" />
        <dx:GridViewToolbarItem Name="ExportToXLSX" Text="XLSX" />
      </Items>
    </dx:GridViewToolbar>
  </Toolbars>
  <Columns>
    <dx:GridViewBandColumn Name="title" Caption="تقرير المركز المالي" />
    <dx:GridViewDataColumn FieldName="f1" Caption="الأصول">
      <DataItemTemplate>
        <dx:ASPxGridView ID="ASPxGridView2" runat="server" AutoGenerateColumns="False" OnCustomColumnDisplayText="ASPxGridView2_CustomColumnDisplayText">
          <SettingsPager Mode="ShowAllRecords" />
          <Columns>
            <dx:GridViewDataTextColumn FieldName="f1" Caption="الحساب" />
            <dx:GridViewDataTextColumn FieldName="f2" Caption="المبلغ" />
          </Columns>
        </dx:ASPxGridView>
      </DataItemTemplate>
      <FooterTemplate>إجمالي الأصول: <dx:ASPxLabel ID="ASPxLabel1" runat="server" /></FooterTemplate>
    </dx:GridViewDataColumn>
    <dx:GridViewDataColumn FieldName="f2" Caption="الخصوم وحقوق الملكية">
      <DataItemTemplate>
        <dx:ASPxGridView ID="ASPxGridView3" runat="server" AutoGenerateColumns="False" OnCustomColumnDisplayText="ASPxGridView3_CustomColumnDisplayText">
          <SettingsPager Mode="ShowAllRecords" />
          <Columns>
            <dx:GridViewDataTextColumn FieldName="f1" Caption="الحساب" />
            <dx:GridViewDataTextColumn FieldName="f2" Caption="المبلغ" />
          </Columns>
        </dx:ASPxGridView>
      </DataItemTemplate>
      <FooterTemplate>إجمالي الخصوم وحقوق الملكية: <dx:ASPxLabel ID="ASPxLabel2" runat="server" /></FooterTemplate>
    </dx:GridViewDataColumn>
  </Columns>
</dx:ASPxGridView>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" />
<asp:SqlDataSource ID="SqlDataSource_sheet" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select 1 id, '' f1, '' f2, 0 f5" />
