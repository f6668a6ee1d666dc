/*
 * A vertical navigation bar that shows one AntdUI button per SidebarNavigationItem, with Top items
 * docked to the top edge and Bottom items to the bottom edge. The items list holds the order.
 * AddItem, ReorderButtons and UpdateVisibility rebuild the bar by clearing Controls and creating
 * new buttons through CreateOrRestoreButton, which copies the back colour and type of a cached
 * button with the same item Tag. Each button's Tag holds a ButtonInfo that links it to its item,
 * and selectedButton tracks the highlighted button; a rebuilt button for the same item Tag takes
 * over the selection. Clicking a button selects it and raises ItemSelected with its item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Linq;

namespace Controls
{
    /// <summary>
    /// Tag is the key for the button cache, for carrying the selection over a rebuild and for
    /// UpdateButtonText. A null Tag makes the dictionary lookup in CreateOrRestoreButton throw.
    /// </summary>
    public class SidebarNavigationItem
    {
        public string Text { get; set; }
        public string Tag { get; set; }
        public string IconSvg { get; set; }
        public NavigationItemType ItemType { get; set; } = NavigationItemType.Normal;
        public Func<Control> CreatePageControl { get; set; } // 创建页面的委托
        public bool IsSettings { get; set; }
        public Position Position { get; set; } = Position.Top;
    }

    public class SidebarNavigation : UserControl
    {
        /// <summary>
        /// Stored in each button's Tag, so the click, layout and text code can get from a button
        /// back to its item.
        /// </summary>
        public class ButtonInfo
        {
            public SidebarNavigationItem Item { get; set; }
            public AntdUI.Button Button { get; set; }
        }

        public event EventHandler<SidebarNavigationItem> ItemSelected;
        List<SidebarNavigationItem> items = new List<SidebarNavigationItem>();
        /// <summary>
        /// Keyed by item Tag. UpdateVisibility fills it with the last button seen for each item, so
        /// a later rebuild can copy that button's back colour and type. Entries are removed only by
        /// ClearItems.
        /// </summary>
        Dictionary<string, ButtonInfo> buttonCache = new Dictionary<string, ButtonInfo>();
        /// <summary>
        /// During a rebuild this still refers to the old button, and its ButtonInfo Tag identifies
        /// which new button should take the selection.
        /// </summary>
        private AntdUI.Button selectedButton;
        private Color lightBackgroundColor = Color.FromArgb(240, 240, 240);
        private Color darkBackgroundColor = Color.FromArgb(33, 33, 33);
        private Color lightSelectedColor = Color.FromArgb(0, 122, 204);
        private Color darkSelectedColor = Color.FromArgb(0, 122, 204);
        /// <summary>
        /// Set while ReorderButtons runs, so a nested call returns at once.
        /// </summary>
        private bool isReordering = false;
        private bool showText = false;
        public bool ShowText
        {
            get => showText;
            set
            {
                if (showText != value)
                {
                    showText = value;
                    // Changing the flag shows or hides the text on every current button in place,
                    // without rebuilding.
                    UpdateButtonsLayout();
                }
            }
        }

        private Font buttonFont = new Font("Microsoft YaHei UI", 10F);
        public Size IconSize { get; set; } = new Size(42, 42); // 默认图标大小

        private ToolTip toolTip = new ToolTip();

        public SidebarNavigation()
        {
            InitializeComponent();
            this.SetStyle(ControlStyles.UserPaint |
                         ControlStyles.AllPaintingInWmPaint |
                         ControlStyles.OptimizedDoubleBuffer, true);
            // The initial colour comes from the global AntdUI setting; later changes need
            // UpdateTheme.
            this.BackColor = AntdUI.Config.IsDark ? darkBackgroundColor : lightBackgroundColor;
            this.Width = 50;
            this.Padding = new Padding(0);
            this.Margin = new Padding(0);
            this.AutoScroll = false;
            // 设置 ToolTip 属性
            toolTip.AutoPopDelay = 5000;
            toolTip.InitialDelay = 500;
            toolTip.ReshowDelay = 500;
            toolTip.ShowAlways = true;
        }

        public void UpdateVisibility(Func<SidebarNavigationItem, bool> visibilityPredicate)
        {
            // 暂停布局更新
            this.SuspendLayout();
            try
            {
                // 将现有按钮保存到缓存中
                foreach (Control control in this.Controls)
                {
                    if (control is AntdUI.Button button && button.Tag is ButtonInfo info)
                    {
                        // The cache is filled from the buttons that exist before the rebuild, so
                        // an item hidden now keeps its cached look for when it reappears.
                        buttonCache[info.Item.Tag] = info;
                    }
                }

                // Clear removes the controls from the sidebar without disposing them; they are
                // disposed once the new buttons are in place.
                var oldControls = this.Controls.Cast<Control>().ToArray();
                this.Controls.Clear();

                // 获取排序后的项目
                var topItems = items.Where(i => i.Position == Position.Top && visibilityPredicate(i))
                    .OrderBy(i => items.IndexOf(i));
                var bottomItems = items.Where(i => i.Position == Position.Bottom && visibilityPredicate(i))
                    .OrderBy(i => items.IndexOf(i));

                // 先倒序添加顶部按钮
                // Each new button takes the selection over from the old one with the same item Tag.
                foreach (var item in topItems.Reverse())
                {
                    // WinForms docks the last control in Controls against its edge first. Adding
                    // top items in reverse therefore puts the first item at the very top, and
                    // adding bottom items in order puts the last item at the very bottom, so both
                    // groups read top to bottom in list order.
                    CreateOrRestoreButton(item);
                }

                // 再添加底部按钮
                foreach (var item in bottomItems)
                {
                    CreateOrRestoreButton(item);
                }

                foreach (Control control in oldControls)
                    control.Dispose();
            }
            finally
            {
                // 恢复布局更新
                this.ResumeLayout();
            }
        }

        private void CreateOrRestoreButton(SidebarNavigationItem item)
        {
            ButtonInfo buttonInfo;
            // A cache hit copies only BackColor and Type from the cached button. Every other
            // property matches CreateNavigationButton, and a new control is always made.
            if (buttonCache.TryGetValue(item.Tag, out buttonInfo))
            {
                // 如果缓存中存在按钮，按缓存按钮的样式重新创建
                var button = new AntdUI.Button
                {
                    Text = showText ? item.Text : "",
                    TextMultiLine = true,
                    AutoEllipsis = true,
                    BackColor = buttonInfo.Button.BackColor,  // 使用缓存按钮的背景色
                    ForeColor = AntdUI.Config.IsDark ? Color.White : Color.Black,
                    Width = this.Width,
                    Height = this.Width + 5,
                    Dock = item.Position == Position.Bottom ? DockStyle.Bottom : DockStyle.Top,
                    Font = buttonFont,
                    IconPosition = AntdUI.TAlignMini.Top,
                    Radius = 3,
                    BorderWidth = 1,
                    WaveSize = 1,
                    IconSvg = item.IconSvg,
                    IconRatio = 0.8f,
                    Margin = new Padding(0),
                    Padding = new Padding(0),
                    RespondRealAreas = true,
                    Type = buttonInfo.Button.Type,   // 使用缓存按钮的类型
                    Ghost = false
                };

                // 设置 ToolTip
                toolTip.SetToolTip(button, item.Text);

                // The new button gets its own ButtonInfo; the cache keeps the earlier button until
                // UpdateVisibility overwrites the entry.
                button.Click += NavigationButton_Click;
                var info = new ButtonInfo { Item = item, Button = button };
                button.Tag = info;

                // As in CreateNavigationButton, the selection is restored by item Tag, because the
                // cached look may be older than the selection.
                this.Controls.Add(button);

                if (selectedButton != null && (selectedButton.Tag as ButtonInfo)?.Item.Tag == item.Tag)
                {
                    // SetSelectedButton resets the previously selected button, then highlights
                    // this one and stores it in selectedButton.
                    SetSelectedButton(button);
                }
            }
            else
            {
                // 如果没有缓存，创建新按钮
                CreateNavigationButton(item);
            }
        }

        private void CreateNavigationButton(SidebarNavigationItem item)
        {
            // A new button starts transparent with the Default type, the same unselected look that
            // SetSelectedButton restores.
            var button = new AntdUI.Button
            {
                Text = showText ? item.Text : "",
                TextMultiLine = true,
                AutoEllipsis = true,
                BackColor = Color.Transparent,
                ForeColor = AntdUI.Config.IsDark ? Color.White : Color.Black,
                Width = this.Width,
                Height = this.Width + 5,
                Dock = item.Position == Position.Bottom ? DockStyle.Bottom : DockStyle.Top,
                Font = buttonFont,
                IconPosition = AntdUI.TAlignMini.Top,
                Radius = 3,
                BorderWidth = 1,
                WaveSize = 1,
                IconSvg = item.IconSvg,
                IconRatio = 0.8f,
                Margin = new Padding(0),
                Padding = new Padding(0),
                RespondRealAreas = true,
                Type = AntdUI.TTypeMini.Default,
                Ghost = false
            };

            // 设置 ToolTip
            toolTip.SetToolTip(button, item.Text);

            button.Click += NavigationButton_Click;
            var info = new ButtonInfo { Item = item, Button = button };
            button.Tag = info;

            this.Controls.Add(button);

            // 如果是之前选中的按钮，设置为选中状态
            if (selectedButton != null && (selectedButton.Tag as ButtonInfo)?.Item.Tag == item.Tag)
            {
                SetSelectedButton(button);
            }
        }

        private void UpdateButtonsLayout()
        {
            this.SuspendLayout();
            foreach (Control control in this.Controls)
            {
                if (control is AntdUI.Button button)
                {
                    // Here and in OnResize the height is set to Width, while new buttons are
                    // created at Width + 5. In a 50-pixel bar, a new button is 55 high until a
                    // layout or resize pass makes it 50.
                    button.Height = this.Width;

                    if (button.Tag is ButtonInfo info)
                    {
                        button.Text = showText ? info.Item.Text : "";
                    }
                }
            }
            this.PerformLayout();
            this.ResumeLayout();
        }

        private void SetSelectedButton(AntdUI.Button button)
        {
            // 恢复之前选中的按钮
            if (selectedButton != null)
            {
                // The previous button goes back to the transparent Default look even if it is no
                // longer in Controls.
                selectedButton.BackColor = Color.Transparent;
                selectedButton.Type = AntdUI.TTypeMini.Default;
                selectedButton.Invalidate();
            }

            // 设置新的选中按钮
            selectedButton = button;
            // Passing null clears the selection without highlighting anything.
            if (button != null)
            {
                button.BackColor = AntdUI.Config.IsDark ? darkSelectedColor : lightSelectedColor;
                button.Type = AntdUI.TTypeMini.Primary;
                button.Invalidate();
            }
        }

        public void UpdateTheme(bool isDark)
        {
            this.SuspendLayout();
            // Existing buttons are recoloured in place. Buttons created later take their fore
            // colour from AntdUI.Config.IsDark, not from the isDark passed here.
            this.BackColor = isDark ? darkBackgroundColor : lightBackgroundColor;

            foreach (Control control in this.Controls)
            {
                if (control is AntdUI.Button button)
                {
                    if (button == selectedButton)
                    {
                        button.BackColor = isDark ? darkSelectedColor : lightSelectedColor;
                        button.Type = AntdUI.TTypeMini.Primary;
                    }
                    else
                    {
                        button.BackColor = Color.Transparent;
                        button.Type = AntdUI.TTypeMini.Default;
                    }
                    button.ForeColor = isDark ? Color.White : Color.Black;
                }
            }
            this.ResumeLayout();
        }

        public void AddItem(SidebarNavigationItem item)
        {
            // 暂停布局更新
            this.SuspendLayout();
            // The button must be created first, because ReorderButtons keeps only items that
            // already have a button in Controls. It then rebuilds every button and disposes the
            // old ones, including the one made here.
            items.Add(item);
            CreateNavigationButton(item);
            ReorderButtons();
            // 恢复布局更新
            this.ResumeLayout();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            foreach (Control control in this.Controls)
            {
                if (control is AntdUI.Button button)
                {
                    // Width and height both follow the bar width, which keeps the buttons square.
                    button.Width = this.Width;
                    button.Height = this.Width;
                }
            }
        }

        // 按钮重排序方法
        private void ReorderButtons()
        {
            if (isReordering) return;

            try
            {
                isReordering = true;
                this.SuspendLayout();

                // 保存按钮顺序
                var topItems = items.Where(i => i.Position == Position.Top &&
                    this.Controls.Cast<Control>().Any(c => (c as AntdUI.Button)?.Tag is ButtonInfo info && info.Item == i))
                    .OrderBy(i => items.IndexOf(i)).ToArray();

                // As with the top list, an item is kept only if a button for that exact item
                // object is present, so items hidden by UpdateVisibility stay hidden after a
                // reorder.
                var bottomItems = items.Where(i => i.Position == Position.Bottom &&
                    this.Controls.Cast<Control>().Any(c => (c as AntdUI.Button)?.Tag is ButtonInfo info && info.Item == i))
                    .OrderBy(i => items.IndexOf(i)).ToArray();

                // Taken as arrays: both queries read this.Controls, which is cleared next.
                // 清空控件
                var oldControls = this.Controls.Cast<Control>().ToArray();
                this.Controls.Clear();

                // 按照新的顺序重新添加控件
                foreach (var item in topItems.Reverse()) // 顶部按钮从下往上添加
                {
                    // Uses the same docking order as UpdateVisibility: reversed top items and
                    // in-order bottom items both end up top to bottom in list order.
                    CreateOrRestoreButton(item);
                }

                foreach (var item in bottomItems) // 底部按钮从上往下添加
                {
                    CreateOrRestoreButton(item);
                }

                foreach (Control control in oldControls)
                    control.Dispose();
            }
            finally
            {
                this.ResumeLayout();
                isReordering = false;
            }
        }

        // 调整 SVG 大小的辅助方法
        private string ResizeSvgIcon(string svgContent, Size targetSize)
        {
            // Width and height are replaced only when both are present, and a missing viewBox is
            // set to the target size, so a 42 by 42 target gives 0 0 42 42. Any parse error
            // returns the input unchanged.
            try
            {
                // 解析 SVG
                var doc = XDocument.Parse(svgContent);
                var root = doc.Root;

                // 设置 SVG 尺寸
                if (root.Attribute("width") != null && root.Attribute("height") != null)
                {
                    root.SetAttributeValue("width", targetSize.Width);
                    root.SetAttributeValue("height", targetSize.Height);
                }

                // 添加 viewBox 如果不存在
                if (root.Attribute("viewBox") == null)
                {
                    root.SetAttributeValue("viewBox", $"0 0 {targetSize.Width} {targetSize.Height}");
                }

                // XDocument.ToString leaves out any XML declaration the input had.
                return doc.ToString();
            }
            catch (Exception)
            {
                // 如果处理失败，返回原始 SVG
                return svgContent;
            }
        }

        private void NavigationButton_Click(object sender, EventArgs e)
        {
            if (sender is AntdUI.Button button && button.Tag is ButtonInfo info)
            {
                SetSelectedButton(button);
                // The button is highlighted before the handlers run, so a handler already sees the
                // new selection.
                ItemSelected?.Invoke(this, info.Item);
            }
        }

        // 公共方法：更新按钮文本
        public void UpdateButtonText(string tag, string text)
        {
            // Only the first button with a matching item Tag changes. The item's Text is updated
            // too, so later rebuilds keep the new text. An item that is hidden has no button, so
            // it is left unchanged.
            foreach (Control control in this.Controls)
            {
                if (control is AntdUI.Button button && button.Tag is ButtonInfo info && info.Item.Tag == tag)
                {
                    info.Item.Text = text;
                    button.Text = showText ? text : "";
                    // 更新 ToolTip
                    toolTip.SetToolTip(button, text);
                    break;
                }
            }
        }

        // 清除所有项目
        public void ClearItems()
        {
            this.SuspendLayout();
            try
            {
                // Items, cache, buttons and selection are all reset, and the old buttons are
                // disposed, so a following AddItem starts from an empty bar.
                items.Clear();
                buttonCache.Clear();
                var oldControls = this.Controls.Cast<Control>().ToArray();
                this.Controls.Clear();
                foreach (Control control in oldControls)
                    control.Dispose();
                selectedButton = null;
            }
            finally
            {
                this.ResumeLayout();
            }
            this.Invalidate();
        }

        // 获取所有项目
        public IEnumerable<SidebarNavigationItem> GetItems()
        {
            // Returns the live list rather than a copy, so the caller sees later additions and
            // clears.
            return items;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The ToolTip is created by this control and is disposed with it.
                toolTip.Dispose();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // SidebarNavigation
            // 
            this.Name = "SidebarNavigation";
            this.Size = new System.Drawing.Size(51, 823);
            this.ResumeLayout(false);
        }
    }
}
