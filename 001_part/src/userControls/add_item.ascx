<%@ Control Language="C#" Inherits="userControls_add_item" %>
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel2" runat="server" ClientInstanceName="cp_add_item" OnCallback="ASPxCallbackPanel2_Callback">
  <PanelCollection>
    <dx:PanelContent>
      <dx:ASPxPopupControl ID="ASPxPopupControl2" runat="server" ClientInstanceName="popup_add_item" HeaderText="صنف جديد" Modal="True">
        <ContentCollection>
          <dx:PopupControlContentControl runat="server">
            <dx:ASPxPanel ID="ASPxPanel1" runat="server">
              <PanelCollection>
                <dx:PanelContent>
                  <dx:ASPxHiddenField ID="hf_comp_id" runat="server" />
                  <p>اسم الصنف <dx:ASPxTextBox ID="acc_name_add" runat="server" /></p>
                  <p>نوع الصنف <dx:ASPxComboBox ID="acc_parent_add" runat="server" DataSourceID="SqlDataSource_item_type" TextField="name" ValueField="id" ValueType="System.Int32" /></p>
                  <dx:ASPxButton ID="btn_add" runat="server" Text="حفظ" AutoPostBack="false">
                    <ClientSideEvents Click="function(s,e){ cp_add_item.PerformCallback('1'); }" />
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
<asp:SqlDataSource ID="SqlDataSource_item_type" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" SelectCommand="select id, name from item_type where comp_id = ? or id = 0 order by id">
  <SelectParameters>
    <asp:SessionParameter Name="comp_id" SessionField="comp_id" Type="Int32" DefaultValue="0" />
  </SelectParameters>
</asp:SqlDataSource>
