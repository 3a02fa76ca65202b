<%@ Control Language="C#" Inherits="userControls_adj_edit" %>
<%@ Register Src="~/userControls/add_item.ascx" TagPrefix="uc" TagName="add_item" %>
<%@ Register Src="~/userControls/add_account.ascx" TagPrefix="uc" TagName="add_account" %>
<dx:ASPxHiddenField ID="hf" runat="server" ClientInstanceName="hf" />
<dx:ASPxHiddenField ID="hf_opt" runat="server" ClientInstanceName="hf_opt" />
<dx:ASPxHiddenField ID="h_item_id" runat="server" ClientInstanceName="h_item_id" />
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel1" runat="server" ClientInstanceName="cp" OnCallback="ASPxCallbackPanel1_Callback">
  <ClientSideEvents EndCallback="function(s,e){ var m = document.getElementById('adj_msg'); if (s.cp_redirect === true && s.cp_redirect_url) { window.location = s.cp_redirect_url; return; }
    if (s.cp_bill_succ === true) m.textContent = 'تم الحفظ'; else if (s.cp_error === true) m.textContent = 'لم يتم الحفظ'; }" />
  <PanelCollection>
    <dx:PanelContent>
      <dx:ASPxFormLayout ID="ASPxFormLayout1" runat="server" ColCount="2" DataSourceID="SqlDataSource1">
        <Items>
          <dx:LayoutGroup Name="form_title" Caption="تسوية مخزنية" ColCount="2">
            <Items>
              <dx:LayoutItem Caption="الرقم" FieldName="doc_ref_no">
                <LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                  <dx:ASPxSpinEdit ID="doc_ref_no" runat="server" NumberType="Integer" />
                  <dx:ASPxTextBox ID="tr_id" runat="server" ClientVisible="false" />
                  <dx:ASPxTextBox ID="h_comp_id" runat="server" ClientVisible="false" />
                </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection>
              </dx:LayoutItem>
              <dx:LayoutItem Caption="التاريخ" FieldName="date_">
                <LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                  <dx:ASPxDateEdit ID="date_" runat="server" />
                </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection>
              </dx:LayoutItem>
              <dx:LayoutItem Caption="الفرع" FieldName="br_name">
                <LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                  <dx:ASPxComboBox ID="br_name" runat="server" DataSourceID="SqlDataSource_branches" TextField="name" ValueField="id" ValueType="System.Int32" />
                </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection>
              </dx:LayoutItem>
              <dx:LayoutItem Caption="نوع التسوية" FieldName="adj_id">
                <LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                  <dx:ASPxRadioButtonList ID="ASPxRadioButtonList2" runat="server" ValueType="System.Int32" RepeatDirection="Horizontal">
                    <ClientSideEvents ValueChanged="function(s,e){ cp.PerformCallback('-400'); }" />
                    <Items>
                      <dx:ListEditItem Text="تسوية بالنقص" Value="1" />
                      <dx:ListEditItem Text="تسوية بالزيادة" Value="2" />
                      <dx:ListEditItem Text="إخراج" Value="3" />
                      <dx:ListEditItem Text="إدخال" Value="4" />
                    </Items>
                  </dx:ASPxRadioButtonList>
                </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection>
              </dx:LayoutItem>
              <dx:LayoutItem Caption="المبلغ" FieldName="amount">
                <LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                  <dx:ASPxSpinEdit ID="amount" runat="server" ReadOnly="true" />
                </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection>
              </dx:LayoutItem>
              <dx:LayoutItem Name="l_cus_name" Visible="False" />
              <dx:LayoutItem Caption="ملاحظات" FieldName="remarks">
                <LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                  <dx:ASPxTextBox ID="remarks" runat="server" />
                </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection>
              </dx:LayoutItem>
            </Items>
          </dx:LayoutGroup>
        </Items>
      </dx:ASPxFormLayout>
      <p>صنف غير موجود <input type="text" id="adj_new_item" />
        <input type="button" value="إضافة صنف" onclick="var n = document.getElementById('adj_new_item').value; if (n) cp.PerformCallback(n);" /></p>
      <dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid" DataSourceID="SqlDataSource_lines" KeyFieldName="id"
          AutoGenerateColumns="False" OnBatchUpdate="ASPxGridView1_BatchUpdate" OnRowValidating="ASPxGridView1_RowValidating"
          OnInitNewRow="ASPxGridView1_InitNewRow" OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText">
        <SettingsEditing Mode="Batch" />
        <SettingsPager Mode="ShowAllRecords" />
        <SettingsDataSecurity AllowInsert="True" AllowEdit="True" AllowDelete="True" />
        <Columns>
          <dx:GridViewCommandColumn ShowNewButtonInHeader="True" ShowDeleteButton="True" />
          <dx:GridViewDataComboBoxColumn FieldName="item_id" Caption="الصنف">
            <PropertiesComboBox DataSourceID="SqlDataSource_items" TextField="name" ValueField="id" ValueType="System.Int32" />
          </dx:GridViewDataComboBoxColumn>
          <dx:GridViewDataComboBoxColumn FieldName="unit_id" Caption="الوحدة">
            <PropertiesComboBox TextField="name" ValueField="name" ValueType="System.String" />
          </dx:GridViewDataComboBoxColumn>
          <dx:GridViewDataSpinEditColumn FieldName="qty" Caption="الكمية" />
          <dx:GridViewDataSpinEditColumn FieldName="item_price" Caption="السعر" />
          <dx:GridViewDataDateColumn FieldName="e_date" Caption="تاريخ الانتهاء" Visible="False" />
          <dx:GridViewDataDateColumn FieldName="item_date" Caption="تاريخ الصنف" Visible="False" />
          <dx:GridViewDataTextColumn FieldName="remark" Caption="ملاحظة" />
          <dx:GridViewDataTextColumn FieldName="item_total" Caption="المبلغ" ReadOnly="True" />
        </Columns>
        <TotalSummary>
          <dx:ASPxSummaryItem FieldName="item_total" SummaryType="Sum" Tag="C1_Sum" />
          <dx:ASPxSummaryItem FieldName="t_val" SummaryType="Sum" Tag="C2_Sum" />
          <dx:ASPxSummaryItem FieldName="d_val" SummaryType="Sum" Tag="C3_Sum" />
        </TotalSummary>
      </dx:ASPxGridView>
      <pre id="doc_totals"><%= GetTotalSummaryValue() %></pre>
      <p>
        <dx:ASPxButton ID="btn_add" runat="server" Text="حفظ" AutoPostBack="false">
          <ClientSideEvents Click="function(s,e){ cp.PerformCallback('1'); }" />
        </dx:ASPxButton>
        <dx:ASPxButton ID="btn_delete" runat="server" Text="حذف" AutoPostBack="false">
          <ClientSideEvents Click="function(s,e){ if (confirm('حذف التسوية؟')) cp.PerformCallback('-1'); }" />
        </dx:ASPxButton>
        <dx:ASPxButton ID="btn_print" runat="server" Text="طباعة" AutoPostBack="false">
          <ClientSideEvents Click="function(s,e){ cp.PerformCallback('5'); }" />
        </dx:ASPxButton>
        <span id="adj_msg" style="color:red"></span>
      </p>
    </dx:PanelContent>
  </PanelCollection>
</dx:ASPxCallbackPanel>
<uc:add_item ID="add_item" runat="server" />
<uc:add_account ID="add_account" runat="server" />
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select bill_no2 doc_ref_no, date_, br_id br_name, adj_id, amount, remarks from bills where id = ? and tr_type = ?">
  <SelectParameters>
    <asp:Parameter Name="tr_id" Type="Int32" DefaultValue="-1" />
    <asp:Parameter Name="tr_type" Type="Int32" DefaultValue="4" />
  </SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_lines" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select t.no_ id, t.item_id, u.name unit_id, t.qty, round(t.price*coalesce(t.u_val,1),4) item_price, t.e_date, t.e_date item_date, t.remark,
    round(t.qty*t.price*coalesce(t.u_val,1),2) item_total, coalesce(t.t_val,0) t_val, coalesce(t.d_val,0) d_val
    from items_temp t left join units u on u.id = t.unit_id where t.session_id = ? and t.user_id = ? order by t.no_">
  <SelectParameters>
    <asp:SessionParameter Name="session_id" SessionField="session_id" Type="String" DefaultValue="" />
    <asp:SessionParameter Name="user_id" SessionField="user_id" Type="Int32" DefaultValue="-1" />
  </SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_units" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select u.name from units u, (select cast(? as int) i) p where p.i &lt; 0 or u.id in (select unit_id from unit_item where item_id = p.i) order by u.id">
  <SelectParameters>
    <asp:Parameter Name="item_id" Type="Int32" DefaultValue="-1" />
  </SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_items" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select id, name from items where comp_id = ? and is_active = 1 order by name">
  <SelectParameters>
    <asp:SessionParameter Name="comp_id" SessionField="comp_id" Type="Int32" DefaultValue="0" />
  </SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_branches" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select id, name from branches where comp_id = ? order by id">
  <SelectParameters>
    <asp:SessionParameter Name="comp_id" SessionField="comp_id" Type="Int32" DefaultValue="0" />
  </SelectParameters>
</asp:SqlDataSource>
