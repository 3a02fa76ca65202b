<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_print_move" Title="تحويل مخزني" %>
<%@ Register Src="~/userControls/move_print.ascx" TagPrefix="uc" TagName="move_print" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <uc:move_print ID="move_print1" runat="server" />
</asp:Content>
