<%@ Control Language="C#" Inherits="userControls_daily_list" %>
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
    <dx:GridViewDataTextColumn FieldName="p_ref_no" Caption="رقم القيد" />
    <dx:GridViewDataDateColumn FieldName="p_date" Caption="التاريخ" />
    <dx:GridViewDataTextColumn FieldName="p_amount" Caption="المبلغ" />
    <dx:GridViewDataTextColumn FieldName="curr_name" Caption="العملة" />
    <dx:GridViewDataTextColumn FieldName="p_remarks" Caption="البيان" />
  </Columns>
</dx:ASPxGridView>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" FileName="daily" />
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select a.p_id, max(a.p_ref_no) p_ref_no, max(a.p_date) p_date, max(a.p_remarks) p_remarks, max(cu.name) curr_name,
      sum(case when a.&quot;in&quot; = 1 then a.out * (case when a.curr_price = 0 then 1 else a.curr_price end)
        / (case when a.p_curr_price = 0 then 1 else a.p_curr_price end) else 0 end) p_amount
    from transactions a left join currency cu on cu.id = a.p_curr_id
    where a.bill_id = -2 and a.comp_id = ? and check_user(a.r_user_id, ?) group by a.p_id order by a.p_id desc">
  <SelectParameters>
    <asp:SessionParameter Name="comp_id" SessionField="comp_id" Type="Int32" />
    <asp:SessionParameter Name="user_id" SessionField="user_id" Type="Int32" />
  </SelectParameters>
</asp:SqlDataSource>
