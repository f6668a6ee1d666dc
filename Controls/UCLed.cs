/*
 * Draws a status indicator: a rounded rectangle filled with OnColor or OffColor depending on IsOn,
 * with StatusText centered on it in TextColor. Blinking is driven by a WinForms timer created only
 * once the window handle exists; each tick flips the shared _blinkState flag and queues a repaint,
 * and OnPaint picks between BlinkColor and the on/off color from that flag. Appearance setters
 * store the value and invalidate only when it differs, and Dispose stops and releases the timer.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Controls
{
    [ToolboxItem(true)]
    [Description("一个用于显示通信状态的LED指示器控件")]
    public class UCLed : UserControl
    {
        // 定时器用于控制闪烁效果
        private System.Windows.Forms.Timer _blinkTimer;

        // 私有字段
        private Color _onColor = Color.Green;
        private Color _offColor = Color.Red;
        private Color _blinkColor = Color.Yellow;
        private Color _textColor = Color.White;
        private string _statusText = "NG";
        private bool _isOn = false;
        private bool _isBlinking = false;
        private bool _blinkState = false;
        private int _blinkInterval = 500;
        private int _cornerRadius = 10;
        private System.ComponentModel.IContainer components = null;
        public UCLed()
        {
            InitializeComponent();

            this.SetStyle(ControlStyles.UserPaint |
                     ControlStyles.SupportsTransparentBackColor |
                     ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.OptimizedDoubleBuffer, true);
            // Transparent BackColor works because SupportsTransparentBackColor was enabled first;
            // the corners outside the rounded shape then show what lies behind the control.
            this.BackColor = Color.Transparent;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // The timer is built here rather than in the constructor, so IsBlinking or
            // BlinkInterval set before the handle exists are only stored in fields and picked up
            // by InitializeTimer.
            InitializeTimer();
        }

        private void InitializeTimer()
        {
            // The null check keeps a recreated handle from adding a second timer and a second Tick
            // subscription; an existing timer keeps running.
            if (_blinkTimer == null)
            {
                _blinkTimer = new System.Windows.Forms.Timer();
                _blinkTimer.Tick += BlinkTimer_Tick;
                _blinkTimer.Interval = _blinkInterval;
                // Starts blinking that was requested before the handle existed, since the
                // IsBlinking setter's null-conditional Start did nothing then.
                if (_isBlinking)
                {
                    _blinkTimer.Start();
                }
            }
        }

        // 属性
        [Category("外观")]
        [DefaultValue(typeof(Color), "Green")]
        public Color OnColor
        {
            get => _onColor;
            set
            {
                if (_onColor != value)
                {
                    _onColor = value;
                    Invalidate();
                }
            }
        }

        [Category("外观")]
        [DefaultValue(typeof(Color), "Red")]
        public Color OffColor
        {
            get => _offColor;
            set
            {
                if (_offColor != value)
                {
                    _offColor = value;
                    Invalidate();
                }
            }
        }

        [Category("外观")]
        [DefaultValue(typeof(Color), "Yellow")]
        public Color BlinkColor
        {
            get => _blinkColor;
            set
            {
                if (_blinkColor != value)
                {
                    _blinkColor = value;
                    Invalidate();
                }
            }
        }

        [Category("外观")]
        [DefaultValue(typeof(Color), "White")]
        public Color TextColor
        {
            get => _textColor;
            set
            {
                if (_textColor != value)
                {
                    _textColor = value;
                    Invalidate();
                }
            }
        }

        [Category("外观")]
        [DefaultValue(10)]
        public int CornerRadius
        {
            get => _cornerRadius;
            set
            {
                if (_cornerRadius != value)
                {
                    _cornerRadius = value;
                    Invalidate();
                }
            }
        }

        [Category("外观")]
        [DefaultValue("NG")]
        public string StatusText
        {
            get => _statusText;
            set
            {
                if (_statusText != value)
                {
                    _statusText = value;
                    Invalidate();
                }
            }
        }

        [Category("行为")]
        [DefaultValue(false)]
        public bool IsOn
        {
            get => _isOn;
            set
            {
                if (_isOn != value)
                {
                    _isOn = value;
                    // While blinking, no repaint is forced here; the timer keeps repainting, and
                    // the new on/off color appears whenever _blinkState is false.
                    if (!_isBlinking)
                    {
                        Invalidate();
                    }
                }
            }
        }

        [Category("行为")]
        [DefaultValue(false)]
        public bool IsBlinking
        {
            get => _isBlinking;
            set
            {
                if (_isBlinking != value)
                {
                    _isBlinking = value;
                    if (_isBlinking)
                        _blinkTimer?.Start();
                    else
                    {
                        _blinkTimer?.Stop();
                        // Clearing the phase means a later restart begins on the on/off color, so
                        // its first tick switches to BlinkColor.
                        _blinkState = false;
                    }
                    Invalidate();
                }
            }
        }

        [Category("行为")]
        [DefaultValue(500)]
        public int BlinkInterval
        {
            get => _blinkInterval;
            set
            {
                if (_blinkInterval != value)
                {
                    _blinkInterval = value;
                    // A live timer takes the new interval at once outside the designer; before the
                    // handle exists the value waits in _blinkInterval for InitializeTimer. No
                    // repaint is needed because only timing changes.
                    if (_blinkTimer != null && !DesignMode)
                    {
                        _blinkTimer.Interval = _blinkInterval;
                    }
                }
            }
        }

        // 闪烁定时器事件
        private void BlinkTimer_Tick(object sender, EventArgs e)
        {
            _blinkState = !_blinkState;
            // The Invalidate is posted through BeginInvoke, so the repaint request is queued on
            // the UI message loop after this handler returns.
            BeginInvoke(new Action(() => Invalidate()));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            Color currentColor;
            if (_isBlinking)
            {
                // With BlinkInterval 500 and IsOn false, the fill alternates Yellow and Red every
                // 500 ms, a full cycle taking one second.
                currentColor = _blinkState ? _blinkColor : (_isOn ? _onColor : _offColor);
            }
            else
            {
                currentColor = _isOn ? _onColor : _offColor;
            }

            // The caller owns the path CreateRoundedRectangle returns, so it is disposed here
            // after filling.
            using (GraphicsPath path = CreateRoundedRectangle(ClientRectangle, _cornerRadius))
            {
                using (SolidBrush brush = new SolidBrush(currentColor))
                {
                    g.FillPath(brush, path);
                }
            }

            using (Brush textBrush = new SolidBrush(_textColor))
            using (StringFormat sf = new StringFormat())
            {
                sf.Alignment = StringAlignment.Center;
                sf.LineAlignment = StringAlignment.Center;
                // Text is drawn with the control Font over the whole client rectangle, not limited
                // to the rounded shape.
                g.DrawString(_statusText, this.Font, textBrush, ClientRectangle, sf);
            }
        }

        /// <summary>
        /// Adds four corner arcs of diameter 2*radius clockwise from the top-left; AddArc joins
        /// consecutive arcs with straight edges and CloseFigure adds the last left edge. For bounds
        /// 60x30 at the origin and radius 10, the 20x20 arc boxes sit at (0,0), (40,0), (40,10) and
        /// (0,10).
        /// </summary>
        private GraphicsPath CreateRoundedRectangle(Rectangle bounds, int radius)
        {
            int diameter = radius * 2;
            Size size = new Size(diameter, diameter);
            Rectangle arc = new Rectangle(bounds.Location, size);
            GraphicsPath path = new GraphicsPath();

            // Radius 0 would give zero-size arcs, so a plain rectangle is returned instead.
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
            // The timer is stopped and released only on explicit disposal; nulling it turns the
            // setters' null-conditional Start and Stop calls into no-ops.
            if (disposing)
            {
                if (_blinkTimer != null)
                {
                    _blinkTimer.Stop();
                    _blinkTimer.Dispose();
                    _blinkTimer = null;
                }
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary>
        /// AutoScaleMode.Font makes the control scale with the dimensions of its font.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
        #endregion
    }
}
