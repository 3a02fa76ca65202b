<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_currency" Title="العملات" %>
<%@ Register Src="~/userControls/currency.ascx" TagPrefix="uc" TagName="currency" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h2>العملات وأسعار الصرف</h2>
  <uc:currency ID="currency1" runat="server" />
</asp:Content>
