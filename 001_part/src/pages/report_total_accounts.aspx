<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_report_total_accounts" Title="قائمة الدخل" %>
<%@ Register Src="~/userControls/total_accounts.ascx" TagPrefix="uc" TagName="total_accounts" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <uc:total_accounts ID="total_accounts1" runat="server" />
</asp:Content>
