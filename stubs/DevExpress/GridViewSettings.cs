// Stand-in for the DevExpress ASP.NET controls: the grid's settings objects (SettingsPager, SettingsBehavior, SettingsEditing,
// SettingsDetail, SettingsDataSecurity).
using System.ComponentModel;
using System.Web.UI;

namespace DevExpress.Web
{
    public enum GridViewPagerMode
    {
        ShowPager,
        ShowAllRecords,
    }

    /// <summary>Markup: &lt;SettingsPager PageSize="20" Mode="ShowPager" /&gt;. Set in markup or on each request (not in view state).</summary>
    public class ASPxGridViewPagerSettings
    {
        public ASPxGridViewPagerSettings()
        {
            PageSize = 20;
            Mode = GridViewPagerMode.ShowPager;
        }

        [DefaultValue(20), NotifyParentProperty(true)]
        public int PageSize { get; set; }

        [DefaultValue(GridViewPagerMode.ShowPager), NotifyParentProperty(true)]
        public GridViewPagerMode Mode { get; set; }

        public override string ToString() { return string.Empty; }
    }

    /// <summary>Markup: &lt;SettingsBehavior AllowFocusedRow="True" AllowSort="True" /&gt;.</summary>
    public class ASPxGridViewBehaviorSettings
    {
        public ASPxGridViewBehaviorSettings()
        {
            AllowSort = true;
        }

        /// <summary>When true, the first row is focused until the user (or code) focuses another.</summary>
        [DefaultValue(false), NotifyParentProperty(true)]
        public bool AllowFocusedRow { get; set; }

        [DefaultValue(true), NotifyParentProperty(true)]
        public bool AllowSort { get; set; }

        /// <summary>When true, a click on a row posts "focus|N" at once, so FocusedRowChanged runs on the server.</summary>
        [DefaultValue(false), NotifyParentProperty(true)]
        public bool ProcessFocusedRowChangedOnServer { get; set; }

        /// <summary>When true, the Delete link asks the browser to confirm first.</summary>
        [DefaultValue(false), NotifyParentProperty(true)]
        public bool ConfirmDelete { get; set; }

        public override string ToString() { return string.Empty; }
    }

    public enum GridViewEditingMode
    {
        EditForm,
        EditFormAndDisplayRow,
        PopupEditForm,
        Inline,
        Batch,
    }

    /// <summary>
    /// Markup: &lt;SettingsEditing Mode="Inline" /&gt;. EditForm (default), EditFormAndDisplayRow and PopupEditForm show the
    /// edited row as a form (caption: editor) spanning the row; Inline puts the editors in the row's cells; Batch shows
    /// every editable cell of the page as an editor and saves all changes at once ("batchupdate").
    /// </summary>
    public class ASPxGridViewEditingSettings
    {
        [DefaultValue(GridViewEditingMode.EditForm), NotifyParentProperty(true)]
        public GridViewEditingMode Mode { get; set; }

        /// <summary>Columns of the edit form (caption/editor pairs per line).</summary>
        [DefaultValue(2), NotifyParentProperty(true)]
        public int EditFormColumnCount { get; set; } = 2;

        public override string ToString() { return string.Empty; }
    }

    /// <summary>Markup: &lt;SettingsDetail ShowDetailRow="True" AllowOnlyOneMasterRowExpanded="True" /&gt;; the detail row comes from Templates.DetailRow.</summary>
    public class ASPxGridViewDetailSettings
    {
        [DefaultValue(false), NotifyParentProperty(true)]
        public bool ShowDetailRow { get; set; }

        /// <summary>False hides the expand buttons (rows are then expanded by code only).</summary>
        [DefaultValue(true), NotifyParentProperty(true)]
        public bool ShowDetailButtons { get; set; } = true;

        [DefaultValue(false), NotifyParentProperty(true)]
        public bool AllowOnlyOneMasterRowExpanded { get; set; }

        public override string ToString() { return string.Empty; }
    }

    /// <summary>
    /// Markup: &lt;SettingsDataSecurity AllowInsert="False" AllowEdit="True" AllowDelete="False" /&gt;. A false value hides the
    /// matching command links and toolbar command items, and the grid refuses that command when it is posted anyway.
    /// Values set by code are kept in the grid's view state.
    /// </summary>
    public class ASPxGridViewDataSecuritySettings
    {
        private readonly StateBag state;

        internal ASPxGridViewDataSecuritySettings(StateBag state) { this.state = state; }

        private bool Get(string key) { object o = state[key]; return o == null || (bool)o; }

        [DefaultValue(true), NotifyParentProperty(true)]
        public bool AllowInsert { get { return Get("DS.Insert"); } set { state["DS.Insert"] = value; } }

        [DefaultValue(true), NotifyParentProperty(true)]
        public bool AllowEdit { get { return Get("DS.Edit"); } set { state["DS.Edit"] = value; } }

        [DefaultValue(true), NotifyParentProperty(true)]
        public bool AllowDelete { get { return Get("DS.Delete"); } set { state["DS.Delete"] = value; } }

        public override string ToString() { return string.Empty; }
    }
}
