<%@ Control Language="C#" Inherits="userControls_bill_edit" %>
<%@ Register Src="~/userControls/add_cash_account.ascx" TagPrefix="uc" TagName="add_cash_account" %>
<%@ Register Src="~/userControls/add_account.ascx" TagPrefix="uc" TagName="add_account" %>
<%@ Register Src="~/userControls/add_item.ascx" TagPrefix="uc" TagName="add_item" %>
<%@ Register Src="~/userControls/add_curr_price.ascx" TagPrefix="uc" TagName="add_curr_price" %>
<asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
<script>
  // A new line's item asks the server for its units, its unit for its price (the unit combo's ItemsRequestedByFilterCondition
  // binds the item's units, or gives cpPrice).
  function bill_new_row() { return document.querySelector('tr.dxgvBatchNewRow'); }
  function bill_item_units() {
    var item = bill_cell('item_id');
    if (!item || !item.value) return;
    h_item_id.Set('cbVal', item.value);
    dxs.post(cmb_unit.uniqueID, 'filter|');
  }
  function bill_cell(name) { var r = bill_new_row(); return r && r.querySelector('[data-field=' + name + ']'); }
  function bill_unit_price() {
    var item = bill_cell('item_id'), unit = bill_cell('unit_id');
    if (!item || !unit || !item.value || !unit.value) return;
    h_item_id.Set('cbVal', '-1');
    hf.Set('cpVal', '-1|' + item.value + '|' + unit.value);
    dxs.post(cmb_unit.uniqueID, 'filter|' + unit.value);
  }
  document.addEventListener('DOMContentLoaded', function () {
    var item = bill_cell('item_id'), unit = bill_cell('unit_id');
    if (item) item.addEventListener('change', bill_item_units);
    if (unit) unit.addEventListener('change', bill_unit_price);
    // a name typed in the account's search box is the account (a new one is offered on save)
    var f = document.getElementById(cus_name.id + '_F');
    if (f) f.addEventListener('change', function () { if (f.value) cus_name.SetValue(f.value); });
    setTimeout(function () {
      var price = bill_cell('item_price');
      var units = window.cmb_unit && cmb_unit.GetInputElement(), unit = bill_cell('unit_id'), item = bill_cell('item_id');
      if (unit && item && item.value && units && units.options.length > 1) {   // the units of the line's item only
        var chosen = unit.value;
        unit.innerHTML = units.innerHTML;
        unit.value = chosen;
        if (unit.selectedIndex < 1) { unit.selectedIndex = 1; if (cmb_unit.options.callback) return bill_unit_price(); }
      }
      if (!window.cmb_unit || !cmb_unit.options.callback) return;
      if (cmb_unit.cpPrice != null && price) price.value = cmb_unit.cpPrice;
      hf.Remove('cbVal'); // the unit callback's own mark, not a chosen fund: the fund stays as it was
    }, 0);
  });
</script>
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel1" runat="server" ClientInstanceName="cp" OnCallback="ASPxCallbackPanel1_Callback">
  <PanelCollection>
    <dx:PanelContent>
      <dx:ASPxHiddenField ID="hf" runat="server" ClientInstanceName="hf" />
      <dx:ASPxHiddenField ID="hf_tr_id" runat="server" ClientInstanceName="hf_tr_id" />
      <dx:ASPxHiddenField ID="hf_b_tr_id" runat="server" ClientInstanceName="hf_b_tr_id" />
      <dx:ASPxHiddenField ID="hf_opt" runat="server" ClientInstanceName="hf_opt" />
      <dx:ASPxHiddenField ID="hf_change" runat="server" ClientInstanceName="hf_change" />
      <dx:ASPxHiddenField ID="h_item_id" runat="server" ClientInstanceName="h_item_id" />
      <dx:ASPxTextBox ID="h_comp_id" runat="server" ClientVisible="false" />
      <dx:ASPxFormLayout ID="ASPxFormLayout1" runat="server" DataSourceID="SqlDataSource1" OnLayoutItemDataBound="ASPxFormLayout1_LayoutItemDataBound">
        <Items>
          <dx:LayoutGroup Name="form_title" Caption="فاتورة بيع" ColCount="3">
            <Items>
              <dx:LayoutItem Caption="رقم الفاتورة" FieldName="bill_no2"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer>
                <dx:ASPxSpinEdit ID="doc_ref_no" runat="server" NumberType="Integer" /></dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
              <dx:LayoutItem Caption="رقم القيد" FieldName="id"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer>
                <dx:ASPxTextBox ID="tr_id" runat="server" ReadOnly="true" /></dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
              <dx:LayoutItem Caption="التاريخ" FieldName="date_"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer>
                <dx:ASPxDateEdit ID="date_" runat="server" /></dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
              <dx:LayoutItem Caption="تاريخ الاستحقاق" FieldName="due_date"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer>
                <dx:ASPxDateEdit ID="due_date" runat="server" /></dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
              <dx:LayoutItem Caption="الفرع" FieldName="br_id"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer>
                <dx:ASPxComboBox ID="br_name" runat="server" DataSourceID="SqlDataSource_branches" TextField="name" ValueField="id" /></dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
              <dx:LayoutItem Caption="نوع الفاتورة" FieldName="bill_type"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer>
                <dx:ASPxRadioButtonList ID="ASPxRadioButtonList2" runat="server" DataSourceID="SqlDataSource_tran_type" TextField="name" ValueField="id" RepeatDirection="Horizontal">
                  <ClientSideEvents ValueChanged="function(s,e){ cp.PerformCallback('4'); }" />
                </dx:ASPxRadioButtonList></dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
              <dx:LayoutItem Caption="الصندوق" FieldName="fund_name"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer>
                <dx:ASPxHyperLink ID="fund_name" runat="server" NavigateUrl="javascript:popup_add_cash.Show();" /></dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
              <dx:LayoutItem Name="l_cus_name" Caption="العميل" FieldName="cus_id"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer>
                <dx:ASPxComboBox ID="cus_name" runat="server" ClientInstanceName="cus_name" DataSourceID="SqlDataSource_accounts" TextField="acc_name" ValueField="id"
                    OnItemsRequestedByFilterCondition="ASPxComboBox_OnItemsRequestedByFilterCondition_SQL" OnItemRequestedByValue="ASPxComboBox_OnItemRequestedByValue_SQL" /></dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
              <dx:LayoutItem Caption="العملة" FieldName="curr_id"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer>
                <dx:ASPxComboBox ID="curr" runat="server" DataSourceID="SqlDataSource_curr" TextField="name" ValueField="id" /></dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
              <dx:LayoutItem Caption="مركز التكلفة" FieldName="cc_cus_id"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer>
                <dx:ASPxComboBox ID="cc_cus_id" runat="server" DataSourceID="SqlDataSource_cc_customers" TextField="name" ValueField="id" /></dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
              <dx:LayoutItem Caption="مرتجع" FieldName="is_back"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer>
                <dx:ASPxCheckBox ID="chk_is_back" runat="server" /></dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
              <dx:LayoutItem Caption="ملاحظات" FieldName="remarks"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer>
                <dx:ASPxTextBox ID="remarks" runat="server" /></dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
              <dx:LayoutItem Caption="المبلغ" FieldName="amount"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer>
                <dx:ASPxSpinEdit ID="amount" runat="server" ReadOnly="true" /></dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
              <dx:LayoutItem Caption="الضريبة" FieldName="tax_amount"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer>
                <dx:ASPxSpinEdit ID="ASPxFormLayout1_E1" runat="server" ReadOnly="true" /></dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
              <dx:LayoutItem Caption="الخصم" FieldName="discount"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer>
                <dx:ASPxSpinEdit ID="discount" runat="server"><ClientSideEvents ValueChanged="function(s,e){ cp.PerformCallback('2'); }" /></dx:ASPxSpinEdit>
                <dx:ASPxRadioButtonList ID="discount_type" runat="server" DataSourceID="SqlDataSource_discount_type" TextField="name" ValueField="id" RepeatDirection="Horizontal">
                  <ClientSideEvents ValueChanged="function(s,e){ cp.PerformCallback('2'); }" />
                </dx:ASPxRadioButtonList></dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
              <dx:LayoutItem Name="paid_amount" Caption="المبلغ المدفوع"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer>
                <dx:ASPxSpinEdit ID="p_amount" runat="server"><ClientSideEvents ValueChanged="function(s,e){ cp.PerformCallback('12'); }" /></dx:ASPxSpinEdit>
                <dx:ASPxLabel ID="label_error" runat="server" ForeColor="Red" /></dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
            </Items>
          </dx:LayoutGroup>
        </Items>
      </dx:ASPxFormLayout>
      <dx:ASPxComboBox ID="cmb_unit" runat="server" ClientInstanceName="cmb_unit" ClientVisible="false" TextField="name" ValueField="name"
          OnInit="OnInit_unit" OnItemRequestedByValue="OnItemRequestedByValue" OnItemsRequestedByFilterCondition="OnItemsRequestedByFilterConditionX" />
      <dx:ASPxHint ID="ASPxHint1" runat="server" />
      <dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid" DataSourceID="SqlDataSource_gv" KeyFieldName="id" AutoGenerateColumns="False"
          OnBatchUpdate="ASPxGridView1_BatchUpdate" OnRowDeleted="ASPxGridView1_RowDeleted" OnRowDeleting="ASPxGridView1_RowDeleting"
          OnRowUpdating="ASPxGridView1_RowUpdating" OnRowValidating="ASPxGridView1_RowValidating" OnInitNewRow="ASPxGridView1_InitNewRow"
          OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText" OnCustomCallback="ASPxGridView1_CustomCallback">
        <SettingsEditing Mode="Batch" />
        <SettingsPager Mode="ShowAllRecords" />
        <SettingsDataSecurity AllowInsert="True" AllowEdit="True" AllowDelete="True" />
        <Columns>
          <dx:GridViewCommandColumn ShowDeleteButton="True" />
          <dx:GridViewDataComboBoxColumn FieldName="item_id" Caption="الصنف">
            <PropertiesComboBox DataSourceID="SqlDataSource_items" TextField="name" ValueField="item_id" ValueType="System.Int32" />
          </dx:GridViewDataComboBoxColumn>
          <dx:GridViewDataComboBoxColumn FieldName="unit_id" Caption="الوحدة">
            <PropertiesComboBox DataSourceID="SqlDataSource_unit_names" TextField="name" ValueField="name" />
          </dx:GridViewDataComboBoxColumn>
          <dx:GridViewDataSpinEditColumn FieldName="qty" Caption="الكمية" />
          <dx:GridViewDataSpinEditColumn FieldName="item_price" Caption="السعر" />
          <dx:GridViewDataSpinEditColumn FieldName="item_total" Caption="المبلغ" />
          <dx:GridViewDataComboBoxColumn FieldName="tax_id" Caption="الضريبة">
            <PropertiesComboBox DataSourceID="SqlDataSource_tax" TextField="name" ValueField="id" ValueType="System.Int32" />
          </dx:GridViewDataComboBoxColumn>
          <dx:GridViewDataTextColumn FieldName="remark" Caption="ملاحظات" />
          <dx:GridViewDataDateColumn FieldName="e_date" Caption="تاريخ الانتهاء" Visible="False" />
          <dx:GridViewDataDateColumn FieldName="item_date" Caption="تاريخ الانتهاء" Visible="False" />
          <dx:GridViewDataCheckColumn FieldName="selected" Caption="مرتجع" Visible="False">
            <PropertiesCheckEdit ValueType="System.Int32" ValueChecked="1" ValueUnchecked="0" />
          </dx:GridViewDataCheckColumn>
        </Columns>
        <TotalSummary>
          <dx:ASPxSummaryItem FieldName="item_total" SummaryType="Sum" Tag="C1_Sum" />
          <dx:ASPxSummaryItem FieldName="t_val" SummaryType="Sum" Tag="C2_Sum" />
        </TotalSummary>
      </dx:ASPxGridView>
      <div id="bill_totals" style="white-space:pre-line"><%= GetTotalSummaryValue() %></div>
      <p>
        <dx:ASPxButton ID="btn_add" runat="server" Text="حفظ" AutoPostBack="false"><ClientSideEvents Click="function(s,e){ cp.PerformCallback('1'); }" /></dx:ASPxButton>
        <dx:ASPxButton ID="btn_print" runat="server" Text="حفظ وطباعة" AutoPostBack="false"><ClientSideEvents Click="function(s,e){ cp.PerformCallback('5'); }" /></dx:ASPxButton>
        <dx:ASPxButton ID="btn_delete" runat="server" Text="حذف" AutoPostBack="false"><ClientSideEvents Click="function(s,e){ if (confirm('حذف الفاتورة؟')) cp.PerformCallback('-1'); }" /></dx:ASPxButton>
        <input id="new_item_name" placeholder="صنف غير موجود" />
        <input type="button" value="صنف جديد" onclick="cp.PerformCallback(document.getElementById('new_item_name').value)" />
        <input type="button" value="مرتجع من هذه الفاتورة" onclick="cp.PerformCallback('6')" />
        <input type="button" value="فاتورة جديدة" onclick="cp.PerformCallback('-300')" />
      </p>
    </dx:PanelContent>
  </PanelCollection>
</dx:ASPxCallbackPanel>
<uc:add_cash_account ID="add_cash_account" runat="server" />
<uc:add_account ID="add_account" runat="server" />
<uc:add_item ID="add_item" runat="server" />
<uc:add_curr_price ID="add_curr_price" runat="server" />
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select b.id, b.bill_no2, b.date_, b.due_date, b.br_id, b.bill_type, b.cus_id, b.curr_id, b.cc_cus_id, b.is_back, b.remarks, b.amount, b.tax_amount,
    b.discount_id, case when b.discount_id = 0 then round(b.d_amount * 100 / nullif(x.total, 0), 2) else b.d_amount end discount,
    (select c.name from customers c where c.id = b.cash_id and c.comp_id = b.comp_id) fund_name
    from bills b, lateral (select sum(l.qty * (l.cost_price + l.sls_u_price) * coalesce(l.u_val, 1)) total from bill_transactions l where l.bill_id = b.id) x
    where b.id = ? and b.tr_type = ?">
  <SelectParameters>
    <asp:SessionParameter Name="id" SessionField="bill_tr_id" Type="Int32" />
    <asp:Parameter Name="tr_type" Type="Int32" DefaultValue="1" />
  </SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_gv" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select t.no_ id, t.item_id, n.name unit_id, t.qty, round(t.price * coalesce(t.u_val, 1), 4) item_price,
    round(t.qty * t.price * coalesce(t.u_val, 1), 4) item_total, t.remark, t.tax_id, coalesce(t.t_val, 0) t_val, t.e_date, t.e_date item_date, 1 selected
    from items_temp t left join units n on n.id = t.unit_id where t.session_id = ? and t.user_id = ? order by t.no_">
  <SelectParameters>
    <asp:SessionParameter Name="session_id" SessionField="session_id" Type="String" DefaultValue="-" />
    <asp:SessionParameter Name="user_id" SessionField="user_id" Type="Int32" DefaultValue="-1" />
  </SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_items" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select id item_id, name from items where comp_id = ? order by name">
  <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" Type="Int32" DefaultValue="0" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_units" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select n.name from unit_item u join units n on n.id = u.unit_id where u.item_id = ? order by u.u_val">
  <SelectParameters><asp:Parameter Name="item_id" Type="Int32" DefaultValue="0" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_unit_names" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select name from units order by id" />
<asp:SqlDataSource ID="SqlDataSource_tax" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select -1 id, 'بدون' as name union all select id, name from tax order by id" />
<asp:SqlDataSource ID="SqlDataSource_branches" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select id, name from branches where comp_id = ? order by id">
  <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" Type="Int32" DefaultValue="0" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_accounts" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select id, name acc_name from customers where comp_id = ? order by name">
  <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" Type="Int32" DefaultValue="0" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_curr" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select id, name from currency order by id" />
<asp:SqlDataSource ID="SqlDataSource_cc_customers" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select id, name from cc_customers where comp_id = ? order by name">
  <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" Type="Int32" DefaultValue="0" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_tran_type" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select id, name from bill_type where id in (1, 2) order by id" />
<asp:SqlDataSource ID="SqlDataSource_discount_type" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select 0 id, 'نسبة %' as name union all select 1, 'مبلغ'" />
<asp:SqlDataSource ID="SqlDataSource_end_date" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select distinct e_date from bill_transactions where e_date is not null order by e_date" />
<asp:SqlDataSource ID="SqlDataSource_end_date2" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select distinct e_date from items where e_date is not null order by e_date" />
