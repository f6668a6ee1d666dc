/*
 * Drives the ExportToExcelAsync extension on a shown form through its dialogs: the save dialog,
 * the closing question about opening the report, the error box and the cancel button on the
 * progress window. Each dialog is answered in advance with Ui.AnswerNextDialog, which hands back
 * the list of texts found on that dialog once it has appeared. The test then pumps the message
 * loop until the returned task completes. The file from a successful export is read back with
 * MiniExcel to check that names, numbers and booleans survive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using CoreTool;
using Example;
using Language;
using MiniExcelLibs;
using Xunit;

namespace Tests
{
    public class ExportTests
    {
        /// <summary>
        /// Two records with distinct names, values and Enabled flags, so the read-back can tell
        /// both rows and fields apart.
        /// </summary>
        private static readonly List<DeviceRecord> Records = new List<DeviceRecord>
        {
            new DeviceRecord { Name = "Pump-1", Time = new DateTime(2024, 3, 5, 8, 30, 0), Value = 12.5, Enabled = true },
            new DeviceRecord { Name = "Fan-2", Time = new DateTime(2024, 3, 5, 9, 15, 0), Value = 3.25, Enabled = false }
        };

        /// <summary>
        /// Saves through the file dialog as a user does who types the full path: the dialog opens in
        /// the folder it last used, which Mono remembers across runs.
        /// </summary>
        private static List<string> SaveAs(string path)
        {
            // The combo box whose text equals the file name is the dialog's name field. Replacing
            // its text with the full path saves into the given folder, whichever folder the dialog
            // opened in.
            return Ui.AnswerNextDialog("Save", dialog =>
                Ui.All(dialog).OfType<ComboBox>().First(c => c.Text == Path.GetFileName(path)).Text = path);
        }

        [Fact]
        public void ExportToExcelAsync_writes_an_xlsx_that_MiniExcel_reads_back()
        {
            Ui.Run(() =>
            {
                string dir = Ui.TempCurrentDirectory();
                // English is chosen so the dialog texts can be matched in English; it is set back
                // to zh after the form is closed, for the tests that follow.
                LanguageManager.ChangeLanguage("en");
                using (var form = new Form())
                {
                    form.Show();
                    var saveDialog = SaveAs(Path.Combine(dir, "records"));
                    // The save dialog appears during this call, which is why it was answered
                    // beforehand; the cancel test below shows the call can return already
                    // completed.
                    Task<bool> export = form.ExportToExcelAsync(Records, "records");
                    Assert.Contains("Export history data", saveDialog);
                    var question = Ui.AnswerNextDialog("No");
                    // Pumping keeps the message loop running so the rest of the export and its
                    // question dialog can run; 20000 is the wait limit.
                    Assert.True(Ui.Pump(() => export.IsCompleted, 20000));
                    Assert.True(export.Result);
                    Assert.Contains("The report was exported. Open it now?", question);
                }
                LanguageManager.ChangeLanguage("zh");

                // The export adds the .xlsx extension to the name typed in the dialog.
                var rows = MiniExcel.Query<DeviceRecord>(Path.Combine(dir, "records.xlsx")).ToList();
                Assert.Equal(new[] { "Pump-1", "Fan-2" }, rows.Select(r => r.Name));
                Assert.Equal(3.25, rows[1].Value);
                Assert.True(rows[0].Enabled);
            });
        }

        [Fact]
        public void ExportToExcelAsync_reports_a_failed_export_with_its_error_and_stops_when_the_dialog_is_cancelled()
        {
            Ui.Run(() =>
            {
                string dir = Ui.TempCurrentDirectory();
                using (var form = new Form())
                {
                    form.Show();
                    Ui.AnswerNextDialog("Cancel");
                    Task<bool> cancelled = form.ExportToExcelAsync(Records, "none");
                    // Cancelling the save dialog completes the task at once with false, before any
                    // pumping.
                    Assert.True(cancelled.IsCompleted);
                    Assert.False(cancelled.Result);

                    SaveAs(Path.Combine(dir, "bad"));
                    // Passing 42 instead of a list makes the export fail after a file name is
                    // chosen, so the error path runs.
                    Task<bool> failed = form.ExportToExcelAsync(42, "bad");
                    var error = Ui.AnswerNextDialog("OK");
                    Assert.True(Ui.Pump(() => failed.IsCompleted, 20000));
                    Assert.False(failed.Result);
                    Assert.Contains("导出错误", error);
                    // The error box must hold a line that starts with the failure prefix and has
                    // text after it, so the error itself is shown.
                    Assert.Contains(error, t => t != null && t.StartsWith("导出失败：") && t.Length > "导出失败：".Length);
                }
            });
        }

        [Fact]
        public void ExportToExcelAsync_cancel_on_the_progress_window_reports_the_cancellation()
        {
            Ui.Run(() =>
            {
                string dir = Ui.TempCurrentDirectory();
                // 300000 rows keep the export running long enough for the cancel button on the
                // progress window to be pressed before it finishes.
                var many = Enumerable.Range(0, 300000).Select(i => new DeviceRecord { Name = "Device-" + i, Value = i }).ToList();
                using (var form = new Form())
                {
                    form.Show();
                    SaveAs(Path.Combine(dir, "many"));
                    Task<bool> export = form.ExportToExcelAsync(many, "many");
                    // 取消 is the button on the progress window; pressing it cancels the running
                    // export.
                    Ui.AnswerNextDialog("取消");
                    var notice = Ui.AnswerNextDialog("OK");
                    // Had the export finished first, its question is answered too, and the test fails below.
                    Ui.AnswerNextDialog("No");
                    Assert.True(Ui.Pump(() => export.IsCompleted, 30000));
                    Assert.False(export.Result);
                    Assert.Contains("导出已取消", notice);
                }
            });
        }
    }
}
