/*
 * Takes a database backup through pgstore.Control into a folder under local application data and
 * sends it to the browser as a download, then records the backup date in sys_conf. An uploaded
 * file is saved under UploadFiles as bk_db and restored, with a fresh backup taken first. SetConf
 * installs a new pgstore.Config before each Backup and Restaure call.
 */
using System;
using System.IO;
using System.Configuration;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;



public partial class userControls_backup_db : mohaseb.ControlBase
{
/// <summary>
/// The folder path ends with "/" so that a file name can be appended to it directly.
/// </summary>
string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "dbm", "backup") + "/";

    protected void Page_Load(object sender, EventArgs e)
    {

        if (!IsPostBack)
        {
            reset_sessions_info();
          
        }
    }

    private string backup_db()
    {
        SetConf();
        if (!Directory.Exists(path)) Directory.CreateDirectory(path);
        // The database name is the connection string with its "Dsn=" prefix removed.
        string db_name = ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString.Replace("Dsn=", "");

        // Date and time parts are not zero-padded, so month 3 and minute 7 appear as "_3" and
        // "_7".
        string filenam_ = db_name + "_" + DateTime.Now.Year.ToString()
                    + "_" + DateTime.Now.Month.ToString()
                    + "_" + DateTime.Now.Day.ToString()
                    + "_" + DateTime.Now.Hour.ToString()
                    + "_" + DateTime.Now.Minute.ToString()
                    + "_" + DateTime.Now.Second.ToString();

        pgstore.Control.Backup(path, filenam_, true);

        return filenam_;
    }

    private void restore_db(string path)
    {
        // The current database is backed up before the uploaded file is restored over it.
        backup_db();

        SetConf();
        pgstore.Control.Restaure(path, false);
    }



    protected void btn_save_Click(object sender, EventArgs e)
    {
        string filename = backup_db();
        // The download looks for the file that Backup wrote, with a ".backup" extension added to
        // the returned name.
        string path_db = path + filename + ".backup";
        FileInfo myFile = new FileInfo(path_db);

        // Only a file that exists and is non-empty is sent; otherwise the result text from
        // pgstore.Control is shown.
        if (File.Exists(path_db) && myFile.Length>0)
        {
            DB.fun Db = define_db();

            // Row id 22 of sys_conf receives the current database date in yyyy-mm-dd form.
            string sql = @"update sys_conf set value_=to_char(now(),'yyyy-mm-dd') where id=22";

            Db.excute_query_update_del(sql);

            Response.AppendHeader("Content-Disposition", "attachment; filename=" + Path.GetFileName(path_db));
            Response.WriteFile(path_db);
            // Response.End stops the page from writing any markup after the file bytes.
            Response.End();
        }
        else
        {
            result_out.Text = "*" + pgstore.Control.Result;
        }

    }

    void SetConf()
    {
            pgstore.Config cfg = new pgstore.Config();

            pgstore.Control.CurrentConfig = cfg;
    }
  
    private const string UploadDirectory = "~/UploadFiles/";
    protected void ASPxUploadControl2_FileUploadComplete(object sender, DevExpress.Web.FileUploadCompleteEventArgs e)
    {
        string path = Path.GetFullPath(e.UploadedFile.FileName);
        string _filename = e.UploadedFile.FileName;
        string ext = Path.GetExtension(e.UploadedFile.FileName);
        const string replaceFileName = "bk_db";
        // Every upload is renamed to bk_db, keeping its original extension, so the last upload
        // replaces the previous one.
        string newFileNameWithExt = Path.ChangeExtension(replaceFileName, ext);
        string fileUrl = UploadDirectory + newFileNameWithExt;
        string dir = MapPath(fileUrl);

        DB.fun Db = define_db();

        if (File.Exists(dir))
            File.Delete(dir);

        e.UploadedFile.SaveAs(dir);

        if (File.Exists(dir))
        {
            restore_db(dir);
            // The client receives "*" followed by the pgstore result text once the restore has
            // run.
            e.CallbackData = SavePostedFile(e.UploadedFile);
        }
    }

    protected string SavePostedFile(DevExpress.Web.UploadedFile uploadedFile)
    {
        // An invalid upload returns an empty string and leaves result_out unchanged.
        if (!uploadedFile.IsValid)
            return string.Empty;


        result_out.Text = "*" + pgstore.Control.Result;
        return "*" + pgstore.Control.Result;




    }
}
