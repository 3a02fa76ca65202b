<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_add_adj" Title="تسوية مخزنية" %>
<%@ Register Src="~/userControls/adj_edit.ascx" TagPrefix="uc" TagName="adj_edit" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <uc:adj_edit ID="adj_edit1" runat="server" />
</asp:Content>
