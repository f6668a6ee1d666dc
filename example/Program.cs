using System;
using System.Windows.Forms;
using CoreTool;
using Language;
using LogTool;

namespace Example
{
    internal static class Program
    {
        /// <summary>
        /// 程序入口：日志、异常处理、配置，然后打开主窗体
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Loger.LogInfo(LocalLanguage.GetText("MessageTips2", LanguageManager.LanguageCode));

            Loger.LogInfo(LocalLanguage.GetText("MessageTips3", LanguageManager.LanguageCode));
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Application.ThreadException += (s, e) => ShowFatal(e.Exception);
            AppDomain.CurrentDomain.UnhandledException += (s, e) => ShowFatal(e.ExceptionObject as Exception);

            Loger.LogInfo(LocalLanguage.GetText("MessageTips4", LanguageManager.LanguageCode));
            SysJosnConfig.InitConfig();

            Loger.LogInfo(LocalLanguage.GetText("MessageTips5", LanguageManager.LanguageCode));
            Application.EnableVisualStyles();
            Application.Run(new FrmMain());
        }

        private static void ShowFatal(Exception ex)
        {
            Loger.LogAndShowError(
                LocalLanguage.GetText("MessageTips7", LanguageManager.LanguageCode, ex?.Message, ex?.StackTrace),
                LocalLanguage.GetText("MessageTips6", LanguageManager.LanguageCode));
        }
    }
}
