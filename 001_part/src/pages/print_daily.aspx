<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_print_daily" Title="طباعة قيد" %>
<%@ Register Src="~/userControls/daily_print.ascx" TagPrefix="uc" TagName="daily_print" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <uc:daily_print ID="daily_print1" runat="server" />
</asp:Content>
