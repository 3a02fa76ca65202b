<%@ Control Language="C#" Inherits="userControls_add_cash_account" %>
<script>
  var add_cash_comp_id = '<%= Session["comp_id"] %>';
  // Enter in an editor moves on to the next field, as Tab does.
  window.editor_KeyDown = window.editor_KeyDown || function (s, e) {
    var ev = e.htmlEvent || window.event, f = ev.target.form, i = Array.prototype.indexOf.call(f.elements, ev.target);
    if (ev.keyCode !== 13) return;
    ev.preventDefault();
    while (++i < f.elements.length) if (f.elements[i].type !== 'hidden' && f.elements[i].offsetParent) return f.elements[i].focus();
  };
</script>
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel_add_cash" runat="server" ClientInstanceName="cp_add_cash" OnCallback="ASPxCallbackPanel_add_cash_Callback">
  <PanelCollection>
    <dx:PanelContent>
      <dx:ASPxPopupControl ID="ASPxPopupControl1" runat="server" ClientInstanceName="popup_add_cash" HeaderText="الصناديق والبنوك" Modal="True">
        <ContentCollection>
          <dx:PopupControlContentControl runat="server">
            <dx:ASPxRadioButtonList ID="ASPxRadioButtonList1" runat="server" DataSourceID="SqlDataSource_cash" TextField="name" ValueField="id" />
            <p>حساب نقدي جديد
              <dx:ASPxTextBox ID="account_money" runat="server">
                <ValidationSettings><RequiredField IsRequired="True" ErrorText="أدخل اسم الحساب" /></ValidationSettings>
              </dx:ASPxTextBox></p>
            <p>تحت الحساب <dx:ASPxComboBox ID="acc_parent_add" runat="server" DataSourceID="SqlDataSource_cash_parent" TextField="name" ValueField="id" /></p>
            <dx:ASPxButton ID="btn_add_cash" runat="server" Text="إضافة" AutoPostBack="false">
              <ClientSideEvents Click="function(s,e){ cp_add_cash.PerformCallback(add_cash_comp_id); }" />
            </dx:ASPxButton>
          </dx:PopupControlContentControl>
        </ContentCollection>
      </dx:ASPxPopupControl>
    </dx:PanelContent>
  </PanelCollection>
</dx:ASPxCallbackPanel>
<asp:SqlDataSource ID="SqlDataSource_cash" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select id, name from customers where acc_p_id in (121,122) and comp_id=? order by acc_no">
  <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" Type="Int32" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_cash_parent" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select id, name from account_tree where id in (121,122) order by id" />
