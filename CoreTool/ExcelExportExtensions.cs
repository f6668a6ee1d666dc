/*
 * Exports any data source to an .xlsx file chosen by the user, from the UI thread of a WinForms
 * control, while showing a modeless progress window with a cancel button. The save dialog comes
 * first; the write then runs on a thread-pool task, and its progress reports are routed back to
 * the window through a Progress instance. The cancel button, the progress handler and the export
 * share one cancellation token source and one progress window reference. The result is true only
 * when the file was written, whether or not the user then opens it.
 */
using MiniExcelLibs;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Runtime;
using Language;

namespace CoreTool
{
    /// <summary>
    /// Holds the export extension method and the private progress type and window it uses.
    /// </summary>
    public static class ExcelExportExtensions
    {
        /// <summary>
        /// Returns false when the dialog is dismissed, on cancellation or on any export error, each
        /// with its own message box except the dismissed dialog.
        /// </summary>
        public static async Task<bool> ExportToExcelAsync(
        this Control control,
        object dataSource,
        string fileName = null,
        string title = "导出历史数据")
        {
            // Both checks run before any dialog is shown, so a null argument throws instead of
            // returning false.
            if (control == null) throw new ArgumentNullException(nameof(control));
            if (dataSource == null) throw new ArgumentNullException(nameof(dataSource));

            // 默认文件名
            fileName ??= $"{Language.StringExtensions.Translated("历史数据")}{DateTime.Now:yyyyMMddHHmmss}";

            var saveFileDialog = new SaveFileDialog
            {
                Filter = Language.StringExtensions.Translated("XLSX文件(*.xlsx)|*.xlsx|所有文件|*.*"),
                Title = Language.StringExtensions.Translated(title),
                FileName = fileName,
                DefaultExt = "xlsx",
                AddExtension = true
            };

            // The control is the dialog's owner; returning here means no progress window was ever
            // created.
            if (saveFileDialog.ShowDialog(control) != DialogResult.OK)
                return false;

            // The using declaration disposes the token source when the method returns, after the
            // finally block has closed the window.
            using var cts = new CancellationTokenSource();
            // Progress<T> captures the current synchronization context here, so its handler runs
            // on the UI thread when the method is called from that thread.
            var progress = new Progress<ExportProgress>();

            // 创建并显示进度窗体
            ProgressForm progressForm = null;
            try
            {
                progressForm = new ProgressForm();
                // 设置取消按钮事件
                progressForm.CancelButton.Click += (s, e) => cts.Cancel();

                // 订阅进度更新
                // Subscribed before the first report, which Progress<T> drops when no handler is
                // attached yet.
                progress.ProgressChanged += (s, e) => {
                    // The null-conditional matters because posted reports, such as the 100 percent
                    // one, can arrive after the form was closed and the reference cleared.
                    progressForm?.UpdateProgress(e.Percentage, e.Message);
                };

                ((IProgress<ExportProgress>)progress).Report(new ExportProgress 
                { 
                    Percentage = 0, 
                    Message = Language.StringExtensions.Translated("正在准备导出...")  
                });
                // Show rather than ShowDialog keeps the method running to the await, while the UI
                // thread still pumps messages so the cancel button can be clicked.
                progressForm.Show(control);

                // 异步导出操作（避免阻塞UI）
                await Task.Run(async () =>
                {
                    // 报告开始写入数据
                    ((IProgress<ExportProgress>)progress).Report(new ExportProgress 
                    { 
                        Percentage = 30, 
                        Message = Language.StringExtensions.Translated("正在写入数据...")  });

                    // 实际导出（检查取消，传递token）
                    await MiniExcel.SaveAsAsync(
                        path: saveFileDialog.FileName,
                        value: dataSource,
                        sheetName: "Sheet1",
                        excelType: ExcelType.UNKNOWN,
                        cancellationToken: cts.Token
                    );

                    // 导出完成
                    ((IProgress<ExportProgress>)progress).Report(new ExportProgress { Percentage = 100, Message = Language.StringExtensions.Translated("导出完成") });
                }, cts.Token);

                // 导出成功，关闭进度窗体
                progressForm.Close();
                // Clearing the reference right after disposing lets the finally block skip the
                // form and makes late progress reports no-ops.
                progressForm.Dispose(); // 手动释放资源
                progressForm = null; // 标记为已处理
                // 询问是否打开文件
                var openFileResult = MessageBox.Show(
                    control,
                    Language.StringExtensions.Translated("导出报表成功，是否立即打开？"),
                    Language.StringExtensions.Translated("导出成功"),
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question);

                // Any answer other than Yes just returns true.
                if (openFileResult == DialogResult.Yes)
                {
                    // A failure from Process.Start surfaces through the await into the nearby
                    // catch, not the outer handlers.
                    try
                    {
                        // 在后台线程中打开文件，避免阻塞UI
                        await Task.Run(() =>
                        {
                            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                            {
                                FileName = saveFileDialog.FileName,
                                UseShellExecute = true // 让系统选择默认程序打开
                            });
                        });
                    }
                    catch (Exception ex)
                    {
                        // The file is already saved, so a failure to open it is reported as such
                        // and the export still counts as done.
                        MessageBox.Show(control, ex.Message, Language.StringExtensions.Translated("提示"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                // Reached even when opening the file failed, since the file itself was saved.
                return true;
            }
            catch (OperationCanceledException)
            {
                // Cancellation from the token, either before the task starts or inside the save
                // call, lands here because this catch precedes the general one.
                MessageBox.Show(control, Language.StringExtensions.Translated("导出已取消"), Language.StringExtensions.Translated("提示"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            catch (Exception ex)
            {
                // The exception text is passed as an argument to the translated message key.
                MessageBox.Show(control, Language.StringExtensions.Translated("ExcelExporter_MessageTip1", ex.Message), Language.StringExtensions.Translated("导出错误"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                // 确保进度窗体关闭并释放
                if (progressForm != null && !progressForm.IsDisposed)
                {
                    // Runs only when an exception skipped the normal close on the success path.
                    progressForm.Close();
                    progressForm.Dispose();
                }
            }
        }

        // 进度信息类
        private class ExportProgress
        {
            /// <summary>
            /// Kept between 0 and 100 by the callers, matching the progress bar's range.
            /// </summary>
            public int Percentage { get; set; }
            public string Message { get; set; }
        }
        // 进度窗体类
        private class ProgressForm : Form
        {
            private Label _lblMessage;
            private ProgressBar _progressBar;
            /// <summary>
            /// The new modifier hides the base Form property, exposing the concrete Button so the
            /// caller can attach a Click handler.
            /// </summary>
            public new Button CancelButton { get; private set; }

            public ProgressForm()
            {
                InitializeComponents();
            }

            private void InitializeComponents()
            {
                // 窗体基础设置
                StartPosition = FormStartPosition.CenterParent;
                // The fixed dialog size fits the 350-pixel progress bar at x = 25 with margin.
                Size = new Size(400, 150);
                FormBorderStyle = FormBorderStyle.FixedDialog;
                MaximizeBox = false;
                MinimizeBox = false;
                Text = Language.StringExtensions.Translated("导出进度");

                // 进度条
                _progressBar = new ProgressBar
                {
                    Style = ProgressBarStyle.Continuous,
                    Size = new Size(350, 23),
                    Location = new Point(25, 20),
                    Minimum = 0,
                    Maximum = 100
                };

                // 进度消息
                _lblMessage = new Label
                {
                    AutoSize = true,
                    Location = new Point(25, 50)
                };

                // 取消按钮
                CancelButton = new Button
                {
                    Text = Language.StringExtensions.Translated("取消"),
                    Location = new Point(150, 80),
                    DialogResult = DialogResult.Cancel
                };

                // The controls only appear once added here, in this order.
                Controls.AddRange(new Control[] { _progressBar, _lblMessage, CancelButton });
            }

            // 更新进度的方法（线程安全）
            public void UpdateProgress(int percentage, string message)
            {
                if (InvokeRequired)
                {
                    // Invoke blocks until the UI thread runs the call, which then reenters this
                    // method with InvokeRequired false.
                    Invoke(new Action(() => UpdateProgress(percentage, message)));
                }
                else
                {
                    // ProgressBar throws for values outside Minimum to Maximum, so the percentage
                    // must stay within 0 to 100.
                    _progressBar.Value = percentage;
                    _lblMessage.Text = message;
                }
            }
        }
    }
}
