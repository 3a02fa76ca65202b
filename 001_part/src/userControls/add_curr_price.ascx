<%@ Control Language="C#" Inherits="userControls_add_curr_price" %>
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel_add_curr" runat="server" ClientInstanceName="cp_add_curr" OnCallback="ASPxCallbackPanel_add_curr_Callback">
  <PanelCollection>
    <dx:PanelContent>
      <dx:ASPxPopupControl ID="ASPxPopupControl_add_curr" runat="server" ClientInstanceName="pc_add_curr" HeaderText="سعر العملة">
        <ContentCollection>
          <dx:PopupControlContentControl>
            <dx:ASPxPanel ID="ASPxPanel1" runat="server">
              <PanelCollection>
                <dx:PanelContent>
                  <p>العملة <dx:ASPxTextBox ID="curr_name_" runat="server" ClientInstanceName="curr_name_add" /></p>
                  <p>من تاريخ <dx:ASPxTextBox ID="curr_price_date_" runat="server" ClientInstanceName="curr_date_add" /></p>
                  <p>السعر <dx:ASPxSpinEdit ID="curr_price_value" runat="server" ClientInstanceName="curr_price_add" /></p>
                  <dx:ASPxHiddenField ID="hf_comp_id" runat="server" />
                  <dx:ASPxButton ID="btn_add_curr" runat="server" Text="حفظ" AutoPostBack="false">
                    <ClientSideEvents Click="function(s,e){ cp_add_curr.PerformCallback('1'); }" />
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
