<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_others" Title="الإعدادات العامة" %>
<%@ Register Src="~/userControls/setting_others.ascx" TagPrefix="uc" TagName="setting_others" %>
<%@ Register Src="~/userControls/comp_branch.ascx" TagPrefix="uc" TagName="comp_branch" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h2>الإعدادات العامة</h2>
  <uc:setting_others ID="setting_others1" runat="server" />
  <h2>الشركات والفروع</h2>
  <uc:comp_branch ID="comp_branch1" runat="server" />
</asp:Content>
