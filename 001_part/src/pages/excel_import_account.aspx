<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_excel_import_account" Title="استيراد الحسابات" %>
<%@ Register Src="~/userControls/excel_import_account.ascx" TagPrefix="uc" TagName="excel_import_account" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <uc:excel_import_account ID="excel_import_account1" runat="server" />
</asp:Content>
