/*
 * Paints a title bar: the theme background, a filled triangle near each end and a vertical rule 30
 * px in from each side in BorderColor, the Text centered in the control font, and a two-pixel
 * gradient band along the bottom edge. Theme colors come from AntdUI's IsDark flag in the
 * constructor and afterwards only through UpdateTheme. BorderColor, Font and Text changes just
 * invalidate, so the next OnPaint redraws everything from current state.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using AntdUI;

namespace Controls
{
    public class CustomTitleControl : Control
    {
        // 边框颜色
        private Color _borderColor = Color.FromArgb(0, 122, 204);

        // 主题色配置
        private readonly Color darkBackColor = Color.FromArgb(40, 40, 40);
        private readonly Color lightBackColor = Color.White;
        private readonly Color darkForeColor = Color.White;
        private readonly Color lightForeColor = Color.Black;
        private System.ComponentModel.IContainer components = null;
        public CustomTitleControl()
        {
            // UserPaint with AllPaintingInWmPaint hands all drawing to OnPaint, and
            // OptimizedDoubleBuffer keeps the full repaint, which refills the background each
            // time, from flickering.
            SetStyle(ControlStyles.UserPaint |
                    ControlStyles.SupportsTransparentBackColor |
                    ControlStyles.AllPaintingInWmPaint |
                    ControlStyles.OptimizedDoubleBuffer, true);

            Size = new Size(200, 30);
            // 默认字体设置
            Font = new Font("微软雅黑", 10f, FontStyle.Bold);
            Text = "标题名称";

            // Nothing here subscribes to theme changes, so the colors stay as set here until a
            // caller invokes UpdateTheme with the new flag.
            UpdateTheme(AntdUI.Config.IsDark);
        }

        /// <summary>
        /// Chooses a dark gray background with white text or a white background with black text;
        /// BorderColor is the same in both themes.
        /// </summary>
        public void UpdateTheme(bool isDark)
        {
            BackColor = isDark ? darkBackColor : lightBackColor;
            ForeColor = isDark ? darkForeColor : lightForeColor;
            Invalidate();
        }

        [System.ComponentModel.Category("Appearance")]
        public Color BorderColor
        {
            get { return _borderColor; }
            // Invalidates on every assignment, even of the same color, because the triangles,
            // rules and bottom band all read _borderColor at paint time.
            set
            {
                _borderColor = value;
                Invalidate();
            }
        }

        // 重写字体改变方法，确保字体变化时重新绘制
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            Invalidate();
        }

        // 重写文本改变方法，确保文本变化时重新绘制
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // 如果控件尺寸太小，则不绘制
            if (Width < 60 || Height < 10) return;

            // Reached only at 60x10 or larger; the early return above also skips this call, so
            // Paint event handlers do not run for smaller sizes.
            base.OnPaint(e);

            var g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            // If any drawing step below throws, the catch repaints just the background and the
            // text, so the title stays readable.
            try
            {
                // 清除背景
                using (var bgBrush = new SolidBrush(BackColor))
                {
                    g.FillRectangle(bgBrush, ClientRectangle);
                }

                // 绘制左侧三角形
                Point[] leftTriangle = new Point[]
                {
                    new Point(10, Height / 2),
                    new Point(20, Height / 4),
                    new Point(20, Height * 3 / 4)
                };

                // 绘制右侧三角形
                Point[] rightTriangle = new Point[]
                {
                    new Point(Width - 10, Height / 2),
                    new Point(Width - 20, Height / 4),
                    new Point(Width - 20, Height * 3 / 4)
                };

                // Each triangle points outward: at Height 30 the left one has its tip at (10,15)
                // and its base from (20,7) to (20,22), integer division flooring 30/4 and 90/4;
                // the right one mirrors it from the right edge.
                using (var triangleBrush = new SolidBrush(_borderColor))
                {
                    g.FillPolygon(triangleBrush, leftTriangle);
                    g.FillPolygon(triangleBrush, rightTriangle);
                }

                // 绘制文本 - 使用当前设置的字体
                using (var textBrush = new SolidBrush(ForeColor))
                using (var format = new StringFormat())
                {
                    // Centering uses the whole client rectangle, so long text can run over the
                    // triangles and rules.
                    format.Alignment = StringAlignment.Center;
                    format.LineAlignment = StringAlignment.Center;

                    // 确保使用控件当前的字体设置
                    g.DrawString(Text, Font, textBrush, ClientRectangle, format);
                }

                // 绘制分隔线
                using (var linePen = new Pen(_borderColor, 1))
                {
                    g.DrawLine(linePen, 30, 0, 30, Height);
                    g.DrawLine(linePen, Width - 30, 0, Width - 30, Height);
                }

                // 绘制管道效果
                int baseY = Height - 1;
                // At 200x30, baseY is 29, middlePoint 100 and centerWidth Math.Min(150, 180) =
                // 150, so the band covers rows 28–29 and the highlight spans x 25 to 175.
                int middlePoint = Width / 2;
                int centerWidth = Math.Min(150, Width - 20);

                // 主线条 - 确保尺寸合理
                if (Width > 2)
                {
                    // The band is split at the midpoint so each half gets its own gradient, faint
                    // (alpha 40) at the outer edge rising to full BorderColor at the center.
                    Rectangle leftRect = new Rectangle(0, baseY - 1, middlePoint, 2);
                    Rectangle rightRect = new Rectangle(middlePoint, baseY - 1, Width - middlePoint, 2);

                    // 确保矩形的有效性
                    if (leftRect.Width > 0 && rightRect.Width > 0)
                    {
                        // 绘制基础线条 - 左侧
                        using (var lineBrush = new LinearGradientBrush(
                            leftRect,
                            Color.FromArgb(40, _borderColor),
                            _borderColor,
                            LinearGradientMode.Horizontal))
                        {
                            g.FillRectangle(lineBrush, leftRect);
                        }

                        // 绘制基础线条 - 右侧
                        using (var lineBrush = new LinearGradientBrush(
                            rightRect,
                            _borderColor,
                            Color.FromArgb(40, _borderColor),
                            LinearGradientMode.Horizontal))
                        {
                            g.FillRectangle(lineBrush, rightRect);
                        }

                        // 中心高亮部分
                        if (centerWidth > 0)
                        {
                            using (var gp = new GraphicsPath())
                            {
                                gp.AddRectangle(new Rectangle(
                                    middlePoint - centerWidth / 2,
                                    baseY - 1,
                                    centerWidth,
                                    2));

                                using (PathGradientBrush pgb = new PathGradientBrush(gp))
                                {
                                    // Fades from alpha 100 at the rectangle's center to fully
                                    // transparent at its outline, laying a glow over the middle of
                                    // the band already drawn.
                                    pgb.CenterColor = Color.FromArgb(100, _borderColor);
                                    pgb.SurroundColors = new Color[] { Color.FromArgb(0, _borderColor) };
                                    g.FillPath(pgb, gp);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // 绘制错误时，至少确保基本背景和文本可见
                using (var bgBrush = new SolidBrush(BackColor))
                {
                    // This fallback omits the StringFormat, so the text starts at the top-left
                    // instead of being centered.
                    g.FillRectangle(bgBrush, ClientRectangle);
                }

                using (var textBrush = new SolidBrush(ForeColor))
                {
                    g.DrawString(Text, Font, textBrush, ClientRectangle);
                }
            }
        }
        /// <summary>
        /// Disposes the component container only on explicit disposal and only if one exists, then
        /// lets the base release the window handle.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
