<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_print_account" Title="طباعة كشف حساب" %>
<%@ Register Src="~/userControls/account_print.ascx" TagPrefix="uc" TagName="account_print" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <uc:account_print ID="account_print1" runat="server" />
</asp:Content>
