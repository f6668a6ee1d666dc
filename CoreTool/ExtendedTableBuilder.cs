using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using AntdUI;

namespace CoreTool
{
    // 扩展Column类
    public class ExtendedColumn : AntdUI.Column
    {
        /// <summary>
        /// 列显示的格式
        /// </summary>
        public string Format { get; set; }

        /// <summary>
        /// 列显示的显示方法
        /// </summary>
        public Func<object, string> FormatFunc { get; set; }

        /// <summary>
        /// The key must equal a property name; ConvertToTableData finds values by that name.
        /// </summary>
        public ExtendedColumn(string key, string title) : base(key, title) { }

        /// <summary>
        /// 根据给定的格式化规则，将值转换为字符串。
        /// 支持自定义格式化函数、预设的日期、货币和数值格式化规则。
        /// </summary>
        /// <param name="value">待格式化的数值，可为任意类型。</param>
        /// <returns>返回格式化后的字符串；如果值为null，则返回空字符串。</returns>
        public string FormatValue(object value)
        {
            // 如果值为null，直接返回空字符串
            if (value == null) return string.Empty;

            // 如果定义了自定义格式化函数，优先使用自定义函数进行格式化
            if (FormatFunc != null)
            {
                // A custom function takes priority over Format, and its result is returned
                // unchanged.
                return FormatFunc(value);
            }

            // 如果定义了格式化字符串，则根据值的类型应用相应的格式化规则
            else if (!string.IsNullOrEmpty(Format))
            {
                // Format applies only to DateTime, decimal, double, float and int. Other types
                // ignore it. An invalid format string throws FormatException. For example, 3.14159
                // with "F2" gives "3.14" in the current culture.
                return value switch
                {
                    // 日期时间类型，使用定义的日期格式化规则
                    DateTime dt => dt.ToString(Format),
                    // 货币类型，使用货币格式化规则
                    decimal dec => dec.ToString(Format),
                    // 浮点数类型，使用浮点数格式化规则
                    double dbl => dbl.ToString(Format),
                    // 单精度浮点数类型，使用浮点数格式化规则
                    float flt => flt.ToString(Format),
                    // 整数类型，使用整数格式化规则
                    int num => num.ToString(Format),
                    // 其他类型，调用ToString()方法
                    _ => value.ToString()
                };
            }

            // 默认情况下，没有指定格式化规则时，调用ToString()方法
            else return value.ToString();
        }
    }

    /// <summary>
    /// 通用表格构建器
    /// </summary>
    public class ExtendedTableBuilder
    {
        /// <summary>
        /// 从模型T的结构信息的属性及其属性列表上的自定义属性, 来创建T相关模型与表格列集合对象
        /// </summary>
        /// <typeparam name="T">实体数据类型</typeparam>
        /// <returns>构建的表格列集合</returns>
        public static ColumnCollection CreateColumnsFromType<T>() where T : class
        {
            var columns = new ColumnCollection();
            // Every public property gets a column unless its attribute hides it. A property without
            // the attribute uses its name as the title.
            var properties = typeof(T).GetProperties();

            foreach (var prop in properties)
            {
                var attr = prop.GetCustomAttribute<TableColumnAttribute>();
                if (attr == null)
                {
                    // 如果没有特性标记，提供默认配置
                    columns.Add(CreateDefaultColumn(prop));
                    continue;
                }

                if (!attr.Visible) continue;  // 如果设置为不可见，跳过这一列

                columns.Add(CreateColumnByAttribute(prop, attr));
            }

            return columns;
        }

        /// <summary>
        /// 从属性的数据类型，来创建默认的表格列
        /// </summary>
        /// <param name="prop">当前属性对象</param>
        /// <returns>创建的表格列</returns>
        private static AntdUI.Column CreateDefaultColumn(PropertyInfo prop)
        {
            var column = new ExtendedColumn(prop.Name, prop.Name);

            // 根据类型设置默认显示格式
            switch (prop.PropertyType.Name.ToLower())
            {
                // Matches the lower-cased runtime type name. Nullable properties are named
                // "Nullable`1", so they get no default format.
                case "datetime":
                    column.Format = "yyyy-MM-dd HH:mm:ss";
                    break;
                case "decimal":
                case "double":
                case "single":
                    // Two decimals, so 2.5 shows as "2.50".
                    column.Format = "F2";
                    break;
            }

            return column;
        }

        /// <summary>
        /// 从属性的自定义特性配置信息，来创建表格列
        /// </summary>
        /// <param name="prop">属性对象</param>
        /// <param name="attr">TableColumnAttribute特性对象</param>
        /// <returns>创建的表格列</returns>
        private static AntdUI.Column CreateColumnByAttribute(PropertyInfo prop, TableColumnAttribute attr)
        {
            // 根据不同类型创建相应的列
            if (attr.IsCheck)
            {
                // IsCheck is tested first, so it wins over IsSwitch. Check columns get no title or
                // alignment from the attribute.
                return new ColumnCheck(prop.Name)
                {
                    Fixed = attr.Fixed,
                    Width = attr.Width
                };
            }

            if (attr.IsSwitch)
            {
                // ?? falls back only when DisplayName is null. An empty DisplayName gives an empty
                // title.
                return new ColumnSwitch(prop.Name, attr.DisplayName ?? prop.Name)
                {
                    Fixed = attr.Fixed,
                    Width = attr.Width,
                    ColAlign = attr.Align
                };
            }

            // 创建扩展列，支持格式化显示
            return new ExtendedColumn(prop.Name, attr.DisplayName ?? prop.Name)
            {
                Fixed = attr.Fixed,
                Width = attr.Width,
                LineBreak = attr.LineBreak,
                ColAlign = attr.Align,
                Format = attr.Format
            };
        }

        /// <summary>
        /// 把实体模型集合数据转化为列表数据集合，用于给当前tableControl控件加载和显示数据
        /// </summary>
        /// <typeparam name="T">实体类型</typeparam>
        /// <param name="data">实体数据集合</param>
        /// <param name="columns">显示表格的列集合</param>
        /// <returns>表格数据集合</returns>
        public static List<Dictionary<string, object>> ConvertToTableData<T>(List<T> data, ColumnCollection columns) where T : class
        {
            // Null data gives an empty list. Null columns would throw.
            if (data == null) return new List<Dictionary<string, object>>();

            var result = new List<Dictionary<string, object>>();

            foreach (var item in data)
            {
                var row = new Dictionary<string, object>();

                foreach (var column in columns)
                {
                    // A column whose key matches no property is left out of the row dictionary
                    // entirely.
                    var prop = typeof(T).GetProperty(column.Key);
                    if (prop == null) continue;

                    var value = prop.GetValue(item);
                    if (value == null)
                    {
                        // Null values become DBNull and are never formatted.
                        row[column.Key] = DBNull.Value;
                        continue;
                    }

                    if (column is ExtendedColumn extendedColumn)
                    {
                        // Formatted columns hold strings. Other columns, such as check and switch,
                        // keep the raw value.
                        row[column.Key] = extendedColumn.FormatValue(value);
                    }
                    else
                    {
                        row[column.Key] = value;
                    }
                }

                result.Add(row);
            }

            return result;
        }
    }

}
