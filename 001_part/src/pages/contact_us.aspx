<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_contact_us" Title="التواصل والتفعيل" %>
<%@ Register Src="~/userControls/contacts.ascx" TagPrefix="uc" TagName="contacts" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <uc:contacts ID="contacts1" runat="server" />
</asp:Content>
