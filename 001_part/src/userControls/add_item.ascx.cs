/*
 * Adds an items row from a popup. A callback with a non-empty parameter inserts the typed name,
 * the type chosen in acc_parent_add and the session company. It sets o_br_id to the company's
 * lowest branch id not below 0, and hides the popup once a row is written.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using DevExpress.Web;

    public partial class userControls_add_item : mohaseb.ControlBase
    {
        String comp_id = "0";

        String user_id = "1";

        protected void Page_Load(object sender, EventArgs e)
        {
            this.reset_sessions_info();
            comp_id = Session["comp_id"].ToString();
            user_id = Session["user_id"].ToString();
            if (!IsPostBack)
            {
                this.reset_sessions_info();
                comp_id = Session["comp_id"].ToString();
                user_id = Session["user_id"].ToString();
                acc_parent_add.ClientSideEvents.KeyDown = "editor_KeyDown";
            }
        }

        #region Add_account
        public event EventHandler AccountAdded;
        /// <summary>
        /// Raises AccountAdded for any subscribers and does nothing when there are none.
        /// </summary>
        protected virtual void OnAccountAdded(EventArgs e)
        {
            if (AccountAdded != null)
                AccountAdded(this, e);
        }
        protected void ASPxCallbackPanel2_Callback(object sender, CallbackEventArgsBase e)
        {
            if (e.Parameter.Length > 0)
            {
                this.reset_sessions_info();
                comp_id = Session["comp_id"].ToString();
                user_id = Session["user_id"].ToString();
                DB.fun fun = define_db();

                // acc_parent_add.Value.ToString throws when no type is selected; a null name is
                // stored as an empty one.
                string q = string.Format(@"insert into items(name,item_type_id,comp_id,o_br_id) values('{0}','{1}','{2}'
,(select id from branches where comp_id='{2}' and id>=0 order by id limit 1))",
                        (acc_name_add.Text ?? "").Replace("'", "''"), acc_parent_add.Value.ToString().Replace("'", "''"), comp_id);
               
                int updated = fun.excute_query_update_del(q);

                // When the insert reports no rows, the popup stays open.
                if (updated > 0)
                    ASPxPopupControl2.ShowOnPageLoad = false;

            }

        }

        #endregion
    }
