<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_report_items_balance" Title="أرصدة الأصناف" %>
<%@ Register Src="~/userControls/items_balance_list.ascx" TagPrefix="uc" TagName="items_balance_list" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <%-- The control registers its startup script through ScriptManager. --%>
  <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
  <uc:items_balance_list ID="items_balance_list1" runat="server" />
</asp:Content>
