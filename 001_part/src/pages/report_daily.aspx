<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_report_daily" Title="قيود يومية" %>
<%@ Register Src="~/userControls/daily_list.ascx" TagPrefix="uc" TagName="daily_list" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <uc:daily_list ID="daily_list1" runat="server" />
</asp:Content>
