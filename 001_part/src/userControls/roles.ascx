<%@ Control Language="C#" Inherits="userControls_roles" %>
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel1" runat="server" ClientInstanceName="cp_roles" OnCallback="ASPxCallbackPanel1_Callback">
  <PanelCollection>
    <dx:PanelContent>
      <dx:ASPxComboBox ID="ASPxComboBox1" runat="server" ClientInstanceName="cb_roles" DataSourceID="SqlDataSource_roles" ValueField="id" TextField="name" ValueType="System.Int32">
        <ClientSideEvents ValueChanged="function(s,e){ cp_roles.PerformCallback('0'); }" />
      </dx:ASPxComboBox>
      <dx:ASPxButton ID="ASPxButton1" runat="server" Text="دور جديد" AutoPostBack="false">
        <ClientSideEvents Click="function(s,e){ pc_roles.Show(); }" />
      </dx:ASPxButton>
      <dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="gv_roles" DataSourceID="SqlDataSource_pages" KeyFieldName="id"
        AutoGenerateColumns="False" OnCustomCallback="ASPxGridView1_CustomCallback" OnHtmlDataCellPrepared="ASPxGridView1_HtmlDataCellPrepared">
        <SettingsPager PageSize="50" />
        <Columns>
          <dx:GridViewDataTextColumn FieldName="name" Caption="الشاشة" />
          <dx:GridViewDataColumn Name="priv_det" Caption="الصلاحيات">
            <DataItemTemplate>
              <dx:ASPxGridView ID="ASPxGridView2" runat="server" DataSourceID="SqlDataSource_priv" KeyFieldName="page_priv_id" AutoGenerateColumns="False"
                OnBatchUpdate="ASPxGridView2_BatchUpdate">
                <SettingsEditing Mode="Batch" />
                <Columns>
                  <dx:GridViewDataTextColumn FieldName="priv_name" Caption="الصلاحية" ReadOnly="true" />
                  <dx:GridViewDataCheckColumn FieldName="enable_" Caption="مسموح"><PropertiesCheckEdit ValueType="System.Int32" ValueChecked="1" ValueUnchecked="0" /></dx:GridViewDataCheckColumn>
                </Columns>
              </dx:ASPxGridView>
            </DataItemTemplate>
          </dx:GridViewDataColumn>
        </Columns>
      </dx:ASPxGridView>
      <dx:ASPxPopupControl ID="pcLogin" runat="server" ClientInstanceName="pc_roles" HeaderText="دور جديد">
        <ContentCollection>
          <dx:PopupControlContentControl>
            اسم الدور <dx:ASPxTextBox ID="tbLogin" runat="server" />
            <dx:ASPxButton ID="btOK" runat="server" Text="حفظ" AutoPostBack="false" OnClick="btOK_Click">
              <ClientSideEvents Click="function(s,e){ cp_roles.PerformCallback('customsave'); }" />
            </dx:ASPxButton>
          </dx:PopupControlContentControl>
        </ContentCollection>
      </dx:ASPxPopupControl>
    </dx:PanelContent>
  </PanelCollection>
</dx:ASPxCallbackPanel>
<asp:SqlDataSource ID="SqlDataSource_roles" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select id, name from roles order by id" />
<asp:SqlDataSource ID="SqlDataSource_pages" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select id, name from pages order by id" />
<asp:SqlDataSource ID="SqlDataSource_priv" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select pp.id page_priv_id, case pp.priv_id when 1 then 'عرض' when 2 then 'إضافة' when 3 then 'تعديل' else 'حذف' end priv_name,
    (exists (select 1 from role_privilege rp where rp.page_priv_id = pp.id and rp.role_id = ?))::int enable_
    from page_privilege pp where pp.page_id = ? order by pp.priv_id">
  <SelectParameters>
    <asp:ControlParameter Name="role_id" ControlID="ASPxComboBox1" PropertyName="Value" DefaultValue="0" />
    <asp:Parameter Name="page_id" DefaultValue="0" />
  </SelectParameters>
</asp:SqlDataSource>
