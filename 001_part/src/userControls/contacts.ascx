<%@ Control Language="C#" Inherits="userControls_contacts" %>
<dx:ASPxLabel ID="ASPxLabel1" runat="server" />
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel1" runat="server" ClientInstanceName="cp" OnCallback="ASPxCallbackPanel1_Callback">
  <PanelCollection>
    <dx:PanelContent>
      <p>رقم الجهاز: <dx:ASPxLabel ID="ASPxLabel2" runat="server" /></p>
      <p>الاسم <dx:ASPxTextBox ID="cus_name_add" runat="server" /></p>
      <p>الجوال <dx:ASPxTextBox ID="cus_gsm_add" runat="server" /></p>
      <dx:ASPxButton ID="ASPxButton1" runat="server" Text="طلب تفعيل" AutoPostBack="false" ClientVisible="false">
        <ClientSideEvents Click="function(s,e){ cp.PerformCallback('1'); }" />
      </dx:ASPxButton>
      <dx:ASPxButton ID="ASPxButton2" runat="server" Text="تفعيل" AutoPostBack="false" ClientVisible="false">
        <ClientSideEvents Click="function(s,e){ cp.PerformCallback('2'); }" />
      </dx:ASPxButton>
      <p><dx:ASPxLabel ID="ASPxLabel_error" runat="server" ForeColor="Red" /></p>
    </dx:PanelContent>
  </PanelCollection>
</dx:ASPxCallbackPanel>
