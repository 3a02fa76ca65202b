<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_print_inv" Title="طباعة جرد" %>
<%@ Register Src="~/userControls/inv_print.ascx" TagPrefix="uc" TagName="inv_print" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <uc:inv_print ID="inv_print1" runat="server" />
</asp:Content>
