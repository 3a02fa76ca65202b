<%@ Control Language="C#" Inherits="userControls_opening_edit" %>
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel1" runat="server" ClientInstanceName="cp_open" OnCallback="ASPxCallbackPanel1_Callback">
  <PanelCollection>
    <dx:PanelContent>
      <dx:ASPxTextBox ID="tr_id" runat="server" ClientVisible="false" ReadOnly="true" />
      <dx:ASPxFormLayout ID="ASPxFormLayout1" runat="server" ColCount="2">
    <Items>
      <dx:LayoutItem Caption="الحساب"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer>
        <dx:ASPxComboBox ID="cus_name" runat="server" DataSourceID="SqlDataSource_accounts" TextField="name" ValueField="id" ValueType="System.Int32" />
      </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
      <dx:LayoutItem Caption="التاريخ"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer>
        <dx:ASPxDateEdit ID="date_" runat="server" />
      </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
      <dx:LayoutItem Caption="مدين"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer>
        <dx:ASPxSpinEdit ID="cr_amount" runat="server" />
      </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
      <dx:LayoutItem Caption="دائن"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer>
        <dx:ASPxSpinEdit ID="db_amount" runat="server" />
      </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
      <dx:LayoutItem Caption="العملة"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer>
        <dx:ASPxComboBox ID="curr" runat="server" DataSourceID="SqlDataSource_curr" TextField="name" ValueField="id" ValueType="System.Int32" />
      </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
      <dx:LayoutItem Caption="الحساب المقابل"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer>
        <dx:ASPxComboBox ID="fund_name" runat="server" DataSourceID="SqlDataSource_accounts" TextField="name" ValueField="id" ValueType="System.Int32" />
      </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
      <dx:LayoutItem Caption="مركز التكلفة"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer>
        <dx:ASPxComboBox ID="cc_cus_id" runat="server" DataSourceID="SqlDataSource_cc" TextField="name" ValueField="id" ValueType="System.Int32" />
      </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
      <dx:LayoutItem Caption="البيان"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer>
        <dx:ASPxTextBox ID="remarks" runat="server" />
      </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
    </Items>
      </dx:ASPxFormLayout>
      <dx:ASPxButton ID="btn_add" runat="server" Text="حفظ" AutoPostBack="false">
        <ClientSideEvents Click="function(s,e){ cp_open.PerformCallback('1'); }" />
      </dx:ASPxButton>
      <dx:ASPxButton ID="btn_delete" runat="server" Text="حذف" AutoPostBack="false">
        <ClientSideEvents Click="function(s,e){ if (confirm('حذف الرصيد؟')) cp_open.PerformCallback('-1'); }" />
      </dx:ASPxButton>
    </dx:PanelContent>
  </PanelCollection>
</dx:ASPxCallbackPanel>
<asp:SqlDataSource ID="SqlDataSource_accounts" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select id, name from customers where comp_id = ? order by name">
  <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" Type="Int32" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_curr" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select id, name from currency order by id" />
<asp:SqlDataSource ID="SqlDataSource_cc" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select id, name from cc_customers where comp_id = ? order by name">
  <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" Type="Int32" /></SelectParameters>
</asp:SqlDataSource>
