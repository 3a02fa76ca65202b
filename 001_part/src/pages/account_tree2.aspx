<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_account_tree2" Title="الحسابات" %>
<%@ Register Src="~/userControls/general_ledger_tree2.ascx" TagPrefix="uc" TagName="account_tree2" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <uc:account_tree2 ID="account_tree2_1" runat="server" />
</asp:Content>
