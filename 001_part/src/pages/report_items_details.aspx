<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_report_items_details" Title="حركة الصنف" %>
<%@ Register Src="~/userControls/items_balance_details.ascx" TagPrefix="uc" TagName="items_balance_details" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <uc:items_balance_details ID="items_balance_details1" runat="server" />
</asp:Content>
