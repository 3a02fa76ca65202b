<%@ Page Language="C#" Inherits="pages_report_other_template" Title="تقرير" %>
<%@ Register Src="~/userControls/report_other_template.ascx" TagPrefix="uc" TagName="report_other_template" %>
<!DOCTYPE html>
<%-- Shown in the reports page's pane (pages/reports_others.aspx), so without the site's menu. --%>
<html dir="rtl" lang="ar">
<head runat="server">
  <meta charset="utf-8" />
  <link rel="stylesheet" href="~/site.css" runat="server" />
</head>
<body>
  <form id="form1" runat="server">
    <%-- The control registers its startup script through ScriptManager. --%>
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
    <main><uc:report_other_template ID="report_other_template1" runat="server" /></main>
  </form>
</body>
</html>
