<%@ Control Language="C#" Inherits="userControls_items_balance_details" %>
<dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid" DataSourceID="SqlDataSource1" KeyFieldName="seq"
    AutoGenerateColumns="False" OnToolbarItemClick="ASPxGridView1_ToolbarItemClick" OnCustomCallback="ASPxGridView1_CustomCallback"
    OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText" OnSummaryDisplayText="ASPxGridView1_SummaryDisplayText">
  <ClientSideEvents RowDblClick="function(s,e){ s.PerformCallback('1'); }" />
  <SettingsBehavior AllowFocusedRow="True" />
  <Toolbars>
    <dx:GridViewToolbar Name="toolbar">
      <Items>
        <dx:GridViewToolbarItem Name="Edit" Text="فتح المستند" />
        <dx:GridViewToolbarItem Name="ExportToPDF" Text="PDF" />
        <dx:GridViewToolbarItem Name="ExportToXLS" Text="XLS" />
        <dx:GridViewToolbarItem Name="ExportToXLSX" Text="XLSX" />
      </Items>
    </dx:GridViewToolbar>
  </Toolbars>
  <Columns>
    <dx:GridViewBandColumn Name="title">
      <Columns>
        <dx:GridViewDataDateColumn FieldName="f2" Caption="التاريخ" />
        <dx:GridViewDataTextColumn FieldName="f1" Caption="نوع المستند" />
        <dx:GridViewDataTextColumn FieldName="f7" Caption="رقم المستند" />
        <dx:GridViewDataTextColumn FieldName="f3" Caption="الحساب" />
        <dx:GridViewDataSpinEditColumn FieldName="f4" Caption="الوارد" />
        <dx:GridViewDataSpinEditColumn FieldName="f8" Caption="قيمة الوارد" />
        <dx:GridViewDataSpinEditColumn FieldName="f5" Caption="المنصرف" />
        <dx:GridViewDataSpinEditColumn FieldName="f9" Caption="قيمة المنصرف" />
        <dx:GridViewDataSpinEditColumn FieldName="f6" Caption="الرصيد" />
        <dx:GridViewDataSpinEditColumn FieldName="f10" Caption="متوسط التكلفة" />
        <dx:GridViewDataSpinEditColumn FieldName="f11" Caption="قيمة الرصيد" />
      </Columns>
    </dx:GridViewBandColumn>
  </Columns>
  <TotalSummary>
    <dx:ASPxSummaryItem FieldName="f4" SummaryType="Sum" />
    <dx:ASPxSummaryItem FieldName="f8" SummaryType="Sum" />
    <dx:ASPxSummaryItem FieldName="f5" SummaryType="Sum" />
    <dx:ASPxSummaryItem FieldName="f9" SummaryType="Sum" />
  </TotalSummary>
</dx:ASPxGridView>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" />
<%-- The item's lines in one branch, in the ledger's order: f6 / f11 are the quantity and value after each line. --%>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select a.seq, a.bill_id, a.tr_type, (case when a.is_back=1 then 'مرتجع ' else '' end)||b.name f1, a.date_ f2, a.name f3,
    a.i_q f4, a.o_q f5, a.n_q f6, a.bill_no2 f7, a.i_q*(case when a.tr_type=1 then a.r_u else a.i_u end) f8, a.o_q*a.o_u f9, a.n_u f10, a.n_t f11
    from items_cost_calc a join tran_type b on b.id=a.tr_type join items c on c.id=a.item_id
    where c.comp_id=? and a.item_id=? and a.br_id=? order by a.seq">
  <SelectParameters>
    <asp:SessionParameter Name="comp_id" SessionField="comp_id" />
    <asp:SessionParameter Name="item_id" SessionField="item_details_id" />
    <asp:SessionParameter Name="br_id" SessionField="item_details_br_id" />
  </SelectParameters>
</asp:SqlDataSource>
