<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_add_doc" Title="سندات قبض/صرف" %>
<%@ Register Src="~/userControls/doc_in.ascx" TagPrefix="uc" TagName="doc_in" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <uc:doc_in ID="doc_in1" runat="server" />
</asp:Content>
