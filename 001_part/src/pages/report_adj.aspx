<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_report_adj" Title="التسويات المخزنية" %>
<%@ Register Src="~/userControls/adj_list.ascx" TagPrefix="uc" TagName="adj_list" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <uc:adj_list ID="adj_list1" runat="server" />
</asp:Content>
