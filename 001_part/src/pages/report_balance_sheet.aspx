<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_report_balance_sheet" Title="المركز المالي" %>
<%@ Register Src="~/userControls/balance_sheet.ascx" TagPrefix="uc" TagName="balance_sheet" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <uc:balance_sheet ID="balance_sheet1" runat="server" />
</asp:Content>
