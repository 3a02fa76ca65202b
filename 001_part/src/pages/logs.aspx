<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_logs" Title="السجل" %>
<%@ Register Src="~/userControls/logs.ascx" TagPrefix="uc" TagName="logs" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <uc:logs ID="logs1" runat="server" />
</asp:Content>
