<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_report_customer_details2" Title="حركة الصندوق" %>
<%@ Register Src="~/userControls/customer_details_cash.ascx" TagPrefix="uc" TagName="customer_details_cash" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <uc:customer_details_cash ID="customer_details_cash1" runat="server" />
</asp:Content>
