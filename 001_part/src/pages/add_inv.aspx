<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_add_inv" Title="جرد مخزني" %>
<%@ Register Src="~/userControls/inv_edit.ascx" TagPrefix="uc" TagName="inv_edit" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <uc:inv_edit ID="inv_edit1" runat="server" />
</asp:Content>
