// Stand-in for the DevExpress ASP.NET controls: ASPxVerticalGrid, a grid turned on its side (one line per field, one
// column per record). It is the grid with another layout, so data, events and postbacks are those of ASPxGridView.cs;
// its update event is RecordUpdating (raised where the grid raises RowUpdating).
//
// Markup (e.g. as the detail of a grid: ASPxGridView.GetDetailRowKeyValue(sender) in BeforePerformDataSelect):
//   <dx:ASPxVerticalGrid ID="ASPxGridView2" runat="server" DataSourceID="SqlDataSource_priv" KeyFieldName="id"
//       OnBeforePerformDataSelect="detailGrid_DataSelect" OnBatchUpdate="..." OnRecordUpdating="...">
//     <Rows>
//       <dx:VerticalGridTextRow FieldName="name" Caption="الصلاحية" ReadOnly="True" />
//       <dx:VerticalGridCheckRow FieldName="enable_" Caption="مسموح" />
//     </Rows>
//     <SettingsEditing Mode="Batch" />
//   </dx:ASPxVerticalGrid>
// In batch mode each editable cell is an input named "<UniqueID>$batch$<key>$<FieldName>" and "batchupdate" saves them.
using System;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Web.UI;
using DevExpress.Web.Data;

namespace DevExpress.Web
{
    /// <summary>A text line of a vertical grid.</summary>
    public class VerticalGridTextRow : GridViewDataTextColumn { }

    /// <summary>A check box line of a vertical grid.</summary>
    public class VerticalGridCheckRow : GridViewDataCheckColumn { }

    public class ASPxVerticalGrid : ASPxGridView
    {
        /// <summary>The lines (fields) of the grid; the same collection as Columns.</summary>
        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), MergableProperty(false)]
        public GridViewColumnCollection Rows { get { return Columns; } }

        /// <summary>Raised for each record to save (instead of RowUpdating); e.Cancel skips the data source's Update.</summary>
        public event ASPxDataUpdatingEventHandler RecordUpdating;

        protected override void OnRowUpdating(ASPxDataUpdatingEventArgs e)
        {
            if (RecordUpdating != null) RecordUpdating(this, e);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (CssClass.Length == 0) CssClass = "dxgv dxvg";
            base.AddAttributesToRender(writer);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            DataView rows = DataRows;
            int start, end;
            GetPageRange(out start, out end);
            bool batch = IsBatchEditing && SettingsDataSecurity.AllowEdit;
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxgvTable");
            writer.RenderBeginTag(HtmlTextWriterTag.Table);
            foreach (GridViewColumn line in GetVisibleColumns())
            {
                var field = line as GridViewDataColumn;
                if (field == null || !rows.Table.Columns.Contains(field.FieldName)) continue;
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                writer.RenderBeginTag(HtmlTextWriterTag.Th);
                writer.WriteEncodedText(field.GetDisplayCaption());
                writer.RenderEndTag();
                for (int i = start; i < end; i++)
                {
                    object value = rows[i][field.FieldName];
                    writer.AddAttribute("data-vi", i.ToString(CultureInfo.InvariantCulture));
                    writer.RenderBeginTag(HtmlTextWriterTag.Td);
                    if (batch && field.IsEditable) RenderBatchInput(writer, field, GetRowKey(i), value);
                    else writer.WriteEncodedText(GetCellText(field, i, value));
                    writer.RenderEndTag();
                }
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
            if (batch && rows.Count > 0)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxgvBatchButtons");
                writer.RenderBeginTag(HtmlTextWriterTag.Div);
                RenderPostLink(writer, "dxgvCommand_Update", "حفظ التغييرات", "batchupdate", null);
                writer.RenderEndTag();
            }
        }
    }
}
