<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_add_move" Title="تحويل مخزني" %>
<%@ Register Src="~/userControls/move_edit.ascx" TagPrefix="uc" TagName="move_edit" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePageMethods="true" />
  <uc:move_edit ID="move_edit1" runat="server" />
</asp:Content>
