/*
 * Checks two loggers and the message helper. LogTool.Loger writes comma-separated lines under a
 * header into Log/yy-MM-dd.log, or into a subfolder per type when IsSameDir is false. The static
 * Loger from CoreTool.LogHelper does the same into Logs. MessageHelper shows a translated Alert on
 * a form, logs it under Logs by day folder and hour, queues pop-ups up to MaxQueueSize, and has
 * CleanupLogs remove old or empty day folders. All paths are relative, so each test first calls
 * Ui.TempCurrentDirectory.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AntdUI;
using CoreTool.LogHelper;
using Language;
using Xunit;

namespace Tests
{
    public class LogTests
    {
        [Fact]
        public void LogTool_Loger_appends_lines_under_a_header_and_splits_folders_by_type()
        {
            Ui.Run(() =>
            {
                Ui.TempCurrentDirectory();
                // This file name uses a two-digit year; MessageHelper's folders below use four.
                string day = DateTime.Now.ToString("yy-MM-dd") + ".log";
                LogTool.Loger.LogError("boom\r\nnext", "Pump");
                LogTool.Loger.LogMes("sent", "Mes");
                string[] lines = File.ReadAllLines(Path.Combine("Log", day));
                Assert.Equal("时间,类型,标题,内容", lines[0]);
                // Three lines: the header plus one per call, so the CR LF inside the message did
                // not start a new line.
                Assert.Equal(3, lines.Length);
                Assert.Contains(",错误,类：", lines[1]);
                // The title names the method that called LogError.
                Assert.Contains("方法：<LogTool_Loger_appends_lines", lines[1]);
                // CR and LF in the message are written as the literal text \CR\LF, and the
                // caller's title goes before the message with a colon.
                Assert.EndsWith(",Pump:boom\\CR\\LFnext", lines[1]);
                // The type field for LogMes is MES, which sits just before the class part of the
                // line.
                Assert.EndsWith(",MES,", lines[2].Substring(0, lines[2].IndexOf("类：")));

                // IsSameDir is static state shared with other tests, so it is restored in finally.
                LogTool.Loger.IsSameDir = false;
                try
                {
                    LogTool.Loger.LogWarn("low oil");
                    // With IsSameDir false, warnings go into the 警告 subfolder; index 1 skips the
                    // header line.
                    Assert.EndsWith(":low oil", File.ReadAllLines(Path.Combine("Log", "警告", day))[1]);
                }
                finally
                {
                    LogTool.Loger.IsSameDir = true;
                }
            });
        }

        [Fact]
        public void LogTool_Loger_LogAndShowInfo_logs_and_shows_a_message_box()
        {
            Ui.Run(() =>
            {
                Ui.TempCurrentDirectory();
                // Answered before the call so the message box that LogAndShowInfo shows is closed
                // and its texts are captured.
                var shown = Ui.AnswerNextDialog("OK");
                LogTool.Loger.LogAndShowInfo("door open", "Door");
                Assert.Contains("Door", shown);
                Assert.Contains("door open", shown);
                // The type field sits just before "类：", so splitting there and checking the end of
                // the first part picks it out.
                Assert.EndsWith(",信息,", File.ReadAllLines(Path.Combine("Log", DateTime.Now.ToString("yy-MM-dd") + ".log"))[1].Split(new[] { "类：" }, StringSplitOptions.None)[0]);
            });
        }

        [Fact]
        public void CoreTool_Loger_appends_lines_into_Logs()
        {
            Ui.Run(() =>
            {
                Ui.TempCurrentDirectory();
                Loger.LogInfo("started", "Main");
                Loger.LogError("failed");
                string[] lines = File.ReadAllLines(Path.Combine("Logs", DateTime.Now.ToString("yy-MM-dd") + ".log"));
                Assert.Equal("时间,类型,标题,内容", lines[0]);
                Assert.EndsWith(",Main:started", lines[1]);
                Assert.Contains(",信息,类：", lines[1]);
                // With no title given, the line has an empty title before the colon.
                Assert.EndsWith(",:failed", lines[2]);
            });
        }

        [Fact]
        public void MessageHelper_shows_the_translated_message_on_the_form_and_logs_it()
        {
            Ui.Run(() =>
            {
                Ui.TempCurrentDirectory();
                LanguageManager.ChangeLanguage("en");
                using (var form = new Form())
                {
                    form.Show();
                    MessageHelper.ShowSuccess(form, "导出成功");
                    // The alert is looked for by pumping, as it isn't added to the form's controls
                    // at once.
                    Assert.True(Ui.Pump(() => form.Controls.OfType<Alert>().Any(a => a.Text == "Export succeeded" && a.Icon == TType.Success)));

                    string file = Path.Combine("Logs", DateTime.Now.ToString("yyyy-MM-dd"), $"Log_{DateTime.Now:HH}.txt");
                    Assert.True(Ui.Pump(() => File.Exists(file) && File.ReadAllText(file).Contains("Success: ")));
                    // The pop-up goes once its duration (3000 ms by default) is over.
                    Assert.True(Ui.Pump(() => !form.Controls.OfType<Alert>().Any(), 6000));
                }
                LanguageManager.ChangeLanguage("zh");
            });
        }

        [Fact]
        public void MessageHelper_drops_normal_messages_when_the_queue_is_full_but_not_high_ones()
        {
            Ui.Run(() =>
            {
                Ui.TempCurrentDirectory();
                int maxQueueSize = MessageHelper.Config.MaxQueueSize;
                // A queue size of zero leaves no room for a normal message. Config is static, so
                // the old value is restored in finally.
                MessageHelper.Config.MaxQueueSize = 0;
                try
                {
                    using (var form = new Form())
                    {
                        form.Show();
                        var added = new System.Collections.Generic.List<Alert>();
                        form.ControlAdded += (s, e) => added.Add((Alert)e.Control);
                        MessageHelper.ShowInfo(form, "dropped");
                        MessageHelper.ShowWarning(form, "urgent", MessagePriority.High);
                        // Only the high-priority warning gets through; the info message is
                        // dropped, not queued.
                        Assert.True(Ui.Pump(() => added.Count == 1));
                        // Long enough for a second pop-up after the throttle interval, had it been queued.
                        Ui.Pump(() => false, 700);
                        Assert.Equal("urgent", added.Single().Text);
                        Assert.Equal(TType.Warn, added.Single().Icon);
                    }
                }
                finally
                {
                    MessageHelper.Config.MaxQueueSize = maxQueueSize;
                }
            });
        }

        [Fact]
        public void MessageHelper_CleanupLogs_removes_expired_day_folders_only()
        {
            string dir = Ui.TempCurrentDirectory();
            // Folders named by date: one 40 days old with a file, one 2 days old with a file, one
            // a day old but empty, and one whose name is not a date.
            string old = Directory.CreateDirectory(Path.Combine(dir, "Logs", DateTime.Now.AddDays(-40).ToString("yyyy-MM-dd"))).FullName;
            File.WriteAllText(Path.Combine(old, "Log_05.txt"), "x");
            string recent = Directory.CreateDirectory(Path.Combine(dir, "Logs", DateTime.Now.AddDays(-2).ToString("yyyy-MM-dd"))).FullName;
            File.WriteAllText(Path.Combine(recent, "Log_05.txt"), "x");
            string empty = Directory.CreateDirectory(Path.Combine(dir, "Logs", DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"))).FullName;
            string other = Directory.CreateDirectory(Path.Combine(dir, "Logs", "archive")).FullName;

            MessageHelper.CleanupLogs();

            // The 40-day folder goes along with its file, and so does the empty recent one. The
            // 2-day folder with a file stays, and so does the folder whose name is not a date.
            Assert.False(Directory.Exists(old));
            Assert.True(File.Exists(Path.Combine(recent, "Log_05.txt")));
            Assert.False(Directory.Exists(empty));
            Assert.True(Directory.Exists(other));
        }
    }
}
