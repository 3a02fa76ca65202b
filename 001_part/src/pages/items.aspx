<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_items" Title="الأصناف" %>
<%@ Register Src="~/userControls/items.ascx" TagPrefix="uc" TagName="items" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <uc:items ID="items1" runat="server" />
</asp:Content>
