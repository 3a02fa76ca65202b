<%@ Control Language="C#" Inherits="userControls_opening_list" %>
<dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid" DataSourceID="SqlDataSource1" KeyFieldName="id"
    AutoGenerateColumns="False" OnToolbarItemClick="Grid_ToolbarItemClick" OnCustomCallback="ASPxGridView1_CustomCallback"
    OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText">
  <ClientSideEvents RowDblClick="function(s,e){ s.PerformCallback('1'); }" />
  <SettingsBehavior AllowFocusedRow="True" AllowSort="True" ConfirmDelete="True" />
  <SettingsDataSecurity AllowInsert="False" AllowEdit="False" AllowDelete="True" />
  <Toolbars>
    <dx:GridViewToolbar Name="toolbar">
      <Items>
        <dx:GridViewToolbarItem Name="New" Text="جديد" />
        <dx:GridViewToolbarItem Name="Edit" Text="تعديل" />
        <dx:GridViewToolbarItem Name="Delete" Text="حذف" Command="Delete" />
        <dx:GridViewToolbarItem Name="ExportToPDF" Text="PDF" />
        <dx:GridViewToolbarItem Name="ExportToXLS" Text="XLS" />
        <dx:GridViewToolbarItem Name="ExportToXLSX" Text="XLSX" />
      </Items>
    </dx:GridViewToolbar>
  </Toolbars>
  <Columns>
    <dx:GridViewDataTextColumn FieldName="cus_name" Caption="الحساب" />
    <dx:GridViewDataDateColumn FieldName="date_" Caption="التاريخ" />
    <dx:GridViewDataTextColumn FieldName="cr_amount" Caption="مدين" />
    <dx:GridViewDataTextColumn FieldName="db_amount" Caption="دائن" />
    <dx:GridViewDataTextColumn FieldName="curr_name" Caption="العملة" />
    <dx:GridViewDataTextColumn FieldName="fund_name" Caption="الحساب المقابل" />
    <dx:GridViewDataTextColumn FieldName="cc_name" Caption="مركز التكلفة" />
    <dx:GridViewDataTextColumn FieldName="remarks" Caption="البيان" />
  </Columns>
</dx:ASPxGridView>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" FileName="opening" />
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select a.id, a.cus_id b_id, c.name cus_name, a.date_, greatest(a.out, 0) cr_amount, greatest(-a.out, 0) db_amount, a.remarks, cu.name curr_name, f.name fund_name, cc.name cc_name
    from transactions a join customers c on c.id = a.cus_id and c.comp_id = a.comp_id left join customers f on f.id = a.t_cus_id and f.comp_id = a.comp_id
    left join currency cu on cu.id = a.curr_id left join cc_customers cc on cc.id = a.cc_cus_id and cc.comp_id = a.comp_id
    where a.bill_id = -1 and a.comp_id = ? and check_user(a.r_user_id, ?) order by a.id desc"
  DeleteCommand="delete from transactions where id = ? and bill_id = -1">
  <SelectParameters>
    <asp:SessionParameter Name="comp_id" SessionField="comp_id" Type="Int32" />
    <asp:SessionParameter Name="user_id" SessionField="user_id" Type="Int32" />
  </SelectParameters>
  <DeleteParameters><asp:Parameter Name="id" Type="Int32" /></DeleteParameters>
</asp:SqlDataSource>
