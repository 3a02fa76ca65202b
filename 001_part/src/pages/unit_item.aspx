<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_unit_item" Title="وحدات الأصناف" %>
<%@ Register Src="~/userControls/units.ascx" TagPrefix="uc" TagName="units" %>
<%@ Register Src="~/userControls/unit_item.ascx" TagPrefix="uc" TagName="unit_item" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <uc:units ID="units1" runat="server" />
  <uc:unit_item ID="unit_item1" runat="server" />
</asp:Content>
