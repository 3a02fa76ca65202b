<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="System.Web.UI.Page" Title="الرئيسية" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h2>برنامج المحاسبة والمخزون</h2>
  <p>اختر الشاشة من القائمة.</p>
</asp:Content>
