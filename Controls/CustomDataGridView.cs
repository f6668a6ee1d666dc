/*
 * Themed, double-buffered DataGridView with a fixed layout: InitializeComponent sets single
 * full-row selection, turns off user adding, deleting and row resizing, and fixes a 30-pixel
 * column header and 28-pixel rows. UpdateTheme writes dark or light colors into the grid, header
 * and cell styles and into every combo-box and button column. It runs in the constructor and again
 * after each data binding, so columns created by binding are styled too. OnCellPainting draws
 * header text, 1-based row numbers and flat button cells itself and leaves other cells to the base
 * grid, and OnPaint then adds a line under the column headers.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using AntdUI;

namespace Controls
{
    public class CustomDataGridView : DataGridView
    {
        // 暗色主题颜色
        private Color darkBackgroundColor = Color.FromArgb(18, 18, 18);
        private Color darkForeColor = Color.White;
        private Color darkHeaderBackColor = Color.FromArgb(30, 30, 30);
        /// <summary>
        /// Highlight for selected cells and row headers; selected column headers use the
        /// SelectedColumn color instead.
        /// </summary>
        private Color darkSelectedCellColor = Color.FromArgb(64, 64, 64);
        private Color darkSelectedColumnColor = Color.FromArgb(45, 45, 45);
        private Color darkButtonColor = Color.FromArgb(64, 64, 64);
        private Color darkComboBoxColor = Color.FromArgb(45, 45, 45);

        // 亮色主题颜色
        private Color lightBackgroundColor = Color.White;
        private Color lightForeColor = Color.Black;
        private Color lightHeaderBackColor = Color.FromArgb(240, 240, 240);
        private Color lightSelectedCellColor = Color.FromArgb(200, 200, 200);
        private Color lightSelectedColumnColor = Color.FromArgb(220, 220, 220);
        private Color lightButtonColor = Color.FromArgb(240, 240, 240);
        private Color lightComboBoxColor = Color.FromArgb(250, 250, 250);

        public CustomDataGridView()
            : base()
        {
            // Only layout is set here; all colors are left to UpdateTheme at the end of the
            // constructor.
            InitializeComponent();

            // 启用双缓冲，减少闪烁
            this.SetStyle(ControlStyles.AllPaintingInWmPaint |
                         ControlStyles.DoubleBuffer |
                         ControlStyles.ResizeRedraw |
                         ControlStyles.Selectable |
                         ControlStyles.SupportsTransparentBackColor |
                         ControlStyles.UserPaint,
                         true);

            // 设置双缓冲以减少闪烁
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

            // 根据当前主题初始化颜色
            UpdateTheme(Config.IsDark);

        }

        /// <summary>
        /// The bold header font is built from the grid's Font as it stands at construction, so a
        /// later Font change does not reach the column headers.
        /// </summary>
        private void InitializeComponent()
        {
            // 基础设置
            this.RowHeadersVisible = true;
            this.AllowUserToAddRows = false;
            this.AllowUserToDeleteRows = false;
            this.AllowUserToResizeRows = false;
            this.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.MultiSelect = false;
            this.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
            this.BorderStyle = BorderStyle.None;
            this.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;

            // 使用自定义绘制
            this.EnableHeadersVisualStyles = false;

            // 列标题样式设置
            this.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.ColumnHeadersDefaultCellStyle.Font = new Font(this.Font.FontFamily, this.Font.Size, FontStyle.Bold);

            // 固定表头高度
            this.ColumnHeadersHeight = 30;

            // 行表头样式设置
            this.RowHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.RowHeadersWidth = 50;

            // 设置行的默认样式
            this.RowTemplate.Height = 28;
        }

        /// <summary>
        /// Row-number text and the header separator read Config.IsDark directly rather than this
        /// flag, so pass the same value here to keep them matching the rest of the grid.
        /// </summary>
        public void UpdateTheme(bool isDark)
        {
            // 基本颜色设置
            this.BackgroundColor = isDark ? darkBackgroundColor : lightBackgroundColor;
            this.ForeColor = isDark ? darkForeColor : lightForeColor;

            // 列标题样式
            this.GridColor = isDark ? Color.DimGray : Color.LightGray;
            this.ColumnHeadersDefaultCellStyle.BackColor = isDark ? darkHeaderBackColor : lightHeaderBackColor;
            this.ColumnHeadersDefaultCellStyle.ForeColor = isDark ? darkForeColor : lightForeColor;
            this.ColumnHeadersDefaultCellStyle.SelectionBackColor = isDark ? darkSelectedColumnColor : lightSelectedColumnColor;
            this.ColumnHeadersDefaultCellStyle.SelectionForeColor = isDark ? darkForeColor : lightForeColor;

            // 行表头样式
            this.RowHeadersDefaultCellStyle.BackColor = isDark ? darkHeaderBackColor : lightHeaderBackColor;
            this.RowHeadersDefaultCellStyle.ForeColor = isDark ? darkForeColor : lightForeColor;
            this.RowHeadersDefaultCellStyle.SelectionBackColor = isDark ? darkSelectedCellColor : lightSelectedCellColor;
            this.RowHeadersDefaultCellStyle.SelectionForeColor = isDark ? darkForeColor : lightForeColor;

            // 单元格样式
            this.DefaultCellStyle.BackColor = isDark ? darkBackgroundColor : lightBackgroundColor;
            this.DefaultCellStyle.ForeColor = isDark ? darkForeColor : lightForeColor;
            this.DefaultCellStyle.SelectionBackColor = isDark ? darkSelectedCellColor : lightSelectedCellColor;
            this.DefaultCellStyle.SelectionForeColor = isDark ? darkForeColor : lightForeColor;

            // 更新自定义列样式
            foreach (DataGridViewColumn column in this.Columns)
            {
                // 处理DataGridViewComboBoxColumn
                if (column is DataGridViewComboBoxColumn comboColumn)
                {
                    // Combo-box columns keep their existing DefaultCellStyle object; only its
                    // colors change, and the column is made flat.
                    comboColumn.DefaultCellStyle.BackColor = isDark ? darkComboBoxColor : lightComboBoxColor;
                    comboColumn.DefaultCellStyle.ForeColor = isDark ? darkForeColor : lightForeColor;
                    comboColumn.DefaultCellStyle.SelectionBackColor = isDark ? darkSelectedCellColor : lightSelectedCellColor;
                    comboColumn.DefaultCellStyle.SelectionForeColor = isDark ? darkForeColor : lightForeColor;
                    comboColumn.FlatStyle = FlatStyle.Flat;
                }
                // 处理DataGridViewButtonColumn
                else if (column is DataGridViewButtonColumn buttonColumn)
                {
                    // Button columns get a fresh style object on each call, which replaces any
                    // font or other setting made earlier on that column's DefaultCellStyle; the
                    // text is centred.
                    DataGridViewCellStyle cellStyle = new DataGridViewCellStyle();
                    cellStyle.BackColor = isDark ? darkButtonColor : lightButtonColor;
                    cellStyle.ForeColor = isDark ? darkForeColor : lightForeColor;
                    cellStyle.SelectionBackColor = isDark ? darkSelectedCellColor : lightSelectedCellColor;
                    cellStyle.SelectionForeColor = isDark ? darkForeColor : lightForeColor;
                    cellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

                    buttonColumn.DefaultCellStyle = cellStyle;
                    buttonColumn.FlatStyle = FlatStyle.Flat;
                }
            }

            // 重绘控件
            this.Invalidate();
        }

        /// <summary>
        /// Cells are told apart by index: row -1 with a column is a column header, a row with
        /// column -1 is a row header, and both non-negative is a data cell. The top-left corner
        /// (-1, -1) goes to the base method. Setting e.Handled keeps the grid from drawing its own
        /// content for that cell.
        /// </summary>
        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            // 列表头的绘制
            if (e.RowIndex == -1 && e.ColumnIndex >= 0)
            {
                // 绘制列表头背景和边框
                e.PaintBackground(e.CellBounds, true);

                // 绘制表头文本
                Rectangle textRect = new Rectangle(e.CellBounds.X + 2, e.CellBounds.Y + 2,
                    e.CellBounds.Width - 4, e.CellBounds.Height - 4);

                // Header text uses the cell style's fore color and the header default font,
                // centred in the cell inset by 2 pixels on each side.
                using (SolidBrush textBrush = new SolidBrush(e.CellStyle.ForeColor))
                using (StringFormat format = new StringFormat
                {
                    Alignment = StringAlignment.Center,
                    LineAlignment = StringAlignment.Center
                })
                {
                    e.Graphics.DrawString(e.Value?.ToString(),
                        this.ColumnHeadersDefaultCellStyle.Font,
                        textBrush,
                        textRect,
                        format);
                }

                e.Handled = true;
            }
            // 行表头的绘制
            else if (e.RowIndex >= 0 && e.ColumnIndex == -1)
            {
                // 绘制行表头背景
                e.PaintBackground(e.CellBounds, true);

                // 绘制行表头文本（行号）
                Rectangle textRect = new Rectangle(e.CellBounds.X + 2, e.CellBounds.Y + 2,
                    e.CellBounds.Width - 4, e.CellBounds.Height - 4);

                // Row headers show a 1-based position, for example index 0 shows 1, whatever data
                // the row holds.
                string rowNumber = (e.RowIndex + 1).ToString();
                bool isRowSelected = this.Rows[e.RowIndex].Selected;

                // 设置文本颜色
                Color textColor;
                // Selected rows use the row-header selection fore color; others use the theme fore
                // color from Config.IsDark.
                if (isRowSelected)
                {
                    textColor = RowHeadersDefaultCellStyle.SelectionForeColor;
                }
                else
                {
                    textColor = Config.IsDark ? darkForeColor : lightForeColor;
                }

                using (SolidBrush textBrush = new SolidBrush(textColor))
                using (StringFormat format = new StringFormat
                {
                    Alignment = StringAlignment.Center,
                    LineAlignment = StringAlignment.Center
                })
                {
                    e.Graphics.DrawString(rowNumber, RowHeadersDefaultCellStyle.Font, textBrush, textRect,
                        format);
                }

                e.Handled = true;
            }
            // 数据单元格的绘制
            else if (e.ColumnIndex >= 0 && e.RowIndex >= 0)
            {
                // Combo-box cells and ordinary cells go to the base method and are painted by the
                // grid; only button columns are drawn here.
                DataGridViewColumn column = this.Columns[e.ColumnIndex];

                // 简单处理ComboBox类型列
                if (column is DataGridViewComboBoxColumn)
                {
                    // 不做特殊处理，让默认机制工作
                    base.OnCellPainting(e);
                }
                else if (column is DataGridViewButtonColumn)
                {
                    // 对Button类型的列进行特殊处理
                    e.PaintBackground(e.CellBounds, true);

                    // 获取按钮区域
                    Rectangle buttonRect = new Rectangle(
                        e.CellBounds.X + 2,
                        e.CellBounds.Y + 2,
                        e.CellBounds.Width - 4,
                        e.CellBounds.Height - 4);

                    // 使用Graphics直接绘制按钮
                    using (SolidBrush backgroundBrush = new SolidBrush(e.CellStyle.BackColor))
                    using (SolidBrush textBrush = new SolidBrush(e.CellStyle.ForeColor))
                    using (StringFormat format = new StringFormat
                    {
                        Alignment = StringAlignment.Center,
                        LineAlignment = StringAlignment.Center
                    })
                    {
                        // 绘制背景
                        e.Graphics.FillRectangle(backgroundBrush, buttonRect);

                        // 绘制按钮文本
                        string cellText = e.Value?.ToString() ?? string.Empty;
                        // The button is a flat rectangle inset 2 pixels, filled with the cell's
                        // back color, with its value centred; a null value draws no text.
                        e.Graphics.DrawString(cellText, this.Font, textBrush, buttonRect,
                            format);
                    }

                    // Handled stops the grid from drawing its standard button over this one.
                    e.Handled = true;
                }
                else
                {
                    base.OnCellPainting(e);
                }
            }
            else
            {
                base.OnCellPainting(e);
            }
        }

        /// <summary>
        /// Drawn after the base paint so the line at y = ColumnHeadersHeight, which is 30, lies
        /// over the grid's own rendering across the full control width.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // 绘制水平分隔线
            using (Pen gridPen = new Pen(Config.IsDark ? Color.DimGray : Color.LightGray))
            {
                e.Graphics.DrawLine(gridPen, 0, this.ColumnHeadersHeight, this.Width, this.ColumnHeadersHeight);
            }
        }

        // 确保表头高度设置正确
        protected override void OnColumnHeadersHeightChanged(EventArgs e)
        {
            // Whatever height was just set, the header goes back to 30 pixels right after the base
            // handler runs.
            base.OnColumnHeadersHeightChanged(e);
            // 强制设置表头高度
            this.ColumnHeadersHeight = 30;
        }

        /// <summary>
        /// Binding can add columns after construction, so the theme is applied again here to style
        /// any new combo-box or button columns.
        /// </summary>
        protected override void OnDataBindingComplete(DataGridViewBindingCompleteEventArgs e)
        {
            base.OnDataBindingComplete(e);

            // 在数据绑定完成后更新样式
            UpdateTheme(Config.IsDark);
        }
    }
}
