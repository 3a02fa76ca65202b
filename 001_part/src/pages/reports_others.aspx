<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_reports_others" Title="تقارير أخرى" %>
<%@ Register Src="~/userControls/reports_others.ascx" TagPrefix="uc" TagName="reports_others" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <uc:reports_others ID="reports_others1" runat="server" />
</asp:Content>
