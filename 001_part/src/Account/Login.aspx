<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="Account_Login" Title="تسجيل الدخول" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h2>تسجيل الدخول</h2>
  <p>اسم المستخدم <asp:TextBox ID="user_name" runat="server" /></p>
  <p>كلمة المرور <asp:TextBox ID="password" runat="server" TextMode="Password" /></p>
  <asp:Button ID="btn_login" runat="server" Text="دخول" OnClick="btn_login_Click" />
  <asp:Label ID="error_label" runat="server" CssClass="error" />
</asp:Content>
