/*
 * Keeps generic table controls in a string-keyed registry so callers can create, fill and dispose
 * each one by key. Each table is built once against the parent control given to the constructor.
 * Later CreateTable calls with that key return the stored instance. LoadTableData finds it again
 * by key and matching model type, and RemoveTable disposes its inner table and drops the key.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System;

namespace CoreTool
{
    public class DynamicTableManager
    {
        /// <summary>
        /// Values are typed object because each entry may hold a GenericTableControl with a
        /// different model type, so later calls must use the same T that created the key.
        /// </summary>
        private Dictionary<string, object> tableDictionary;  // 用字典存储多个表格
        private Control parentControl;

        // 构造函数，初始化字典和容器控件
        public DynamicTableManager(Control parent)
        {
            parentControl = parent;
            tableDictionary = new Dictionary<string, object>();
        }

        /// <summary>
        /// 创建表格控件
        /// </summary>
        /// <typeparam name="T">表格当前泛型T模型的类型名</typeparam>
        /// <param name="tableKey">给当前表格放入字典中取的键名</param>
        /// <param name="dock">表格在容器控件中的布局样式</param>
        /// <returns>实例化的表格控件对象</returns>
        public GenericTableControl<T> CreateTable<T>(string tableKey, DockStyle dock = DockStyle.Fill) where T : class
        {
            if (tableDictionary.ContainsKey(tableKey))
            {
                // If the key was created with a different model type, this cast throws
                // InvalidCastException rather than building a new table.
                return (GenericTableControl<T>)tableDictionary[tableKey]; // 如果表格已经存在，直接返回
            }

            // 创建新的表格实例
            var newTable = new GenericTableControl<T>(parentControl, dock);

            // 存储到字典中
            tableDictionary[tableKey] = newTable;

            return newTable;
        }

        // 加载特定表格的数据
        public void LoadTableData<T>(string tableKey, List<T> data) where T : class
        {
            try
            {
                // An unknown key, or a T that differs from the stored table's type, makes the call
                // do nothing and shows no message.
                if (tableDictionary.TryGetValue(tableKey, out var tableObj))
                {
                    if (tableObj is GenericTableControl<T> table)
                    {
                        table.LoadData(data);
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("加载数据失败：" + ex.Message);
            }
        }

        // 移除特定表格
        public void RemoveTable(string tableKey)
        {
            if (tableDictionary.TryGetValue(tableKey, out var tableObj))
            {
                if (tableObj != null)
                {
                    // The stored generic type is unknown here, so Table is bound at run time; an
                    // entry without that member throws a binder exception before the key is
                    // removed.
                    dynamic table = tableObj;  // 使用 dynamic 以支持动态访问 Table
                    object innerTable = table.Table;  // 获取内部的 table
                    if (innerTable != null)
                    {
                        ((dynamic)innerTable).Dispose();  // 显式释放资源
                    }
                }
                // The key is dropped even when the stored value was null.
                tableDictionary.Remove(tableKey);  // 从字典中移除表格
            }
        }



    }
}
