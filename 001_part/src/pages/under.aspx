<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_under" Title="قيد الإنشاء" %>
<%@ Register Src="~/userControls/upgrade_uc.ascx" TagPrefix="uc" TagName="upgrade_uc" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h2>هذه الشاشة قيد الإنشاء</h2>
  <uc:upgrade_uc ID="upgrade_uc1" runat="server" />
</asp:Content>
