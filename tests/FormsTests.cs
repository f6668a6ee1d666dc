/*
 * Tests the multi-language form, the multi-language user control and the dynamic table manager.
 * The first two tests show FrmMain and UcDevices, switch LanguageManager between zh and en, and
 * read back the texts of named controls, sidebar items, table column titles, grid headers and
 * status strip items. The UcDevices test also sets a status in the combo box and follows it to the
 * lamp, the alert and the log box. The last test uses DynamicTableManager to build a table from
 * the attributes of the Row model, load rows into it and remove it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using AntdUI;
using Controls;
using CoreTool;
using Example;
using Language;
using Xunit;

namespace Tests
{
    public class FormsTests
    {
        /// <summary>
        /// Finds a control by Name anywhere under parent; Single fails the test if the name is
        /// missing or used twice.
        /// </summary>
        private static T Find<T>(Control parent, string name) where T : Control =>
            Ui.All(parent).OfType<T>().Single(c => c.Name == name);

        [Fact]
        public void MultiLanguageForm_retranslates_every_named_control_on_language_change()
        {
            Ui.Run(() =>
            {
                LanguageManager.ChangeLanguage("zh");
                using (var form = new FrmMain())
                {
                    form.Show();
                    var sidebar = Ui.All(form).OfType<SidebarNavigation>().Single();
                    // The Data and Settings pages are visited before their table and grid are
                    // searched for below. Each button's Tag holds a ButtonInfo whose Item.Tag
                    // names the page.
                    foreach (string page in new[] { "Data", "Settings" })
                        sidebar.Controls.OfType<AntdUI.Button>().Single(b => ((SidebarNavigation.ButtonInfo)b.Tag).Item.Tag == page).PerformClick();
                    var table = Find<Table>(form, "tblRecords");
                    var grid = Find<CustomDataGridView>(form, "dgvRecords");
                    var status = Ui.All(form).OfType<StatusStrip>().Single();
                    Assert.Equal("设备监控", Find<CustomTitleControl>(form, "titleBar").Text);
                    Assert.Equal("名称", table.Columns[0].Title);

                    // The same control instances held above are checked again after the change, so
                    // translation happens in place and the form is not rebuilt.
                    LanguageManager.ChangeLanguage("en");
                    Assert.Equal("Device monitor", Find<CustomTitleControl>(form, "titleBar").Text);
                    Assert.Equal(new[] { "Devices", "Data", "Settings" }, sidebar.GetItems().Select(i => i.Text));
                    Assert.Equal(new[] { "Name", "Time", "Value", "Enabled" }, table.Columns.Select(c => c.Title));
                    Assert.Equal("Device name", grid.Columns["colName"].HeaderText);
                    Assert.Equal("Export to Excel", Find<AntdUI.Button>(form, "btnExport").Text);
                    Assert.Equal("Language", Find<AntdUI.Label>(form, "lblLanguage").Text);
                    Assert.Equal("Dark theme", Find<CheckBox>(form, "chkDark").Text);
                    Assert.Equal("Ready", status.Items["lblStatus"].Text);

                    // Switching back to zh covers the reverse direction for status strip items,
                    // sidebar items and grid headers.
                    LanguageManager.ChangeLanguage("zh");
                    Assert.Equal("就绪", status.Items["lblStatus"].Text);
                    Assert.Equal("设置", sidebar.GetItems().Last().Text);
                    Assert.Equal("设备名称", grid.Columns["colName"].HeaderText);
                }
            });
        }

        [Fact]
        public void MultiLanguageUserControl_translates_its_controls_and_the_status_choice_reaches_lamp_alert_and_log()
        {
            Ui.Run(() =>
            {
                LanguageManager.ChangeLanguage("zh");
                using (var form = new Form())
                {
                    var devices = new UcDevices { Dock = DockStyle.Fill };
                    form.Controls.Add(devices);
                    form.Show();
                    var combo = Find<CustomComboBox>(form, "cboStatus");
                    Assert.Equal("指示灯", Find<CustomGroupBox>(form, "grpLamps").Text);
                    Assert.Equal("请选择状态", combo.WatermarkText);

                    LanguageManager.ChangeLanguage("en");
                    Assert.Equal("Lamps", Find<CustomGroupBox>(form, "grpLamps").Text);
                    Assert.Equal("Choose a status", combo.WatermarkText);

                    // Setting SelectedItem in code is enough for the LED avatar to follow at once.
                    // The alert is checked by pumping, as its update may arrive later.
                    combo.SelectedItem = LedStatus.Alarm;
                    Assert.Equal(LedStatus.Alarm, Find<UCLedAvatar>(form, "ledAvatar").Status);
                    var alert = Find<Alert>(form, "alertStatus");
                    Assert.True(Ui.Pump(() => alert.Text == "Status: Alarm" && alert.Icon == TType.Error));
                    // The log entry ends in a bare \n.
                    Assert.EndsWith("Status: Alarm\n", Find<CustomRichTextBox>(form, "richLog").Text);
                }
                // Reset outside the using block so the following tests start in zh.
                LanguageManager.ChangeLanguage("zh");
            });
        }

        /// <summary>
        /// Row carries one example of each TableColumn option used here: a check column, a title
        /// from a resource key, a plain Description, a hidden member, a switch, and a formatted,
        /// right-aligned value.
        /// </summary>
        public class Row
        {
            [TableColumn(IsCheck = true)]
            public bool Pick { get; set; }

            /// <summary>
            /// The resource key wins over the fallback text given here: the title is checked below
            /// to be 名称, the zh text for that key, not 名字.
            /// </summary>
            [TableColumn("FrmMain_tblRecords_Name_Title", "名字")]
            public string Name { get; set; }

            /// <summary>
            /// Description alone is enough to give the column its title.
            /// </summary>
            [Description("备注")]
            public string Note { get; set; }

            [TableColumn(Visible = false)]
            public int Secret { get; set; }

            [TableColumn(DisplayName = "开关", IsSwitch = true)]
            public bool On { get; set; }

            [TableColumn(DisplayName = "值", Format = "F1", Align = ColumnAlign.Right)]
            public double Value { get; set; }
        }

        [Fact]
        public void DynamicTableManager_builds_loads_and_removes_a_table_from_a_model_type()
        {
            Ui.Run(() =>
            {
                LanguageManager.ChangeLanguage("zh");
                using (var panel = new Panel())
                {
                    var manager = new DynamicTableManager(panel);
                    // Asking for the same name twice returns the first table, and only one control
                    // is added to the panel.
                    var table = manager.CreateTable<Row>("rows");
                    Assert.Same(table, manager.CreateTable<Row>("rows"));
                    Assert.Same(table.Table, panel.Controls.Cast<Control>().Single());

                    var columns = table.Table.Columns;
                    // Secret is left out because of Visible = false; the other columns keep
                    // declaration order.
                    Assert.Equal(new[] { "Pick", "Name", "Note", "On", "Value" }, columns.Select(c => c.Key));
                    Assert.IsType<ColumnCheck>(columns[0]);
                    Assert.IsType<ColumnSwitch>(columns[3]);
                    Assert.Equal(new[] { "名称", "备注", "开关", "值" }, columns.Skip(1).Select(c => c.Title));
                    Assert.Equal(ColumnAlign.Right, columns[4].ColAlign);

                    // Name is null and Secret is set to 9 to show that null becomes DBNull.Value
                    // and that a hidden member stays out of the row even when it has a value.
                    manager.LoadTableData("rows", new List<Row> { new Row { Pick = true, Name = null, Secret = 9, Value = 2.25 } });
                    var row = ((List<Dictionary<string, object>>)table.Table.DataSource).Single();
                    Assert.False(row.ContainsKey("Secret"));
                    Assert.Equal(DBNull.Value, row["Name"]);
                    Assert.Equal(true, row["Pick"]);
                    // Value becomes a string in the column's F1 format; comparing with ToString
                    // keeps the check culture-neutral. Pick stays a bool.
                    Assert.Equal(2.25.ToString("F1"), row["Value"]);

                    manager.LoadTableData("rows", new List<Row>());
                    // An empty list sets the data source to null rather than to an empty list.
                    Assert.Null(table.Table.DataSource);

                    manager.RemoveTable("rows");
                    Assert.True(table.Table.IsDisposed);
                    Assert.Empty(panel.Controls);
                    // After removal the name is free again, so CreateTable builds a new table.
                    Assert.NotSame(table, manager.CreateTable<Row>("rows"));
                }
            });
        }
    }
}
