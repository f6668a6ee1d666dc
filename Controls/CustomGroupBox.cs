/*
 * Group box painted in user code, with a theme-colored rounded frame whose top edge runs through
 * the middle of the caption. OnPaint fills the background and draws a square outer border in
 * BorderColor. It then draws the rounded frame from GetRoundedRectanglePath, blanks a strip behind
 * the caption and draws the text over it. The frame color comes from Config.IsDark at paint time,
 * while the caption color is set by UpdateTheme.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using AntdUI;
using System.ComponentModel;

namespace Controls
{
    public class CustomGroupBox : GroupBox
    {
        // 深色主题颜色
        private Color darkBorderColor = Color.FromArgb(64, 64, 64);
        private Color darkForeColor = Color.White;

        // 浅色主题颜色
        private Color lightBorderColor = Color.FromArgb(217, 217, 217);
        private Color lightForeColor = Color.Black;

        // 属性
        [Category("Appearance")]
        [DefaultValue(1f)]
        public float BorderWidth
        {
            get => _borderWidth;
            set { _borderWidth = value; Invalidate(); }
        }

        [Category("Appearance")]
        [DefaultValue(5f)]
        public float CornerRadius
        {
            get => _cornerRadius;
            set { _cornerRadius = value; Invalidate(); }
        }

        /// <summary>
        /// Colors the square outer border only; the rounded frame uses the theme border color.
        /// Unlike the other properties, setting it does not repaint.
        /// </summary>
        public Color BorderColor { get; set; } = Color.Gray;
        private float _borderWidth = 1f;
        private float _cornerRadius = 5f;
        /// <summary>
        /// The caption strip starts this many pixels from the left and is widened by this amount on
        /// each side of the text.
        /// </summary>
        private const int TextPadding = 4; // 设置文本两侧的内边距
        private IContainer components = null;

        public CustomGroupBox()
        {
            // 启用双缓冲
            this.SetStyle(ControlStyles.UserPaint |
                 ControlStyles.AllPaintingInWmPaint |
                 ControlStyles.OptimizedDoubleBuffer, true);

            // 根据当前主题初始化颜色
            UpdateTheme(Config.IsDark);
        }

        /// <summary>
        /// 根据主题更新控件颜色
        /// </summary>
        /// <param name="isDark">是否为深色主题</param>
        public void UpdateTheme(bool isDark)
        {
            // Only the caption color is set here; the frame color is read from Config.IsDark on
            // every paint.
            this.ForeColor = isDark ? darkForeColor : lightForeColor;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            // 设置边框颜色
            Color borderColor = Config.IsDark ? darkBorderColor : lightBorderColor;

            // 测量文本尺寸
            SizeF textSize = g.MeasureString(Text, Font);
            // Example: text measuring 40.3 × 15.2 gives a strip 41 + 8 = 49 wide and 16 high,
            // starting at x 4.
            int textWidth = (int)Math.Ceiling(textSize.Width) + TextPadding * 2;
            int textHeight = (int)Math.Ceiling(textSize.Height);

            // 计算文本区域（考虑左右内边距）
            Rectangle textRect = new Rectangle(TextPadding, 0, textWidth, textHeight);

            // 调整边框矩形，确保不被文本区域遮挡
            // 边框顶部位于文本的垂直中间
            Rectangle borderRect = new Rectangle(
                (int)(_borderWidth / 2),
                textHeight / 2, // 边框顶部从文本中间开始
                Width - 1 - (int)_borderWidth,
                Height - textHeight / 2 - 1 - (int)_borderWidth); // 调整高度确保底部对齐

            // 填充背景
            using (SolidBrush backBrush = new SolidBrush(BackColor))
            {
                g.FillRectangle(backBrush, ClientRectangle);
            }

            // 绘制全局边框（保持控件的默认边框）
            using (Pen outerBorderPen = new Pen(BorderColor, BorderWidth))
            {
                // The outer square starts at (0, 0) and is shortened by the pen width; with width
                // 1 on a 200 × 100 box it spans 199 × 99.
                e.Graphics.DrawRectangle(outerBorderPen, 0, 0, Width - BorderWidth, Height - BorderWidth);
            }

            // 绘制边框（以文本中间为基准线）
            using (GraphicsPath borderPath = GetRoundedRectanglePath(borderRect, _cornerRadius))
            {
                using (Pen borderPen = new Pen(borderColor, _borderWidth))
                {
                    // Frame example: width 200, height 100, border 1 and text height 16 give a
                    // frame at (0, 8) sized 198 × 90, so its top edge meets the caption's middle.
                    g.DrawPath(borderPen, borderPath);
                }
            }

            // 填充文本区域背景
            using (SolidBrush textBrush = new SolidBrush(BackColor))
            {
                // Painting BackColor over the caption strip erases the frame's top line behind the
                // text, leaving the gap the caption sits in.
                g.FillRectangle(textBrush, textRect);
            }

            // 绘制文本
            using (SolidBrush textColorBrush = new SolidBrush(ForeColor))
            using (StringFormat format = new StringFormat
            {
                Alignment = StringAlignment.Center,
                LineAlignment = StringAlignment.Center
            })
            {
                // 为文本添加左右内边距
                Rectangle paddedTextRect = new Rectangle(
                    TextPadding,
                    0, textWidth, textHeight
                );

                // The text is centred in the padded strip, so the padding added to its width falls
                // evenly on both sides.
                g.DrawString(Text, Font, textColorBrush,
                    paddedTextRect,
                    format);
            }
        }
        /// <summary>
        /// Builds the frame from four quarter arcs in floating point, clockwise from the top-left;
        /// a radius of zero or less gives a plain rectangle. The caller disposes the returned path.
        /// </summary>
        private GraphicsPath GetRoundedRectanglePath(Rectangle rect, float radius)
        {
            GraphicsPath path = new GraphicsPath();
            if (radius <= 0)
            {
                path.AddRectangle(rect);
                return path;
            }
            float diameter = radius * 2;
            RectangleF arc = new RectangleF(rect.Location, new SizeF(diameter, diameter));

        // 左上角
        path.AddArc(arc, 180, 90);

        // 右上角
        arc.X = rect.Right - diameter;
        path.AddArc(arc, 270, 90);

        // 右下角
        arc.Y = rect.Bottom - diameter;
        path.AddArc(arc, 0, 90);

        // 左下角
        arc.X = rect.Left;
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
