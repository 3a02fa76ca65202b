<%@ Control Language="C#" Inherits="userControls_transactions_doc_in" %>
<%@ Register Src="~/userControls/add_account.ascx" TagPrefix="uc" TagName="add_account" %>
<%@ Register Src="~/userControls/add_curr_price.ascx" TagPrefix="uc" TagName="add_curr_price" %>
<%@ Register Src="~/userControls/add_curr_price_tr.ascx" TagPrefix="uc" TagName="add_curr_price_tr" %>
<script>
  // Save, print: the grid's lines are saved first (batch), then the voucher (callback 1 / 5).
  function doc_save(next) { sessionStorage.setItem('doc_next', next); grid_doc.UpdateEdit(); }
  function doc_grid_end(s, e) {
    if (e.command != 'batchupdate') return;
    var next = sessionStorage.getItem('doc_next');
    sessionStorage.removeItem('doc_next');
    if (s.cpAddAccount) { cp_doc.PerformCallback(s.cpCusName); return; }
    if (next && !s.GetMainElement().querySelector('.dxgvRowError')) cp_doc.PerformCallback(next);
  }
  function doc_cp_end(s, e) {
    if (s.cp_redirect2) window.location.href = s.cp_redirect_url2;
    else if (s.cp_redirect) window.location.href = s.cp_redirect_url;
  }
  function doc_rates() { hf_bill_id.Set('cpVal', '-3'); pc_curr_tr.Show(); cp_curr_tr.PerformCallback('-1'); }
</script>
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel1" runat="server" ClientInstanceName="cp_doc" OnCallback="ASPxCallbackPanel1_Callback">
  <ClientSideEvents EndCallback="doc_cp_end" />
  <PanelCollection>
    <dx:PanelContent>
      <dx:ASPxHiddenField ID="hf" runat="server" ClientInstanceName="hf_doc" />
      <dx:ASPxHiddenField ID="hf_opt" runat="server" ClientInstanceName="hf_opt" />
      <dx:ASPxTextBox ID="h_comp_id" runat="server" ClientVisible="false" />
      <dx:ASPxFormLayout ID="ASPxFormLayout1" runat="server" DataSourceID="SqlDataSource1" ColCount="2"
          OnDataBinding="ASPxFormLayout1_DataBinding">
        <Items>
          <dx:LayoutGroup Name="form_title" Caption="سند قبض" ColCount="2">
            <Items>
              <dx:LayoutItem Caption="نوع السند" FieldName="tr_type"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer>
                <dx:ASPxRadioButtonList ID="ASPxRadioButtonList2" runat="server" ValueType="System.Int32" RepeatDirection="Horizontal">
                  <Items><dx:ListEditItem Value="5" Text="سند قبض" /><dx:ListEditItem Value="6" Text="سند صرف" /></Items>
                  <ClientSideEvents ValueChanged="function(s,e){ cp_doc.PerformCallback('4'); }" />
                </dx:ASPxRadioButtonList>
              </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
              <dx:LayoutItem Caption="طريقة الدفع" FieldName="pay_id"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer>
                <dx:ASPxRadioButtonList ID="ASPxRadioButtonList3" runat="server" ValueType="System.Int32" RepeatDirection="Horizontal">
                  <Items><dx:ListEditItem Value="0" Text="نقدي" /><dx:ListEditItem Value="1" Text="شيك / بنك" /></Items>
                  <ClientSideEvents ValueChanged="function(s,e){ cp_doc.PerformCallback('14'); }" />
                </dx:ASPxRadioButtonList>
              </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
              <dx:LayoutItem Caption="رقم القيد" FieldName="p_id"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer>
                <dx:ASPxTextBox ID="tr_id" runat="server" ReadOnly="true" />
              </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
              <dx:LayoutItem Caption="رقم السند" FieldName="p_ref_no"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer>
                <dx:ASPxSpinEdit ID="doc_ref_no" runat="server" NumberType="Integer" />
              </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
              <dx:LayoutItem Caption="التاريخ" FieldName="date_"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer>
                <dx:ASPxDateEdit ID="date_" runat="server">
                  <ClientSideEvents ValueChanged="function(s,e){ cp_doc.PerformCallback('2'); }" />
                </dx:ASPxDateEdit>
              </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
              <dx:LayoutItem Name="fund_name_" Caption="ح/ الصندوق:-" FieldName="fund_name"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer>
                <dx:ASPxHyperLink ID="fund_name" runat="server" OnInit="fund_name_Init" />
              </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
              <dx:LayoutItem Caption="العملة" FieldName="p_curr_id"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer>
                <dx:ASPxComboBox ID="curr" runat="server" DataSourceID="SqlDataSource_curr" TextField="name" ValueField="id" ValueType="System.Int32">
                  <ClientSideEvents ValueChanged="function(s,e){ cp_doc.PerformCallback('2'); }" />
                </dx:ASPxComboBox>
                <dx:ASPxButton ID="curr_price_list" runat="server" Text="أسعار الصرف" AutoPostBack="false">
                  <ClientSideEvents Click="function(s,e){ doc_rates(); }" />
                </dx:ASPxButton>
              </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
              <dx:LayoutItem Caption="مركز التكلفة" FieldName="p_cc_cus_id"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer>
                <dx:ASPxComboBox ID="cc_cus_id" runat="server" DataSourceID="SqlDataSource_cc" TextField="name" ValueField="id" ValueType="System.Int32" />
              </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
              <dx:LayoutItem Caption="البيان" FieldName="p_remarks"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer>
                <dx:ASPxTextBox ID="remarks" runat="server" />
              </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
              <dx:LayoutItem Caption="المبلغ" FieldName="p_amount"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer>
                <dx:ASPxSpinEdit ID="amount" runat="server" />
              </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
            </Items>
          </dx:LayoutGroup>
          <dx:LayoutGroup Name="form_accounts" Caption="من حسابات:" />
        </Items>
      </dx:ASPxFormLayout>
      <%-- the lines are outside the layout: its DataBind() does not reach the grid's unsaved lines --%>
      <dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid_doc" DataSourceID="SqlDataSource_gv" KeyFieldName="id"
          AutoGenerateColumns="False" OnBatchUpdate="ASPxGridView1_BatchUpdate" OnRowValidating="ASPxGridView1_RowValidating"
          OnInitNewRow="ASPxGridView1_InitNewRow" OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText">
        <ClientSideEvents EndCallback="doc_grid_end" />
        <SettingsEditing Mode="Batch" />
        <SettingsPager Mode="ShowAllRecords" />
        <SettingsDataSecurity AllowInsert="True" AllowEdit="True" AllowDelete="True" />
        <Columns>
          <dx:GridViewCommandColumn ShowDeleteButton="True" />
          <dx:GridViewDataComboBoxColumn FieldName="cus_name" Caption="الحساب">
            <PropertiesComboBox DataSourceID="SqlDataSource_accounts" TextField="name" ValueField="id" ValueType="System.String" DropDownStyle="DropDown" />
          </dx:GridViewDataComboBoxColumn>
          <dx:GridViewDataSpinEditColumn FieldName="amount" Caption="المبلغ" />
          <dx:GridViewDataComboBoxColumn FieldName="curr_name" Caption="العملة">
            <PropertiesComboBox DataSourceID="SqlDataSource_curr" TextField="name" ValueField="id" ValueType="System.Int32" />
          </dx:GridViewDataComboBoxColumn>
          <dx:GridViewDataTextColumn FieldName="remarks" Caption="البيان" />
          <dx:GridViewDataComboBoxColumn FieldName="cc_cus_id" Caption="مركز التكلفة" Visible="False">
            <PropertiesComboBox DataSourceID="SqlDataSource_cc" TextField="name" ValueField="id" ValueType="System.Int32" />
          </dx:GridViewDataComboBoxColumn>
          <dx:GridViewDataTextColumn FieldName="cheque_no" Caption="رقم الشيك" Visible="False" />
          <dx:GridViewDataDateColumn FieldName="cheque_date" Caption="تاريخ الشيك" Visible="False" />
        </Columns>
        <TotalSummary><dx:ASPxSummaryItem FieldName="amount" SummaryType="Sum" Tag="C2_Sum" ShowInColumn="amount" /></TotalSummary>
      </dx:ASPxGridView>
      <dx:ASPxButton ID="btn_add" runat="server" Text="حفظ" AutoPostBack="false">
        <ClientSideEvents Click="function(s,e){ doc_save('1'); }" />
      </dx:ASPxButton>
      <dx:ASPxButton ID="btn_print" runat="server" Text="حفظ وطباعة" AutoPostBack="false">
        <ClientSideEvents Click="function(s,e){ doc_save('5'); }" />
      </dx:ASPxButton>
      <dx:ASPxButton ID="btn_delete" runat="server" Text="حذف" AutoPostBack="false">
        <ClientSideEvents Click="function(s,e){ if (confirm('حذف السند؟')) cp_doc.PerformCallback('-1'); }" />
      </dx:ASPxButton>
    </dx:PanelContent>
  </PanelCollection>
</dx:ASPxCallbackPanel>
<uc:add_account ID="add_account" runat="server" />
<uc:add_curr_price ID="add_curr_price" runat="server" />
<uc:add_curr_price_tr ID="add_curr_price_tr" runat="server" />
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select a.p_id, a.p_ref_no, a.date_, a.p_remarks, a.p_curr_id, a.p_cc_cus_id, a.pay_id, a.tr_type, a.p_amount,
    (select c.name from customers c where c.id = a.cash_id and c.comp_id = ?) fund_name
    from tr_p_temps a where a.session_id = ? and a.user_id = ? and a.p_id::text = ? order by a.no_ limit 1">
  <SelectParameters>
    <asp:SessionParameter Name="comp_id" SessionField="comp_id" Type="Int32" />
    <asp:SessionParameter Name="session_id" SessionField="session_id" />
    <asp:SessionParameter Name="user_id" SessionField="user_id" Type="Int32" />
    <asp:SessionParameter Name="p_id" SessionField="doc_tr_id" DefaultValue="-" />
  </SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_gv" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select a.no_ id, a.cus_id::text cus_name, a.out amount, a.curr_id curr_name, a.remarks, a.cc_cus_id, a.cheque_no, a.cheque_date
    from tr_p_temps a where a.session_id = ? and a.user_id = ? and a.bill_id = -3 order by a.no_">
  <SelectParameters>
    <asp:SessionParameter Name="session_id" SessionField="session_id" />
    <asp:SessionParameter Name="user_id" SessionField="user_id" Type="Int32" />
  </SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_accounts" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select id::text id, name from customers where comp_id = ? and name <> ? order by name">
  <SelectParameters>
    <asp:SessionParameter Name="comp_id" SessionField="comp_id" Type="Int32" />
    <asp:Parameter Name="fund_name" DefaultValue="-" ConvertEmptyStringToNull="false" />
  </SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_curr" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select id, name from currency order by id" />
<asp:SqlDataSource ID="SqlDataSource_cc" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select id, name from cc_customers where comp_id = ? order by name">
  <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" Type="Int32" /></SelectParameters>
</asp:SqlDataSource>
