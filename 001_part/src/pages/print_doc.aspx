<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_print_doc" Title="طباعة سند" %>
<%@ Register Src="~/userControls/doc_print.ascx" TagPrefix="uc" TagName="doc_print" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <uc:doc_print ID="doc_print1" runat="server" />
</asp:Content>
