<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_print_offer" Title="عرض سعر" %>
<%@ Register Src="~/userControls/offer_print.ascx" TagPrefix="uc" TagName="offer_print" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <uc:offer_print ID="offer_print1" runat="server" />
</asp:Content>
