<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_add_daily" Title="قيد يومية" %>
<%@ Register Src="~/userControls/daily_edit.ascx" TagPrefix="uc" TagName="daily_edit" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <uc:daily_edit ID="daily_edit1" runat="server" />
</asp:Content>
