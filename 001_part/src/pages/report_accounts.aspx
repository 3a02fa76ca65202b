<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_report_accounts" Title="حركة الحسابات" %>
<%@ Register Src="~/userControls/account_list.ascx" TagPrefix="uc" TagName="account_list" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <uc:account_list ID="account_list1" runat="server" />
</asp:Content>
