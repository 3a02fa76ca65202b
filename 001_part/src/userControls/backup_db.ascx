<%@ Control Language="C#" Inherits="userControls_backup_db" %>
<h3>نسخة احتياطية</h3>
<p>تنزيل نسخة احتياطية من قاعدة البيانات الآن.</p>
<dx:ASPxButton ID="btn_save" runat="server" Text="نسخ احتياطي وتنزيل" OnClick="btn_save_Click" />
<h3>استعادة نسخة</h3>
<p>تؤخذ نسخة احتياطية من البيانات الحالية قبل الاستعادة.</p>
<dx:ASPxUploadControl ID="ASPxUploadControl2" runat="server" ShowUploadButton="true" UploadButton-Text="استعادة"
  OnFileUploadComplete="ASPxUploadControl2_FileUploadComplete" />
<p class="error"><dx:ASPxLabel ID="result_out" runat="server" /></p>
