/*
 * Shows the support text and, when the license check fails, reveals the device identifier and two
 * activation buttons. The callback panel handles two commands. "1" sends a request with the
 * identifier and the entered name and phone. "2" asks for the activation status; on success it
 * replaces the stored validity row and re-runs the license check. Every result is reported through
 * the error label.
 */
using System;
using System.Web;
using System.Web.Security;
using DevExpress.Web;
public partial class userControls_contacts : mohaseb.ControlBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        
     

        string txt_support = @"للتواصل والدعم
            
            يمكنك التواصل ((واتساب)) مع الإرقام التالية:-

00000000000001
00000000000002

أو عبر البريد الإلكتروني

support@contact.example

";

        if (!IsPostBack)
        {
             ASPxLabel1.Text = txt_support;
            hide_activation();
        }
    }

    private void hide_activation()
    {
        DB.fun conn = define_db();

        // read_imei runs before the static DB.fun.imei is shown, and both callback commands send
        // that same static value.
        if (!conn.check_lisence())
        {
            conn.read_imei();

            ASPxLabel2.Text = DB.fun.imei;

            ASPxButton1.ClientVisible = true;
            ASPxButton2.ClientVisible = true;
        }

    }

    protected void ASPxCallbackPanel1_Callback(object sender, CallbackEventArgsBase e)
    {
        if (e.Parameter.Length > 0)
        {
            ASPxLabel_error.Text = "";
            DB.fun conn = define_db();

            if (e.Parameter == "1")
            {
                if (!conn.check_internet())

                    ASPxLabel_error.Text = "*تأكد من إتصالك بالإنترنت*";
                    


                if (conn.send_request(DB.fun.imei, cus_name_add.Text, cus_gsm_add.Text))
                {
                    ASPxLabel_error.Text = "*تم تسجيل طلبك بنجاح*";
                }
                else
                {
                    ASPxLabel_error.Text = "*لم يتم تسجيل الطلب*";
                }
                
            }

            if (e.Parameter == "2")
            {

                if (!conn.check_internet())

                    ASPxLabel_error.Text = "*تأكد من إتصالك بالإنترنت*";

                // A result of "-1" is shown as a connection message and ends the callback, and "0"
                // asks for renewal. Any other string is treated as the expiry value and displayed.
                string check_activation = conn.check_activation(DB.fun.imei);
                if (check_activation == "-1")
                {

                    ASPxLabel_error.Text = "*تأكد من إتصالك بالإنترنت*";
                    return;
                }

                if (check_activation == "0")
                {

                    ASPxLabel_error.Text = "*تواصل مع فريق البرنامج لتجديد الإشتراك*";
                 
                }
                else
                {
                    ASPxLabel_error.Text = "تم الإشتراك بنجاح حتى تاريخ :" + check_activation;
                    string f3 = "SUCESS" + DB.fun.imei;

                    ASPxLabel_error.ForeColor = System.Drawing.Color.Blue;

                    // The old row for this identifier is deleted first, so hd_valid holds a single
                    // row for it. f2 stores the encrypted expiry and f3 the encrypted "SUCESS"
                    // plus identifier.
                    conn.excute_query("delete from hd_valid where f1='" + DB.fun.imei + "'");

                    conn.excute_query(string.Format("insert into hd_valid(f1,f2,f3) values('{0}','{1}','{2}')", DB.fun.imei, Encrypt.EncryptString(check_activation), Encrypt.EncryptString(f3)));

                    // Calling hide_activation again re-runs check_lisence against the newly
                    // written row.
                    hide_activation();
                }

                

               
            }

            
        }
    }
}
