// Stand-in for the AntdUI UI kit (no registry here serves it): a pop-up message shown on the form
// for the given number of milliseconds.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AntdUI
{
    public static class Message
    {
        public static void success(Form form, string text, Font font, int duration) => Show(form, text, TType.Success, font, duration);

        public static void error(Form form, string text, Font font, int duration) => Show(form, text, TType.Error, font, duration);

        public static void warn(Form form, string text, Font font, int duration) => Show(form, text, TType.Warn, font, duration);

        public static void info(Form form, string text, Font font, int duration) => Show(form, text, TType.Info, font, duration);

        private static void Show(Form form, string text, TType type, Font font, int duration)
        {
            var tip = new Alert { Text = text, Icon = type, Font = font ?? form.Font, BackColor = form.BackColor, ForeColor = form.ForeColor };
            Size size = TextRenderer.MeasureText(text, tip.Font);
            tip.Size = new Size(size.Width + 40, size.Height + 16);
            tip.Location = new Point(Math.Max(0, (form.ClientSize.Width - tip.Width) / 2), 12);
            form.Controls.Add(tip);
            tip.BringToFront();

            var timer = new Timer { Interval = Math.Max(1, duration) };
            timer.Tick += (s, e) =>
            {
                timer.Dispose();
                form.Controls.Remove(tip);
                tip.Dispose();
            };
            timer.Start();
        }
    }
}
