// Stand-in helper for DevExpress data binding: reads rows and fields from lists, DataTables, DataViews and binding sources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace DevExpress.Data
{
    internal static class ListHelper
    {
        /// <summary>The rows of a data source: an IList as is, an IListSource's list (a DataTable's DefaultView), or an enumeration copied.</summary>
        internal static IList GetList(object dataSource)
        {
            if (dataSource == null || dataSource is Type) return new object[0];
            if (dataSource is IListSource source) return source.GetList() ?? new object[0];
            if (dataSource is IList list) return list;
            if (dataSource is IEnumerable e) { ArrayList copy = new ArrayList(); foreach (object o in e) copy.Add(o); return copy; }
            return new object[0];
        }

        internal static object GetValue(object row, string field)
        {
            if (row == null || string.IsNullOrEmpty(field)) return null;
            if (row is DataRowView drv) return drv.Row.Table.Columns.Contains(field) ? drv[field] : null;
            if (row is DataRow dr) return dr.Table.Columns.Contains(field) ? dr[field] : null;
            PropertyDescriptor p = TypeDescriptor.GetProperties(row)[field];
            return p?.GetValue(row);
        }

        /// <summary>The field names a list offers, in order (for lists shown without designed columns).</summary>
        internal static List<string> GetFieldNames(IList list)
        {
            List<string> names = new List<string>();
            PropertyDescriptorCollection props = list is ITypedList typed ? typed.GetItemProperties(null)
                : list.Count > 0 && list[0] != null ? TypeDescriptor.GetProperties(list[0]) : ListBindingHelper.GetListItemProperties(list);
            foreach (PropertyDescriptor p in props)
                if (!typeof(IList).IsAssignableFrom(p.PropertyType) || p.PropertyType == typeof(string) || p.PropertyType == typeof(byte[]))
                    names.Add(p.Name);
            return names;
        }

        /// <summary>The rows of a relation of one row: a DataSet relation, or a list property of an object.</summary>
        internal static IList GetChildList(object row, string relationName)
        {
            if (row is DataRowView drv)
                return drv.Row.Table.ChildRelations.Contains(relationName) ? drv.CreateChildView(relationName) : null;
            return GetValue(row, relationName) as IList;
        }
    }
}
