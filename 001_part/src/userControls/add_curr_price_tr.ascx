<%@ Control Language="C#" Inherits="userControls_add_curr_price_tr" %>
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel_add_curr" runat="server" ClientInstanceName="cp_curr_tr" OnCallback="ASPxCallbackPanel_add_curr_Callback">
  <PanelCollection>
    <dx:PanelContent>
      <dx:ASPxHiddenField ID="hf_bill_id" runat="server" ClientInstanceName="hf_bill_id" />
      <dx:ASPxPopupControl ID="pcMain_curr_list" runat="server" ClientInstanceName="pc_curr_tr" HeaderText="أسعار صرف قيود المستند">
        <ContentCollection>
          <dx:PopupControlContentControl>
            <dx:ASPxGridView ID="ASPxGridView_curr_list" runat="server" DataSourceID="SqlDataSource1" KeyFieldName="id;price" AutoGenerateColumns="False"
              OnRowUpdating="ASPxGridView_curr_list_RowUpdating">
              <Columns>
                <dx:GridViewCommandColumn ShowEditButton="true" />
                <dx:GridViewDataTextColumn FieldName="curr_name" Caption="العملة" ReadOnly="true" />
                <dx:GridViewDataSpinEditColumn FieldName="price" Caption="السعر" />
              </Columns>
            </dx:ASPxGridView>
          </dx:PopupControlContentControl>
        </ContentCollection>
      </dx:ASPxPopupControl>
    </dx:PanelContent>
  </PanelCollection>
</dx:ASPxCallbackPanel>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select a.curr_id id, c.name curr_name, a.curr_price price from tr_p_temps a join currency c on c.id = a.curr_id
      where a.bill_id = ? and a.curr_id <> 0 and a.user_id = ? and a.session_id = ?
    union select a.p_curr_id, c.name, a.p_curr_price from tr_p_temps a join currency c on c.id = a.p_curr_id
      where a.bill_id = ? and a.p_curr_id <> 0 and a.user_id = ? and a.session_id = ? order by 1, 3">
  <SelectParameters>
    <asp:Parameter Name="bill_id1" DefaultValue="0" /><asp:SessionParameter Name="user_id1" SessionField="user_id" /><asp:SessionParameter Name="session_id1" SessionField="session_id" />
    <asp:Parameter Name="bill_id2" DefaultValue="0" /><asp:SessionParameter Name="user_id2" SessionField="user_id" /><asp:SessionParameter Name="session_id2" SessionField="session_id" />
  </SelectParameters>
</asp:SqlDataSource>
