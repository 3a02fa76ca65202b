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

        /// <summary>Saves what is being edited (the edit form, the new row, or the batch changes), as the Update link does.</summary>
        public void UpdateEdit()
        {
            RaiseEditCommand(SaveCommand, EditingKey ?? "");
        }

        /// <summary>Closes the edit form (or new row) without saving.</summary>
        public void CancelEdit()
        {
            ViewState["EditKey"] = null;
            ViewState["NewRow"] = null;
            ViewState["NewValues"] = null;
            validationErrors = null;
            rowError = null;
            batchSaved = true;   // the batch new row starts again empty
            RemoveEditors();
        }

        private void RaiseEditCommand(string command, string argument)
        {
            switch (command)
            {
                case "addnew":
                    if (SettingsDataSecurity.AllowInsert) StartNewRow();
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

        /// <summary>Values of a batch new row: InitNewRow's, then those posted as "&lt;UniqueID&gt;$batch$&lt;newKey&gt;$&lt;FieldName&gt;".</summary>
        internal OrderedDictionary BatchNewValues(string newKey)
        {
            var values = new OrderedDictionary();
            if (InitNewRow != null) InitNewRow(this, new ASPxDataInitNewRowEventArgs(values));
            if (newKey == null) return values;
            foreach (GridViewDataColumn column in BatchNewColumns)
            {
                string[] posted = Page.Request.Form.GetValues(BatchFieldName(newKey, column));
                // an empty cell is null, as the real grid gives it
                if (posted != null && posted.Length > 0) values[column.FieldName] = posted[posted.Length - 1].Length == 0 ? null : ToFieldValue(BatchText(column, posted[posted.Length - 1]), FieldType(column.FieldName));
                else if (!values.Contains(column.FieldName)) values[column.FieldName] = null;
            }
            return values;
        }

        /// <summary>A batch cell's posted text; a DropDown combo's typed text is its item's value when an item has that text.</summary>
        private string BatchText(GridViewDataColumn column, string text)
        {
            var combo = column as GridViewDataComboBoxColumn;
            if (combo == null || combo.PropertiesComboBox.DropDownStyle != DropDownStyle.DropDown) return text;
            ListEditItem item = combo.PropertiesComboBox.GetItems(this).FindByText(text);
            return item == null ? text : EditText(item.Value);
        }

        /// <summary>The cells of a batch new row: the editable columns and the shown read-only ones (their value may be set by the page's script).</summary>
        internal IEnumerable<GridViewDataColumn> BatchNewColumns
        {
            get
            {
                foreach (GridViewColumn c in Columns)
                {
                    var dc = c as GridViewDataColumn;
                    if (dc != null && dc.FieldName.Length > 0 && dc.DataItemTemplate == null && (dc.IsEditable || dc.IsShown)) yield return dc;
                }
            }
        }

        private OrderedDictionary batchFailedNew;
        private bool batchSaved;   // a saved new row starts again empty; on other postbacks it keeps what was typed

        /// <summary>
        /// batchupdate: changed rows go to UpdateValues, rows whose "&lt;UniqueID&gt;$batch$delete" box is ticked to DeleteValues,
        /// filled new rows ("&lt;UniqueID&gt;$batch$new&lt;N&gt;$&lt;FieldName&gt;") to InsertValues. RowValidating is raised for each
        /// inserted and updated row first; a row with errors saves nothing (the errors show, a new row keeps its values).
        /// Unless BatchUpdate sets Handled, the updates go through RowUpdating and the data source.
        /// </summary>
        private void SaveBatch()
        {
            var updates = new List<ASPxDataUpdateValues>();
            var e = new ASPxDataBatchUpdateEventArgs(updates);
            NameValueCollection form = Page.Request.Form;
            var deleted = new List<string>(form.GetValues(UniqueID + "$batch$delete") ?? new string[0]);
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
                    Type type = FieldType(column.FieldName);
                    var check = column as GridViewDataCheckColumn;
                    object value = check != null ? check.PropertiesCheckEdit.ToValue(text == "1", type) : ToFieldValue(BatchText(column, text), type);
                    newValues[column.FieldName] = value;
                    if (check != null ? check.PropertiesCheckEdit.IsChecked(old) != (text == "1") : !ListEditItem.SameValue(old, value)) changed = true;
                }
                if (!changed) continue;
                // the row's other columns (read-only ones too) keep their values
                foreach (GridViewColumn c in Columns)
                {
                    var dc = c as GridViewDataColumn;
                    if (dc != null && !newValues.Contains(dc.FieldName) && DataRows.Table.Columns.Contains(dc.FieldName))
                        newValues[dc.FieldName] = DataRows[i][dc.FieldName] is DBNull ? null : DataRows[i][dc.FieldName];
                }
                updates.Add(new ASPxDataUpdateValues(GetRowKeys(i, key), GetRowFieldValues(i), newValues));
            }
            var newKeys = new List<string>();
            string prefix = UniqueID + "$batch$new";
            OrderedDictionary defaults = null;
            foreach (string name in form.AllKeys)
            {
                if (name == null || !name.StartsWith(prefix, StringComparison.Ordinal) || form[name].Length == 0) continue;
                string[] parts = name.Substring(UniqueID.Length + 7).Split('$');
                // a field left as InitNewRow gave it does not make a new row
                defaults = defaults ?? BatchNewValues(null);
                if (parts.Length > 1 && defaults.Contains(parts[1]) && Convert.ToString(defaults[parts[1]], CultureInfo.InvariantCulture) == form[name]) continue;
                string newKey = parts[0];
                if (!newKeys.Contains(newKey)) newKeys.Add(newKey);
            }
            foreach (string newKey in newKeys)
            {
                OrderedDictionary values = BatchNewValues(newKey);
                var validation = new ASPxDataValidationEventArgs(true, new OrderedDictionary(), new OrderedDictionary(), values);
                if (RowValidating != null) RowValidating(this, validation);
                if (validation.HasErrors) { BatchFailed(validation); batchFailedNew = values; return; }
                e.InsertValues.Add(new ASPxDataInsertValues(values));
            }
            foreach (ASPxDataUpdateValues u in updates)
            {
                var validation = new ASPxDataValidationEventArgs(false, u.Keys, u.OldValues, u.NewValues);
                if (RowValidating != null) RowValidating(this, validation);
                if (validation.HasErrors) { BatchFailed(validation); return; }
            }
            if (BatchUpdate != null) BatchUpdate(this, e);
            if (!e.Handled)
                foreach (ASPxDataUpdateValues u in updates) UpdateRow(u.Keys, u.OldValues, u.NewValues);
            batchSaved = true;
            InvalidateData();
        }

        private void BatchFailed(ASPxDataValidationEventArgs validation)
        {
            validationErrors = validation.Errors;
            var text = new List<string>();
            foreach (KeyValuePair<GridViewColumn, string> kv in validation.Errors) text.Add(kv.Key.GetDisplayCaption() + ": " + kv.Value);
            if (validation.RowError.Length > 0) text.Add(validation.RowError);
            rowError = string.Join("; ", text);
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
