// Stand-in for the DevExpress ASP.NET controls: the grid's settings objects (SettingsPager, SettingsBehavior).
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

        public override string ToString() { return string.Empty; }
    }
}
