<%@ Control Language="C#" Inherits="userControls_account_list" %>
<p>من تاريخ <dx:ASPxDateEdit ID="f_date_" runat="server" OnInit="f_date__Load" />
  إلى تاريخ <dx:ASPxDateEdit ID="t_date" runat="server" OnInit="t_date_Load" /></p>
<dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid_acc_list" DataSourceID="SqlDataSource1" KeyFieldName="id;id_no"
    AutoGenerateColumns="False" OnToolbarItemClick="ASPxGridView1_ToolbarItemClick" OnCustomCallback="ASPxGridView1_CustomCallback"
    OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText" OnRowDeleting="ASPxGridView1_RowDeleting">
  <ClientSideEvents RowDblClick="function(s,e){ s.PerformCallback('1'); }" />
  <SettingsBehavior AllowFocusedRow="True" ConfirmDelete="True" />
  <SettingsDataSecurity AllowDelete="True" />
  <SettingsPager Mode="ShowAllRecords" />
  <Toolbars>
    <dx:GridViewToolbar Name="toolbar">
      <Items>
        <dx:GridViewToolbarItem Name="New" Text="قيد جديد" />
        <dx:GridViewToolbarItem Name="Edit" Text="كشف الحساب" />
        <dx:GridViewToolbarItem Name="Delete" Text="حذف" Command="Delete" />
        <dx:GridViewToolbarItem Name="Import" Text="استيراد" />
        <dx:GridViewToolbarItem Name="Refresh" Text="عرض" />
        <dx:GridViewToolbarItem Name="ExportToPDF" Text="PDF" />
        <dx:GridViewToolbarItem Name="ExportToXLS" Text="XLS" />
        <dx:GridViewToolbarItem Name="ExportToXLSX" Text="XLSX" />
      </Items>
    </dx:GridViewToolbar>
  </Toolbars>
  <Columns>
    <dx:GridViewBandColumn Name="title" Caption="تقرير حركة الحسابات" />
    <dx:GridViewDataTextColumn FieldName="acc_no" Caption="رقم الحساب" />
    <dx:GridViewDataTextColumn FieldName="name" Caption="الحساب" />
    <dx:GridViewDataTextColumn FieldName="cr1" Caption="سابق مدين" />
    <dx:GridViewDataTextColumn FieldName="db1" Caption="سابق دائن" />
    <dx:GridViewDataTextColumn FieldName="cr_" Caption="مدين" />
    <dx:GridViewDataTextColumn FieldName="db_" Caption="دائن" />
    <dx:GridViewDataTextColumn FieldName="balance" Caption="رصيد الفترة" />
    <dx:GridViewDataTextColumn FieldName="net_bal" Caption="الرصيد" />
  </Columns>
</dx:ASPxGridView>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" />
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select * from account_movement(?::text,?::text,?,0)" DeleteCommand="select 0 where ?::text is null and ?::text is null">
  <SelectParameters>
    <asp:Parameter Name="comp_id" DefaultValue="0" />
    <asp:Parameter Name="f_date" DefaultValue="%" />
    <asp:Parameter Name="t_date" DefaultValue="%" />
  </SelectParameters>
  <DeleteParameters><asp:Parameter Name="id" /><asp:Parameter Name="id_no" /></DeleteParameters>
</asp:SqlDataSource>
