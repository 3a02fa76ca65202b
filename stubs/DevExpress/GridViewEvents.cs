// Stand-in for the DevExpress ASP.NET controls: the grid's event argument types and delegates (DevExpress.Web, and the
// data-editing ones in DevExpress.Web.Data). Keys / OldValues / NewValues / Values are OrderedDictionary, by field name
// and by position; values are the data's raw values (DBNull included), edited values typed like their field (null when empty).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace DevExpress.Web
{
    /// <summary>Arguments of ASPxGridView.CustomCallback: Parameters is the client's PerformCallback argument.</summary>
    public class ASPxGridViewCustomCallbackEventArgs : EventArgs
    {
        public ASPxGridViewCustomCallbackEventArgs(string parameters) { Parameters = parameters ?? ""; }
        public string Parameters { get; private set; }
    }

    public delegate void ASPxGridViewCustomCallbackEventHandler(object sender, ASPxGridViewCustomCallbackEventArgs e);

    /// <summary>Base arguments of ToolbarItemClick (handlers may be declared with this type).</summary>
    public class ASPxGridToolbarItemClickEventArgs : EventArgs
    {
        public ASPxGridToolbarItemClickEventArgs(GridToolbarItem item) { Item = item; }
        public GridToolbarItem Item { get; private set; }
    }

    public delegate void ASPxGridToolbarItemClickEventHandler(object source, ASPxGridToolbarItemClickEventArgs e);

    public class ASPxGridViewColumnDisplayTextEventArgs : EventArgs
    {
        public ASPxGridViewColumnDisplayTextEventArgs(GridViewDataColumn column, int visibleIndex, object value, string displayText)
        {
            Column = column;
            VisibleIndex = visibleIndex;
            Value = value;
            DisplayText = displayText;
        }

        public GridViewDataColumn Column { get; private set; }
        public int VisibleIndex { get; private set; }
        /// <summary>The cell's value (null for a database NULL).</summary>
        public object Value { get; private set; }
        public string DisplayText { get; set; }
    }

    public delegate void ASPxGridViewColumnDisplayTextEventHandler(object sender, ASPxGridViewColumnDisplayTextEventArgs e);

    /// <summary>CellEditorInitialize: raised when the grid makes the editor of a column for the edited row.</summary>
    public class ASPxGridViewEditorEventArgs : EventArgs
    {
        public ASPxGridViewEditorEventArgs(GridViewDataColumn column, ASPxEditBase editor, int visibleIndex, object keyValue, object value)
        {
            Column = column;
            Editor = editor;
            VisibleIndex = visibleIndex;
            KeyValue = keyValue;
            Value = value;
        }

        public GridViewDataColumn Column { get; private set; }
        public ASPxEditBase Editor { get; private set; }
        /// <summary>The edited row's visible index; -1 for a new row.</summary>
        public int VisibleIndex { get; private set; }
        /// <summary>The edited row's key value; null for a new row.</summary>
        public object KeyValue { get; private set; }
        public object Value { get; private set; }
    }

    public delegate void ASPxGridViewEditorEventHandler(object sender, ASPxGridViewEditorEventArgs e);

    public enum ColumnCommandButtonType
    {
        New,
        Edit,
        Delete,
        Update,
        Cancel,
    }

    /// <summary>CommandButtonInitialize: raised for each command link of a row before it is rendered.</summary>
    public class ASPxGridViewCommandButtonEventArgs : EventArgs
    {
        public ASPxGridViewCommandButtonEventArgs(GridViewCommandColumn column, ColumnCommandButtonType buttonType, int visibleIndex)
        {
            Column = column;
            ButtonType = buttonType;
            VisibleIndex = visibleIndex;
            Visible = true;
            Enabled = true;
        }

        public GridViewCommandColumn Column { get; private set; }
        public ColumnCommandButtonType ButtonType { get; private set; }
        public int VisibleIndex { get; private set; }
        public bool Visible { get; set; }
        public bool Enabled { get; set; }
    }

    public delegate void ASPxGridViewCommandButtonEventHandler(object sender, ASPxGridViewCommandButtonEventArgs e);

    public enum GridViewDetailRowButtonState
    {
        Default,
        Visible,
        Hidden,
    }

    /// <summary>DetailRowGetButtonVisibility: ButtonState = Hidden removes the row's expand button.</summary>
    public class ASPxGridViewDetailRowButtonEventArgs : EventArgs
    {
        public ASPxGridViewDetailRowButtonEventArgs(int visibleIndex, object keyValue, bool isExpanded)
        {
            VisibleIndex = visibleIndex;
            KeyValue = keyValue;
            IsExpanded = isExpanded;
        }

        public int VisibleIndex { get; private set; }
        public object KeyValue { get; private set; }
        public bool IsExpanded { get; private set; }
        public GridViewDetailRowButtonState ButtonState { get; set; }
    }

    public delegate void ASPxGridViewDetailRowButtonEventHandler(object sender, ASPxGridViewDetailRowButtonEventArgs e);

    /// <summary>DetailRowExpandedChanged: raised by "detail|key".</summary>
    public class ASPxGridViewDetailRowEventArgs : EventArgs
    {
        public ASPxGridViewDetailRowEventArgs(int visibleIndex, bool expanded)
        {
            VisibleIndex = visibleIndex;
            Expanded = expanded;
        }

        public int VisibleIndex { get; private set; }
        public bool Expanded { get; private set; }
    }

    public delegate void ASPxGridViewDetailRowEventHandler(object sender, ASPxGridViewDetailRowEventArgs e);

    /// <summary>HtmlRowCreated (at PreRender, for the rows of the shown page) and HtmlRowPrepared (as each row is written).</summary>
    public class ASPxGridViewTableRowEventArgs : EventArgs
    {
        private readonly ASPxGridView grid;

        public ASPxGridViewTableRowEventArgs(ASPxGridView grid, int visibleIndex, object keyValue)
        {
            this.grid = grid;
            VisibleIndex = visibleIndex;
            KeyValue = keyValue;
        }

        public int VisibleIndex { get; private set; }
        public object KeyValue { get; private set; }

        /// <summary>The row's value of a field.</summary>
        public object GetValue(string fieldName) { return grid.GetRowValues(VisibleIndex, fieldName); }
    }

    public delegate void ASPxGridViewTableRowEventHandler(object sender, ASPxGridViewTableRowEventArgs e);

    /// <summary>HtmlDataCellPrepared: raised as each data cell is written.</summary>
    public class ASPxGridViewTableDataCellEventArgs : ASPxGridViewTableRowEventArgs
    {
        public ASPxGridViewTableDataCellEventArgs(ASPxGridView grid, int visibleIndex, object keyValue, GridViewDataColumn column, object cellValue)
            : base(grid, visibleIndex, keyValue)
        {
            DataColumn = column;
            CellValue = cellValue;
        }

        public GridViewDataColumn DataColumn { get; private set; }
        public object CellValue { get; private set; }
    }

    public delegate void ASPxGridViewTableDataCellEventHandler(object sender, ASPxGridViewTableDataCellEventArgs e);
}

namespace DevExpress.Web.Data
{
    public class ASPxParseValueEventArgs : EventArgs
    {
        public string FieldName { get; set; }
        public object Value { get; set; }
    }

    /// <summary>ToolbarItemClick arguments; Item is the clicked GridViewToolbarItem.</summary>
    public class ASPxGridViewToolbarItemClickEventArgs : ASPxGridToolbarItemClickEventArgs
    {
        public ASPxGridViewToolbarItemClickEventArgs(GridViewToolbarItem item) : base(item) { Item = item; }
        public new GridViewToolbarItem Item { get; private set; }
    }

    public delegate void ASPxGridViewToolbarItemClickEventHandler(object source, ASPxGridViewToolbarItemClickEventArgs e);

    public class ASPxDataInitNewRowEventArgs : EventArgs
    {
        public ASPxDataInitNewRowEventArgs(OrderedDictionary newValues) { NewValues = newValues; }
        /// <summary>Set values here: they are the new row's first values (and stay in NewValues when no editor posts the field).</summary>
        public OrderedDictionary NewValues { get; private set; }
    }

    public delegate void ASPxDataInitNewRowEventHandler(object sender, ASPxDataInitNewRowEventArgs e);

    public class ASPxStartRowEditingEventArgs : CancelEventArgs
    {
        public ASPxStartRowEditingEventArgs(object editingKeyValue) { EditingKeyValue = editingKeyValue; }
        public object EditingKeyValue { get; private set; }
    }

    public delegate void ASPxStartRowEditingEventHandler(object sender, ASPxStartRowEditingEventArgs e);

    /// <summary>RowValidating: add to Errors (by column) or set RowError to keep the row in edit mode with those messages.</summary>
    public class ASPxDataValidationEventArgs : EventArgs
    {
        public ASPxDataValidationEventArgs(bool isNewRow, OrderedDictionary keys, OrderedDictionary oldValues, OrderedDictionary newValues)
        {
            IsNewRow = isNewRow;
            Keys = keys;
            OldValues = oldValues;
            NewValues = newValues;
            Errors = new Dictionary<GridViewColumn, string>();
            RowError = "";
        }

        public bool IsNewRow { get; private set; }
        public OrderedDictionary Keys { get; private set; }
        public OrderedDictionary OldValues { get; private set; }
        public OrderedDictionary NewValues { get; private set; }
        public Dictionary<GridViewColumn, string> Errors { get; private set; }
        public string RowError { get; set; }
        public bool HasErrors { get { return Errors.Count > 0 || !string.IsNullOrEmpty(RowError); } }
    }

    public delegate void ASPxDataValidationEventHandler(object sender, ASPxDataValidationEventArgs e);

    public class ASPxDataInsertingEventArgs : CancelEventArgs
    {
        public ASPxDataInsertingEventArgs(OrderedDictionary newValues) { NewValues = newValues; }
        public OrderedDictionary NewValues { get; private set; }
    }

    public delegate void ASPxDataInsertingEventHandler(object sender, ASPxDataInsertingEventArgs e);

    public class ASPxDataUpdatingEventArgs : CancelEventArgs
    {
        public ASPxDataUpdatingEventArgs(OrderedDictionary keys, OrderedDictionary oldValues, OrderedDictionary newValues)
        {
            Keys = keys;
            OldValues = oldValues;
            NewValues = newValues;
        }

        public OrderedDictionary Keys { get; private set; }
        public OrderedDictionary OldValues { get; private set; }
        public OrderedDictionary NewValues { get; private set; }
    }

    public delegate void ASPxDataUpdatingEventHandler(object sender, ASPxDataUpdatingEventArgs e);

    public class ASPxDataDeletingEventArgs : CancelEventArgs
    {
        public ASPxDataDeletingEventArgs(OrderedDictionary keys, OrderedDictionary values)
        {
            Keys = keys;
            Values = values;
        }

        public OrderedDictionary Keys { get; private set; }
        public OrderedDictionary Values { get; private set; }
    }

    public delegate void ASPxDataDeletingEventHandler(object sender, ASPxDataDeletingEventArgs e);

    /// <summary>After the data source ran a command: rows affected, or the exception (set ExceptionHandled to swallow it).</summary>
    public class ASPxDataBaseUpdatedEventArgs : EventArgs
    {
        public ASPxDataBaseUpdatedEventArgs(int affectedRecords, Exception exception)
        {
            AffectedRecords = affectedRecords;
            Exception = exception;
        }

        public int AffectedRecords { get; private set; }
        public Exception Exception { get; private set; }
        public bool ExceptionHandled { get; set; }
    }

    public class ASPxDataInsertedEventArgs : ASPxDataBaseUpdatedEventArgs
    {
        public ASPxDataInsertedEventArgs(int affectedRecords, Exception exception, OrderedDictionary newValues) : base(affectedRecords, exception)
        {
            NewValues = newValues;
        }

        public OrderedDictionary NewValues { get; private set; }
    }

    public delegate void ASPxDataInsertedEventHandler(object sender, ASPxDataInsertedEventArgs e);

    public class ASPxDataUpdatedEventArgs : ASPxDataBaseUpdatedEventArgs
    {
        public ASPxDataUpdatedEventArgs(int affectedRecords, Exception exception, OrderedDictionary keys, OrderedDictionary oldValues, OrderedDictionary newValues)
            : base(affectedRecords, exception)
        {
            Keys = keys;
            OldValues = oldValues;
            NewValues = newValues;
        }

        public OrderedDictionary Keys { get; private set; }
        public OrderedDictionary OldValues { get; private set; }
        public OrderedDictionary NewValues { get; private set; }
    }

    public delegate void ASPxDataUpdatedEventHandler(object sender, ASPxDataUpdatedEventArgs e);

    public class ASPxDataDeletedEventArgs : ASPxDataBaseUpdatedEventArgs
    {
        public ASPxDataDeletedEventArgs(int affectedRecords, Exception exception, OrderedDictionary keys, OrderedDictionary values)
            : base(affectedRecords, exception)
        {
            Keys = keys;
            Values = values;
        }

        public OrderedDictionary Keys { get; private set; }
        public OrderedDictionary Values { get; private set; }
    }

    public delegate void ASPxDataDeletedEventHandler(object sender, ASPxDataDeletedEventArgs e);

    public class ASPxDataUpdateValues
    {
        public ASPxDataUpdateValues(OrderedDictionary keys, OrderedDictionary oldValues, OrderedDictionary newValues)
        {
            Keys = keys;
            OldValues = oldValues;
            NewValues = newValues;
        }

        public OrderedDictionary Keys { get; private set; }
        public OrderedDictionary OldValues { get; private set; }
        public OrderedDictionary NewValues { get; private set; }
    }

    public class ASPxDataInsertValues
    {
        public ASPxDataInsertValues(OrderedDictionary newValues) { NewValues = newValues; }
        public OrderedDictionary NewValues { get; private set; }
    }

    public class ASPxDataDeleteValues
    {
        public ASPxDataDeleteValues(OrderedDictionary keys, OrderedDictionary values)
        {
            Keys = keys;
            Values = values;
        }

        public OrderedDictionary Keys { get; private set; }
        public OrderedDictionary Values { get; private set; }
    }

    /// <summary>BatchUpdate: the page's changed rows; set Handled = true when the handler saved them itself.</summary>
    public class ASPxDataBatchUpdateEventArgs : EventArgs
    {
        public ASPxDataBatchUpdateEventArgs(List<ASPxDataUpdateValues> updateValues)
        {
            UpdateValues = updateValues;
            InsertValues = new List<ASPxDataInsertValues>();
            DeleteValues = new List<ASPxDataDeleteValues>();
        }

        public List<ASPxDataUpdateValues> UpdateValues { get; private set; }
        public List<ASPxDataInsertValues> InsertValues { get; private set; }
        public List<ASPxDataDeleteValues> DeleteValues { get; private set; }
        public bool Handled { get; set; }
    }

    public delegate void ASPxDataBatchUpdateEventHandler(object sender, ASPxDataBatchUpdateEventArgs e);
}
