<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_add_open_tr" Title="رصيد إفتتاحي" %>
<%@ Register Src="~/userControls/opening_edit.ascx" TagPrefix="uc" TagName="opening_edit" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <uc:opening_edit ID="opening_edit1" runat="server" />
</asp:Content>
