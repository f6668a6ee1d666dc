/*
 * Base form that translates its own control tree from string resources when it loads and again
 * whenever LanguageManager raises LanguageChanged. OnLoad and OnLanguageChanged both call
 * UpdateUILanguage, which walks the controls depth first. For each named control,
 * UpdateControlProperties builds a key from the form's Name and the control's Name, then hands
 * grids, tables, steps, status strips, sidebars, list views and one custom meter control to their
 * own helpers. Every helper reads through LanguageManager.GetString and writes only when the
 * result differs from the key, so a missing resource leaves the current text alone. The
 * constructor subscribes to the static event and Dispose unsubscribes.
 */
using AntdUI;
using System;
using System.Reflection;
using System.Windows.Forms;
using CyleRa.ControlLib;
using Controls;
using System.Diagnostics;

namespace Language
{
    // 创建一个自定义窗体类
    public class MultiLanguageForm : Window
    {
        /// <summary>
        /// Subscribes to a static event; the manager keeps this form alive until Dispose
        /// unsubscribes.
        /// </summary>
        public MultiLanguageForm()
        {
            // 订阅语言改变事件
            LanguageManager.LanguageChanged += OnLanguageChanged;
        }

        /// <summary>
        /// The first translation runs after base.OnLoad, when the derived constructor has finished,
        /// so controls added there are already in the tree; later changes arrive through
        /// OnLanguageChanged.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // 初始化时更新语言
            UpdateUILanguage();
        }

        /// <summary>
        /// Virtual so a derived form can add its own refresh steps. The event is raised
        /// synchronously, so this runs on the thread that called ChangeLanguage or
        /// LoadLanguageResource.
        /// </summary>
        protected virtual void OnLanguageChanged(object sender, EventArgs e)
        {
            UpdateUILanguage();
        }

        /// <summary>
        /// Walks the whole control tree, applying resources keyed as FormName_ControlName_Suffix.
        /// </summary>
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
                // Each control is visited once per update, and the recursion goes as deep as the
                // controls are nested.
                UpdateControlsText(childControl);
            }
        }

        // 更新控件属性
        protected void UpdateControlProperties(Control control)
        {
            // Keys use the form's Name, so two forms sharing a Name share the same translations.
            string currentFormName = this.Name;
            string controlName = control.Name;

            // Controls without a Name cannot build a key and are skipped, though their children
            // are still visited.
            if (string.IsNullOrEmpty(control.Name)) return;

            // 更新通用属性
            UpdateProperty(control, "Text", currentFormName, controlName, "_Text");

            // 特殊控件处理
            if (control is NaviButton2)
            {
                // 获取对应的资源键
                UpdateControlText(control, currentFormName);
            }
            else if (control is AntdUI.Button button)
            {
                // 获取对应的资源键
                UpdateProperty(button, "Text", currentFormName, controlName, "_Text");
            }
            else if (control is AntdUI.Label label)
            {
                // AntdUI Button and Label use the same key and property as the generic Text update
                // above, so a found translation is written to Text once more.
                UpdateProperty(label, "Text", currentFormName, controlName, "_Text");
            }
            else if (control is Input input)
            {
                // Input takes its placeholder from a key ending in "_Placeholder", e.g.
                // "FrmLogin_txtUser_Placeholder". This is in addition to any "_Text" key already
                // applied above.
                UpdateProperty(input, "PlaceholderText", currentFormName, controlName, "_Placeholder");
            }
            else if (control is Steps steps)
            {
                // Only the first matching branch of this else-if chain runs for a control. If one
                // listed type derives from another, the branch that comes earlier decides.
                UpdateStepsTitle(steps, currentFormName, controlName);
            }
            else if (control is StatusStrip statusStrip)
            {
                // Status strip items are keyed by each item's own Name under a fixed "StatusStrip"
                // segment, not by the strip's Name; see BuildResourceKey.
                UpdateStatusStripItems(statusStrip, currentFormName);
            }
            else if (control is PageHeader pageHeader)
            {
                UpdateProperty(pageHeader, "Text", currentFormName, controlName, "_Text");
            }
            else if (control is Table table)
            {
                // Table columns are keyed by each column's Key, e.g. "FrmMain_table1_Id_Title".
                UpdateTableColumns(table, currentFormName, controlName);
            }
            else if (control is TitleTime titleTime)
            {
                // TitleTime, Title and LongTitleStyle2 all take their TitleName property from a
                // key ending in "_TitleName".
                UpdateProperty(titleTime, "TitleName", currentFormName, controlName, "_TitleName");
            }
            else if (control is CyleRa.ControlLib.Title title)
            {
                UpdateProperty(title, "TitleName", currentFormName, controlName, "_TitleName");
            }
            else if (control is LongTitleStyle2 longTitleStyle2)
            {
                UpdateProperty(longTitleStyle2, "TitleName", currentFormName, controlName, "_TitleName");
            }
            else if (control is SidebarNavigation sidebarNavigation)
            {
                // Sidebar items are keyed by their Tag, not by the sidebar's Name.
                UpdateSidebarNavigationItems(sidebarNavigation, currentFormName);
            }
            else if (control is CustomDataGridView dataGridView)
            {
                // Headers here use keys of the form "Form_Control_Column_ColumnName", e.g.
                // "FrmMain_dgv1_Column_Name".
                UpdateDataGridViewColumns(dataGridView, currentFormName, controlName);
            }
            // 在切换语言时更新控件
            if (control is DataGridView dgv)
            {
                // This check is outside the else-if chain, so it runs whatever branch was taken
                // above. Any DataGridView also has its headers tried against the "...NameHeader"
                // key form, and when both key forms exist this one is applied last.
                UpdateDataGridViewLanguage(dgv, currentFormName);
            }

            // 特殊处理 ListView
            if (control is ListView listView)
            {
                // Also outside the chain, so a ListView is handled in addition to the generic Text
                // update.
                UpdateListViewLanguage(listView, currentFormName);
            }

            // 本地化自定义控件
            if (control is UCElectricityMeterV)
            {
                // Only controls whose exact type test matches UCElectricityMeterV reach the
                // reflection-based localizer.
                LocalizeCustomControl(control, currentFormName);
            }
        }

        /// <summary>
        /// Key example: form "FrmMonitor", control "btn1" gives "FrmMonitor_btn1_TitleName".
        /// </summary>
        protected void UpdateControlText(Control control, string formName)
        {
            // 检查是否有对应的资源键
            var resourceKey = $"{formName}_{control.Name}";    // FrmMonitor_btn1
            var titleNameKey = $"{resourceKey}_TitleName";  // FrmMonitor_btn1_TitleName
            string localizedTitleName = LanguageManager.GetString(titleNameKey);

            // 只有当找到资源时才更新属性
            if (localizedTitleName != titleNameKey)
            {
                // 使用反射设置属性
                PropertyInfo propTitleName = control.GetType().GetProperty("TitleName");
                // A control without a writable TitleName is skipped without error, even though a
                // resource exists.
                if (propTitleName != null && propTitleName.CanWrite)
                {
                    propTitleName.SetValue(control, localizedTitleName);
                }
            }
        }

        // 更新DataGridView的列标题
        protected void UpdateDataGridViewLanguage(DataGridView dgv, string formName)
        {
            foreach (DataGridViewColumn column in dgv.Columns)
            {
                // Columns without a Name cannot form a distinct key and keep their header.
                if (string.IsNullOrEmpty(column.Name)) continue;

                // Header key example: "FrmMain_dgv1_NameHeader" for column "Name" in grid "dgv1".
                string columnKey = $"{formName}_{dgv.Name}_{column.Name}Header";
                string localized = LanguageManager.GetString(columnKey);
                if (localized != columnKey)
                {
                    column.HeaderText = localized;
                }
            }
        }

        // 特殊处理自定义控件
        protected void LocalizeCustomControl(Control control, string formName)
        {
            // 获取控件的类型
            Type controlType = control.GetType();
            // Type.GetProperties returns the public properties. They are collected before the form
            // check, so this also happens on other forms, where nothing is set.
            PropertyInfo[] properties = controlType.GetProperties();
            // Text-prefixed string properties are localized only on the form named "FrmMonitor";
            // elsewhere this control keeps its design-time texts.
            if (formName == "FrmMonitor")
            {
                // 遍历所有属性
                foreach (PropertyInfo prop in properties)
                {
                    // 过滤出以"Text"开头的字符串属性
                    if (prop.PropertyType == typeof(string) && prop.Name.StartsWith("Text"))
                    {
                        string propertyName = prop.Name;
                        // One key per property, e.g. "FrmMonitor_meter1_TextVoltage" for a
                        // property TextVoltage.
                        string resourceKey = $"{formName}_{control.Name}_{propertyName}";
                        string localizedValue = LanguageManager.GetString(resourceKey);
                        // The empty-string check also skips resources whose value is empty, so an
                        // empty translation cannot blank a property.
                        if (!string.IsNullOrEmpty(localizedValue) && localizedValue != resourceKey)
                        {
                            prop.SetValue(control, localizedValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Column texts are translated on every form except the one named "FrmMain"; there they
        /// stay as designed.
        /// </summary>
        protected void UpdateListViewLanguage(ListView listView, string formName)
        {
            // 处理列标题
            if (formName != "FrmMain")
            {
                // With three columns, i runs 0 to 2, and the keys are "...Column0_Text" to
                // "...Column2_Text".
                for (int i = 0; i < listView.Columns.Count; i++)
                {
                    // Columns are keyed by position, so reordering columns moves the translations
                    // with the index.
                    string resourceKey = $"{formName}_{listView.Name}_Column{i}_Text";
                    string localizedText = LanguageManager.GetString(resourceKey);

                    if (!string.IsNullOrEmpty(localizedText) && localizedText != resourceKey)
                    {
                        listView.Columns[i].Text = localizedText;
                    }
                }
            }
        }

        /// <summary>
        /// Any exception while setting headers is written to Debug output. Columns after the
        /// failing one keep their old headers, and the tree walk continues with other controls.
        /// </summary>
        private void UpdateDataGridViewColumns(CustomDataGridView dataGridView, string formName, string controlName)
        {
            try
            {
                foreach (DataGridViewColumn column in dataGridView.Columns)
                {
                    string resourceKey = $"{formName}_{controlName}_Column_{column.Name}";
                    string localizedText = LanguageManager.GetString(resourceKey);

                    // An empty resource value is ignored here just as a missing one is.
                    if (!string.IsNullOrEmpty(localizedText) && localizedText != resourceKey)
                    {
                        column.HeaderText = localizedText;
                    }
                }

                // 更新行头和其他相关文本
                if (dataGridView.RowHeadersVisible)
                {
                    string resourceKey = $"{formName}_{controlName}_RowHeader";
                    string localizedText = LanguageManager.GetString(resourceKey);

                    if (!string.IsNullOrEmpty(localizedText) && localizedText != resourceKey)
                    {
                        // The top-left header cell sits above the row headers, so its value serves
                        // as the row-header column's caption.
                        dataGridView.TopLeftHeaderCell.Value = localizedText;
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"Error updating DataGridView columns: {ex.Message}");
            }
        }

        private void UpdateStepsTitle(Steps steps, string formName, string controlName)
        {
            // When Items is null, no title is set and no repaint is requested.
            if (steps.Items != null)
            {
                foreach (StepsItem item in steps.Items)
                {
                    // Step items are matched by Name, e.g. "FrmMain_steps1_step1_Title".
                    string resourceKey = $"{formName}_{controlName}_{item.Name}_Title";
                    string localized = LanguageManager.GetString(resourceKey);
                    if (localized != resourceKey)
                    {
                        item.Title = localized;
                    }
                }
                // Changing item titles alone may not repaint the control, hence the explicit
                // invalidate.
                steps.Invalidate(); // 强制重绘
            }
        }

        // 更新状态栏菜单项的方法
        public void UpdateStatusStripItems(StatusStrip statusStrip, string formName)
        {
            // 验证输入参数
            if (statusStrip == null || string.IsNullOrEmpty(formName))
                return;

            // Any exception stops the remaining items and is discarded without a trace. Items
            // already processed keep their new text.
            try
            {
                foreach (ToolStripItem item in statusStrip.Items)
                {
                    UpdateStatusStripItem(item, formName);
                }
                // Invalidate asks for a repaint so the changed item texts are shown.
                statusStrip.Invalidate();
            }
            catch (Exception)
            {
            }
        }

        // 更新单个菜单项的核心方法
        private void UpdateStatusStripItem(ToolStripItem item, string formName)
        {
            // Unnamed items have no key and are left untouched, including their drop-down
            // children.
            if (item?.Name == null) return;

            // 构建资源键
            string baseKey = BuildResourceKey(formName, item.Name, "Text");

            // 获取本地化文本
            string localizedText = LanguageManager.GetString(baseKey);

            // 仅当文本有效且不同时更新
            if (!string.Equals(localizedText, baseKey, StringComparison.Ordinal))
            {
                // Ordinal equality is the same test as the != used by the other helpers: the text
                // is set only when GetString found a resource.
                item.Text = localizedText;
            }

            // 处理特殊控件类型
            if (item is ToolStripDropDownButton dropDown)
            {
                // Only the direct DropDownItems of a drop-down button are visited. Deeper nested
                // menus are not walked.
                UpdateDropDownItems(dropDown, formName);
            }
        }

        // 处理下拉菜单项
        private void UpdateDropDownItems(ToolStripDropDownButton dropDown, string formName)
        {
            foreach (ToolStripItem subItem in dropDown.DropDownItems)
            {
                // Drop-down entries are keyed by the Tag of parent and child, not by Name; entries
                // without a Tag are skipped.
                if (subItem?.Tag == null) continue;

                // 构建子项资源键
                string subKey = BuildResourceKey(
                    formName,
                    $"{dropDown.Tag}_{subItem.Tag}",  // 使用Tag组合父子ID
                    "Text"
                );

                // A parent without a Tag contributes an empty string, e.g.
                // "FrmMain_StatusStrip__2_Text" for a child Tag of 2.
                string localizedSubText = LanguageManager.GetString(subKey);

                if (!string.Equals(localizedSubText, subKey, StringComparison.Ordinal))
                {
                    subItem.Text = localizedSubText;
                }
            }
        }

        // 统一构建资源键的逻辑
        private string BuildResourceKey(
            string formName,
            string tag,
            string propertyName)
        {
            // Example: "FrmMain_StatusStrip_lblUser_Text".
            return $"{formName}_StatusStrip_{tag}_{propertyName}";
        }

        private void UpdateTableColumns(Table table, string formName, string controlName)
        {
            // LoadLayout runs whenever Columns is non-null, even if no title was changed.
            if (table.Columns != null)
            {
                foreach (Column column in table.Columns)
                {
                    string resourceKey = $"{formName}_{controlName}_{column.Key}_Title";
                    string localized = LanguageManager.GetString(resourceKey);
                    if (localized != resourceKey)
                    {
                        column.Title = localized;
                    }
                }
                // Column titles are set on the column objects; reloading the layout makes the
                // table show them.
                table.LoadLayout();
            }
        }

        private void UpdateSidebarNavigationItems(SidebarNavigation sidebarNavigation, string formName)
        {
            // An item whose Tag is null gives the key "FrmMain_SidebarItem__Text", so all such
            // items share one key.
            foreach (var item in sidebarNavigation.GetItems())
            {
                // 生成资源键
                var resourceKey = $"{formName}_SidebarItem_{item.Tag}_Text";
                var localizedText = LanguageManager.GetString(resourceKey);

                // The item and its button are both updated, and only when a resource exists.
                if (localizedText != resourceKey)
                {
                    // 直接更新 SidebarNavigationItem
                    item.Text = localizedText;

                    // 同步更新按钮显示
                    sidebarNavigation.UpdateButtonText(item.Tag, localizedText);
                }
            }
            // 强制重绘
            sidebarNavigation.Invalidate();
        }

        // 公共方法：更新任意属性
        private void UpdateProperty(object control, string propertyName, string formName, string controlName, string suffix)
        {
            // The suffix carries its own underscore, e.g. "_Text" gives "FrmMain_btn1_Text".
            var resourceKey = $"{formName}_{controlName}{suffix}"; // 例如: FrmMain_btn1_Text
            var localizedValue = LanguageManager.GetString(resourceKey);

            // 如果找到本地化资源则更新
            if (localizedValue != resourceKey)
            {
                // Looked up by name through reflection, so a control without a writable property
                // of that name is silently skipped.
                PropertyInfo prop = control.GetType().GetProperty(propertyName);
                // The property is looked up by exact public name on the runtime type, so a derived
                // control that hides Text still resolves to a single property.
                if (prop != null && prop.CanWrite)
                {
                    prop.SetValue(control, localizedValue);
                }
            }
        }

        // 在窗体关闭时取消事件订阅，防止内存泄漏
        protected override void Dispose(bool disposing)
        {
            // The handler is removed only on explicit disposal. A finalizer cannot run while the
            // static event still holds a reference to the form.
            if (disposing)
            {
                // Removing the handler from the static event lets the form be collected after it
                // closes.
                LanguageManager.LanguageChanged -= OnLanguageChanged;
            }
            base.Dispose(disposing);
        }
    }
}
