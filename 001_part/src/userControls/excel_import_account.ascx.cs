/*
 * Imports account rows from an uploaded Excel workbook into the excel_log staging table, keyed by
 * user. The first load creates the table if needed and clears the user's rows. An upload saves the
 * file under a random name, reads it through Excel interop and inserts each data row. A grid
 * callback with parameter "1" then runs validate_excel_account, redirecting to
 * add_account_tree.aspx when it returns "0" and rows exist. Otherwise it binds the grid with
 * cpFailure set.
 */
using DevExpress.Web;
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;


public partial class userControls_excel_import_account : mohaseb.ControlBase {
    private const String UploadDirectory = "~/UploadFiles/";
    protected void Page_Load(object sender, EventArgs e) {
        this.reset_sessions_info();
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        if (!IsPostBack)
        {
            this.reset_sessions_info();
            comp_id = Session["comp_id"].ToString();
            user_id = Session["user_id"].ToString();

            create_table();
            ASPxGridView1.DataBind();
            ASPxGridView1.ClientVisible = false;
        }
    }

    private void create_table()
    {
        
        DB.fun fu = define_db();
        string q1 = @"create table if not exists excel_log(id serial,f1 text,f2 text,f3 text,f4 text,f5 text,f6 text,f7 text,f8 text,user_id integer,error text)";
      
        string delq = "delete from excel_log where user_id=" + user_id;
        fu.ExecuteTransaction(new string[] { q1, delq });
    }
    String comp_id = "0";

    String user_id = "1";

    protected void ASPxUploadControl2_FileUploadComplete(object sender, FileUploadCompleteEventArgs e) {
        string fileExtension = System.IO.Path.GetExtension(e.UploadedFile.FileName);
        // A random base name with the uploaded extension keeps two uploads with the same file name
        // from overwriting each other.
        string fileName = System.IO.Path.ChangeExtension(System.IO.Path.GetRandomFileName(), fileExtension);
        string urlFilePath = UploadDirectory + fileName;
        string filePath = MapPath(urlFilePath);
        e.UploadedFile.SaveAs(filePath);


        String diskFileName = e.UploadedFile.FileName;
        String url = ResolveClientUrl(urlFilePath);
        // Integer division rounds down, so 1500 bytes shows as 1 KB and anything under 1024 bytes
        // as 0 KB.
        long sizeInKilobytes = e.UploadedFile.ContentLength / 1024;
        string sizeText = sizeInKilobytes.ToString() + " KB";
        // Pipe-separated name, url and size for the client's upload-complete handler.
        e.CallbackData = diskFileName + "|" + url + "|" + sizeText;
        process_data(filePath);
    }

    private void process_data(String file_name)
    {
        this.reset_sessions_info();
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        Microsoft.Office.Interop.Excel.Application excelApp = new Microsoft.Office.Interop.Excel.Application();
        if (excelApp != null)
        {
            Microsoft.Office.Interop.Excel.Workbook excelWorkBook = null;
            try
            {
                // The third argument opens the workbook read-only; only the first sheet's used
                // range is read.
                excelWorkBook = excelApp.Workbooks.Open(file_name, 0, true, 5, "", "", true, Microsoft.Office.Interop.Excel.XlPlatform.xlWindows, "\t", false, false, 0, true, 1, 0);
                Microsoft.Office.Interop.Excel.Worksheet excelWorkSheet = (Microsoft.Office.Interop.Excel.Worksheet)excelWorkBook.Sheets[1];
                Microsoft.Office.Interop.Excel.Range range = excelWorkSheet.UsedRange;
                int rowCount = range.Rows.Count;
                int colCount = range.Columns.Count;
                DB.fun fun = define_db();
                // insert new records in excel_log table only
                // skip first row because it contain headers

                fun.excute_query_update_del("delete from excel_log where user_id=" + user_id);
                // Row 1 is taken as headers, so a used range of 4 rows gives three inserts, from
                // rows 2 to 4.
                for (int i = 2; i <= rowCount; i++)
                {
                    string[] info = new string[7];
                    for (int j = 1; j <= Math.Min(colCount, 6); j++) // f1..f6; slot 6 holds the user id
                    {
                        Microsoft.Office.Interop.Excel.Range cell = excelWorkSheet.Cells[i, j] as Microsoft.Office.Interop.Excel.Range;
                        string value = cell.Value == null ? "" : ((Object)cell.Value).ToString().Trim();
                    
                        info[j - 1] = value.Replace("'", "''");

                    }
                    // Sheet columns four and five are always replaced by "0". With fewer than six
                    // columns, the missing slots stay null and string.Format writes them as empty
                    // text.
                    info[3] = "0";info[4] = "0"; info[6] = user_id;


                    // The string array is passed as Format's object array, so its seven entries
                    // fill placeholders 0 to 6 in order.
                    string q = string.Format(@"insert into excel_log(f1,f2,f3,f4,f5,f6,user_id) values('{0}',
            '{1}','{2}','{3}','{4}','{5}',{6})", info);
                    fun.excute_query_update_del(q);
                }
            }
            finally
            {
                // Runs even when reading throws, so the Excel instance started above is quit
                // either way.
                if (excelWorkBook != null) excelWorkBook.Close(null, null, null);
                excelApp.Quit();
            }
        }
    }
    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        DB.fun fun = define_db();

        // Only the parameter "1" runs validation; anything else leaves the grid unchanged.
        if ((e.Parameters.Length > 0) && e.Parameters.ToString().Equals("1"))
        {

            if (fun.excute_query("select validate_excel_account(" + comp_id + "," + user_id + ")").Equals("0"))
            {

                if (fun.excute_query(" select count(*) from excel_log where user_id=" +Session["user_id"].ToString()) != "0" )
                {
                    ASPxWebControl.RedirectOnCallback("add_account_tree.aspx");

                }
                // When validation returns "0" but no rows are staged, the callback ends here with
                // no redirect and no rebind.
                return;
            }
            ASPxGridView1.DataBind();
            ASPxGridView1.JSProperties["cpFailure"] = true;
        }
    }
    protected void ASPxButton1_Command(object sender, CommandEventArgs e)
    {
        Response.Redirect("~/UploadFiles/Account_Sample.xlsx");
    }
}
