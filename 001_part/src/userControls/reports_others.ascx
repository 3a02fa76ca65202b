<%@ Control Language="C#" Inherits="userControls_reports_others" %>
<dx:ASPxSplitter ID="ASPxSplitter1" runat="server">
  <Panes>
    <dx:SplitterPane Name="reports" Size="260px">
      <ContentCollection>
        <dx:SplitterContentControl>
          <dx:ASPxNavBar ID="ASPxNavBar3" runat="server" DataSourceID="XmlDataSourceReports" AllowSelectItem="True" />
        </dx:SplitterContentControl>
      </ContentCollection>
    </dx:SplitterPane>
    <dx:SplitterPane Name="ContentUrlPane" />
  </Panes>
</dx:ASPxSplitter>
<%-- The reports of report_other_template.aspx (id, name, and t = the bills' type: 1 sales, 2 purchases). --%>
<asp:XmlDataSource ID="XmlDataSourceReports" runat="server" EnableCaching="False">
  <Data>
    <reports>
      <group Text="المخزون والأرباح">
        <item Text="أرباح المبيعات حسب الصنف" NavigateUrl="~/pages/report_other_template.aspx?id=1&amp;name=أرباح المبيعات حسب الصنف" Selected="true" />
        <item Text="أرباح المبيعات حسب العميل" NavigateUrl="~/pages/report_other_template.aspx?id=3&amp;name=أرباح المبيعات حسب العميل" />
        <item Text="أرصدة الأصناف حسب تاريخ الانتهاء" NavigateUrl="~/pages/report_other_template.aspx?id=12&amp;name=أرصدة الأصناف حسب تاريخ الانتهاء" />
      </group>
      <group Text="الفواتير">
        <item Text="مبيعات العملاء حسب الصنف" NavigateUrl="~/pages/report_other_template.aspx?id=6&amp;t=1&amp;name=مبيعات العملاء حسب الصنف" />
        <item Text="مشتريات الموردين حسب الصنف" NavigateUrl="~/pages/report_other_template.aspx?id=6&amp;t=2&amp;name=مشتريات الموردين حسب الصنف" />
        <item Text="فواتير المبيعات" NavigateUrl="~/pages/report_other_template.aspx?id=9&amp;t=1&amp;name=فواتير المبيعات" />
        <item Text="فواتير المشتريات" NavigateUrl="~/pages/report_other_template.aspx?id=9&amp;t=2&amp;name=فواتير المشتريات" />
      </group>
      <group Text="الحسابات">
        <item Text="صافي أرصدة الحسابات" NavigateUrl="~/pages/report_other_template.aspx?id=4&amp;name=صافي أرصدة الحسابات" />
        <item Text="فروقات العملة" NavigateUrl="~/pages/report_other_template.aspx?id=5&amp;name=فروقات العملة" />
        <item Text="حركة الحسابات" NavigateUrl="~/pages/report_other_template.aspx?id=10&amp;name=حركة الحسابات" />
        <item Text="القيود اليومية" NavigateUrl="~/pages/report_other_template.aspx?id=11&amp;name=القيود اليومية" />
      </group>
    </reports>
  </Data>
</asp:XmlDataSource>
