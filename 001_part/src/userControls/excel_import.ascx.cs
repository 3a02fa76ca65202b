/*
 * Loads the first sheet of an uploaded Excel file into the excel_log staging table, keyed by user,
 * then validates it with validate_excel. The first load ensures the table exists and clears the
 * user's earlier rows. An upload saves the file under a random name and reads rows 2 onward
 * through Excel interop. Callback "1" runs the validation and either redirects to items.aspx or
 * shows the failure grid.
 */
using System;
using System.IO;
using DevExpress.Web;
using DevExpress.Web.Data;


using System.Web.UI;
using DevExpress.Data.PivotGrid;
using System.Web.UI.WebControls;


public partial class userControls_excel_import : mohaseb.ControlBase
    {
    string comp_id = "0", user_id = "1";
        /// <summary>
        /// Uploads are saved here under random names, resolved against the application root by
        /// MapPath.
        /// </summary>
        public const string UploadDirectory = "~/UploadFiles/";
        protected void Page_Load(object sender, EventArgs e)
        {
            reset_sessions_info();
           
            comp_id = Session["comp_id"].ToString();
            user_id = Session["user_id"].ToString();
        if (!IsPostBack) {
            reset_sessions_info();
           
            comp_id = Session["comp_id"].ToString();
            user_id = Session["user_id"].ToString();
            create_table();
                ASPxGridView1.DataBind();
                ASPxGridView1.ClientVisible = false;
            }

        }

    private void create_table()
    {

        DB.fun db = define_db();

        string create_tab_excel_log = "create table if not exists excel_log(id serial,f1 text,f2 text,f3 text,f4 text,f5 text,f6 text,f7 text,f8 text,user_id integer,error text)";

        string del_curr_user = "delete from excel_log where user_id=" + user_id;

        // The table creation and the removal of this user's rows run as one transaction; f9 and
        // f10 are added afterwards, and the import writes f9.
        db.ExecuteTransaction(new string[] { create_tab_excel_log, del_curr_user });


        string alter_new_excel_fields = "alter table excel_log add f9 text,add f10 text";

        db.excute_query(alter_new_excel_fields);


    }

    protected void ASPxUploadControl2_FileUploadComplete(object sender, DevExpress.Web.FileUploadCompleteEventArgs e)
        {
            string fileExtension = Path.GetExtension(e.UploadedFile.FileName);
            // A random name that keeps the uploaded extension, so two uploads of the same file do
            // not overwrite each other.
            string resultFileName = Path.ChangeExtension(Path.GetRandomFileName(), fileExtension);
            string resultFileUrl = UploadDirectory + resultFileName;
            string resultFilePath = MapPath(resultFileUrl);
            e.UploadedFile.SaveAs(resultFilePath);
            string fileName = e.UploadedFile.FileName;
            string fileUrl = ResolveClientUrl(resultFileUrl);
            // Integer division rounds down, e.g. 2047 bytes gives 1 KB. The client receives
            // "name|url|size KB".
            long fileSize = e.UploadedFile.ContentLength / 1024;
            string sizeText = fileSize.ToString() + " KB";
            e.CallbackData = fileName + "|" + fileUrl + "|" + sizeText;

            process_data(resultFilePath);
            
        }

    /// <summary>
    /// Each data row from row 2 onward, with row 1 skipped, becomes one insert holding columns 1 to
    /// 9 as f1 to f9. The finally block closes the workbook and quits Excel even when reading
    /// fails.
    /// </summary>
    private void process_data(string file_name)
    {

        reset_sessions_info();

        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        Microsoft.Office.Interop.Excel.Application application = new Microsoft.Office.Interop.Excel.Application();
        if (application != null)
        {
            Microsoft.Office.Interop.Excel.Workbook workbook = null;
            try
            {
                // The third argument opens the workbook read-only.
                workbook = application.Workbooks.Open(file_name,
                     0, true, 5, "", "", true, Microsoft.Office.Interop.Excel.XlPlatform.xlWindows, "\t",
                     false, false, 0, true, 1, 0);
                Microsoft.Office.Interop.Excel.Worksheet Worksheet = (Microsoft.Office.Interop.Excel.Worksheet)workbook.Sheets[1];
                Microsoft.Office.Interop.Excel.Range excelRange = Worksheet.UsedRange;
                int rowCount = excelRange.Rows.Count;
                int colCount = excelRange.Columns.Count;

                DB.fun db = define_db();
                db.excute_query_update_del("delete from excel_log where user_id=" + user_id);
                for (int i = 2; i <= rowCount; i++)
                {
                    // f3 and f4 default to "0" when the sheet is narrower; other unset slots stay
                    // null, which string.Format writes as empty text.
                    string[] sql_arr = new string[10];
                    sql_arr[2] = "0";
                    sql_arr[3] = "0";

                    sql_arr[9] = user_id;
                    for (int j = 1; j <= Math.Min(colCount, 9); j++) // f1..f9; slot 9 holds the user id
                    {
                        Microsoft.Office.Interop.Excel.Range cell = Worksheet.Cells[i, j] as Microsoft.Office.Interop.Excel.Range;
                        string cellval = (cell.get_Value(System.Reflection.Missing.Value) == null) ? "" : cell.get_Value(System.Reflection.Missing.Value).ToString().Trim();



                        // Quotes are doubled here so the value fits inside the quoted insert
                        // below.
                        sql_arr[j - 1] = cellval.Replace("'", "''");



                        ///// get value of cell 


                    }

                    string insert_rec = string.Format(@"insert into excel_log(f1,f2,f3,f4,f5,f6,f7,f8,f9,user_id) values('{0}',
            '{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}')", sql_arr);
                    db.excute_query_update_del(insert_rec);
                }
            }
            finally
            {
                if (workbook != null) workbook.Close(Type.Missing, Type.Missing, Type.Missing);
                application.Quit();
            }
        }

    }

    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {

        DB.fun db = define_db();

        if (e.Parameters.Length>0)
        if(e.Parameters.ToString().Equals("1"))
        {
            // When validate_excel returns "0", the handler redirects only if this user's log still
            // has rows, and returns either way. Any other result rebinds the grid and sets
            // cpFailure for the client script.
            if (db.excute_query("select validate_excel(" + comp_id  + ","+ user_id + ")").Equals("0"))
            {

                if (db.excute_query(" select count(*) from excel_log where user_id=" + Session["user_id"].ToString()) != "0")
                {
                    ASPxWebControl.RedirectOnCallback("items.aspx");

                }


                return;
            }
            ASPxGridView1.DataBind();
            ASPxGridView1.JSProperties["cpFailure"] = true;
           
        }
    }




    protected void ASPxButton1_Command(object sender, CommandEventArgs e)
    {
        // Sends the browser to the sample workbook in the upload directory.
        Response.Redirect("~/UploadFiles/Items_Sample.xlsx");
    }
}
