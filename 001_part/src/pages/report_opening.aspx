<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_report_opening" Title="رصيد إفتتاحي" %>
<%@ Register Src="~/userControls/opening_list.ascx" TagPrefix="uc" TagName="opening_list" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <uc:opening_list ID="opening_list1" runat="server" />
</asp:Content>
