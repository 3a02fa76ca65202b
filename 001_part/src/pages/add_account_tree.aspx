<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_add_account_tree" Title="دليل الحسابات" %>
<%@ Register Src="~/userControls/account_tree.ascx" TagPrefix="uc" TagName="account_tree" %>
<%@ Register Src="~/userControls/add_account.ascx" TagPrefix="uc" TagName="add_account" %>
<%@ Register Src="~/userControls/add_cash_account.ascx" TagPrefix="uc" TagName="add_cash_account" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <p>
    <button type="button" onclick="popup_add_account.Show()">إضافة حساب فرعي</button>
    <button type="button" onclick="popup_add_cash.Show()">الصناديق والبنوك</button>
  </p>
  <uc:account_tree ID="account_tree1" runat="server" />
  <uc:add_account ID="add_account" runat="server" />
  <uc:add_cash_account ID="add_cash_account" runat="server" />
</asp:Content>
