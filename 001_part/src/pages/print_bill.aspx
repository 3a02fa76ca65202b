<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_print_bill" Title="طباعة الفاتورة" %>
<%@ Register Src="~/userControls/bill_print.ascx" TagPrefix="uc" TagName="bill_print" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <uc:bill_print ID="bill_print1" runat="server" />
</asp:Content>
