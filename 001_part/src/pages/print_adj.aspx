<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_print_adj" Title="طباعة تسوية مخزنية" %>
<%@ Register Src="~/userControls/adj_print.ascx" TagPrefix="uc" TagName="adj_print" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <uc:adj_print ID="adj_print1" runat="server" />
</asp:Content>
