<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_under" Title="قيد الإنشاء" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h2>هذه الشاشة قيد الإنشاء</h2>
</asp:Content>
