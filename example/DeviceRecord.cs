/*
 * Defines the record shown on the data page. The reflection-based table builders read each
 * property's TableColumn attribute, so Format turns Value 12.5 into "12.50" and IsSwitch gives
 * Enabled a switch column.
 */
using System;
using AntdUI;
using CoreTool;

namespace Example
{
    /// <summary>
    /// 数据页的记录：表格列由特性生成，标题取自资源
    /// </summary>
    public class DeviceRecord
    {
        [TableColumn("FrmMain_tblRecords_Name_Title", "名称", "120")]
        public string Name { get; set; }

        [TableColumn("FrmMain_tblRecords_Time_Title", "时间", Format = "yyyy-MM-dd HH:mm")]
        public DateTime Time { get; set; }

        [TableColumn("FrmMain_tblRecords_Value_Title", "数值", "80", ColumnAlign.Right, Format = "F2")]
        public double Value { get; set; }

        [TableColumn("FrmMain_tblRecords_Enabled_Title", "启用", IsSwitch = true)]
        public bool Enabled { get; set; }
    }
}
