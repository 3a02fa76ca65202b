<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_item_price" Title="أسعار الأصناف" %>
<%@ Register Src="~/userControls/item_price.ascx" TagPrefix="uc" TagName="item_price" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <uc:item_price ID="item_price1" runat="server" />
</asp:Content>
