<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_report_trail_balance" Title="ميزان المراجعة" %>
<%@ Register Src="~/userControls/trail_balance.ascx" TagPrefix="uc" TagName="trail_balance" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <uc:trail_balance ID="trail_balance1" runat="server" />
</asp:Content>
