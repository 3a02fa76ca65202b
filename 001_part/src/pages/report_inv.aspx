<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_report_inv" Title="الجرد" %>
<%@ Register Src="~/userControls/inv_list.ascx" TagPrefix="uc" TagName="inv_list" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <uc:inv_list ID="inv_list1" runat="server" />
</asp:Content>
