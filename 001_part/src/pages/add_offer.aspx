<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_add_offer" Title="عرض سعر" %>
<%@ Register Src="~/userControls/offer_edit.ascx" TagPrefix="uc" TagName="offer_edit" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePageMethods="true" />
  <uc:offer_edit ID="offer_edit1" runat="server" />
</asp:Content>
