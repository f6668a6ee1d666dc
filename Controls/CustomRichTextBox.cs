/*
 * A borderless RichTextBox that recolours its text for a dark or light theme and draws a one-pixel
 * border itself. Once the handle exists, the HandleCreated handler starts InitializeThemeAsync,
 * which applies AntdUI.Config.IsDark through UpdateThemeAsync. UpdateThemeInternal then sets the
 * control colours and recolours the characters by selecting ranges through UpdateTextColors. The
 * isDarkTheme and isUpdatingTheme fields are shared by all these paths: a theme call returns early
 * when the requested theme already matches or an update is running, and OnTextChanged skips
 * recolouring while an update runs. The colour property setters go through SafeRefreshTheme, which
 * flips isDarkTheme before calling UpdateThemeAsync so that the same theme is applied again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading.Tasks;

namespace Controls
{
    public class CustomRichTextBox : RichTextBox
    {
        // 记录当前是否为暗色主题
        private bool isDarkTheme = false;
        /// <summary>
        /// Number of characters recoloured per selection when UpdateThemeInternal walks the whole
        /// text.
        /// </summary>
        private const int BatchSize = 5000;

        // 主题相关的属性
        private Color darkBackColor = Color.Black;
        private Color lightBackColor = Color.White;
        private Color darkForeColor = Color.White;
        private Color lightForeColor = Color.Black;
        private Color darkBorderColor = Color.FromArgb(64, 64, 64);
        private Color lightBorderColor = Color.FromArgb(217, 217, 217);
        /// <summary>
        /// Set for the whole of UpdateThemeAsync. It blocks nested theme updates and stops
        /// OnTextChanged from recolouring while UpdateThemeInternal is selecting ranges.
        /// </summary>
        private bool isUpdatingTheme = false;
        /// <summary>
        /// Guards the HandleCreated handler so the initial theme is applied once per control
        /// instance, even if the handle is created again later.
        /// </summary>
        private bool isInitialized = false;
        // 上次文本变化后的长度，用于计算新输入文本的长度
        private int lastTextLength = 0;

        private IContainer components = null;

        public CustomRichTextBox()
        {
            this.BorderStyle = BorderStyle.None;
            // Double buffering reduces flicker, and with BorderStyle set to None the border drawn
            // in OnPaint is the only one shown.
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

            // 将初始化延迟到控件句柄创建后
            this.HandleCreated += CustomRichTextBox_HandleCreated;
        }

        // 句柄创建事件处理
        private void CustomRichTextBox_HandleCreated(object sender, EventArgs e)
        {
            if (!isInitialized)
            {
                isInitialized = true;
                InitializeThemeAsync();
            }
        }

        // 异步初始化方法
        private async void InitializeThemeAsync()
        {
            try
            {
                // The flag is set to the other theme first, so UpdateThemeAsync does not hit its
                // "same theme" early return and the configured colours are applied.
                isDarkTheme = !AntdUI.Config.IsDark;
                await UpdateThemeAsync(AntdUI.Config.IsDark);
            }
            catch (Exception ex)
            {
                // Exceptions only go to debug output, because an async void method has no caller
                // that could observe them.
                System.Diagnostics.Debug.WriteLine($"Theme initialization failed: {ex.Message}");
            }
        }

        // 异步主题更新
        public async Task UpdateThemeAsync(bool isDark)
        {
            // Returns without doing anything when there is no handle, when another update is
            // running, or when isDark matches the current flag. A caller that wants the colours
            // applied again must first flip isDarkTheme, as InitializeThemeAsync and
            // RefreshThemeAsync do.
            if (!this.IsHandleCreated || isUpdatingTheme || isDarkTheme == isDark)
                return;

            isUpdatingTheme = true;

            try
            {
                // Stored before recolouring because UpdateThemeInternal reads isDarkTheme to pick
                // every colour.
                isDarkTheme = isDark;
                if (this.InvokeRequired)
                {
                    // Off the UI thread, Invoke runs on a thread-pool task, so the awaiting caller
                    // does not block while the UI thread recolours.
                    await Task.Run(() => 
                    {
                        this.Invoke(new MethodInvoker(() => UpdateThemeInternal()));
                    });
                }
                else
                {
                    UpdateThemeInternal();
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"Theme update failed: {ex.Message}");
            }
            finally
            {
                // Cleared in finally so that a failed update does not leave the control refusing
                // every later theme change.
                isUpdatingTheme = false;
            }
        }

        // 实际的主题更新逻辑
        private void UpdateThemeInternal()
        {
            if (!this.IsHandleCreated)
                return;

            // 更新控件颜色
            BackColor = isDarkTheme ? darkBackColor : lightBackColor;
            ForeColor = isDarkTheme ? darkForeColor : lightForeColor;

            // 暂停布局
            this.SuspendLayout();
            // Select moves the caret, so the user's selection is put back afterwards.
            int selectionStart = SelectionStart, selectionLength = SelectionLength;
            try
            {
                // 计算可见区域
                int firstVisibleChar = GetCharIndexFromPosition(new Point(0, 0));
                // The character indexes at the top-left and bottom-right corners of the client
                // area bound the visible text. That range is coloured first, before the batched
                // pass over the rest.
                int lastVisibleChar = GetCharIndexFromPosition(new Point(ClientSize.Width, ClientSize.Height));

                // 先更新可见区域
                UpdateTextColors(firstVisibleChar, lastVisibleChar - firstVisibleChar);

                // 分批更新剩余文本
                for (int start = 0; start < TextLength; start += BatchSize)
                {
                    // 跳过已更新的可见区域
                    int length = Math.Min(BatchSize, TextLength - start);
                    if (start >= firstVisibleChar && start + length <= lastVisibleChar)
                        continue;

                    // Only a batch lying wholly inside the visible range is skipped. With BatchSize
                    // 5000 and a visible range of 0 to 900, the batch at 0 is still recoloured in
                    // full. DoEvents runs on batches starting at multiples of 50000.
                    UpdateTextColors(start, length);

                    // 允许界面响应
                    if (start % (BatchSize * 10) == 0)
                        Application.DoEvents();
                }
            }
            finally
            {
                // Restoring the selection in finally keeps the user's caret even when recolouring
                // throws; ResumeLayout then balances the SuspendLayout above.
                Select(selectionStart, selectionLength);
                this.ResumeLayout();
            }

            // Repaints the whole control, including the border, whose colour depends on
            // isDarkTheme.
            this.Invalidate();
        }

        // 文本颜色更新方法
        private void UpdateTextColors(int start, int length)
        {
            // Empty, negative or overlong ranges are ignored. For example, start 4990 with length
            // 20 and a TextLength of 5000 does nothing.
            if (start >= 0 && length > 0 && start + length <= TextLength)
            {
                // Colours are applied through the selection, so the caret and selection move; both
                // callers restore them afterwards.
                Select(start, length);
                SelectionColor = ForeColor;
                SelectionBackColor = BackColor;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // 绘制边框
            using (Pen borderPen = new Pen(isDarkTheme ? darkBorderColor : lightBorderColor))
            {
                // Width - 1 and Height - 1 keep the right and bottom edges inside the control,
                // because DrawRectangle covers one pixel beyond the given size.
                e.Graphics.DrawRectangle(borderPen, 0, 0, Width - 1, Height - 1);
            }
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);

            // The native control paints itself and never calls OnPaint, so OnPaint runs after each
            // WM_PAINT to draw the border over it.
            if (m.Msg == 0x000F)
            {
                // The PaintEventArgs clip is the whole client rectangle, so the border is drawn
                // over the full control after each paint message.
                using (Graphics g = CreateGraphics())
                    OnPaint(new PaintEventArgs(g, ClientRectangle));
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);

            // The new text ends at the caret, or at the end of the text when setting Text left the
            // caret at 0, and is as long as the text has grown, at least 1 character. Typing "x"
            // at index 3 recolours index 3 with length 1.
            if (!isUpdatingTheme && this.TextLength > 0 && this.IsHandleCreated)
            {
                // 获取新文本的结束位置
                int caret = this.SelectionStart > 0 ? this.SelectionStart : this.TextLength;

                // 确保索引有效
                int length = Math.Max(this.TextLength - lastTextLength, 1);
                // For a paste of 10 characters that leaves the caret at 25, the range starts at
                // 15. A start below 0 is clamped to 0.
                int lastCharIndex = caret - length;
                if (lastCharIndex < 0)
                    lastCharIndex = 0;

                // After clamping the start, the length is cut so the span ends at TextLength at
                // most.
                if (lastCharIndex + length > this.TextLength)
                    length = this.TextLength - lastCharIndex;

                // 更新新添加文本的颜色
                UpdateTextColors(lastCharIndex, length);

                // 插入点回到新文本之后
                this.SelectionLength = 0;
                // The caret is moved back after the new text, because UpdateTextColors left it
                // selected.
                this.SelectionStart = caret;
            }
            // Recorded on every change, including during theme updates and when the text becomes
            // empty, so the next growth is measured from here. A deletion gives a negative
            // difference, which Math.Max turns into 1.
            lastTextLength = this.TextLength;
        }

        #region 主题属性

        /// <summary>
        /// A change while the dark theme is showing recolours at once through SafeRefreshTheme;
        /// otherwise the value waits for the next switch to dark.
        /// </summary>
        [Browsable(true)]
        [Category("Appearance")]
        [DefaultValue(typeof(Color), "Black")]
        public Color DarkBackColor
        {
            get => darkBackColor;
            set
            {
                if (darkBackColor != value)
                {
                    darkBackColor = value;
                    if (isDarkTheme && this.IsHandleCreated)
                        SafeRefreshTheme();
                }
            }
        }

        [Browsable(true)]
        [Category("Appearance")]
        [DefaultValue(typeof(Color), "White")]
        public Color LightBackColor
        {
            get => lightBackColor;
            set
            {
                if (lightBackColor != value)
                {
                    lightBackColor = value;
                    if (!isDarkTheme && this.IsHandleCreated)
                        SafeRefreshTheme();
                }
            }
        }

        [Browsable(true)]
        [Category("Appearance")]
        [DefaultValue(typeof(Color), "White")]
        public Color DarkForeColor
        {
            get => darkForeColor;
            set
            {
                if (darkForeColor != value)
                {
                    darkForeColor = value;
                    if (isDarkTheme && this.IsHandleCreated)
                        SafeRefreshTheme();
                }
            }
        }

        [Browsable(true)]
        [Category("Appearance")]
        [DefaultValue(typeof(Color), "Black")]
        public Color LightForeColor
        {
            get => lightForeColor;
            set
            {
                if (lightForeColor != value)
                {
                    lightForeColor = value;
                    if (!isDarkTheme && this.IsHandleCreated)
                        SafeRefreshTheme();
                }
            }
        }

        /// <summary>
        /// Border colours need only a repaint, because OnPaint reads them directly on every paint.
        /// </summary>
        [Browsable(true)]
        [Category("Appearance")]
        [DefaultValue(typeof(Color), "64, 64, 64")]
        public Color DarkBorderColor
        {
            get => darkBorderColor;
            set
            {
                if (darkBorderColor != value)
                {
                    darkBorderColor = value;
                    if (isDarkTheme && this.IsHandleCreated)
                        Invalidate();
                }
            }
        }

        [Browsable(true)]
        [Category("Appearance")]
        [DefaultValue(typeof(Color), "217, 217, 217")]
        public Color LightBorderColor
        {
            get => lightBorderColor;
            set
            {
                if (lightBorderColor != value)
                {
                    lightBorderColor = value;
                    if (!isDarkTheme && this.IsHandleCreated)
                        Invalidate();
                }
            }
        }

        #endregion

        // 安全的主题刷新方法
        private async void SafeRefreshTheme()
        {
            // Lets the property setters, which cannot await, run RefreshThemeAsync; failures go
            // only to debug output.
            try
            {
                await RefreshThemeAsync();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"Theme refresh failed: {ex.Message}");
            }
        }

        // 公共的主题刷新方法
        public async Task RefreshThemeAsync()
        {
            if (!this.IsHandleCreated || isUpdatingTheme)
                return;
            // Flipping the flag before the call gets past the same-theme check in
            // UpdateThemeAsync, so the current theme is applied again with the new colours.
            bool currentTheme = isDarkTheme;
            isDarkTheme = !currentTheme;
            await UpdateThemeAsync(currentTheme);
        }

        /// <summary>
        /// Unhooking HandleCreated and disposing components both happen only when components is not
        /// null; the base RichTextBox is disposed in every case.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                this.HandleCreated -= CustomRichTextBox_HandleCreated;
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
