using System;
using System.Drawing;
using System.Windows.Forms;
using AntdUI;
using Controls;
using Language;

namespace Example
{
    /// <summary>
    /// 设备页：指示灯、状态选择、状态提示和变更记录
    /// </summary>
    public class UcDevices : MultiLanguageUserControl
    {
        private readonly CustomGroupBox grpLamps = new CustomGroupBox { Name = "grpLamps", Text = "指示灯", Location = new Point(12, 12), Size = new Size(300, 110) };
        private readonly UCLed ledComm = new UCLed { Name = "ledComm", IsOn = true, StatusText = "OK", Location = new Point(16, 36), Size = new Size(70, 56) };
        private readonly UCLed ledAlarm = new UCLed { Name = "ledAlarm", StatusText = "NG", IsBlinking = true, Location = new Point(100, 36), Size = new Size(70, 56) };
        private readonly UCLedAvatar ledAvatar = new UCLedAvatar { Name = "ledAvatar", IsBlinking = true, Location = new Point(190, 36), Size = new Size(56, 56) };
        private readonly CustomComboBox cboStatus = new CustomComboBox { Name = "cboStatus", Location = new Point(12, 136), Size = new Size(300, 28) };
        private readonly Alert alertStatus = new Alert { Name = "alertStatus", Location = new Point(12, 176), Size = new Size(300, 36) };
        private readonly CustomRichTextBox richLog = new CustomRichTextBox { Name = "richLog", Location = new Point(12, 224), Size = new Size(300, 160), ReadOnly = true };
        private readonly AlertManager alertManager;

        public UcDevices()
        {
            Name = "UcDevices";
            alertManager = new AlertManager(alertStatus);
            grpLamps.Controls.AddRange(new Control[] { ledComm, ledAlarm, ledAvatar });
            foreach (LedStatus status in Enum.GetValues(typeof(LedStatus)))
            {
                cboStatus.Items.Add(status);
            }
            cboStatus.SelectedIndexChanged += CboStatus_SelectedIndexChanged;
            Controls.AddRange(new Control[] { grpLamps, cboStatus, alertStatus, richLog });
        }

        private void CboStatus_SelectedIndexChanged(object sender, EventArgs e)
        {
            var status = (LedStatus)cboStatus.GetSelectedValue();
            ledAvatar.Status = status;
            string message = LanguageManager.GetLocalizedString("UcDevices_Msg_StatusChanged", status);
            alertManager.ShowAlert(message, status == LedStatus.Alarm ? TType.Error : TType.Info);
            richLog.AppendText($"{DateTime.Now:HH:mm:ss} {message}{Environment.NewLine}");
        }

        public void UpdateTheme(bool isDark)
        {
            grpLamps.UpdateTheme(isDark);
            cboStatus.UpdateTheme(isDark);
            _ = richLog.UpdateThemeAsync(isDark);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                alertManager.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
