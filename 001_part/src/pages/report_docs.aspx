<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_report_docs" Title="سندات قبض/صرف" %>
<%@ Register Src="~/userControls/docs_list.ascx" TagPrefix="uc" TagName="docs_list" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <uc:docs_list ID="docs_list1" runat="server" />
</asp:Content>
