// Stand-in for the DevExpress ASP.NET controls: data helpers shared by the grids and list editors (finding a data source
// control by ID, selecting from it, turning any data into a DataTable, converting values to a field's type).
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Web;
using System.Web.UI;

namespace DevExpress.Web
{
    internal static class DataSourceHelper
    {
        /// <summary>The data source control with that ID, looked up from context's naming container outwards, then on the page.</summary>
        public static IDataSource FindDataSource(Control context, string id, string owner)
        {
            Control found = null;
            for (Control container = context.NamingContainer; found == null && container != null; container = container.NamingContainer)
                found = container.FindControl(id);
            if (found == null && context.Page != null) found = context.Page.FindControl(id);
            if (found == null)
                throw new HttpException(owner + " '" + context.ID + "': no control with ID '" + id + "' for DataSourceID.");
            var ds = found as IDataSource;
            if (ds == null)
                throw new HttpException(owner + " '" + context.ID + "': DataSourceID '" + id + "' is not a data source control.");
            return ds;
        }

        /// <summary>Selects the data of a data source control's view (synchronously).</summary>
        public static IEnumerable Select(IDataSource source, string member)
        {
            IEnumerable result = null;
            source.GetView(member ?? "").Select(DataSourceSelectArguments.Empty, data => result = data);
            return result;
        }

        /// <summary>DataTable, DataView, DataSet, IListSource, IDataReader, IEnumerable (of DataRowView or objects), a data source control, or null.</summary>
        public static DataTable ToTable(object data, string member)
        {
            if (data == null) return null;
            var ds = data as IDataSource;
            if (ds != null) return ToTable(Select(ds, member), member);
            var table = data as DataTable;
            if (table != null) return table;
            var view = data as DataView;
            if (view != null) return view.ToTable();
            var set = data as DataSet;
            if (set != null)
            {
                if (!string.IsNullOrEmpty(member) && set.Tables.Contains(member)) return set.Tables[member];
                return set.Tables.Count > 0 ? set.Tables[0] : null;
            }
            var listSource = data as IListSource;
            if (listSource != null) return ToTable(listSource.GetList(), member);
            var reader = data as IDataReader;
            if (reader != null)
            {
                var t = new DataTable();
                t.Load(reader);
                return t;
            }
            var items = data as IEnumerable;
            if (items == null) throw new InvalidOperationException("Unsupported data source type " + data.GetType().FullName + ".");

            DataTable result = null;
            PropertyDescriptorCollection props = null;
            foreach (object item in items)
            {
                var drv = item as DataRowView;
                if (drv != null)
                {
                    if (result == null) result = drv.Row.Table.Clone();
                    result.ImportRow(drv.Row);
                    continue;
                }
                if (result == null)
                {
                    result = new DataTable();
                    props = TypeDescriptor.GetProperties(item);
                    foreach (PropertyDescriptor p in props)
                        result.Columns.Add(p.Name, Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType);
                }
                DataRow row = result.NewRow();
                foreach (PropertyDescriptor p in props)
                    row[p.Name] = p.GetValue(item) ?? DBNull.Value;
                result.Rows.Add(row);
            }
            return result ?? new DataTable();
        }

        /// <summary>
        /// value as type (invariant culture): null, DBNull and "" give null; a value already of that type, or no type
        /// (null / object), is returned as is; a value that does not convert is returned unchanged.
        /// </summary>
        public static object ConvertValue(object value, Type type)
        {
            if (value == null || value is DBNull) return null;
            if (value is string && ((string)value).Length == 0 && type != typeof(string)) return null;
            if (type == null || type == typeof(object) || type.IsInstanceOfType(value)) return value;
            type = Nullable.GetUnderlyingType(type) ?? type;
            try
            {
                if (type == typeof(bool))
                {
                    string s = Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
                    if (s == "1") return true;
                    if (s == "0") return false;
                }
                if (type == typeof(Guid)) return new Guid(Convert.ToString(value, CultureInfo.InvariantCulture));
                if (value is IConvertible) return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            catch (FormatException) { }
            catch (InvalidCastException) { }
            catch (OverflowException) { }
            return value;
        }

        /// <summary>Invariant text of a value, for comparing values that may differ in type ("1" and 1).</summary>
        public static string KeyText(object value)
        {
            if (value == null || value is DBNull) return "";
            if (value is DateTime) return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>Lets markup name a type: ValueType="System.Int32" (or "Int32", "int").</summary>
    internal class TypeNameConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var s = value as string;
            if (s == null) return base.ConvertFrom(context, culture, value);
            s = s.Trim();
            if (s.Length == 0) return null;
            switch (s.ToLowerInvariant())
            {
                case "int": return typeof(int);
                case "long": return typeof(long);
                case "string": return typeof(string);
                case "decimal": return typeof(decimal);
                case "double": return typeof(double);
                case "bool": return typeof(bool);
            }
            return Type.GetType(s.IndexOf('.') < 0 ? "System." + s : s, true);
        }
    }
}
