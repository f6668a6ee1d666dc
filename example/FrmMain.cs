/*
 * Builds the main window from a title bar, sidebar, content panel and status strip, and shows one
 * page at a time. Selecting a sidebar item creates its page on first use, caches it by tag and
 * hides the others. OnShown selects Devices to start. The data page binds one record list to a
 * table, a grid and the Excel export, and the settings page switches language and theme.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Controls;
using CoreTool;
using CoreTool.LogHelper;
using Language;

namespace Example
{
    /// <summary>
    /// 主窗体：标题栏、侧边导航和三个页面（设备、数据、设置）
    /// </summary>
    public class FrmMain : MultiLanguageForm
    {
        private const string DevicesIcon = "<svg viewBox='0 0 24 24' xmlns='http://www.w3.org/2000/svg'><path fill='#1677ff' d='M3 4h18v12H3z M5 6v8h14V6z M8 18h8v2H8z'/></svg>";
        private const string DataIcon = "<svg viewBox='0 0 24 24' xmlns='http://www.w3.org/2000/svg'><path fill='#1677ff' d='M4 20V10h4v10z M10 20V4h4v16z M16 20v-7h4v7z'/></svg>";
        private const string SettingsIcon = "<svg viewBox='0 0 24 24' xmlns='http://www.w3.org/2000/svg'><path fill='#1677ff' d='M10 2h4l1 3 3-1 2 3-2 2 1 3-3 1-1 3h-4l-1-3-3-1 1-3-2-2 2-3 3 1z M12 9a3 3 0 1 0 0 6a3 3 0 1 0 0-6z'/></svg>";

        private readonly CustomTitleControl titleBar = new CustomTitleControl { Name = "titleBar", Dock = DockStyle.Top, Height = 36 };
        private readonly SidebarNavigation sidebar = new SidebarNavigation { Dock = DockStyle.Left };
        private readonly Panel content = new Panel { Dock = DockStyle.Fill };
        private readonly StatusStrip statusMain = new StatusStrip { Name = "statusMain" };
        private readonly ToolStripStatusLabel lblStatus = new ToolStripStatusLabel { Name = "lblStatus", Text = "就绪" };
        /// <summary>
        /// Pages keyed by sidebar item tag. An entry is added the first time its item is selected
        /// and is never removed here.
        /// </summary>
        private readonly Dictionary<string, Control> pages = new Dictionary<string, Control>();

        private readonly UcDevices ucDevices = new UcDevices { Dock = DockStyle.Fill };
        /// <summary>
        /// AutoGenerateColumns is off, so the grid shows only the two columns added in
        /// CreateDataPage, not one per DeviceRecord property.
        /// </summary>
        private readonly CustomDataGridView dgvRecords = new CustomDataGridView { Name = "dgvRecords", Dock = DockStyle.Bottom, Height = 150, AutoGenerateColumns = false };
        private readonly AntdUI.Button btnExport = new AntdUI.Button { Name = "btnExport", Text = "导出", Dock = DockStyle.Bottom, Height = 36 };
        private readonly CustomComboBox cboLanguage = new CustomComboBox { Name = "cboLanguage", Location = new Point(120, 20), Size = new Size(160, 28) };
        private readonly AntdUI.Label lblLanguage = new AntdUI.Label { Name = "lblLanguage", Text = "语言", Location = new Point(20, 24), AutoSize = true };
        private readonly CheckBox chkDark = new CheckBox { Name = "chkDark", Text = "深色主题", Location = new Point(20, 64), AutoSize = true };
        /// <summary>
        /// One list feeds the table, the grid and the export, so all three work from the same three
        /// records.
        /// </summary>
        private readonly List<DeviceRecord> records = new List<DeviceRecord>
        {
            new DeviceRecord { Name = "Pump-1", Time = new DateTime(2024, 3, 5, 8, 30, 0), Value = 12.5, Enabled = true },
            new DeviceRecord { Name = "Fan-2", Time = new DateTime(2024, 3, 5, 9, 15, 0), Value = 3.25, Enabled = false },
            new DeviceRecord { Name = "Valve-3", Time = new DateTime(2024, 3, 5, 10, 0, 0), Value = 100, Enabled = true }
        };

        public FrmMain()
        {
            Name = "FrmMain";
            Text = (string)SysJosnConfig.Params?.Title ?? Name;
            Size = new Size(900, 600);
            StartPosition = FormStartPosition.CenterScreen;

            sidebar.ItemSelected += Sidebar_ItemSelected;
            sidebar.AddItem(new SidebarNavigationItem { Tag = "Devices", Text = "Devices", IconSvg = DevicesIcon, CreatePageControl = () => ucDevices });
            sidebar.AddItem(new SidebarNavigationItem { Tag = "Data", Text = "Data", IconSvg = DataIcon, CreatePageControl = CreateDataPage });
            sidebar.AddItem(new SidebarNavigationItem { Tag = "Settings", Text = "Settings", IconSvg = SettingsIcon, ItemType = NavigationItemType.Settings, IsSettings = true, Position = Position.Bottom, CreatePageControl = CreateSettingsPage });

            statusMain.Items.Add(lblStatus);
            // Docking is laid out from the last control in the collection to the first. The status
            // strip and title bar take their edges before the sidebar, and content, added first,
            // fills what remains.
            Controls.AddRange(new Control[] { content, sidebar, titleBar, statusMain });
        }

        /// <summary>
        /// Clicks the sidebar button whose item tag is "Devices", as a user would, once the form is
        /// on screen. First throws InvalidOperationException if no button carries that item.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // 启动时选中第一项
            sidebar.Controls.OfType<AntdUI.Button>().First(b => ((SidebarNavigation.ButtonInfo)b.Tag).Item.Tag == "Devices").PerformClick();
        }

        private void Sidebar_ItemSelected(object sender, SidebarNavigationItem item)
        {
            // 页面只创建一次，切换时只改可见性，隐藏的页面也随语言切换
            if (!pages.TryGetValue(item.Tag, out Control page))
            {
                // The factory runs only on the first selection of an item. The Devices factory
                // returns the existing ucDevices field rather than a new control.
                page = item.CreatePageControl();
                page.Dock = DockStyle.Fill;
                pages[item.Tag] = page;
                content.Controls.Add(page);
                UpdateControlsText(page);
            }
            foreach (Control other in pages.Values)
            {
                // Only the selected page stays visible. The others are hidden, not removed, so
                // their state survives switching.
                other.Visible = other == page;
            }
        }

        /// <summary>
        /// Runs once, since the page is cached. A second call would add the two grid columns and
        /// the export Click handler again.
        /// </summary>
        private Control CreateDataPage()
        {
            var page = new Panel { Name = "pnlData" };
            var tableManager = new DynamicTableManager(page);
            var table = tableManager.CreateTable<DeviceRecord>("records");
            table.Table.Name = "tblRecords";
            tableManager.LoadTableData("records", records);

            dgvRecords.Columns.Add(new DataGridViewTextBoxColumn { Name = "colName", HeaderText = "名称", DataPropertyName = "Name" });
            dgvRecords.Columns.Add(new DataGridViewButtonColumn { Name = "colAction", HeaderText = "操作", Text = "▶", UseColumnTextForButtonValue = true });
            dgvRecords.DataSource = records;

            // The bool result is not used. The export shows its own dialogs, owned by btnExport,
            // and writes the whole records list.
            btnExport.Click += async (s, e) => await btnExport.ExportToExcelAsync(records);
            page.Controls.AddRange(new Control[] { dgvRecords, btnExport });
            return page;
        }

        private Control CreateSettingsPage()
        {
            var page = new Panel { Name = "pnlSettings" };
            cboLanguage.Items.AddRange(new object[] { "zh", "en" });
            // The current language is selected before the handler below is attached, so this
            // initial selection neither changes the language nor shows the success message.
            cboLanguage.SelectedItem = LanguageManager.LanguageCode;
            cboLanguage.SelectedIndexChanged += (s, e) =>
            {
                LanguageManager.ChangeLanguage((string)cboLanguage.GetSelectedValue());
                MessageHelper.ShowSuccess(this, "FrmMain_Msg_LanguageChanged");
            };
            chkDark.CheckedChanged += (s, e) => ApplyTheme(chkDark.Checked);
            page.Controls.AddRange(new Control[] { lblLanguage, cboLanguage, chkDark });
            return page;
        }

        /// <summary>
        /// Sets AntdUI's global dark flag, then the form colours, then each custom control.
        /// ucDevices, dgvRecords and cboLanguage are fields, so they are themed even before their
        /// pages are created.
        /// </summary>
        private void ApplyTheme(bool isDark)
        {
            AntdUI.Config.IsDark = isDark;
            BackColor = isDark ? Color.FromArgb(30, 30, 30) : SystemColors.Control;
            ForeColor = isDark ? Color.White : Color.Black;
            titleBar.UpdateTheme(isDark);
            sidebar.UpdateTheme(isDark);
            ucDevices.UpdateTheme(isDark);
            dgvRecords.UpdateTheme(isDark);
            cboLanguage.UpdateTheme(isDark);
        }
    }
}
