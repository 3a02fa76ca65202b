<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_report_move" Title="تحويل مخزني" %>
<%@ Register Src="~/userControls/move_list.ascx" TagPrefix="uc" TagName="move_list" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <uc:move_list ID="move_list1" runat="server" />
</asp:Content>
