<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_print_cost" Title="طباعة كشف مركز التكلفة" %>
<%@ Register Src="~/userControls/cost_print.ascx" TagPrefix="uc" TagName="cost_print" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <uc:cost_print ID="cost_print1" runat="server" />
</asp:Content>
