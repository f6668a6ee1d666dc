/*
 * Writes timestamped log lines to a daily file under a Logs folder and shows message boxes, all
 * through static methods. Each LogX method adds a type label to its text and passes it to
 * SaveLogMsgWithTime. That method takes a lock, reads the calling class and method from the stack,
 * and writes a line of the form "time,type,title,content". A new file first gets a header row. The
 * LogAndShow methods write to the log first and then block on a modal message box.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
namespace CoreTool.LogHelper
{
    /// <summary>
    /// 文本日志模块
    /// </summary>
    public class Loger
    {
        /// <summary>
        /// 同目录存储
        /// </summary>
        public static bool IsSameDir { get; set; } = true;

        /// <summary>
        /// 日志总文件夹
        /// </summary>
        const string LogPath = "Logs";
        public Loger()
        {
        }

        /// <summary>
        /// Guards folder creation, the file-exists check and the write, so lines from threads in
        /// this process don't interleave and each file gets its header only once.
        /// </summary>
        static object loglocker = new object();
        /// <summary>
        /// 保存日志
        /// </summary>
        /// <param name="type"></param>
        /// <param name="msg"></param>
        static void SaveLogMsgWithTime(string type, string msg)
        {
            lock (loglocker)
            {
                string dirPath = LogPath;
                // When IsSameDir is false, the type label becomes a subfolder of Logs, so errors,
                // info, warnings and MES lines go to separate files.
                if (!IsSameDir)
                {
                    dirPath = Path.Combine(dirPath, type);
                }

                //判断是否存在文件夹
                if (!Directory.Exists(dirPath))
                {
                    //创建文件夹
                    Directory.CreateDirectory(dirPath);
                }

                //获取当前时间
                string filename = DateTime.Now.ToString("yy-MM-dd");
                // The file name uses the date with a two-digit year, so each day gets its own
                // file. The time column uses the current culture's default date-time format.
                string time = DateTime.Now.ToString();

                // Line breaks are replaced with literal \LF and \CR markers so every entry stays
                // on one physical line of the file.
                msg = msg.Replace("\n", "\\LF").Replace("\r", "\\CR");

                StackTrace stackTrace = new StackTrace();
                // Frame 0 is this method and frame 1 is the LogError/LogInfo/LogWarn/LogMes
                // wrapper, so frame 2 is whoever called the wrapper. Through LogAndShowError or
                // LogAndShowExp, frame 2 is LogAndShowError itself.
                StackFrame frame = stackTrace.GetFrame(2);
                MethodBase mb = frame.GetMethod();

                string classname = mb.ReflectedType.Name;
                string methodname = mb.Name;

                string title = "类：" + classname + "方法：" + methodname;

                // If the write fails, ShowWarn opens a modal box while the lock is still held.
                // Other threads that want to log wait until the box is closed.
                try
                {
                    //将消息格式化并写入文件
                    if (!File.Exists(Path.Combine(dirPath, filename + ".log")))
                    {
                        // This branch runs only when the file is missing, so the header row is
                        // written first. FileShare.Read lets other programs read the log while it
                        // is being written.
                        using (StreamWriter sw = new StreamWriter(new FileStream(Path.Combine(dirPath, filename + ".log"), FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read)))
                        {
                            sw.WriteLine("时间,类型,标题,内容");
                            sw.WriteLine(time + "," + type + "," + title + "," + msg);
                            sw.Flush();
                        }
                    }
                    else
                    {
                        using (StreamWriter sw = new StreamWriter(new FileStream(Path.Combine(dirPath, filename + ".log"), FileMode.Append, FileAccess.Write, FileShare.Read)))
                        {
                            sw.WriteLine(time + "," + type + "," + title + "," + msg);
                            sw.Flush();
                        }
                    }
                }
                catch (Exception ex)
                {
                    ShowWarn(ex.Message, "SaveLog");
                }
            }

        }

        #region MSG LOG IO
        /// <summary>
        /// 保存Error日志
        /// </summary>
        /// <param name="err"></param>
        public static void LogError(string err, string title = "")
        {
            SaveLogMsgWithTime("错误", title + ":" + err);
        }

        /// <summary>
        /// 保存Info日志
        /// </summary>
        /// <param name="info"></param>
        public static void LogInfo(string info, string title = "")
        {
            SaveLogMsgWithTime("信息", title + ":" + info);
        }

        /// <summary>
        /// 保存Warn日志
        /// </summary>
        /// <param name="warn"></param>
        public static void LogWarn(string warn, string title = "")
        {
            SaveLogMsgWithTime("警告", title + ":" + warn);
        }

        /// <summary>
        /// 保存Mes日志
        /// </summary>
        /// <param name="info"></param>
        public static void LogMes(string info, string title = "")
        {
            SaveLogMsgWithTime("MES", title + ":" + info);
        }
        #endregion

        #region MSG SHOW IO
        /// <summary>
        /// 弹框显示错误
        /// </summary>
        /// <param name="err"></param>
        public static void ShowError(string err, string title)
        {
            MessageBox.Show(err, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// 弹框显示正常
        /// </summary>
        /// <param name="info"></param>
        public static void ShowInfo(string info, string title)
        {
            MessageBox.Show(info, title, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// 弹框显示警告
        /// </summary>
        /// <param name="warn"></param>
        public static void ShowWarn(string warn, string title)
        {
            MessageBox.Show(warn, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
        #endregion

        #region 组合
        /// <summary>
        /// The entry is written before the modal box is shown, so it is already in the file while
        /// the box waits for the user.
        /// </summary>
        public static void LogAndShowError(string error, string head)
        {
            LogError(error, head);
            ShowError(error, head);
        }
        /// <summary>
        /// Behaves exactly like LogAndShowError, so the text is logged under the error label.
        /// </summary>
        public static void LogAndShowExp(string exp, string head)
        {
            LogAndShowError(exp, head);
        }
        public static void LogAndShowInfo(string info, string head)
        {
            LogInfo(info, head);
            ShowInfo(info, head);
        }
        public static void LogAndShowWarn(string warn, string head)
        {
            LogWarn(warn, head);
            ShowWarn(warn, head);
        }
        #endregion
    }
}
