<%@ Control Language="C#" Inherits="userControls_daily_edit" %>
<%@ Register Src="~/userControls/add_account.ascx" TagPrefix="uc" TagName="add_account" %>
<script>
  // Save: the grid's lines are saved first (batch), then the entry (callback 1); a name not found opens the new-account popup.
  function daily_save() { sessionStorage.setItem('daily_next', '1'); grid_daily.UpdateEdit(); }
  function daily_grid_end(s, e) {
    if (e.command != 'batchupdate') return;
    var next = sessionStorage.getItem('daily_next');
    sessionStorage.removeItem('daily_next');
    if (s.cpAddAccount) { cp_daily.PerformCallback(s.cpCusName); return; }
    if (next && !s.GetMainElement().querySelector('.dxgvRowError')) cp_daily.PerformCallback(next);
  }
</script>
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel1" runat="server" ClientInstanceName="cp_daily" OnCallback="ASPxCallbackPanel1_Callback">
  <PanelCollection>
    <dx:PanelContent>
      <dx:ASPxHiddenField ID="hf_opt" runat="server" />
      <dx:ASPxFormLayout ID="ASPxFormLayout1" runat="server" DataSourceID="SqlDataSource1" ColCount="2">
        <Items>
          <dx:LayoutGroup Caption="قيد يومية" ColCount="2">
            <Items>
              <dx:LayoutItem Caption="رقم القيد" FieldName="p_id"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer>
                <dx:ASPxTextBox ID="tr_id" runat="server" ReadOnly="true" />
              </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
              <dx:LayoutItem Caption="الرقم المرجعي" FieldName="p_ref_no"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer>
                <dx:ASPxSpinEdit ID="doc_ref_no" runat="server" NumberType="Integer" />
              </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
              <dx:LayoutItem Caption="التاريخ" FieldName="date_"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer>
                <dx:ASPxDateEdit ID="date_" runat="server" />
              </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
              <dx:LayoutItem Caption="العملة" FieldName="p_curr_id"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer>
                <dx:ASPxComboBox ID="curr" runat="server" DataSourceID="SqlDataSource_curr" TextField="name" ValueField="id" ValueType="System.Int32" />
              </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
              <dx:LayoutItem Caption="البيان" FieldName="p_remarks"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer>
                <dx:ASPxTextBox ID="remarks" runat="server" />
              </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
            </Items>
          </dx:LayoutGroup>
        </Items>
      </dx:ASPxFormLayout>
      <dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid_daily" DataSourceID="SqlDataSource_gv" KeyFieldName="id"
          AutoGenerateColumns="False" OnBatchUpdate="ASPxGridView1_BatchUpdate" OnRowValidating="ASPxGridView1_RowValidating"
          OnInitNewRow="ASPxGridView1_InitNewRow" OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText">
        <ClientSideEvents EndCallback="daily_grid_end" />
        <SettingsEditing Mode="Batch" />
        <SettingsPager Mode="ShowAllRecords" />
        <SettingsDataSecurity AllowInsert="True" AllowEdit="True" AllowDelete="True" />
        <Columns>
          <dx:GridViewCommandColumn ShowDeleteButton="True" />
          <dx:GridViewDataComboBoxColumn FieldName="cus_name" Caption="الحساب">
            <PropertiesComboBox DataSourceID="SqlDataSource_accounts" TextField="name" ValueField="id" ValueType="System.String" DropDownStyle="DropDown" />
          </dx:GridViewDataComboBoxColumn>
          <dx:GridViewDataSpinEditColumn FieldName="cr_amount" Caption="مدين" />
          <dx:GridViewDataSpinEditColumn FieldName="db_amount" Caption="دائن" />
          <dx:GridViewDataComboBoxColumn FieldName="curr_name" Caption="العملة">
            <PropertiesComboBox DataSourceID="SqlDataSource_curr" TextField="name" ValueField="id" ValueType="System.Int32" />
          </dx:GridViewDataComboBoxColumn>
          <dx:GridViewDataTextColumn FieldName="remarks" Caption="البيان" />
          <dx:GridViewDataComboBoxColumn FieldName="cc_cus_id" Caption="مركز التكلفة" Visible="False">
            <PropertiesComboBox DataSourceID="SqlDataSource_cc" TextField="name" ValueField="id" ValueType="System.Int32" />
          </dx:GridViewDataComboBoxColumn>
        </Columns>
        <TotalSummary>
          <dx:ASPxSummaryItem FieldName="db_amount" SummaryType="Sum" Tag="C1_Sum" ShowInColumn="db_amount" />
          <dx:ASPxSummaryItem FieldName="cr_amount" SummaryType="Sum" Tag="C2_Sum" ShowInColumn="cr_amount" />
        </TotalSummary>
      </dx:ASPxGridView>
      <dx:ASPxButton ID="btn_add" runat="server" Text="حفظ" AutoPostBack="false">
        <ClientSideEvents Click="function(s,e){ daily_save(); }" />
      </dx:ASPxButton>
      <dx:ASPxButton ID="btn_delete" runat="server" Text="حذف" AutoPostBack="false">
        <ClientSideEvents Click="function(s,e){ if (confirm('حذف القيد؟')) cp_daily.PerformCallback('-1'); }" />
      </dx:ASPxButton>
    </dx:PanelContent>
  </PanelCollection>
</dx:ASPxCallbackPanel>
<uc:add_account ID="add_account" runat="server" />
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select a.p_id, a.p_ref_no, a.date_, a.p_remarks, a.p_curr_id from tr_p_temps a
    where a.session_id = ? and a.user_id = ? and a.bill_id = -2 and a.p_id::text = ? order by a.no_ limit 1">
  <SelectParameters>
    <asp:SessionParameter Name="session_id" SessionField="session_id" />
    <asp:SessionParameter Name="user_id" SessionField="user_id" Type="Int32" />
    <asp:SessionParameter Name="p_id" SessionField="daily_tr_id" DefaultValue="-" />
  </SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_gv" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select a.no_ id, a.cus_id::text cus_name, case when a.in_ &lt; 0 then a.out end db_amount, case when a.in_ &gt; 0 then a.out end cr_amount,
      a.curr_id curr_name, a.remarks, a.cc_cus_id from tr_p_temps a where a.session_id = ? and a.user_id = ? and a.bill_id = -2 order by a.no_">
  <SelectParameters>
    <asp:SessionParameter Name="session_id" SessionField="session_id" />
    <asp:SessionParameter Name="user_id" SessionField="user_id" Type="Int32" />
  </SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_accounts" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select id::text id, name from customers where comp_id = ? order by name">
  <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" Type="Int32" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_curr" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select id, name from currency order by id" />
<asp:SqlDataSource ID="SqlDataSource_cc" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select id, name from cc_customers where comp_id = ? order by name">
  <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" Type="Int32" /></SelectParameters>
</asp:SqlDataSource>
