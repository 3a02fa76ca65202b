<%@ Control Language="C#" Inherits="userControls_roles2" %>
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel1" runat="server" ClientInstanceName="cp_roles2" OnCallback="ASPxCallbackPanel1_Callback">
  <PanelCollection>
    <dx:PanelContent>
      <dx:ASPxRadioButtonList ID="ASPxComboBox1" runat="server" ClientInstanceName="rl_roles2" DataSourceID="SqlDataSource_roles"
        ValueField="id" TextField="name" ValueType="System.Int32" RepeatDirection="Horizontal">
        <ClientSideEvents ValueChanged="function(s,e){ cp_roles2.PerformCallback('0'); }" />
      </dx:ASPxRadioButtonList>
      <dx:ASPxButton ID="ASPxButton1" runat="server" Text="دور جديد" AutoPostBack="false">
        <ClientSideEvents Click="function(s,e){ pc_roles2.Show(); }" />
      </dx:ASPxButton>
      <dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="gv_roles2" DataSourceID="SqlDataSource_priv" KeyFieldName="id"
        AutoGenerateColumns="False" OnCustomCallback="ASPxGridView1_CustomCallback" OnBatchUpdate="ASPxGridView1_BatchUpdate">
        <SettingsEditing Mode="Batch" />
        <SettingsPager PageSize="50" />
        <Columns>
          <dx:GridViewDataTextColumn FieldName="name" Caption="الشاشة" ReadOnly="true" />
          <dx:GridViewDataCheckColumn FieldName="p1" Caption="عرض"><PropertiesCheckEdit ValueType="System.Int32" ValueChecked="1" ValueUnchecked="0" /></dx:GridViewDataCheckColumn>
          <dx:GridViewDataCheckColumn FieldName="p2" Caption="إضافة"><PropertiesCheckEdit ValueType="System.Int32" ValueChecked="1" ValueUnchecked="0" /></dx:GridViewDataCheckColumn>
          <dx:GridViewDataCheckColumn FieldName="p3" Caption="تعديل"><PropertiesCheckEdit ValueType="System.Int32" ValueChecked="1" ValueUnchecked="0" /></dx:GridViewDataCheckColumn>
          <dx:GridViewDataCheckColumn FieldName="p4" Caption="حذف"><PropertiesCheckEdit ValueType="System.Int32" ValueChecked="1" ValueUnchecked="0" /></dx:GridViewDataCheckColumn>
        </Columns>
      </dx:ASPxGridView>
      <dx:ASPxPopupControl ID="pcLogin" runat="server" ClientInstanceName="pc_roles2" HeaderText="دور جديد">
        <ContentCollection>
          <dx:PopupControlContentControl>
            <dx:ASPxPanel ID="Panel1" runat="server">
              <PanelCollection>
                <dx:PanelContent>
                  <dx:ASPxLabel ID="lblUsername1" runat="server" Text="اسم الدور" />
                  <dx:ASPxTextBox ID="tbLogin" runat="server" />
                  <dx:ASPxButton ID="btOK" runat="server" Text="حفظ" AutoPostBack="false" OnClick="btOK_Click">
                    <ClientSideEvents Click="function(s,e){ cp_roles2.PerformCallback('customsave'); }" />
                  </dx:ASPxButton>
                  <dx:ASPxButton ID="btCancel" runat="server" Text="إلغاء" AutoPostBack="false">
                    <ClientSideEvents Click="function(s,e){ pc_roles2.Hide(); }" />
                  </dx:ASPxButton>
                </dx:PanelContent>
              </PanelCollection>
            </dx:ASPxPanel>
          </dx:PopupControlContentControl>
        </ContentCollection>
      </dx:ASPxPopupControl>
    </dx:PanelContent>
  </PanelCollection>
</dx:ASPxCallbackPanel>
<asp:SqlDataSource ID="SqlDataSource_roles" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select id, name from roles order by id" />
<asp:SqlDataSource ID="SqlDataSource_priv" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select p.id, p.name,
    max(case when pp.priv_id = 1 and rp.role_id is not null then 1 else 0 end) p1, max(case when pp.priv_id = 2 and rp.role_id is not null then 1 else 0 end) p2,
    max(case when pp.priv_id = 3 and rp.role_id is not null then 1 else 0 end) p3, max(case when pp.priv_id = 4 and rp.role_id is not null then 1 else 0 end) p4
    from pages p join page_privilege pp on pp.page_id = p.id left join role_privilege rp on rp.page_priv_id = pp.id and rp.role_id = ?
    group by p.id, p.name order by p.id">
  <SelectParameters><asp:ControlParameter Name="role_id" ControlID="ASPxComboBox1" PropertyName="Value" DefaultValue="0" /></SelectParameters>
</asp:SqlDataSource>
