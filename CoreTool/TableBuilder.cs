/*
 * Maps model classes to AntdUI table columns and row dictionaries, and DataTable rows back to
 * model objects, by reflecting over public properties. CreateColumnsFromType reads
 * TableColumnAttribute to pick each column's kind, title, width, alignment and visibility.
 * ConvertToTableData uses the same attribute to drop hidden properties and format values. Both key
 * by property name, so columns and row keys line up. ConvertDataTableToList matches columns to
 * properties by name and leaves unmatched or failing properties at their defaults.
 */
using AntdUI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Reflection;

namespace CoreTool
{
    public class TableBuilder
    {
        public static ColumnCollection CreateColumnsFromType<T>() where T : class
        {
            ColumnCollection columns = new ColumnCollection();
            var properties = typeof(T).GetProperties();

            foreach (var prop in properties)
            {
                var attr = prop.GetCustomAttribute<TableColumnAttribute>();

                // 如果没有 TableColumnAttribute 属性
                if (attr == null)
                {
                    // 尝试获取其他显示描述
                    var descriptionAttr = prop.GetCustomAttribute<DescriptionAttribute>();
                    // Without a TableColumnAttribute the property always becomes a plain visible
                    // column, titled by its Description attribute when present and otherwise by
                    // its name.
                    string displayName = descriptionAttr?.Description ?? prop.Name;

                    // 添加基础列
                    columns.Add(new Column(prop.Name, displayName));
                    continue;
                }

                // 处理带有 TableColumnAttribute 属性的列
                if (!attr.Visible) continue;  // 如果设置为不可见，跳过这一列

                // IsCheck is tested first, so a property marked with both IsCheck and IsSwitch
                // becomes a checkbox column, which gets no title or alignment.
                if (attr.IsCheck)
                {
                    // 复选框列
                    columns.Add(new ColumnCheck(prop.Name)
                    {
                        Fixed = attr.Fixed,
                        Width = attr.Width,
                    });
                }
                else if (attr.IsSwitch)
                {
                    // 开关列
                    columns.Add(new ColumnSwitch(prop.Name, attr.DisplayName ?? prop.Name)
                    {
                        Fixed = attr.Fixed,
                        Width = attr.Width,
                        ColAlign = attr.Align
                    });
                }
                else
                {
                    // 普通列
                    columns.Add(new Column(prop.Name, attr.DisplayName ?? prop.Name)
                    {
                        Fixed = attr.Fixed,
                        Width = attr.Width,
                        LineBreak = attr.LineBreak,
                        ColAlign = attr.Align
                    });
                }
            }

            return columns;
        }
        public static List<T> ConvertDataTableToList<T>(DataTable dt) where T : class, new()
        {
            List<T> list = new List<T>();

            // A null or empty table gives an empty list, never null.
            if (dt == null || dt.Rows.Count == 0)
                return list;

            // 获取类型的所有属性
            var properties = typeof(T).GetProperties();

            foreach (DataRow row in dt.Rows)
            {
                T item = new T();

                foreach (var prop in properties)
                {
                    try
                    {
                        // 检查DataTable是否有对应的列
                        if (dt.Columns.Contains(prop.Name))
                        {
                            // Properties with no column of the same name keep the values set by
                            // their parameterless constructor.
                            object value = row[prop.Name];

                            // 处理DBNull值
                            if (value != DBNull.Value)
                            {
                                // 转换为属性类型
                                Type targetType = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
                                // Nullable types are converted to their underlying type because
                                // ChangeType cannot target Nullable directly: a long 5 becomes int
                                // 5 for an int? property.
                                object convertedValue = Convert.ChangeType(value, targetType);
                                prop.SetValue(item, convertedValue);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed conversion, or a property without a setter, only logs and
                        // leaves that property at its default; the row is still added.
                        Debug.WriteLine($"转换字段 {prop.Name} 时出错: {ex.Message}");
                    }
                }

                list.Add(item);
            }

            return list;
        }
        public static List<Dictionary<string, object>> ConvertToTableData<T>(List<T> data) where T : class
        {
            List<Dictionary<string, object>> result = new List<Dictionary<string, object>>();

            if (data == null) return result;

            var properties = typeof(T).GetProperties();

            foreach (var item in data)
            {
                var row = new Dictionary<string, object>();
                foreach (var prop in properties)
                {
                    try
                    {
                        var attr = prop.GetCustomAttribute<TableColumnAttribute>();
                        // Hidden properties are left out of each row, matching the columns
                        // CreateColumnsFromType skips.
                        if (attr != null && !attr.Visible) continue;

                        var value = prop.GetValue(item);
                        if (value != null)
                        {
                            // 如果有格式化要求
                            if (attr?.Format != null)
                            {
                                // The formatted result replaces the value, so a DateTime with
                                // format yyyy-MM-dd is stored as text rather than as a date.
                                value = FormatValue(value, attr.Format);
                            }
                            row[prop.Name] = value;
                        }
                        else
                        {
                            // Null values are stored as DBNull.Value so every visible property
                            // still has a key in the row.
                            row[prop.Name] = DBNull.Value; // 明确处理null值
                        }
                    }
                    catch (Exception ex)
                    {
                        // 记录错误并设置默认值
                        System.Diagnostics.Debug.WriteLine($"转换属性 {prop.Name} 时出错: {ex.Message}");
                        // A property whose getter throws also ends up as DBNull.Value, so one bad
                        // property does not drop the row.
                        row[prop.Name] = DBNull.Value;
                    }
                }
                result.Add(row);
            }
            return result;
        }
        private static object FormatValue(object value, string format)
        {
            // ConvertToTableData checks only for a null format, so an empty one reaches here and
            // leaves the value unchanged.
            if (string.IsNullOrEmpty(format)) return value;

            // Only DateTime, decimal, double and float are formatted, using the current culture;
            // every other type passes through as is.
            return value switch
            {
                DateTime dt => dt.ToString(format),
                decimal dec => dec.ToString(format),
                double dou => dou.ToString(format),
                float fl => fl.ToString(format),
                _ => value
            };
        }
    }
}
