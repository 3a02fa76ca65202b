<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_report_costs" Title="حركة مراكز التكلفة" %>
<%@ Register Src="~/userControls/cost_list.ascx" TagPrefix="uc" TagName="cost_list" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <uc:cost_list ID="cost_list1" runat="server" />
</asp:Content>
