<%@ Control Language="C#" Inherits="userControls_excel_import" %>
<h3>استيراد الأصناف من ملف Excel</h3>
<p>الأعمدة: اسم الصنف، نوع الصنف، الكمية الافتتاحية، التكلفة الافتتاحية، الوحدة، الباركود، سعر البيع، الوحدة الثانية، معامل الوحدة الثانية (الصف الأول للعناوين).</p>
<dx:ASPxButton ID="ASPxButton1" runat="server" Text="تنزيل ملف نموذجي" OnCommand="ASPxButton1_Command" />
<dx:ASPxUploadControl ID="ASPxUploadControl2" runat="server" ClientInstanceName="upload" ShowUploadButton="True" UploadButton-Text="رفع واستيراد"
    OnFileUploadComplete="ASPxUploadControl2_FileUploadComplete">
  <ClientSideEvents FileUploadComplete="function(s,e){ grid.PerformCallback('1'); }" />
</dx:ASPxUploadControl>
<dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid" DataSourceID="SqlDataSource1" KeyFieldName="id"
    AutoGenerateColumns="False" OnCustomCallback="ASPxGridView1_CustomCallback">
  <ClientSideEvents EndCallback="function(s,e){ if (s.cpFailure) s.SetVisible(true); }" />
  <Columns>
    <dx:GridViewDataTextColumn FieldName="error" Caption="الخطأ" />
    <dx:GridViewDataTextColumn FieldName="f1" Caption="اسم الصنف" />
    <dx:GridViewDataTextColumn FieldName="f2" Caption="نوع الصنف" />
    <dx:GridViewDataTextColumn FieldName="f3" Caption="الكمية الافتتاحية" />
    <dx:GridViewDataTextColumn FieldName="f4" Caption="التكلفة الافتتاحية" />
    <dx:GridViewDataTextColumn FieldName="f5" Caption="الوحدة" />
    <dx:GridViewDataTextColumn FieldName="f6" Caption="الباركود" />
    <dx:GridViewDataTextColumn FieldName="f7" Caption="سعر البيع" />
    <dx:GridViewDataTextColumn FieldName="f8" Caption="الوحدة الثانية" />
    <dx:GridViewDataTextColumn FieldName="f9" Caption="معامل الوحدة الثانية" />
  </Columns>
</dx:ASPxGridView>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select id, f1, f2, f3, f4, f5, f6, f7, f8, f9, error from excel_log where user_id = ? and error is not null order by id">
  <SelectParameters>
    <asp:SessionParameter Name="user_id" SessionField="user_id" Type="Int32" DefaultValue="0" />
  </SelectParameters>
</asp:SqlDataSource>
