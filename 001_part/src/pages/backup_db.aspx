<%@ Page Language="C#" MasterPageFile="~/Main.Master" Inherits="pages_backup_db" Title="النسخ الاحتياطي" %>
<%@ Register Src="~/userControls/backup_db.ascx" TagPrefix="uc" TagName="backup_db" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <uc:backup_db ID="backup_db1" runat="server" />
</asp:Content>
