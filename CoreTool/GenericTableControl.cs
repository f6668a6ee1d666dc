/*
 * Wraps an AntdUI Table for type T: TableBuilder turns T into columns, the table is docked and
 * added to the given parent, and LoadData fills its rows from lists of T that TableBuilder
 * converts.
 */
using AntdUI;
using CoreTool.LogHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace CoreTool
{
    public class GenericTableControl<T> where T : class
    {
        private Table table;
        public Table Table => table;
       
        public GenericTableControl(Control parent, DockStyle dock = DockStyle.Fill)
        {
            InitializeTable(parent, dock);
        }
        private void InitializeTable(Control parent, DockStyle dock)
        {
            // 创建表格
            table = new AntdUI.Table();
            
            // 根据类型创建列
            table.Columns = TableBuilder.CreateColumnsFromType<T>();
           
            table.Dock = dock;
            
            // 将表格添加到父容器
            parent.Controls.Add(table);
        }

        /// <summary>
        /// A null or empty list clears the table. If conversion fails, the table is cleared and
        /// then a plain Exception is thrown whose text is a prefix plus the original message.
        /// </summary>
        public void LoadData(List<T> dataList)
        {
            try
            {
                if (dataList != null && dataList.Any())
                {
                    table.DataSource = TableBuilder.ConvertToTableData(dataList);
                }
                else
                {
                    table.DataSource = null;
                }
            }
            catch (Exception ex)
            {
                table.DataSource = null;
                throw new Exception("加载数据失败：" + ex.Message);
            }
        }
    }
}
