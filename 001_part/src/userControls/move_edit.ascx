<%@ Control Language="C#" Inherits="userControls_move_edit" %>
<%@ Register Src="~/userControls/add_item.ascx" TagPrefix="uc" TagName="add_item" %>
<h2>تحويل مخزني</h2>
<p id="doc_msg" style="color:green"></p>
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
          <dx:LayoutItem Caption="رقم التحويل" FieldName="bill_no2"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
            <dx:ASPxTextBox ID="doc_ref_no" runat="server" />
          </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
          <dx:LayoutItem Caption="التاريخ" FieldName="date_"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
            <dx:ASPxDateEdit ID="date_" runat="server" />
          </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
          <dx:LayoutItem Caption="من الفرع" FieldName="br_id"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
            <dx:ASPxComboBox ID="br_name" runat="server" ClientInstanceName="br_name" DataSourceID="SqlDataSource_br" TextField="name" ValueField="id" ValueType="System.Int32">
              <ClientSideEvents ValueChanged="function(s,e){ cp.PerformCallback('7'); }" />
            </dx:ASPxComboBox>
          </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
          <dx:LayoutItem Caption="إلى الفرع" FieldName="to_br_id"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
            <dx:ASPxComboBox ID="to_br_name" runat="server" DataSourceID="SqlDataSource_to_br" TextField="name" ValueField="id" ValueType="System.Int32" />
          </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
          <dx:LayoutItem Caption="ملاحظات" FieldName="remarks"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
            <dx:ASPxTextBox ID="remarks" runat="server" />
          </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
          <dx:LayoutItem Caption="المبلغ" FieldName="amount"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
            <dx:ASPxButtonEdit ID="amount" runat="server" ReadOnly="true" />
          </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
        </Items>
      </dx:ASPxFormLayout>
      <p>
        <dx:ASPxButton ID="btn_add" runat="server" Text="حفظ" AutoPostBack="false"><ClientSideEvents Click="function(s,e){ cp.PerformCallback('1'); }" /></dx:ASPxButton>
        <dx:ASPxButton ID="btn_delete" runat="server" Text="حذف" AutoPostBack="false"><ClientSideEvents Click="function(s,e){ if (confirm('حذف التحويل؟')) cp.PerformCallback('-1'); }" /></dx:ASPxButton>
        <dx:ASPxButton ID="btn_print" runat="server" Text="طباعة" AutoPostBack="false"><ClientSideEvents Click="function(s,e){ cp.PerformCallback('5'); }" /></dx:ASPxButton>
        <a href="add_move.aspx?id=0">تحويل جديد</a>
      </p>
      <dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid" DataSourceID="SqlDataSource_gv" KeyFieldName="id" AutoGenerateColumns="False"
          OnBatchUpdate="ASPxGridView1_BatchUpdate" OnRowValidating="ASPxGridView1_RowValidating" OnInitNewRow="ASPxGridView1_InitNewRow"
          OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText">
        <ClientSideEvents Init="function(s,e){ doc_lines.init(s, 'move'); }" />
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
          <dx:GridViewDataComboBoxColumn FieldName="item_date" Caption="تاريخ الانتهاء" Visible="False" />
          <dx:GridViewDataTextColumn FieldName="remark" Caption="ملاحظة" />
          <dx:GridViewDataTextColumn FieldName="item_total" Caption="الإجمالي" ReadOnly="True" />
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
  SelectCommand="select bill_no2, date_, br_id, to_br_id, remarks, amount from bills where id = ? and tr_type = ?">
  <SelectParameters>
    <asp:Parameter Name="tr_id" Type="Int32" />
    <asp:Parameter Name="tr_type" Type="Int32" />
  </SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_br" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select id, name from branches where comp_id = ? order by id">
  <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" Type="Int32" DefaultValue="0" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_to_br" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select id, name from branches where comp_id = ? and id &lt;&gt; coalesce(nullif(?, -1), (select br_id from users where id = ?)) order by id">
  <SelectParameters>
    <asp:SessionParameter Name="comp_id" SessionField="comp_id" Type="Int32" DefaultValue="0" />
    <asp:ControlParameter Name="br_id" ControlID="br_name" PropertyName="Value" Type="Int32" DefaultValue="-1" />
    <asp:SessionParameter Name="user_id" SessionField="user_id" Type="Int32" />
  </SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_gv" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select t.no_ id, t.item_id, i.name item_name, u.name unit_id, t.qty, t.e_date item_date, t.remark,
    coalesce(t.qty * t.price * coalesce(t.u_val, 1), 0) item_total, coalesce(t.t_val, 0) t_val, coalesce(t.d_val, 0) d_val
    from items_temp t left join items i on i.id = t.item_id left join units u on u.id = t.unit_id where t.user_id = ? and t.session_id = ? order by t.no_">
  <SelectParameters>
    <asp:SessionParameter Name="user_id" SessionField="user_id" Type="Int32" />
    <asp:SessionParameter Name="session_id" SessionField="session_id" Type="String" />
  </SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_units" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select n.name from unit_item u join units n on n.id = u.unit_id where u.item_id = ? order by u.u_val">
  <SelectParameters><asp:Parameter Name="item_id" Type="Int32" DefaultValue="0" /></SelectParameters>
</asp:SqlDataSource>
