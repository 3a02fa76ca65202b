<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_excel_import" Title="استيراد الأصناف" %>
<%@ Register Src="~/userControls/excel_import.ascx" TagPrefix="uc" TagName="excel_import" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <uc:excel_import ID="excel_import1" runat="server" />
</asp:Content>
