<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_users" Title="المستخدمون والصلاحيات" %>
<%@ Register Src="~/userControls/users.ascx" TagPrefix="uc" TagName="users" %>
<%@ Register Src="~/userControls/roles2.ascx" TagPrefix="uc" TagName="roles2" %>
<%@ Register Src="~/userControls/roles.ascx" TagPrefix="uc" TagName="roles" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h2>المستخدمون</h2>
  <uc:users ID="users1" runat="server" />
  <h2>صلاحيات الأدوار</h2>
  <uc:roles2 ID="roles2_1" runat="server" />
  <details><summary>صلاحيات الأدوار لكل شاشة</summary>
    <uc:roles ID="roles1" runat="server" />
  </details>
</asp:Content>
