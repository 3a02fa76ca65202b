// Stand-in for the DevExpress ASP.NET controls: ASPxUploadControl, a file input posted with the form.
//
// Markup:
//   <dx:ASPxUploadControl ID="ASPxUploadControl2" runat="server" ClientInstanceName="upload" ShowUploadButton="True"
//       UploadButton-Text="رفع" OnFileUploadComplete="ASPxUploadControl2_FileUploadComplete">
//     <ClientSideEvents FileUploadComplete="function(s,e){ alert(e.callbackData); }" />
//   </dx:ASPxUploadControl>
// Renders <input type="file" name="UniqueID"> (and the page's form gets enctype="multipart/form-data"). Any postback that
// carries a file for it raises FileUploadComplete; the upload button and the client's Upload() post "upload" to it.
// e.CallbackData set by the handler reaches the client's FileUploadComplete as e.callbackData after the postback.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Web;
using System.Web.UI;

namespace DevExpress.Web
{
    /// <summary>A posted file.</summary>
    public class UploadedFile
    {
        private readonly HttpPostedFile file;

        internal UploadedFile(HttpPostedFile file) { this.file = file; }

        /// <summary>The file's name without the browser's path.</summary>
        public string FileName { get { return file == null ? "" : Path.GetFileName(file.FileName ?? ""); } }

        public long ContentLength { get { return file == null ? 0 : file.ContentLength; } }

        public string ContentType { get { return file == null ? "" : file.ContentType; } }

        public Stream FileContent { get { return file == null ? Stream.Null : file.InputStream; } }

        public byte[] FileBytes
        {
            get
            {
                if (file == null) return new byte[0];
                Stream s = file.InputStream;
                s.Position = 0;
                var bytes = new byte[s.Length];
                int read = 0;
                while (read < bytes.Length)
                {
                    int n = s.Read(bytes, read, bytes.Length - read);
                    if (n <= 0) break;
                    read += n;
                }
                return bytes;
            }
        }

        /// <summary>True when a non-empty file was posted.</summary>
        public bool IsValid { get { return file != null && file.ContentLength > 0 && FileName.Length > 0; } }

        public void SaveAs(string fullPath)
        {
            if (file == null) throw new InvalidOperationException("No file was uploaded.");
            file.SaveAs(fullPath);
        }
    }

    public class FileUploadCompleteEventArgs : EventArgs
    {
        public FileUploadCompleteEventArgs(UploadedFile uploadedFile)
        {
            UploadedFile = uploadedFile;
            IsValid = uploadedFile.IsValid;
            CallbackData = "";
            ErrorText = "";
        }

        public UploadedFile UploadedFile { get; private set; }

        /// <summary>Text handed to the client's FileUploadComplete (e.callbackData).</summary>
        public string CallbackData { get; set; }

        public bool IsValid { get; set; }

        public string ErrorText { get; set; }
    }

    public delegate void FileUploadCompleteEventHandler(object sender, FileUploadCompleteEventArgs e);

    public class UploadControlButtonProperties
    {
        [DefaultValue(""), NotifyParentProperty(true)]
        public string Text { get; set; } = "";

        public override string ToString() { return string.Empty; }
    }

    public class ASPxUploadControl : ASPxWebControl, IPostBackDataHandler, IPostBackEventHandler
    {
        private static readonly object EventFileUploadComplete = new object();
        private UploadControlButtonProperties uploadButton;
        private HttpPostedFile postedFile;
        private FileUploadCompleteEventArgs completed;

        public ASPxUploadControl() : base(HtmlTextWriterTag.Span) { }

        [DefaultValue(false)]
        public bool ShowUploadButton
        {
            get { object o = ViewState["ShowUploadButton"]; return o != null && (bool)o; }
            set { ViewState["ShowUploadButton"] = value; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), NotifyParentProperty(true)]
        public UploadControlButtonProperties UploadButton
        {
            get { return uploadButton ?? (uploadButton = new UploadControlButtonProperties()); }
        }

        public event FileUploadCompleteEventHandler FileUploadComplete
        {
            add { Events.AddHandler(EventFileUploadComplete, value); }
            remove { Events.RemoveHandler(EventFileUploadComplete, value); }
        }

        /// <summary>The file posted with this request, if any.</summary>
        [Browsable(false)]
        public UploadedFile UploadedFile { get { return new UploadedFile(postedFile); } }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            HttpRequest request = Page == null ? null : Page.Request;
            postedFile = request == null ? null : request.Files[UniqueID];
            return postedFile != null && postedFile.ContentLength > 0;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
            completed = new FileUploadCompleteEventArgs(new UploadedFile(postedFile));
            var h = (FileUploadCompleteEventHandler)Events[EventFileUploadComplete];
            if (h != null) h(this, completed);
        }

        /// <summary>"upload": the file, if any, was already handled with the post data.</summary>
        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument) { }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page == null) return;
            if (Page.Form != null) Page.Form.Enctype = "multipart/form-data";
            // A file input is posted under its name only when a file was chosen: ask for post data on every postback.
            Page.RegisterRequiresPostBack(this);
        }

        protected override string ClientTypeName { get { return "upload"; } }

        protected override void AddClientOptions(IDictionary<string, object> options)
        {
            if (completed == null) return;
            options["uploaded"] = new Dictionary<string, object>
            {
                { "callbackData", completed.CallbackData },
                { "isValid", completed.IsValid },
                { "errorText", completed.ErrorText },
            };
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "file");
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_I");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
            if (!ShowUploadButton) return;
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "button");
            writer.AddAttribute(HtmlTextWriterAttribute.Value, UploadButton.Text.Length > 0 ? UploadButton.Text : "Upload");
            writer.AddAttribute(HtmlTextWriterAttribute.Onclick, "dxs.get(" + Json.QuoteForAttribute(ClientID) + ").Upload()");
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
        }
    }
}
