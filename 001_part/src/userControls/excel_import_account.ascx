<%@ Control Language="C#" Inherits="userControls_excel_import_account" %>
<h3>استيراد الحسابات من ملف Excel</h3>
<dx:ASPxLabel ID="ASPxLabel1" runat="server" Text="الأعمدة: اسم الحساب، الحساب الرئيسي (رقمه أو اسمه)، الجوال، مدين، دائن، العنوان (الصف الأول للعناوين؛ المدين والدائن لا يستوردان)." />
<p><dx:ASPxButton ID="ASPxButton1" runat="server" Text="تنزيل ملف نموذجي" OnCommand="ASPxButton1_Command" /></p>
<dx:ASPxUploadControl ID="ASPxUploadControl2" runat="server" ClientInstanceName="upload" ShowUploadButton="True" UploadButton-Text="رفع واستيراد"
    OnFileUploadComplete="ASPxUploadControl2_FileUploadComplete">
  <ClientSideEvents FileUploadComplete="function(s,e){ grid.PerformCallback('1'); }" />
</dx:ASPxUploadControl>
<dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid" DataSourceID="SqlDataSource1" KeyFieldName="id"
    AutoGenerateColumns="False" OnCustomCallback="ASPxGridView1_CustomCallback">
  <ClientSideEvents EndCallback="function(s,e){ if (s.cpFailure) s.SetVisible(true); }" />
  <Columns>
    <dx:GridViewDataTextColumn FieldName="error" Caption="الخطأ" />
    <dx:GridViewDataTextColumn FieldName="f1" Caption="اسم الحساب" />
    <dx:GridViewDataTextColumn FieldName="f2" Caption="الحساب الرئيسي" />
    <dx:GridViewDataTextColumn FieldName="f3" Caption="الجوال" />
    <dx:GridViewDataTextColumn FieldName="f6" Caption="العنوان" />
  </Columns>
</dx:ASPxGridView>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select id, f1, f2, f3, f6, error from excel_log where user_id = ? and error is not null order by id">
  <SelectParameters>
    <asp:SessionParameter Name="user_id" SessionField="user_id" Type="Int32" DefaultValue="0" />
  </SelectParameters>
</asp:SqlDataSource>
