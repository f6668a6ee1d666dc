using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AntdUI;
using Controls;
using Xunit;

namespace Tests
{
    public class ControlsTests
    {
        private static Bitmap Draw(Control control)
        {
            var bitmap = new Bitmap(control.Width, control.Height);
            control.DrawToBitmap(bitmap, new Rectangle(Point.Empty, control.Size));
            return bitmap;
        }

        /// <summary>What the screen shows at a point of the control, native painting included.</summary>
        private static int ScreenPixel(Control control, int x, int y)
        {
            using (var bitmap = new Bitmap(1, 1))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                    g.CopyFromScreen(control.PointToScreen(new Point(x, y)), Point.Empty, new Size(1, 1));
                return bitmap.GetPixel(0, 0).ToArgb();
            }
        }

        private static void OnForm(Action<Form> test, params Control[] controls)
        {
            using (var form = new Form { Size = new Size(600, 500) })
            {
                form.Controls.AddRange(controls);
                form.Show();
                Application.DoEvents();
                test(form);
            }
        }

        private class Device
        {
            public string Label { get; set; }
            public int Code { get; set; }
            public override string ToString() => "device " + Code;
        }

        /// <summary>Hands the combo box a window message, as Windows does.</summary>
        private class MessagedComboBox : CustomComboBox
        {
            public void Receive(int msg, IntPtr wParam)
            {
                var m = System.Windows.Forms.Message.Create(Handle, msg, wParam, IntPtr.Zero);
                WndProc(ref m);
            }
        }

        [Fact]
        public void CustomComboBox_draws_its_arrow_and_GetSelectedValue_honours_ValueMember()
        {
            Ui.Run(() =>
            {
                var combo = new MessagedComboBox { Size = new Size(120, 24), WatermarkText = "pick" };
                OnForm(form =>
                {
                    Assert.Null(combo.GetSelectedValue());
                    using (Bitmap bitmap = Draw(combo))
                        Assert.Equal(Color.Black.ToArgb(), bitmap.GetPixel(103, 10).ToArgb());

                    var device = new Device { Label = "Pump", Code = 7 };
                    combo.Items.Add(device);
                    combo.SelectedIndex = 0;
                    Assert.Same(device, combo.GetSelectedValue());
                    combo.ValueMember = "Code";
                    Assert.Equal(7, combo.GetSelectedValue());
                    combo.ValueMember = "Missing";
                    Assert.Null(combo.GetSelectedValue());

                    // The drop-down list asks for its colours with WM_CTLCOLORLISTBOX and its device context.
                    using (var list = new Bitmap(50, 50))
                    {
                        using (Graphics g = Graphics.FromImage(list))
                        {
                            IntPtr hdc = g.GetHdc();
                            combo.Receive(0x0134, hdc);
                            g.ReleaseHdc(hdc);
                        }
                        Assert.Equal(Color.White.ToArgb(), list.GetPixel(5, 5).ToArgb());
                    }
                }, combo);
            });
        }

        [Fact]
        public void CustomDataGridView_holds_header_height_and_themes_columns_after_binding()
        {
            Ui.Run(() =>
            {
                var grid = new CustomDataGridView { Size = new Size(400, 200) };
                grid.Columns.Add(new DataGridViewButtonColumn { Name = "go", Text = "Go", UseColumnTextForButtonValue = true });
                grid.Columns.Add(new DataGridViewComboBoxColumn { Name = "mode" });
                OnForm(form =>
                {
                    Assert.Equal(DataGridViewSelectionMode.FullRowSelect, grid.SelectionMode);
                    Assert.False(grid.MultiSelect);
                    grid.ColumnHeadersHeight = 50;
                    Assert.Equal(30, grid.ColumnHeadersHeight);

                    Config.IsDark = true;
                    try
                    {
                        grid.DataSource = new List<Device> { new Device { Label = "Pump", Code = 1 } };
                        Assert.Equal(Color.FromArgb(64, 64, 64), grid.Columns["go"].DefaultCellStyle.BackColor);
                        Assert.Equal(FlatStyle.Flat, ((DataGridViewButtonColumn)grid.Columns["go"]).FlatStyle);
                        Assert.Equal(Color.FromArgb(45, 45, 45), grid.Columns["mode"].DefaultCellStyle.BackColor);
                    }
                    finally
                    {
                        Config.IsDark = false;
                    }
                    grid.UpdateTheme(false);
                    Assert.Equal(Color.FromArgb(240, 240, 240), grid.Columns["go"].DefaultCellStyle.BackColor);
                    Assert.Equal(Color.FromArgb(250, 250, 250), grid.Columns["mode"].DefaultCellStyle.BackColor);
                    Assert.Equal(Color.White, grid.DefaultCellStyle.BackColor);
                }, grid);
            });
        }

        [Fact]
        public void CustomGroupBox_hides_the_border_behind_its_caption_and_UpdateTheme_sets_fore_colour()
        {
            Ui.Run(() =>
            {
                var group = new CustomGroupBox { Text = "Lamps", Size = new Size(300, 120), BackColor = Color.White };
                OnForm(form =>
                {
                    int middle;
                    using (Graphics g = group.CreateGraphics())
                        middle = (int)Math.Ceiling(g.MeasureString("Lamps", group.Font).Height) / 2;
                    using (Bitmap bitmap = Draw(group))
                    {
                        Assert.NotEqual(Color.White.ToArgb(), bitmap.GetPixel(250, middle).ToArgb());
                        Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(12, middle).ToArgb());
                    }
                    group.UpdateTheme(true);
                    Assert.Equal(Color.White, group.ForeColor);
                    group.UpdateTheme(false);
                    Assert.Equal(Color.Black, group.ForeColor);
                }, group);
            });
        }

        [Fact]
        public void CustomRichTextBox_recolours_existing_and_new_text_to_the_theme()
        {
            Ui.Run(() =>
            {
                var box = new CustomRichTextBox { Size = new Size(300, 100), LightBackColor = Color.Beige };
                OnForm(form =>
                {
                    // Colours set before the handle exists are applied when it is created.
                    Assert.Equal(Color.Beige, box.BackColor);
                    Assert.True(Ui.Pump(() => ScreenPixel(box, 0, 0) == Color.FromArgb(217, 217, 217).ToArgb()));

                    box.AppendText("pump on\n");
                    // Typing in the middle keeps the caret after the typed text.
                    box.Select(3, 0);
                    box.SelectedText = "X";
                    Assert.Equal(4, box.SelectionStart);

                    Assert.True(box.UpdateThemeAsync(true).IsCompleted);
                    Assert.Equal(Color.Black, box.BackColor);
                    box.Select(0, 4);
                    Assert.Equal(Color.White, box.SelectionColor);

                    box.AppendText("x");
                    box.Select(box.TextLength - 1, 1);
                    Assert.Equal(Color.White, box.SelectionColor);

                    box.DarkBackColor = Color.FromArgb(30, 30, 30);
                    Assert.True(TypeDescriptor.GetProperties(box)["DarkBackColor"].ShouldSerializeValue(box));
                    box.DarkForeColor = Color.Yellow;
                    Assert.True(Ui.Pump(() => { box.Select(0, 4); return box.SelectionColor == Color.Yellow; }));
                    Assert.Equal(Color.Yellow, box.ForeColor);
                }, box);
            });
        }

        [Fact]
        public void CustomTitleControl_draws_arrows_and_underline_and_UpdateTheme_sets_colours()
        {
            Ui.Run(() =>
            {
                var title = new CustomTitleControl { Size = new Size(300, 30), BorderColor = Color.Red };
                OnForm(form =>
                {
                    title.UpdateTheme(true);
                    Assert.Equal(Color.FromArgb(40, 40, 40), title.BackColor);
                    Assert.Equal(Color.White, title.ForeColor);
                    using (Bitmap bitmap = Draw(title))
                    {
                        Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(17, 15).ToArgb());
                        Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(282, 15).ToArgb());
                        Assert.Equal(Color.FromArgb(40, 40, 40).ToArgb(), bitmap.GetPixel(60, 10).ToArgb());
                        Color underline = bitmap.GetPixel(150, 29);
                        Assert.True(underline.R > 200 && underline.G < 60, underline.ToString());
                    }
                }, title);
            });
        }

        private static AntdUI.Button ButtonOf(SidebarNavigation sidebar, string tag) =>
            sidebar.Controls.OfType<AntdUI.Button>().Single(b => ((SidebarNavigation.ButtonInfo)b.Tag).Item.Tag == tag);

        [Fact]
        public void SidebarNavigation_orders_selects_filters_and_clears_items()
        {
            Ui.Run(() =>
            {
                var sidebar = new SidebarNavigation { Dock = DockStyle.Left };
                OnForm(form =>
                {
                    var selected = new List<string>();
                    sidebar.ItemSelected += (s, item) => selected.Add(item.Tag);
                    sidebar.AddItem(new SidebarNavigationItem { Tag = "A", Text = "Alpha" });
                    sidebar.AddItem(new SidebarNavigationItem { Tag = "S", Text = "Setup", Position = Position.Bottom });
                    sidebar.AddItem(new SidebarNavigationItem { Tag = "B", Text = "Beta" });
                    sidebar.PerformLayout();

                    Assert.Equal(new[] { "A", "S", "B" }, sidebar.GetItems().Select(i => i.Tag));
                    Assert.Equal(0, ButtonOf(sidebar, "A").Top);
                    Assert.True(ButtonOf(sidebar, "B").Top > ButtonOf(sidebar, "A").Top);
                    Assert.Equal(sidebar.ClientSize.Height, ButtonOf(sidebar, "S").Bottom);
                    Assert.Equal("", ButtonOf(sidebar, "A").Text);

                    ButtonOf(sidebar, "B").PerformClick();
                    Assert.Equal(new[] { "B" }, selected);
                    Assert.Equal(TTypeMini.Primary, ButtonOf(sidebar, "B").Type);
                    Assert.Equal(TTypeMini.Default, ButtonOf(sidebar, "A").Type);
                    Assert.Equal(Color.FromArgb(0, 122, 204), ButtonOf(sidebar, "B").BackColor);

                    sidebar.UpdateVisibility(i => i.Tag != "A");
                    sidebar.PerformLayout();
                    Assert.Equal(2, sidebar.Controls.Count);
                    Assert.Equal(0, ButtonOf(sidebar, "B").Top);
                    Assert.Equal(Color.FromArgb(0, 122, 204), ButtonOf(sidebar, "B").BackColor);
                    Assert.Equal(Color.Transparent, ButtonOf(sidebar, "S").BackColor);

                    sidebar.ShowText = true;
                    sidebar.UpdateButtonText("B", "Bee");
                    Assert.Equal("Bee", ButtonOf(sidebar, "B").Text);
                    Assert.Equal("Setup", ButtonOf(sidebar, "S").Text);

                    sidebar.UpdateTheme(true);
                    Assert.Equal(Color.FromArgb(33, 33, 33), sidebar.BackColor);
                    Assert.Equal(Color.White, ButtonOf(sidebar, "S").ForeColor);

                    // An item added after UpdateVisibility keeps the selection on its button.
                    sidebar.AddItem(new SidebarNavigationItem { Tag = "C", Text = "Gamma" });
                    Assert.Equal(TTypeMini.Primary, ButtonOf(sidebar, "B").Type);
                    Assert.Equal(TTypeMini.Default, ButtonOf(sidebar, "C").Type);

                    var removed = ButtonOf(sidebar, "B");
                    sidebar.ClearItems();
                    Assert.Empty(sidebar.GetItems());
                    Assert.Empty(sidebar.Controls);
                    Assert.True(removed.IsDisposed);
                }, sidebar);
            });
        }

        [Fact]
        public void UCLed_shows_on_colour_and_blinks_with_BlinkColor()
        {
            Ui.Run(() =>
            {
                var led = new UCLed { Size = new Size(60, 40), IsOn = true };
                OnForm(form =>
                {
                    Func<int> colour = () => { using (Bitmap b = Draw(led)) return b.GetPixel(8, 20).ToArgb(); };
                    Assert.Equal(Color.Green.ToArgb(), colour());
                    led.IsOn = false;
                    Assert.Equal(Color.Red.ToArgb(), colour());

                    led.BlinkInterval = 50;
                    led.IsBlinking = true;
                    Assert.True(Ui.Pump(() => colour() == Color.Yellow.ToArgb()));
                    Assert.True(Ui.Pump(() => colour() == Color.Red.ToArgb()));
                    led.IsBlinking = false;
                    Assert.Equal(Color.Red.ToArgb(), colour());
                }, led);
            });
        }

        [Fact]
        public void UCLedAvatar_recolours_per_status_and_blinks_on_alarm()
        {
            Ui.Run(() =>
            {
                var lamp = new UCLedAvatar();
                OnForm(form =>
                {
                    var avatar = (Avatar)lamp.Controls[0];
                    Assert.Contains("fill='#808080'", avatar.ImageSvg);
                    lamp.Status = LedStatus.Running;
                    Assert.Contains("fill='#10C065'", avatar.ImageSvg);
                    lamp.Status = LedStatus.Idle;
                    Assert.Contains("fill='#FF9300'", avatar.ImageSvg);

                    lamp.IsBlinking = true;
                    lamp.BlinkInterval = 50;
                    Application.DoEvents();
                    Assert.Contains("fill='#FF9300'", avatar.ImageSvg);
                    lamp.Status = LedStatus.Alarm;
                    Assert.True(Ui.Pump(() => avatar.ImageSvg.Contains("fill='#F10B12'")));
                    Assert.True(Ui.Pump(() => avatar.ImageSvg.Contains("fill='#808080'")));
                    lamp.IsBlinking = false;
                    Assert.Contains("fill='#F10B12'", avatar.ImageSvg);
                }, lamp);
            });
        }

        [Fact]
        public void AlertManager_shows_queued_messages_in_order()
        {
            Ui.Run(() =>
            {
                var alert = new Alert();
                OnForm(form =>
                {
                    var shown = new List<string>();
                    alert.TextChanged += (s, e) => shown.Add(alert.Text);
                    var manager = new AlertManager(alert);
                    manager.ShowAlert("one");
                    manager.ShowAlert("two", TType.Error);
                    manager.ShowAlert("three", TType.Success);
                    Assert.Empty(shown);
                    Assert.True(Ui.Pump(() => shown.Count == 3));
                    Assert.Equal(new[] { "one", "two", "three" }, shown);
                    Assert.Equal(TType.Success, alert.Icon);
                    manager.Dispose();
                }, alert);
            });
        }
    }
}
