<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_report_offer" Title="عرض سعر" %>
<%@ Register Src="~/userControls/offer_list.ascx" TagPrefix="uc" TagName="offer_list" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <uc:offer_list ID="offer_list1" runat="server" />
</asp:Content>
