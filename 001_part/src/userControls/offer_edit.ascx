<%@ Control Language="C#" Inherits="userControls_offer_edit" %>
<%@ Register Src="~/userControls/add_item.ascx" TagPrefix="uc" TagName="add_item" %>
<h2>عرض سعر</h2>
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel1" runat="server" ClientInstanceName="cp" OnCallback="ASPxCallbackPanel1_Callback">
  <ClientSideEvents Init="function(s,e){ doc_lines.done(s); }" />
  <PanelCollection>
    <dx:PanelContent>
      <dx:ASPxHiddenField ID="hf_opt" runat="server" ClientInstanceName="hf_opt" />
      <dx:ASPxHiddenField ID="hf" runat="server" ClientInstanceName="hf" />
      <dx:ASPxHiddenField ID="h_item_id" runat="server" ClientInstanceName="h_item_id" />
      <dx:ASPxTextBox ID="h_comp_id" runat="server" ClientVisible="false" />
      <dx:ASPxFormLayout ID="ASPxFormLayout1" runat="server" ColCount="3" DataSourceID="SqlDataSource1"
          OnDataBinding="ASPxFormLayout1_DataBinding" OnLayoutItemDataBound="ASPxFormLayout1_LayoutItemDataBound">
        <Items>
          <dx:LayoutItem Caption="الرقم"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
            <dx:ASPxTextBox ID="tr_id" runat="server" ClientInstanceName="tr_id" ReadOnly="true" />
          </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
          <dx:LayoutItem Caption="رقم العرض" FieldName="bill_no2"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
            <dx:ASPxTextBox ID="doc_ref_no" runat="server" />
          </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
          <dx:LayoutItem Caption="التاريخ" FieldName="date_"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
            <dx:ASPxDateEdit ID="date_" runat="server" />
          </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
          <dx:LayoutItem Caption="العميل" FieldName="cus_id"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
            <dx:ASPxComboBox ID="cus_name" runat="server" DataSourceID="SqlDataSource_cus" TextField="name" ValueField="id" ValueType="System.Int32" />
          </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
          <dx:LayoutItem Caption="العملة" FieldName="curr_id"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
            <dx:ASPxComboBox ID="curr" runat="server" ClientInstanceName="curr" DataSourceID="SqlDataSource_curr" TextField="name" ValueField="id" ValueType="System.Int32"><ClientSideEvents ValueChanged="function(s,e){ cp.PerformCallback('2'); }" /></dx:ASPxComboBox>
          </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
          <dx:LayoutItem Caption="الفرع" FieldName="br_id"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
            <dx:ASPxComboBox ID="br_name" runat="server" ClientInstanceName="br_name" DataSourceID="SqlDataSource_br" TextField="name" ValueField="id" ValueType="System.Int32" />
          </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
          <dx:LayoutItem Caption="نوع الخصم" FieldName="discount_id"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
            <dx:ASPxComboBox ID="discount_type" runat="server"><Items><dx:ListEditItem Value="0" Text="نسبة %" /><dx:ListEditItem Value="1" Text="مبلغ" /></Items><ClientSideEvents ValueChanged="function(s,e){ cp.PerformCallback('2'); }" /></dx:ASPxComboBox>
          </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
          <dx:LayoutItem Caption="الخصم"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
            <dx:ASPxTextBox ID="discount" runat="server"><ClientSideEvents ValueChanged="function(s,e){ cp.PerformCallback('2'); }" /></dx:ASPxTextBox>
          </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
          <dx:LayoutItem Caption="ملاحظات" FieldName="remarks"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
            <dx:ASPxTextBox ID="remarks" runat="server" />
          </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
          <dx:LayoutItem Caption="" FieldName="fund_name"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
            <dx:ASPxHyperLink ID="fund_name" runat="server" />
          </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
        </Items>
      </dx:ASPxFormLayout>
      <p>
        <dx:ASPxButton ID="btn_add" runat="server" Text="حفظ" AutoPostBack="false"><ClientSideEvents Click="function(s,e){ cp.PerformCallback('1'); }" /></dx:ASPxButton>
        <dx:ASPxButton ID="btn_delete" runat="server" Text="حذف" AutoPostBack="false"><ClientSideEvents Click="function(s,e){ if (confirm('حذف العرض؟')) cp.PerformCallback('-1'); }" /></dx:ASPxButton>
        <dx:ASPxButton ID="btn_print" runat="server" Text="طباعة" AutoPostBack="false"><ClientSideEvents Click="function(s,e){ cp.PerformCallback('5'); }" /></dx:ASPxButton>
        <a href="report_offer.aspx">عروض الأسعار</a>
      </p>
      <dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid" DataSourceID="SqlDataSource_gv" KeyFieldName="id" AutoGenerateColumns="False"
          OnBatchUpdate="ASPxGridView1_BatchUpdate" OnRowValidating="ASPxGridView1_RowValidating" OnInitNewRow="ASPxGridView1_InitNewRow"
          OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText">
        <ClientSideEvents Init="function(s,e){ doc_lines.init(s, 'offer'); }" />
        <SettingsEditing Mode="Batch" />
        <SettingsDataSecurity AllowInsert="True" AllowEdit="True" AllowDelete="True" />
        <Columns>
          <dx:GridViewCommandColumn ShowDeleteButton="True" />
          <dx:GridViewDataTextColumn FieldName="item_id" Caption="الصنف (اسم، باركود أو رقم)" />
          <dx:GridViewDataTextColumn FieldName="item_name" Caption="اسم الصنف" ReadOnly="True" />
          <dx:GridViewDataComboBoxColumn FieldName="unit_id" Caption="الوحدة">
            <PropertiesComboBox TextField="name" ValueField="name" />
          </dx:GridViewDataComboBoxColumn>
          <dx:GridViewDataSpinEditColumn FieldName="qty" Caption="الكمية" />
          <dx:GridViewDataSpinEditColumn FieldName="item_price" Caption="السعر" />
          <dx:GridViewDataComboBoxColumn FieldName="tax_id" Caption="الضريبة">
            <PropertiesComboBox DataSourceID="SqlDataSource_tax" TextField="name" ValueField="id" ValueType="System.Int32" />
          </dx:GridViewDataComboBoxColumn>
          <dx:GridViewDataTextColumn FieldName="remark" Caption="ملاحظة" />
          <dx:GridViewDataTextColumn FieldName="item_total" Caption="الإجمالي" ReadOnly="True" />
          <dx:GridViewDataTextColumn FieldName="t_val" Caption="الضريبة" ReadOnly="True" />
          <dx:GridViewDataTextColumn FieldName="d_val" Caption="الخصم" ReadOnly="True" />
        </Columns>
        <TotalSummary>
          <dx:ASPxSummaryItem FieldName="item_total" SummaryType="Sum" Tag="C1_Sum" />
          <dx:ASPxSummaryItem FieldName="t_val" SummaryType="Sum" Tag="C2_Sum" />
          <dx:ASPxSummaryItem FieldName="d_val" SummaryType="Sum" Tag="C3_Sum" />
        </TotalSummary>
      </dx:ASPxGridView>
      <pre id="doc_totals"><%= GetTotalSummaryValue() %></pre>
    </dx:PanelContent>
  </PanelCollection>
</dx:ASPxCallbackPanel>
<uc:add_item ID="add_item" runat="server" />
<script src="../userControls/doc_lines.js"></script>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select bill_no2, date_, cus_id, curr_id, br_id, discount_id::text discount_id, remarks,
    coalesce((select name from customers c where c.id = b.cash_id and c.comp_id = b.comp_id), '') fund_name from bills2 b where comp_id = ? and id = ? and tr_type = ?">
  <SelectParameters>
    <asp:Parameter Name="comp_id" Type="Int32" />
    <asp:Parameter Name="tr_id" Type="Int32" />
    <asp:Parameter Name="tr_type" Type="Int32" />
  </SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_cus" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select id, name from customers where comp_id = ? and acc_p_id::text like '123%' order by name">
  <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" Type="Int32" DefaultValue="0" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_curr" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select id, name from currency order by id" />
<asp:SqlDataSource ID="SqlDataSource_tax" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select -1 id, 'بدون' as name union all select id, name from tax order by id" />
<asp:SqlDataSource ID="SqlDataSource_br" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select id, name from branches where comp_id = ? order by id">
  <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" Type="Int32" DefaultValue="0" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_gv" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select t.no_ id, t.item_id, i.name item_name, u.name unit_id, t.qty, round(t.price * coalesce(t.u_val, 1), 4) item_price, t.tax_id, t.remark,
    coalesce(t.qty * t.price * coalesce(t.u_val, 1), 0) item_total, coalesce(t.t_val, 0) t_val, coalesce(t.d_val, 0) d_val
    from items_temp t left join items i on i.id = t.item_id left join units u on u.id = t.unit_id where t.user_id = ? and t.session_id = ? order by t.no_">
  <SelectParameters>
    <asp:Parameter Name="user_id" Type="Int32" />
    <asp:SessionParameter Name="session_id" SessionField="session_id" Type="String" />
  </SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_units" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select n.name from unit_item u join units n on n.id = u.unit_id where u.item_id = ? order by u.u_val">
  <SelectParameters><asp:Parameter Name="item_id" Type="Int32" /></SelectParameters>
</asp:SqlDataSource>
