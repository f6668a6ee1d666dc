/*
 * Base user control that translates its own child controls from string resources on load and on
 * every LanguageChanged event, in the same way as the form base but keyed by this control's Name.
 * UpdateControlsText recurses through all children, and UpdateControlProperties picks a key suffix
 * or helper by control type. Tabs are handed to UpdateTabsLanguage, which flattens all pages and
 * nested controls and uses keys that insert the Tabs name. The public static UpdateLanguage and
 * ForEachControl offer the same Tabs handling and a generic visitor to other callers. Texts change
 * only when GetString returns something other than the key.
 */
using AntdUI;
using CyleRa.ControlLib;
using Controls;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace Language
{
    /// <summary>
    /// 项目中，为实现多语言，规定格式为 FrmMain_a1_Text，FrmMain为控件所在窗体，_后为控件名，_最后为待改成文本属性例如_Text_Title_TitleName
    /// </summary>
    public class MultiLanguageUserControl : UserControl
    {
        /// <summary>
        /// Same static subscription as the forms; Dispose must run to release it.
        /// </summary>
        public MultiLanguageUserControl()
        {
            // 订阅语言改变事件
            LanguageManager.LanguageChanged += OnLanguageChanged;
        }

        /// <summary>
        /// Translation waits until load, after base.OnLoad, so children created in the derived
        /// constructor are present.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // 初始化时更新语言
            UpdateUILanguage();
        }

        /// <summary>
        /// Virtual so a derived panel can refresh extra texts; it runs synchronously on the thread
        /// that raised the change.
        /// </summary>
        protected virtual void OnLanguageChanged(object sender, EventArgs e)
        {
            UpdateUILanguage();
        }

        protected virtual void UpdateUILanguage()
        {
            // 递归更新所有控件
            UpdateControlsText(this);
        }

        // 更新控件文本
        protected void UpdateControlsText(Control control)
        {
            // 更新当前控件
            UpdateControlProperties(control);

            // 递归更新子控件
            foreach (Control childControl in control.Controls)
            {
                // Every control is visited once per update, whatever its Name.
                UpdateControlsText(childControl);
            }
        }

        // 更新控件属性
        protected void UpdateControlProperties(Control control)
        {
            // Keys use this control's Name, so every instance of a panel with the same Name shares
            // the same texts.
            string userControlName = this.Name;
            // Unlike the form base, there is no check for an empty Name here. An unnamed control
            // is still looked up, with a key such as "UcSettings__Text".
            string controlName = control.Name;

            // 更新通用属性
            UpdateProperty(control, "Text", userControlName, controlName, "_Text");

            // 特殊控件处理
            if (control is AntdUI.Button button)
            {
                // Button and Label repeat the generic Text lookup with the same key, so a found
                // translation is simply written again.
                UpdateProperty(button, "Text", userControlName, controlName, "_Text");
            }
            else if (control is AntdUI.Label label)
            {
                UpdateProperty(label, "Text", userControlName, controlName, "_Text");
            }
            else if (control is Input input)
            {
                // The placeholder uses its own key suffix, so one Input can carry both a "_Text"
                // and a "_Placeholder" resource.
                UpdateProperty(input, "PlaceholderText", userControlName, controlName, "_Placeholder");
            }
            else if (control is Tabs tabs)
            {
                // Tab contents use a different key form that includes the Tabs name:
                // Panel_Tabs_Control_Suffix.
                UpdateTabsLanguage(tabs, userControlName);
            }
            else if (control is Table table)
            {
                // The panel's Name is passed in the parameter named formName, e.g.
                // "UcSettings_table1_Id_Title".
                UpdateTableColumns(table, userControlName, controlName);
            }
            else if (control is SidebarNavigation sidebarNavigation)
            {
                UpdateProperty(sidebarNavigation, "Text", userControlName, controlName, "_Text");
            }
            else if (control is CustomComboBox customComboBox)
            {
                // CustomComboBox takes its WatermarkText from a key ending in "_WatermarkText".
                UpdateProperty(customComboBox, "WatermarkText", userControlName, controlName, "_WatermarkText");
            }
            else if(control is CustomGroupBox customGroupBox)
            {
                UpdateProperty(customGroupBox, "Text", userControlName, controlName, "_Text");
            }
            else if (control is CustomDataGridView dataGridView)
            {
                // Only CustomDataGridView gets column headers here. Other DataGridView types fall
                // through to the generic Text update alone.
                UpdateDataGridViewColumns(dataGridView, userControlName, controlName);
            }
        }

        /// <summary>
        /// Exceptions are written to Debug output. Headers after the failing column keep their old
        /// text, and the tree walk goes on.
        /// </summary>
        private void UpdateDataGridViewColumns(CustomDataGridView dataGridView, string userControlName, string controlName)
        {
            try
            {
                foreach (DataGridViewColumn column in dataGridView.Columns)
                {
                    // Example: "UcSettings_dgv1_Column_Name" for column "Name".
                    string resourceKey = $"{userControlName}_{controlName}_Column_{column.Name}";
                    string localizedText = LanguageManager.GetString(resourceKey);

                    if (!string.IsNullOrEmpty(localizedText) && localizedText != resourceKey)
                    {
                        column.HeaderText = localizedText;
                    }
                }

                // 更新行头和其他相关文本
                if (dataGridView.RowHeadersVisible)
                {
                    // Only tried while row headers are visible, so hidden row headers keep their
                    // caption.
                    string resourceKey = $"{userControlName}_{controlName}_RowHeader";
                    string localizedText = LanguageManager.GetString(resourceKey);

                    if (!string.IsNullOrEmpty(localizedText) && localizedText != resourceKey)
                    {
                        // The row header column's title is the top-left header cell.
                        dataGridView.TopLeftHeaderCell.Value = localizedText;
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"Error updating DataGridView columns: {ex.Message}");
            }
        }

        /// <summary>
        /// The keys built here are the same as in the form base, with the panel's Name in place of
        /// a form name.
        /// </summary>
        private void UpdateTableColumns(AntdUI.Table table, string formName, string controlName)
        {
            if (table.Columns != null)
            {
                foreach (AntdUI.Column column in table.Columns)
                {
                    string resourceKey = $"{formName}_{controlName}_{column.Key}_Title";
                    string localized = LanguageManager.GetString(resourceKey);
                    if (localized != resourceKey)
                    {
                        column.Title = localized;
                    }
                }
                // LoadLayout runs whenever Columns is non-null, even if no title was changed.
                table.LoadLayout();
            }
        }

        /// <summary>
        /// Visits each page and then every nested control, depth first, parent before children.
        /// </summary>
        public static void ForEachControl(AntdUI.Tabs tabs, Action<Control> action)
        {
            // A null Tabs or a null Pages collection means nothing is visited and action is never
            // called.
            if (tabs?.Pages == null) return;

            foreach (AntdUI.TabPage page in tabs.Pages)
            {
                ForEachControlRecursive(page, action);
            }
        }

        /// <summary>
        /// The page itself is passed to action first, then its descendants.
        /// </summary>
        public static void ForEachControl(AntdUI.TabPage page, Action<Control> action)
        {
            ForEachControlRecursive(page, action);
        }

        private static void ForEachControlRecursive(Control control, Action<Control> action)
        {
            // The action sees a parent before any of its children. If it adds or removes children,
            // the following loop walks the changed collection.
            action(control);

            foreach (Control child in control.Controls)
            {
                ForEachControlRecursive(child, action);
            }
        }

        public static void UpdateLanguage(AntdUI.Tabs tabs, string formName)
        {
            // A page's own text uses the key "Form_Tabs_PageName_Text", e.g.
            // "UcSettings_tabs1_page1_Text".
            if (tabs?.Pages == null) return;

            foreach (AntdUI.TabPage page in tabs.Pages)
            {
                // The page name is passed along but unused in the key, so controls with equal
                // names on different pages of one Tabs share a key.
                UpdateControlLanguage(page, formName, tabs.Name, page.Name, "_Text");
                // Only the page's descendants are passed on; the page itself was handled on the
                // line above.
                UpdateControlsLanguageRecursive(
                    page.Controls,
                    formName,
                    tabs.Name,
                    page.Name
                );
            }
        }

        private static void UpdateControlsLanguageRecursive(
            Control.ControlCollection controls,
            string formName,
            string tabsName,
            string pageName)
        {
            foreach (Control ctrl in controls)
            {
                // Every control gets the "_Text" lookup first. The switch below then adds one
                // type-specific key.
                UpdateControlLanguage(ctrl, formName, tabsName, pageName, "_Text");

                // 特殊控件处理
                switch (ctrl)
                {
                    // Only the first matching case runs, so a control that matched DataGridView is
                    // not tested against the later types.
                    case DataGridView grid:
                        UpdateDataGridViewLanguage(grid, formName, tabsName, pageName);
                        break;
                    case Input input:
                        UpdateInputLanguage(input, formName, tabsName, pageName);
                        break;
                    case CustomComboBox combo:
                        UpdateComboBoxLanguage(combo, formName, tabsName, pageName);
                        break;
                    case Table table:
                        UpdateTableLanguage(table, formName, tabsName, pageName);
                        break;
                }

                // 递归处理子控件
                if (ctrl.Controls.Count > 0)
                {
                    // The Count check avoids a call for leaf controls; descendants are visited at
                    // any depth.
                    UpdateControlsLanguageRecursive(
                        ctrl.Controls,
                        formName,
                        tabsName,
                        pageName
                    );
                }
            }
        }

        private static void UpdateControlLanguage(
            Control control,
            string formName,
            string tabsName,
            string pageName, string suffix)
        {
            // Example: panel "UcSettings", tabs "tabs1" and control "lblName" give
            // "UcSettings_tabs1_lblName_Text".
            string key = $"{formName}_{tabsName}_{control.Name}{suffix}";
            string localized = LanguageManager.GetString(key);
            if (localized != key)
            {
                control.Text = localized;
            }
        }

        private static void UpdateInputLanguage(
            Input input,
            string formName,
            string tabsName,
            string pageName)
        {
            // 直接构建placeholder的资源键
            string key = $"{formName}_{tabsName}_{input.Name}_Placeholder";
            // Keys ending in "_Placeholder" are separate from "_Text", so both can apply to the
            // same Input.
            string localized = LanguageManager.GetString(key);
            if (localized != key)
            {
                input.PlaceholderText = localized;
            }
        }

        private static void UpdateDataGridViewLanguage(
            DataGridView grid,
            string formName,
            string tabsName,
            string pageName)
        {
            foreach (DataGridViewColumn column in grid.Columns)
            {
                // Grid headers here end in "_Title", e.g. "UcSettings_tabs1_dgv1_Name_Title". This
                // differs from the "_Column_" form used for CustomDataGridView outside Tabs.
                string colKey = $"{formName}_{tabsName}_{grid.Name}_{column.Name}_Title";
                string colLocalized = LanguageManager.GetString(colKey);
                if (colLocalized != colKey)
                {
                    column.HeaderText = colLocalized;
                }
            }
        }

        private static void UpdateTableLanguage(
            Table table,
            string formName,
            string tabsName,
            string pageName)
        {
            // A null Columns collection would throw here, because there is no null check as in
            // UpdateTableColumns.
            foreach (Column column in table.Columns)
            {
                string colKey = $"{formName}_{tabsName}_{table.Name}_{column.Key}_Title";
                string colLocalized = LanguageManager.GetString(colKey);
                if (colLocalized != colKey)
                {
                    column.Title = colLocalized;
                }
            }
        }

        private static void UpdateComboBoxLanguage(
            CustomComboBox combo,
            string formName,
            string tabsName,
            string pageName)
        {
            // One watermark per combo box, whether or not it has items yet.
            string key = $"{formName}_{tabsName}_{combo.Name}_WatermarkText";
            string localized = LanguageManager.GetString(key);
            if (localized != key)
            {
                combo.WatermarkText = localized;
            }
        }

        /// <summary>
        /// Example: "UcSettings_tabs1_page1_txtName_Text".
        /// </summary>
        public static string GetResourceKey(
            Control control,
            string formName,
            string tabsName,
            string pageName,
            string suffix)
        {
            // This key includes the page name, unlike the keys built during the language update.
            return $"{formName}_{tabsName}_{pageName}_{control.Name}{suffix}";
        }

        public static void UpdateTabsLanguage(Tabs tabs, string formName)
        {
            if (tabs?.Pages == null) return;
            // The Tabs name goes into every key, so two Tabs controls with different Names on one
            // panel have separate texts.
            string tabsName = tabs.Name;  // 统一获取Tabs控件名称

            // 获取所有子控件（包括嵌套容器、页面、输入框、表格等）
            foreach (Control ctrl in GetAllControls(tabs))
            {
                // The pages themselves are in the list too, so a page falls to the default branch
                // and uses the "_Text" key.
                string baseKey = $"{formName}_{tabsName}_{ctrl.Name}";
                string localized;

                // 通用控件更新
                switch (ctrl)
                {
                    case Input input:
                        localized = LanguageManager.GetString($"{baseKey}_Placeholder");
                        // Each branch sets only when a resource exists, so untranslated controls
                        // keep their current text.
                        if (localized != $"{baseKey}_Placeholder") input.PlaceholderText = localized;
                        break;

                    case CustomComboBox customCombo:
                        localized = LanguageManager.GetString($"{baseKey}_WatermarkText");
                        if (localized != $"{baseKey}_WatermarkText") customCombo.WatermarkText = localized;
                        break;

                    // Here a grid gets only column keys and no "_Text" lookup, because the default
                    // branch runs only when no case matches.
                    case DataGridView dgv:
                        foreach (DataGridViewColumn column in dgv.Columns)
                        {
                            localized = LanguageManager.GetString($"{baseKey}_{column.Name}_Title");
                            if (localized != $"{baseKey}_{column.Name}_Title") column.HeaderText = localized;
                        }
                        break;

                    case Table table:
                        foreach (Column column in table.Columns)
                        {
                            localized = LanguageManager.GetString($"{baseKey}_{column.Key}_Title");
                            if (localized != $"{baseKey}_{column.Key}_Title") column.Title = localized;
                        }
                        break;

                    default:
                        localized = LanguageManager.GetString($"{baseKey}_Text");
                        if (localized != $"{baseKey}_Text") ctrl.Text = localized;
                        break;
                }
            }
        }

        // 递归获取Tabs及其所有子控件（包括容器和嵌套页面）
        private static IEnumerable<Control> GetAllControls(Tabs tabs)
        {
            // Pages are listed before their own children, giving a parent-first order.
            var controls = new List<Control>();
            // Pages come in Pages order, each followed by all its descendants.
            foreach (AntdUI.TabPage page in tabs.Pages)
            {
                controls.Add(page);
                controls.AddRange(GetChildControls(page));
            }
            return controls;
        }

        // 递归获取子控件
        private static IEnumerable<Control> GetChildControls(Control control)
        {
            // The full list is built before any text is set, so a change made during the update
            // does not alter which controls are visited.
            var children = new List<Control>();
            foreach (Control child in control.Controls)
            {
                children.Add(child);
                children.AddRange(GetChildControls(child)); // 递归获取
            }
            return children;
        }

        /// <summary>
        /// Private to this class. userControlName is the panel's Name, and suffix carries its own
        /// underscore.
        /// </summary>
        private void UpdateProperty(object control, string propertyName, string userControlName, string controlName, string suffix)
        {
            var resourceKey = $"{userControlName}_{controlName}{suffix}";
            var localizedValue = LanguageManager.GetString(resourceKey);

            if (localizedValue != resourceKey)
            {
                PropertyInfo prop = control.GetType().GetProperty(propertyName);
                if (prop != null && prop.CanWrite)
                {
                    prop.SetValue(control, localizedValue);
                }
            }
        }

        // 在用户控件释放资源时取消事件订阅
        protected override void Dispose(bool disposing)
        {
            // The handler is removed only on explicit disposal. Until then the static event keeps
            // the control reachable.
            if (disposing)
            {
                LanguageManager.LanguageChanged -= OnLanguageChanged;
            }
            base.Dispose(disposing);
        }
    }
}
