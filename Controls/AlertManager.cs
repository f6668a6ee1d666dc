/*
 * Shows messages on one Alert control at most once per 100 ms: ShowAlert queues each text and icon
 * type and starts a WinForms timer, each tick shows one queued message, and the timer stops on the
 * first tick that finds the queue empty, so the next call starts it again.
 */
using AntdUI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Controls
{
    public class AlertManager
    {
        private readonly Alert alert;
        private readonly Timer throttleTimer;
        private readonly Queue<(string Content, TType Type)> messageQueue = new Queue<(string, TType)>();
        private const int ThrottleInterval = 100; // 毫秒

        public AlertManager(Alert alertControl)
        {
            alert = alertControl ?? throw new ArgumentNullException(nameof(alertControl));
            throttleTimer = new Timer
            {
                Interval = ThrottleInterval
            };
            throttleTimer.Tick += ThrottleTimer_Tick;
        }

        public void ShowAlert(string message, TType type = TType.Info)
        {
            messageQueue.Enqueue((message, type));
            if (!throttleTimer.Enabled)
            {
                throttleTimer.Start();
            }
        }

        /// <summary>
        /// Example: three quick calls appear about 100, 200 and 300 ms later; the tick near 400 ms
        /// finds the queue empty and stops the timer, and the last text stays shown.
        /// </summary>
        private void ThrottleTimer_Tick(object sender, EventArgs e)
        {
            if (messageQueue.Count > 0)
            {
                var (content, type) = messageQueue.Dequeue();
                UpdateAlertUI(content, type);
            }
            else
            {
                throttleTimer.Stop();
            }
        }

        private void UpdateAlertUI(string message, TType type)
        {
            if (alert.InvokeRequired)
            {
                alert.BeginInvoke(new Action(() => UpdateAlertUI(message, type)));
                return;
            }
            alert.Text = message;
            alert.Icon = type;
            alert.Invalidate();
        }

        public void Dispose()
        {
            throttleTimer?.Dispose();
        }
    }
}
