<%@ Control Language="C#" Inherits="userControls_inv_check_edit" %>
<dx:ASPxHiddenField ID="hf" runat="server" ClientInstanceName="hf" />
<dx:ASPxHiddenField ID="h_item_id" runat="server" ClientInstanceName="h_item_id" />
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel1" runat="server" ClientInstanceName="cp" OnCallback="ASPxCallbackPanel1_Callback">
  <PanelCollection>
    <dx:PanelContent>
      <dx:ASPxFormLayout ID="ASPxFormLayout1" runat="server" ColCount="2">
        <Items>
          <dx:LayoutGroup Name="form_title" Caption="مطابقة الجرد" ColCount="2">
            <Items>
              <dx:LayoutItem Caption="الفرع">
                <LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                  <dx:ASPxComboBox ID="br_name" runat="server" DataSourceID="SqlDataSource_branches" TextField="name" ValueField="id" ValueType="System.Int32">
                    <ClientSideEvents ValueChanged="function(s,e){ cp.PerformCallback('7'); }" />
                  </dx:ASPxComboBox>
                  <dx:ASPxTextBox ID="tr_id" runat="server" ClientVisible="false" />
                  <dx:ASPxTextBox ID="h_comp_id" runat="server" ClientVisible="false" />
                </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection>
              </dx:LayoutItem>
              <dx:LayoutItem Caption="التاريخ">
                <LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                  <dx:ASPxDateEdit ID="date_" runat="server" />
                </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection>
              </dx:LayoutItem>
              <dx:LayoutItem Caption="من جرد">
                <LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                  <dx:ASPxComboBox ID="f_bill_no" runat="server" DataSourceID="SqlDataSource_f" TextField="name" ValueField="id" ValueType="System.Int32">
                    <ClientSideEvents ValueChanged="function(s,e){ cp.PerformCallback('7'); }" />
                  </dx:ASPxComboBox>
                </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection>
              </dx:LayoutItem>
              <dx:LayoutItem Caption="إلى جرد">
                <LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                  <dx:ASPxComboBox ID="t_bill_no" runat="server" DataSourceID="SqlDataSource_t" TextField="name" ValueField="id" ValueType="System.Int32">
                    <ClientSideEvents ValueChanged="function(s,e){ cp.PerformCallback('7'); }" />
                  </dx:ASPxComboBox>
                </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection>
              </dx:LayoutItem>
            </Items>
          </dx:LayoutGroup>
        </Items>
      </dx:ASPxFormLayout>
      <dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid" KeyFieldName="item_id" AutoGenerateColumns="False"
          OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText">
        <SettingsPager Mode="ShowAllRecords" />
        <Columns>
          <dx:GridViewDataTextColumn FieldName="item_name" Caption="الصنف" />
          <dx:GridViewDataTextColumn FieldName="item_id" Caption="رقم الصنف" Visible="False" />
          <dx:GridViewDataTextColumn FieldName="unit_item" Caption="الوحدة" />
          <dx:GridViewDataTextColumn FieldName="inv_qty" Caption="المجرود" />
          <dx:GridViewDataTextColumn FieldName="br_qty" Caption="الرصيد الدفتري" />
          <dx:GridViewDataTextColumn FieldName="diff_qty" Caption="الفرق" />
          <dx:GridViewDataTextColumn FieldName="item_price" Caption="السعر" />
          <dx:GridViewDataTextColumn FieldName="e_date" Caption="تاريخ الانتهاء" Visible="False" />
        </Columns>
      </dx:ASPxGridView>
      <p>
        <dx:ASPxButton ID="btn_add" runat="server" Text="ترحيل الفروقات" AutoPostBack="false">
          <ClientSideEvents Click="function(s,e){ cp.PerformCallback('1'); }" />
        </dx:ASPxButton>
        <dx:ASPxButton ID="btn_print" runat="server" Text="طباعة" AutoPostBack="false">
          <ClientSideEvents Click="function(s,e){ cp.PerformCallback('5'); }" />
        </dx:ASPxButton>
        <dx:ASPxLabel ID="error_label" runat="server" ForeColor="Red" />
      </p>
    </dx:PanelContent>
  </PanelCollection>
</dx:ASPxCallbackPanel>
<asp:SqlDataSource ID="SqlDataSource_branches" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select id, name from branches where comp_id = ? order by id">
  <SelectParameters>
    <asp:SessionParameter Name="comp_id" SessionField="comp_id" Type="Int32" DefaultValue="0" />
  </SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_f" runat="server" CancelSelectOnNullParameter="False" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select id, bill_no2::text || ' - ' || coalesce(to_char(date_,'yyyy-mm-dd'),'') name from bills2 where tr_type = 7 and br_id = coalesce(?, (select min(id) from branches where comp_id = ?)) order by id">
  <SelectParameters>
    <asp:ControlParameter Name="br_id" ControlID="br_name" PropertyName="Value" Type="Int32" />
    <asp:SessionParameter Name="comp_id" SessionField="comp_id" Type="Int32" />
  </SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_t" runat="server" CancelSelectOnNullParameter="False" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select id, bill_no2::text || ' - ' || coalesce(to_char(date_,'yyyy-mm-dd'),'') name from bills2 where tr_type = 7 and br_id = coalesce(?, (select min(id) from branches where comp_id = ?)) order by id desc">
  <SelectParameters>
    <asp:ControlParameter Name="br_id" ControlID="br_name" PropertyName="Value" Type="Int32" />
    <asp:SessionParameter Name="comp_id" SessionField="comp_id" Type="Int32" />
  </SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_units" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select u.name from units u where u.id in (select unit_id from unit_item where item_id = ?) order by u.id">
  <SelectParameters>
    <asp:Parameter Name="item_id" Type="Int32" DefaultValue="-1" />
  </SelectParameters>
</asp:SqlDataSource>
