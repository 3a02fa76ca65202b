<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_add_bill" Title="فاتورة" %>
<%@ Register Src="~/userControls/bill_edit.ascx" TagPrefix="uc" TagName="bill_edit" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <uc:bill_edit ID="bill_edit1" runat="server" />
</asp:Content>
