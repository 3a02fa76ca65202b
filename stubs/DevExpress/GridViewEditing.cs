// Stand-in for the DevExpress ASP.NET controls: ASPxGridView editing (new row, edit form / inline row, delete, batch
// edit, and running the data source's Insert / Update / Delete). Postback formats: top of ASPxGridView.cs.
//
// Markup:
//   <dx:ASPxGridView ID="ASPxGridView1" runat="server" DataSourceID="SqlDataSource1" KeyFieldName="id"
//       OnRowInserting="..." OnRowUpdating="..." OnRowDeleting="..." OnInitNewRow="..." OnCellEditorInitialize="...">
//     <SettingsEditing Mode="Inline" />                         (EditForm by default; Batch for batch editing)
//     <SettingsDataSecurity AllowInsert="True" AllowEdit="True" AllowDelete="False" />
//     <Columns>
//       <dx:GridViewCommandColumn ShowNewButtonInHeader="True" ShowEditButton="True" ShowDeleteButton="True" />
//       <dx:GridViewDataTextColumn FieldName="name" Caption="الاسم" />
//       <dx:GridViewDataComboBoxColumn FieldName="unit_id" Caption="الوحدة">
//         <PropertiesComboBox DataSourceID="SqlDataSource_units" TextField="name" ValueField="id" ValueType="System.Int32" />
//       </dx:GridViewDataComboBoxColumn>
//       <dx:GridViewDataSpinEditColumn FieldName="price" /> <dx:GridViewDataDateColumn FieldName="f_date" />
//       <dx:GridViewDataCheckColumn FieldName="is_active" />
//     </Columns>
//   </dx:ASPxGridView>
// While a row is edited the grid holds one editor per editable column (ID = FieldName, so it posts
// "<grid UniqueID>$<FieldName>"); the editors are made when the grid loads (after the page's Page_Load), or when editing
// starts, and CellEditorInitialize is raised for each as it is made.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.Web.UI;
using DevExpress.Web.Data;

namespace DevExpress.Web
{
    public partial class ASPxGridView
    {
        private readonly Dictionary<GridViewDataColumn, ASPxEditBase> editors = new Dictionary<GridViewDataColumn, ASPxEditBase>();
        private string editorsFor;
        private Dictionary<GridViewColumn, string> validationErrors;
        private string rowError;

        public event ASPxDataInitNewRowEventHandler InitNewRow;
        public event ASPxStartRowEditingEventHandler StartRowEditing;
        public event ASPxDataValidationEventHandler RowValidating;
        public event ASPxDataInsertingEventHandler RowInserting;
        public event ASPxDataUpdatingEventHandler RowUpdating;
        public event ASPxDataDeletingEventHandler RowDeleting;
        public event ASPxDataInsertedEventHandler RowInserted;
        public event ASPxDataUpdatedEventHandler RowUpdated;
        public event ASPxDataDeletedEventHandler RowDeleted;
        public event ASPxDataBatchUpdateEventHandler BatchUpdate;
        public event ASPxGridViewEditorEventHandler CellEditorInitialize;
        public event ASPxGridViewCommandButtonEventHandler CommandButtonInitialize;

        /// <summary>True while a row (or the new row) is in edit mode.</summary>
        public bool IsEditing { get { return EditingKey != null || IsNewRowEditing; } }

        public bool IsNewRowEditing { get { object o = ViewState["NewRow"]; return o != null && (bool)o; } }

        /// <summary>The key string of the edited row, or null.</summary>
        internal string EditingKey { get { return (string)ViewState["EditKey"]; } }

        internal bool IsBatchEditing { get { return SettingsEditing.Mode == GridViewEditingMode.Batch; } }

        /// <summary>The command that saves what is being edited.</summary>
        internal string SaveCommand { get { return IsBatchEditing ? "batchupdate" : IsNewRowEditing ? "insert" : "update"; } }

        /// <summary>Closes the edit form (or new row) without saving.</summary>
        public void CancelEdit()
        {
            ViewState["EditKey"] = null;
            ViewState["NewRow"] = null;
            ViewState["NewValues"] = null;
            validationErrors = null;
            rowError = null;
            RemoveEditors();
        }

        private void RaiseEditCommand(string command, string argument)
        {
            switch (command)
            {
                case "addnew":
                    if (IsBatchInsert) BatchNewRowCount++;
                    else if (SettingsDataSecurity.AllowInsert) StartNewRow();
                    break;
                case "startedit":
                    if (SettingsDataSecurity.AllowEdit) StartEdit(argument);
                    break;
                case "update":
                    if (SettingsDataSecurity.AllowEdit && EditingKey != null) SaveRow(false);
                    break;
                case "insert":
                    if (SettingsDataSecurity.AllowInsert && IsNewRowEditing) SaveRow(true);
                    break;
                case "canceledit":
                    CancelEdit();
                    batchSaved = true; // batch: the posted edits are dropped
                    BatchNewRowCount = 1;
                    break;
                case "delete":
                    if (SettingsDataSecurity.AllowDelete) DeleteRow(argument);
                    break;
                case "batchupdate":
                    if (SettingsDataSecurity.AllowEdit && IsBatchEditing) SaveBatch();
                    break;
            }
        }

        private void StartNewRow()
        {
            CancelEdit();
            var values = new OrderedDictionary();
            if (InitNewRow != null) InitNewRow(this, new ASPxDataInitNewRowEventArgs(values));
            var state = new List<object>();
            foreach (System.Collections.DictionaryEntry e in values) { state.Add(e.Key); state.Add(e.Value is DBNull ? null : e.Value); }
            ViewState["NewRow"] = true;
            ViewState["NewValues"] = state.ToArray();
        }

        private OrderedDictionary StoredNewValues()
        {
            var values = new OrderedDictionary();
            var state = ViewState["NewValues"] as object[];
            if (state != null) for (int i = 0; i + 1 < state.Length; i += 2) values[state[i]] = state[i + 1];
            return values;
        }

        private void StartEdit(string key)
        {
            int visibleIndex = FindVisibleIndexByKeyValue(key);
            if (visibleIndex < 0) return;
            var e = new ASPxStartRowEditingEventArgs(GetRowKeyValue(visibleIndex));
            if (StartRowEditing != null) StartRowEditing(this, e);
            if (e.Cancel) return;
            CancelEdit();
            ViewState["EditKey"] = key;
            FocusedRowIndex = visibleIndex;
            PageIndex = visibleIndex / EffectivePageSize;
        }

        private void SaveRow(bool isNew)
        {
            string key = EditingKey;
            int visibleIndex = isNew ? -1 : FindVisibleIndexByKeyValue(key);
            if (!isNew && visibleIndex < 0) { CancelEdit(); return; }
            OrderedDictionary keys = isNew ? new OrderedDictionary() : GetRowKeys(visibleIndex, key);
            OrderedDictionary oldValues = isNew ? new OrderedDictionary() : GetRowFieldValues(visibleIndex);
            OrderedDictionary newValues = isNew ? StoredNewValues() : new OrderedDictionary();
            foreach (KeyValuePair<GridViewDataColumn, ASPxEditBase> kv in editors)
                newValues[kv.Key.FieldName] = EditorValue(kv.Key, kv.Value);

            var validation = new ASPxDataValidationEventArgs(isNew, keys, oldValues, newValues);
            if (RowValidating != null) RowValidating(this, validation);
            if (validation.HasErrors)
            {
                validationErrors = validation.Errors;
                rowError = validation.RowError;
                return;
            }
            if (isNew)
            {
                var e = new ASPxDataInsertingEventArgs(newValues);
                if (RowInserting != null) RowInserting(this, e);
                if (e.Cancel) return;
                EditableView("insert").Insert(newValues, (affected, ex) =>
                {
                    var done = new ASPxDataInsertedEventArgs(affected, ex, newValues);
                    if (RowInserted != null) RowInserted(this, done);
                    return done.ExceptionHandled;
                });
            }
            else if (!UpdateRow(keys, oldValues, newValues)) return;
            CancelEdit();
            InvalidateData();
        }

        /// <summary>RowUpdating (RecordUpdating in the vertical grid), then the data source's Update unless cancelled; false when cancelled.</summary>
        private bool UpdateRow(OrderedDictionary keys, OrderedDictionary oldValues, OrderedDictionary newValues)
        {
            var e = new ASPxDataUpdatingEventArgs(keys, oldValues, newValues);
            OnRowUpdating(e);
            if (e.Cancel) return false;
            EditableView("update").Update(keys, newValues, oldValues, (affected, ex) =>
            {
                var done = new ASPxDataUpdatedEventArgs(affected, ex, keys, oldValues, newValues);
                if (RowUpdated != null) RowUpdated(this, done);
                return done.ExceptionHandled;
            });
            return true;
        }

        protected virtual void OnRowUpdating(ASPxDataUpdatingEventArgs e)
        {
            if (RowUpdating != null) RowUpdating(this, e);
        }

        private void DeleteRow(string key)
        {
            int visibleIndex = FindVisibleIndexByKeyValue(key);
            if (visibleIndex < 0) return;
            OrderedDictionary keys = GetRowKeys(visibleIndex, key);
            OrderedDictionary values = GetRowFieldValues(visibleIndex);
            var e = new ASPxDataDeletingEventArgs(keys, values);
            if (RowDeleting != null) RowDeleting(this, e);
            if (!e.Cancel)
            {
                EditableView("delete").Delete(keys, values, (affected, ex) =>
                {
                    var done = new ASPxDataDeletedEventArgs(affected, ex, keys, values);
                    if (RowDeleted != null) RowDeleted(this, done);
                    return done.ExceptionHandled;
                });
            }
            if (EditingKey == key) CancelEdit();
            InvalidateData();
        }

        private DataSourceView EditableView(string operation)
        {
            IDataSource source = DataSourceControl;
            if (source == null)
                throw new NotSupportedException("ASPxGridView '" + ID + "': its DataSource is not a data source control, so the grid cannot "
                    + operation + " the row itself; save it in the event handler and set e.Cancel = true.");
            return source.GetView(DataMember);
        }

        // ----- batch edit -----

        /// <summary>The posted field of a batch cell.</summary>
        internal string BatchFieldName(string key, GridViewDataColumn column)
        {
            return UniqueID + "$batch$" + key + "$" + column.FieldName;
        }

        /// <summary>Batch mode with new rows: inserts allowed and a command column showing New.</summary>
        internal bool IsBatchInsert
        {
            get
            {
                if (!IsBatchEditing || !SettingsDataSecurity.AllowInsert) return false;
                foreach (GridViewColumn c in Columns)
                {
                    var command = c as GridViewCommandColumn;
                    if (command != null && (command.ShowNewButtonInHeader || command.ShowNewButton)) return true;
                }
                return false;
            }
        }

        /// <summary>Blank new rows shown under the data in batch mode ("addnew" adds one; a save goes back to one).</summary>
        internal int BatchNewRowCount
        {
            get { object o = ViewState["BatchNew"]; return o == null ? 1 : (int)o; }
            set { ViewState["BatchNew"] = value; }
        }

        private Dictionary<string, Dictionary<GridViewColumn, string>> batchErrors;
        private bool batchSaved;

        /// <summary>A batch cell's posted text, shown again while the edits are not saved (after an error or another postback).</summary>
        internal string PostedBatchText(string name)
        {
            if (batchSaved || !Page.IsPostBack) return null;
            string[] posted = Page.Request.Form.GetValues(name);
            return posted == null || posted.Length == 0 ? null : posted[posted.Length - 1];
        }

        internal string GetBatchError(string key, GridViewColumn column)
        {
            Dictionary<GridViewColumn, string> errors;
            string text;
            return batchErrors != null && batchErrors.TryGetValue(key, out errors) && errors.TryGetValue(column, out text) ? text : null;
        }

        /// <summary>The first values of a new row (InitNewRow).</summary>
        internal OrderedDictionary BatchInitValues()
        {
            var values = new OrderedDictionary();
            if (InitNewRow != null) InitNewRow(this, new ASPxDataInitNewRowEventArgs(values));
            return values;
        }

        private object BatchValue(GridViewDataColumn column, string text)
        {
            Type type = FieldType(column.FieldName);
            var check = column as GridViewDataCheckColumn;
            if (check != null) return check.PropertiesCheckEdit.ToValue(text == "1", type);
            var combo = column as GridViewDataComboBoxColumn;
            if (combo != null && combo.PropertiesComboBox.DropDownStyle == DropDownStyle.DropDown)
            {
                // typed text: the item's value when an item has that text, else the text itself
                ListEditItem item = combo.PropertiesComboBox.GetItems(this).FindByText(text);
                if (item != null) return DataSourceHelper.ConvertValue(item.Value, type);
            }
            return ToFieldValue(text, type);
        }

        private bool Validate(string key, bool isNew, OrderedDictionary keys, OrderedDictionary oldValues, OrderedDictionary newValues)
        {
            var validation = new ASPxDataValidationEventArgs(isNew, keys, oldValues, newValues);
            if (RowValidating != null) RowValidating(this, validation);
            if (!validation.HasErrors) return true;
            if (batchErrors == null) batchErrors = new Dictionary<string, Dictionary<GridViewColumn, string>>();
            batchErrors[key] = validation.Errors;
            return false;
        }

        /// <summary>
        /// Saves the page's batch edits: rows ticked for deletion (DeleteValues), changed rows (UpdateValues) and filled new
        /// rows (InsertValues). RowValidating runs for each changed or new row first; when any has errors nothing is saved and
        /// the rows show their messages with the posted values. Otherwise BatchUpdate; unless e.Handled, the data source does it.
        /// </summary>
        private void SaveBatch()
        {
            var updates = new List<ASPxDataUpdateValues>();
            var e = new ASPxDataBatchUpdateEventArgs(updates);
            NameValueCollection form = Page.Request.Form;
            var deleted = new List<string>(form.GetValues(UniqueID + "$batchdel") ?? new string[0]);
            bool valid = true;
            int start, end;
            GetPageRange(out start, out end);
            for (int i = start; i < end; i++)
            {
                string key = GetRowKey(i);
                if (key.Length == 0) continue;
                if (deleted.Contains(key)) { e.DeleteValues.Add(new ASPxDataDeleteValues(GetRowKeys(i, key), GetRowFieldValues(i))); continue; }
                var newValues = new OrderedDictionary();
                bool changed = false;
                foreach (GridViewDataColumn column in EditColumns)
                {
                    string[] posted = form.GetValues(BatchFieldName(key, column));
                    if (posted == null || posted.Length == 0) continue;
                    string text = posted[posted.Length - 1];
                    object old = DataRows[i][column.FieldName];
                    var check = column as GridViewDataCheckColumn;
                    object value = BatchValue(column, text);
                    newValues[column.FieldName] = value;
                    if (check != null ? check.PropertiesCheckEdit.IsChecked(old) != (text == "1") : !ListEditItem.SameValue(old, value)) changed = true;
                }
                if (!changed) continue;
                var u = new ASPxDataUpdateValues(GetRowKeys(i, key), GetRowFieldValues(i), newValues);
                if (Validate(key, false, u.Keys, u.OldValues, u.NewValues)) updates.Add(u); else valid = false;
            }
            if (IsBatchInsert)
                for (int n = 0; n < BatchNewRowCount; n++)
                {
                    string key = "new" + n.ToString(CultureInfo.InvariantCulture);
                    OrderedDictionary newValues = BatchInitValues();
                    bool filled = false;
                    foreach (GridViewDataColumn column in EditColumns)
                    {
                        string[] posted = form.GetValues(BatchFieldName(key, column));
                        if (posted == null || posted.Length == 0) continue;
                        string text = posted[posted.Length - 1];
                        if (text != EditText(newValues[column.FieldName])) filled = true;
                        newValues[column.FieldName] = BatchValue(column, text);
                    }
                    if (!filled) continue;
                    if (Validate(key, true, new OrderedDictionary(), new OrderedDictionary(), newValues)) e.InsertValues.Add(new ASPxDataInsertValues(newValues));
                    else valid = false;
                }
            if (!valid) return;
            if (BatchUpdate != null) BatchUpdate(this, e);
            if (!e.Handled)
            {
                foreach (ASPxDataDeleteValues d in e.DeleteValues) EditableView("delete").Delete(d.Keys, d.Values, (a, ex) => false);
                foreach (ASPxDataUpdateValues u in updates) UpdateRow(u.Keys, u.OldValues, u.NewValues);
                foreach (ASPxDataInsertValues ins in e.InsertValues) EditableView("insert").Insert(ins.NewValues, (a, ex) => false);
            }
            batchSaved = true;
            BatchNewRowCount = 1;
            InvalidateData();
        }

        // ----- editors -----

        /// <summary>The data columns that get an editor.</summary>
        internal IEnumerable<GridViewDataColumn> EditColumns
        {
            get
            {
                foreach (GridViewColumn c in Columns)
                {
                    var dc = c as GridViewDataColumn;
                    if (dc != null && dc.IsEditable) yield return dc;
                }
            }
        }

        internal ASPxEditBase GetEditor(GridViewDataColumn column)
        {
            ASPxEditBase editor;
            return editors.TryGetValue(column, out editor) ? editor : null;
        }

        internal string GetValidationError(GridViewColumn column)
        {
            string text;
            return validationErrors != null && validationErrors.TryGetValue(column, out text) ? text : null;
        }

        internal string RowError { get { return rowError ?? ""; } }

        /// <summary>A callback's exception while a row is edited (its save: the handlers or the data source) shows in the edit row, which stays open.</summary>
        protected override bool HandleCallbackException(Exception ex)
        {
            if (!IsEditing) return false;
            rowError = ex.Message;
            return true;
        }

        /// <summary>Makes the editors of the edited row (or new row) when they are not there yet; drops them when nothing is edited.</summary>
        private void EnsureEditors()
        {
            string wanted = IsBatchEditing ? null : IsNewRowEditing ? "\0new" : EditingKey;
            if (wanted == editorsFor) return;
            RemoveEditors();
            if (wanted == null) return;
            bool isNew = IsNewRowEditing;
            int visibleIndex = isNew ? -1 : FindVisibleIndexByKeyValue(EditingKey);
            if (!isNew && visibleIndex < 0) { CancelEdit(); return; }
            object keyValue = isNew ? null : GetRowKeyValue(visibleIndex);
            OrderedDictionary newValues = isNew ? StoredNewValues() : null;
            DataView view = DataRows;
            foreach (GridViewDataColumn column in EditColumns)
            {
                object value = isNew ? newValues[column.FieldName]
                    : view.Table.Columns.Contains(column.FieldName) ? view[visibleIndex][column.FieldName] : null;
                if (value is DBNull) value = null;
                ASPxEditBase editor = column.CreateEditor();
                editor.ID = column.FieldName;
                editor.EnableViewState = false;
                Controls.Add(editor);
                editors[column] = editor;
                var check = editor as ASPxCheckBox;
                var checkColumn = column as GridViewDataCheckColumn;
                if (check != null && checkColumn != null) check.Checked = checkColumn.PropertiesCheckEdit.IsChecked(value);
                else editor.Value = value;
                if (CellEditorInitialize != null) CellEditorInitialize(this, new ASPxGridViewEditorEventArgs(column, editor, visibleIndex, keyValue, value));
            }
            editorsFor = wanted;
        }

        private void RemoveEditors()
        {
            foreach (ASPxEditBase editor in editors.Values) Controls.Remove(editor);
            editors.Clear();
            editorsFor = null;
        }

        /// <summary>An editor's value typed like its field (check boxes by their column's PropertiesCheckEdit).</summary>
        private object EditorValue(GridViewDataColumn column, ASPxEditBase editor)
        {
            Type type = FieldType(column.FieldName);
            var check = editor as ASPxCheckBox;
            if (check != null)
            {
                var checkColumn = column as GridViewDataCheckColumn;
                return (checkColumn != null ? checkColumn.PropertiesCheckEdit : new CheckBoxProperties()).ToValue(check.Checked, type);
            }
            var list = editor as ASPxListEdit;
            if (list != null && list.ValueType != null) return list.Value;
            return ToFieldValue(editor.Value, type);
        }

        /// <summary>A posted or edited value as the field's type ("" gives null; a date for a text field is yyyy-MM-dd).</summary>
        private static object ToFieldValue(object value, Type type)
        {
            if (value is DateTime && type == typeof(string))
                return ((DateTime)value).ToString(((DateTime)value).TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            return DataSourceHelper.ConvertValue(value, type);
        }

        /// <summary>The text an input shows for a value (dates yyyy-MM-dd, numbers invariant).</summary>
        internal static string EditText(object value)
        {
            if (value is DateTime) return ((DateTime)value).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            return DataSourceHelper.KeyText(value);
        }
    }
}
