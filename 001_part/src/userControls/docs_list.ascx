<%@ Control Language="C#" Inherits="userControls_docs_list" %>
<dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid" DataSourceID="SqlDataSource1" KeyFieldName="p_id"
    AutoGenerateColumns="False" OnToolbarItemClick="Grid_ToolbarItemClick" OnCustomCallback="ASPxGridView1_CustomCallback"
    OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText">
  <ClientSideEvents RowDblClick="function(s,e){ s.PerformCallback('1'); }" />
  <SettingsBehavior AllowFocusedRow="True" AllowSort="True" />
  <Toolbars>
    <dx:GridViewToolbar Name="toolbar">
      <Items>
        <dx:GridViewToolbarItem Name="New" Text="جديد" />
        <dx:GridViewToolbarItem Name="Edit" Text="تعديل" />
        <dx:GridViewToolbarItem Name="Delete" Text="حذف" Visible="False" />
        <dx:GridViewToolbarItem Name="Print" Text="طباعة" />
        <dx:GridViewToolbarItem Name="ExportToPDF" Text="PDF" />
        <dx:GridViewToolbarItem Name="ExportToXLS" Text="XLS" />
        <dx:GridViewToolbarItem Name="ExportToXLSX" Text="XLSX" />
      </Items>
    </dx:GridViewToolbar>
  </Toolbars>
  <Columns>
    <dx:GridViewDataTextColumn FieldName="p_ref_no" Caption="رقم السند" />
    <dx:GridViewDataTextColumn FieldName="tr_name" Caption="النوع" />
    <dx:GridViewDataDateColumn FieldName="date_" Caption="التاريخ" />
    <dx:GridViewDataTextColumn FieldName="cash_name" Caption="الصندوق / البنك" />
    <dx:GridViewDataTextColumn FieldName="p_amount" Caption="المبلغ" />
    <dx:GridViewDataTextColumn FieldName="curr_name" Caption="العملة" />
    <dx:GridViewDataTextColumn FieldName="p_remarks" Caption="البيان" />
  </Columns>
</dx:ASPxGridView>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" FileName="docs" />
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select distinct on (a.p_id) a.p_id, a.tr_type, a.p_ref_no, a.date_, t.name tr_name, c.name cash_name, a.p_amount, cu.name curr_name, a.p_remarks
    from transactions a left join tran_type t on t.id = a.tr_type left join customers c on c.id = a.cash_id and c.comp_id = a.comp_id
    left join currency cu on cu.id = a.p_curr_id
    where a.bill_id = -3 and a.comp_id = ? and check_user(a.r_user_id, ?) order by a.p_id desc, a.id">
  <SelectParameters>
    <asp:SessionParameter Name="comp_id" SessionField="comp_id" Type="Int32" />
    <asp:SessionParameter Name="user_id" SessionField="user_id" Type="Int32" />
  </SelectParameters>
</asp:SqlDataSource>
