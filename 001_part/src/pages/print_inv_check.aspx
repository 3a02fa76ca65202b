<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_print_inv_check" Title="طباعة مطابقة الجرد" %>
<%@ Register Src="~/userControls/inv_check_print.ascx" TagPrefix="uc" TagName="inv_check_print" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <uc:inv_check_print ID="inv_check_print1" runat="server" />
</asp:Content>
