<%@ Control Language="C#" Inherits="userControls_customer_details_list" %>
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel1" runat="server" ClientInstanceName="cp_details" OnCallback="ASPxCallbackPanel1_Callback">
  <PanelCollection>
    <dx:PanelContent>
      <p>الحساب <dx:ASPxComboBox ID="cus_name" runat="server" OnInit="cus_name_Load" DataSourceID="SqlDataSource_accounts" TextField="name" ValueField="id"
          OnSelectedIndexChanged="inp_cus_name__SelectedIndexChanged">
          <ClientSideEvents ValueChanged="function(s,e){ cp_details.PerformCallback('100'); }" />
        </dx:ASPxComboBox>
        من تاريخ <dx:ASPxDateEdit ID="f_date_" runat="server" OnInit="f_date__Load" />
        إلى تاريخ <dx:ASPxDateEdit ID="t_date" runat="server" OnInit="t_date_Load" />
        <dx:ASPxButton ID="btn_show" runat="server" Text="عرض" AutoPostBack="false"><ClientSideEvents Click="function(s,e){ cp_details.PerformCallback('100'); }" /></dx:ASPxButton>
        <dx:ASPxButton ID="btn_print" runat="server" Text="طباعة" AutoPostBack="false"><ClientSideEvents Click="function(s,e){ cp_details.PerformCallback('200'); }" /></dx:ASPxButton>
      </p>
    </dx:PanelContent>
  </PanelCollection>
</dx:ASPxCallbackPanel>
<dx:ASPxGridView ID="ASPxGridView1" runat="server" DataSourceID="SqlDataSource1" KeyFieldName="_id" AutoGenerateColumns="False"
    OnToolbarItemClick="ASPxGridView1_ToolbarItemClick" OnCustomCallback="ASPxGridView1_CustomCallback"
    OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText" OnSummaryDisplayText="ASPxGridView1_SummaryDisplayText"
    OnCustomSummaryCalculate="ASPxGridView1_CustomSummaryCalculate">
  <ClientSideEvents RowDblClick="function(s,e){ s.PerformCallback('1'); }" />
  <SettingsBehavior AllowFocusedRow="True" />
  <SettingsPager Mode="ShowAllRecords" />
  <Toolbars>
    <dx:GridViewToolbar Name="toolbar">
      <Items>
        <dx:GridViewToolbarItem Name="Edit" Text="فتح المستند" />
        <dx:GridViewToolbarItem Name="Import" Text="استيراد" />
        <dx:GridViewToolbarItem Name="Refresh" Text="تحديث" />
        <dx:GridViewToolbarItem Name="ExportToPDF" Text="PDF" />
        <dx:GridViewToolbarItem Name="ExportToXLS" Text="XLS" />
        <dx:GridViewToolbarItem Name="ExportToXLSX" Text="XLSX" />
      </Items>
    </dx:GridViewToolbar>
  </Toolbars>
  <GroupSummary><dx:ASPxSummaryItem FieldName="bal" SummaryType="Custom" /></GroupSummary>
  <Columns>
    <dx:GridViewBandColumn Name="title" Caption="كشف حساب" />
    <dx:GridViewDataTextColumn FieldName="date_" Caption="التاريخ" PropertiesTextEdit-DisplayFormatString="yyyy-MM-dd" />
    <dx:GridViewDataTextColumn FieldName="org_p_id" Caption="رقم المستند" />
    <dx:GridViewDataTextColumn FieldName="org_remarks" Caption="البيان" />
    <dx:GridViewDataTextColumn FieldName="other_account" Caption="الحساب المقابل" />
    <dx:GridViewDataTextColumn FieldName="cc_name" Caption="مركز التكلفة" Visible="False" />
    <dx:GridViewDataTextColumn FieldName="cr" Caption="مدين" />
    <dx:GridViewDataTextColumn FieldName="db" Caption="دائن" />
    <dx:GridViewDataTextColumn FieldName="bal" Caption="الرصيد" />
    <dx:GridViewDataTextColumn FieldName="curr_name" Caption="العملة" Visible="False" />
  </Columns>
</dx:ASPxGridView>
<p><%= GenerateFooter() %></p>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" />
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select * from account_statement(?::text,?::text,?,?,0)">
  <SelectParameters>
    <asp:SessionParameter Name="cus_details_id" SessionField="cus_details_id" DefaultValue="0" />
    <asp:SessionParameter Name="comp_id" SessionField="comp_id" />
    <asp:Parameter Name="f_date" DefaultValue="%" />
    <asp:Parameter Name="t_date" DefaultValue="%" />
  </SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_accounts" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select id, name from customers where comp_id=? order by acc_no, name">
  <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" Type="Int32" /></SelectParameters>
</asp:SqlDataSource>
