<%@ Control Language="C#" Inherits="userControls_add_account" %>
<script>
  // Enter in an editor moves on to the next field, as Tab does.
  window.editor_KeyDown = window.editor_KeyDown || function (s, e) {
    var ev = e.htmlEvent || window.event, f = ev.target.form, i = Array.prototype.indexOf.call(f.elements, ev.target);
    if (ev.keyCode !== 13) return;
    ev.preventDefault();
    while (++i < f.elements.length) if (f.elements[i].type !== 'hidden' && f.elements[i].offsetParent) return f.elements[i].focus();
  };
</script>
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel2" runat="server" ClientInstanceName="cp_add_account" OnCallback="ASPxCallbackPanel2_Callback">
  <PanelCollection>
    <dx:PanelContent>
      <dx:ASPxPopupControl ID="ASPxPopupControl2" runat="server" ClientInstanceName="popup_add_account" HeaderText="إضافة حساب فرعي" Modal="True">
        <ContentCollection>
          <dx:PopupControlContentControl runat="server">
            <dx:ASPxPanel ID="ASPxPanel1" runat="server">
              <PanelCollection>
                <dx:PanelContent>
                  <p>اسم الحساب <dx:ASPxTextBox ID="acc_name_add" runat="server" /></p>
                  <p>الحساب الرئيسي <dx:ASPxComboBox ID="acc_parent_add" runat="server" DataSourceID="SqlDataSource_acc_parent" TextField="name" ValueField="id" /></p>
                  <dx:ASPxHiddenField ID="hf_comp_id" runat="server" />
                  <dx:ASPxButton ID="btn_add" runat="server" Text="إضافة" AutoPostBack="false">
                    <ClientSideEvents Click="function(s,e){ cp_add_account.PerformCallback('1'); }" />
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
<asp:SqlDataSource ID="SqlDataSource_acc_parent" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select id, id || ' - ' || name as name from account_tree order by id::text" />
