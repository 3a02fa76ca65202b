<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_add_inv_check" Title="مطابقة الجرد" %>
<%@ Register Src="~/userControls/inv_check_edit.ascx" TagPrefix="uc" TagName="inv_check_edit" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <uc:inv_check_edit ID="inv_check_edit1" runat="server" />
</asp:Content>
