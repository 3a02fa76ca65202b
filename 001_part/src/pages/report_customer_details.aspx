<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_report_customer_details" Title="كشف حساب" %>
<%@ Register Src="~/userControls/customer_details_list.ascx" TagPrefix="uc" TagName="customer_details_list" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <uc:customer_details_list ID="customer_details_list1" runat="server" />
</asp:Content>
