/*
 * Draws a rounded, themed drop-down-list combo box in user code. OnPaint draws the closed box: a
 * rounded outline from CreateRoundedRectangle, then the selected item's text or a watermark, then
 * a filled triangle arrow. OnDrawItem paints each row of the open list, and WndProc fills the list
 * area before the base handling. Both text paths go through GetCustomItemText, which honours
 * DisplayMember. Back and fore colors are set by UpdateTheme, while border, arrow, watermark and
 * highlight colors are read from Config.IsDark at each paint, so a theme switch needs UpdateTheme
 * to keep both sets of colors in step.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using System.Linq;
using AntdUI;
using Message = System.Windows.Forms.Message;

namespace Controls
{
    public class CustomComboBox : ComboBox
    {
        // 深色主题颜色
        private Color darkBackColor = Color.FromArgb(30, 30, 30);
        private Color darkForeColor = Color.White;
        private Color darkBorderColor = Color.FromArgb(64, 64, 64);
        private Color darkArrowColor = Color.White;
        private Color darkWatermarkColor = Color.Gray;

        // 浅色主题颜色
        private Color lightBackColor = Color.White;
        private Color lightForeColor = Color.Black;
        private Color lightBorderColor = Color.FromArgb(217, 217, 217);
        private Color lightArrowColor = Color.Black;
        private Color lightWatermarkColor = Color.LightGray;

        // 水印文本
        private string watermarkText = string.Empty;

        private IContainer components = null;

        /// <summary>
        /// Shown only while no item is selected; setting it repaints, and a null or empty value
        /// shows nothing.
        /// </summary>
        [Category("行为")]
        public string WatermarkText
        {
            get { return watermarkText; }
            set
            {
                watermarkText = value;
                this.Invalidate();
            }
        }

        // 圆角半径
        private int cornerRadius = 5;
        /// <summary>
        /// Shapes the outline and also insets the text and arrow; it repaints only when the value
        /// actually changes. Example: 5 gives corner arcs with a 10-pixel diameter.
        /// </summary>
        [Category("外观")]
        [DefaultValue(5)]
        public int CornerRadius
        {
            get { return cornerRadius; }
            set
            {
                if (cornerRadius != value)
                {
                    cornerRadius = value;
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// UserPaint sends the closed box through OnPaint, OwnerDrawFixed sends each list row
        /// through OnDrawItem, and DropDownList leaves no edit box, so the painted text is the only
        /// display of the selection.
        /// </summary>
        public CustomComboBox()
        {
            // 启用双缓冲
            this.SetStyle(ControlStyles.UserPaint |
              ControlStyles.AllPaintingInWmPaint |
              ControlStyles.OptimizedDoubleBuffer, true);

            // 初始化自定义属性
            this.DrawMode = DrawMode.OwnerDrawFixed;
            this.DropDownStyle = ComboBoxStyle.DropDownList;

            // 根据当前主题初始化颜色
            UpdateTheme(Config.IsDark);
        }

        /// <summary>
        /// 根据主题更新控件颜色
        /// </summary>
        /// <param name="isDark">是否为深色主题</param>
        public void UpdateTheme(bool isDark)
        {
            // OnPaint fills with BackColor, so the background follows this call, while the border
            // and arrow follow Config.IsDark directly.
            this.BackColor = isDark ? darkBackColor : lightBackColor;
            this.ForeColor = isDark ? darkForeColor : lightForeColor;
            this.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The path is one pixel smaller than the control so the right and bottom border edges
            // fall inside the drawable area.
            using (GraphicsPath path = CreateRoundedRectangle(new Rectangle(0, 0, this.Width - 1, this.Height - 1), cornerRadius))
            {
                Graphics g = e.Graphics;
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

                // Read from the global flag at paint time, not from the value last passed to
                // UpdateTheme.
                Color borderColor = Config.IsDark ? darkBorderColor : lightBorderColor;
                Color arrowColor = Config.IsDark ? darkArrowColor : lightArrowColor;

                // 填充背景
                using (SolidBrush bgBrush = new SolidBrush(this.BackColor))
                    g.FillPath(bgBrush, path);

                // 边框
                using (Pen pen = new Pen(borderColor))
                    g.DrawPath(pen, path);

                // 文本区域
                Rectangle textArea = new Rectangle(
                    cornerRadius, // 左侧文本自动向右偏移
                    2,
                    this.Width - 20 - cornerRadius, // 调整文本区域宽度，容纳右侧圆角
                    this.Height - 4);

                // 绘制文本
                TextFormatFlags flags = TextFormatFlags.VerticalCenter;

                // Text area example: a 120 × 24 box with radius 5 gives x 5, y 2, width 95, height
                // 20, leaving room on the right for the arrow. A selected item takes priority over
                // the watermark.
                if (this.SelectedItem != null)
                {
                    string displayText = GetCustomItemText(this.SelectedItem);
                    TextRenderer.DrawText(g, displayText, this.Font, textArea, this.ForeColor, flags);
                }
                else if (!string.IsNullOrEmpty(this.watermarkText))
                {
                    // 绘制水印文本
                    Color watermarkColor = Config.IsDark ? darkWatermarkColor : lightWatermarkColor;
                    TextRenderer.DrawText(g, this.watermarkText, this.Font, textArea, watermarkColor, flags);
                }

                // 绘制箭头
                int arrowSize = 8;
                // The arrow sits in an 8-pixel square; for width 120 and radius 5 its left edge is
                // 120 - 8 - 8 - 5 = 99, and the triangle runs from the square's top corners down
                // to its bottom middle.
                Rectangle arrowBounds = new Rectangle(
                    this.Width - arrowSize - 8 - cornerRadius,
                    (this.Height - arrowSize) / 2,
                    arrowSize,
                    arrowSize);

                // 箭头
                using (SolidBrush brush = new SolidBrush(arrowColor))
                {
                    Point[] arrow = new Point[]
                    {
                    new Point(arrowBounds.Left, arrowBounds.Top),
                    new Point(arrowBounds.Right, arrowBounds.Top),
                    new Point(arrowBounds.Left + (arrowBounds.Width / 2), arrowBounds.Bottom)
                    };
                    g.FillPolygon(brush, arrow);
                }
            }
        }


        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            // A negative index has no item behind it, so nothing is painted for it.
            if (e.Index < 0) return;

            // 确定颜色
            Color backgroundColor;
            Color textColor;

            // Selected rows get a fixed highlight background; the text color is the theme fore
            // color either way.
            if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
            {
                backgroundColor = Config.IsDark ? Color.FromArgb(45, 45, 45) : Color.FromArgb(230, 230, 230);
                textColor = Config.IsDark ? darkForeColor : lightForeColor;
            }
            else
            {
                backgroundColor = Config.IsDark ? darkBackColor : lightBackColor;
                textColor = Config.IsDark ? darkForeColor : lightForeColor;
            }

            // 绘制背景
            using (SolidBrush brush = new SolidBrush(backgroundColor))
            {
                e.Graphics.FillRectangle(brush, e.Bounds);
            }

            // 只绘制有效项的文本
            if (e.Index >= 0)
            {
                // 绘制文本
                string text = GetCustomItemText(this.Items[e.Index]);
                // Text is inset 5 pixels on each side of the row.
                Rectangle textBounds = new Rectangle(
                    e.Bounds.X + 5,
                    e.Bounds.Y,
                    e.Bounds.Width - 10,
                    e.Bounds.Height);

                TextRenderer.DrawText(e.Graphics, text, this.Font, textBounds, textColor,
                    TextFormatFlags.VerticalCenter);
            }


            // 绘制焦点矩形
            if ((e.State & DrawItemState.Focus) == DrawItemState.Focus)
            {
                // The outline is shrunk by one pixel so its right and bottom lines stay inside
                // e.Bounds.
                using (Pen pen = new Pen(Config.IsDark ? Color.FromArgb(70, 70, 70) : Color.FromArgb(180, 180, 180)))
                {
                    e.Graphics.DrawRectangle(pen, new Rectangle(e.Bounds.X, e.Bounds.Y,
                        e.Bounds.Width - 1, e.Bounds.Height - 1));
                }
            }
        }

        protected override void WndProc(ref Message m)
        {
            // 处理下拉列表的 WM_CTLCOLORLISTBOX 消息，设置下拉列表的背景色
            if (m.Msg == 0x0134)
            {
                IntPtr hdc = m.WParam;

                // WParam is the drop-down list's device context. The drop-down area is filled with
                // the theme back color before base.WndProc handles the message.
                using (Graphics g = Graphics.FromHdc(hdc))
                using (SolidBrush backBrush = new SolidBrush(Config.IsDark ? darkBackColor : lightBackColor))
                {
                    g.FillRectangle(backBrush, DropDownRectangle);
                }
            }

            // The base handler still runs after the fill, so the message keeps its normal
            // processing.
            base.WndProc(ref m);
        }

        /// <summary>
        /// Height is ItemHeight times the item count, with at least one row so an empty list still
        /// gets a filled strip. Example: 4 items of 16 pixels give 64.
        /// </summary>
        private Rectangle DropDownRectangle
        {
            get
            {
                // 计算下拉列表矩形
                return new Rectangle(0, 0, DropDownWidth, ItemHeight * Math.Max(Items.Count, 1));
            }
        }



        // 获取项的显示文本
        private string GetCustomItemText(object item)
        {
            // A null item shows as empty text.
            if (item == null)
                return string.Empty;

            // With no DisplayMember the item's ToString is used; otherwise the member is found by
            // name, ignoring case, through TypeDescriptor. A null property value gives an empty
            // string, and a name that matches nothing falls back to ToString.
            if (string.IsNullOrEmpty(this.DisplayMember))
                return item.ToString();

            var property = System.ComponentModel.TypeDescriptor.GetProperties(item).Find(this.DisplayMember, true);
            if (property != null)
                return property.GetValue(item)?.ToString() ?? string.Empty;

            return item.ToString();
        }

        // 获取选中项的值
        public object GetSelectedValue()
        {
            if (SelectedItem == null)
                return null;

            if (string.IsNullOrEmpty(this.ValueMember))
                return SelectedItem;

            // Unlike the text lookup, a ValueMember that matches no property yields null rather
            // than the item itself.
            var property = System.ComponentModel.TypeDescriptor.GetProperties(SelectedItem).Find(this.ValueMember, true);
            if (property != null)
                return property.GetValue(SelectedItem);

            return null;
        }

        /// <summary>
        /// Builds the outline from four quarter arcs of a square of side 2 × radius, moved to each
        /// corner clockwise from the top-left; CloseFigure joins them with straight edges. Radius 0
        /// gives a plain rectangle, and the caller disposes the returned path.
        /// </summary>
        private GraphicsPath CreateRoundedRectangle(Rectangle bounds, int radius)
        {
            int diameter = radius * 2;
            Size size = new Size(diameter, diameter);
            Rectangle arc = new Rectangle(bounds.Location, size);
            GraphicsPath path = new GraphicsPath();

            if (radius == 0)
            {
                path.AddRectangle(bounds);
                return path;
            }

            // 左上角
            path.AddArc(arc, 180, 90);

            // 右上角
            arc.X = bounds.Right - diameter;
            path.AddArc(arc, 270, 90);

            // 右下角
            arc.Y = bounds.Bottom - diameter;
            path.AddArc(arc, 0, 90);

            // 左下角
            arc.X = bounds.Left;
            path.AddArc(arc, 90, 90);

            path.CloseFigure();
            return path;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
