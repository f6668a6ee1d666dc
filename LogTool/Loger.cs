/*
 * Writes one-line, comma-separated log entries to a daily file under a "Log" folder and shows
 * message boxes. Every Log and LogAndShow method funnels into SaveLogMsgWithTime, passing a type
 * label and a "title:text" message. Under a shared lock it picks the folder, escapes line breaks,
 * names the calling method from the stack, and either creates the file with a header or appends to
 * it. Write failures are shown in a warning box, not thrown.
 */
using System;
using System.Linq;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;

namespace LogTool
{
    public class Loger
{
    // 是否同一文件夹保存日志
    public static bool IsSameDir { get; set; } = true;
    private const string LogPath = "Log";
    /// <summary>
    /// Serializes writes from all threads in this process so lines from different threads do not
    /// interleave.
    /// </summary>
    private static object loglocker = new object();
    public Loger()
    {   
    }
    private static void SaveLogMsgWithTime(string type, string msg)
    {
        lock (loglocker)
        {
            string path = LogPath;
            if (!IsSameDir)
            {
              // With IsSameDir false, an error entry goes to Log\错误 instead of Log.
              path = Path.Combine(path, type);
            }
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            string filename = DateTime.Now.ToString("yy-MM-dd");
            string time = DateTime.Now.ToString();
            // Keeps each entry on one line: "a\r\nb" becomes "a\CR\LFb" because \n is replaced
            // before \r.
            msg = msg.Replace("\n", "\\LF").Replace("\r", "\\CR");

            // Frame 0 is this method and frame 1 is the Log method, so frame 2 is whoever called
            // that Log method.
            MethodBase mb = new StackTrace().GetFrame(2).GetMethod();
            string className = mb.ReflectedType.Name;
            string methodName = mb.Name;

            string title = $"类：{className}方法：{methodName}";

            try
            {
                // Only a new file gets the header row; the return skips the append path.
                if (!File.Exists(Path.Combine(path, filename + ".log")))
                {
                    using (StreamWriter sw = new StreamWriter(new FileStream(Path.Combine(path, filename + ".log"), FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read)))
                    { 
                        sw.WriteLine("时间,类型,标题,内容");
                        sw.WriteLine(time + "," + type + "," + title + "," + msg);//新建该日志文件
                        sw.Flush();
                    }
                    return;                    
                }                
                using (StreamWriter sw = new StreamWriter(new FileStream(Path.Combine(path, filename + ".log"), FileMode.Append, FileAccess.Write, FileShare.Read)))
                    {
                        sw.WriteLine(time + "," + type + "," + title + "," + msg);//向该日志文件追加日志
                        sw.Flush();
                    }
            }
            catch (Exception e)
            {
                // This runs inside the lock, so other logging threads wait until the box is
                // closed.
                ShowWarn(e.Message, "SaveLog");
            }
        }
    }
    
    public static void LogError(string err, string title = "")
    {
        // An empty title still leaves the separator, giving ":err".
        SaveLogMsgWithTime("错误", title + ":" + err);
    }
    public static void LogInfo(string info, string title = "")
    {
        SaveLogMsgWithTime("信息", title + ":" + info);
    }
    public static void LogWarn(string warn, string title = "")
    {
        SaveLogMsgWithTime("警告", title + ":" + warn);
    }

    // MES 日志打印
    public static void LogMes(string info, string title = "")
    {
        SaveLogMsgWithTime("MES", title + ":" + info);
    }
    public static void ShowError(string err, string title)
    {
        MessageBox.Show(err, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
    }
    public static void ShowInfo(string info, string title)
    {
        MessageBox.Show(info, title, MessageBoxButtons.OK, MessageBoxIcon.Information);
    }
    public static void ShowWarn(string warn, string title)
    {
        MessageBox.Show(warn, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
    }
    public static void LogAndShowError(string error, string head)
    {
        // Frame 2 here is LogAndShowError itself, so the entry names it rather than its caller.
        LogError(error, head);
        ShowError(error, head);
    }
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
}
}
