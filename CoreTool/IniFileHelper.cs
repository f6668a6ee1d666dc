/*
 * Reads and writes key values in one INI file through the Win32 profile-string functions. The file
 * path is kept in a static field that every method shares. CreateIniFile sets that path and makes
 * sure the folder and file exist, so it is meant to run before ReadIniData and WriteIniData; until
 * then the field holds its default file name. Reads report a missing file in a message box, while
 * writes create an empty file first.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace CoreTool
{
    /// <summary>
    /// 使用C#对ini配置文件，进行读取和写入操作
    /// </summary>
    public class IniFileHelper
    {
        #region API函数声明
        [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
        private static extern int WritePrivateProfileString(string section, string key, string val, string filePath);

        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        #endregion

        /// <summary>
        /// 读Ini文件
        /// </summary>
        /// <param name="Section">节点名称[如[TypeName]]</param>
        /// <param name="Key">键</param>
        /// <returns>返回节点内某节点的键值</returns>
        public static string ReadIniData(string Section, string Key)
        {
            try
            {
                if (File.Exists(iniFilePath))
                {
                    // Values longer than the 1024-character buffer come back truncated, and a
                    // missing section or key yields the empty default string.
                    StringBuilder temp = new StringBuilder(1024);
                    GetPrivateProfileString(Section, Key, "", temp, 1024, iniFilePath);
                    return temp.ToString();
                }
                else
                {
                    // Null here means only that the file was absent, unlike the empty string
                    // returned for an absent key, so callers must handle both.
                    MessageBox.Show("节点：" + Section + "，键名：" + Key + "：读取配置文件错误！");
                    return null;
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 写Ini文件
        /// </summary>
        /// <param name="Section">节点名称[如[TypeName]]</param>
        /// <param name="Key">键</param>
        /// <param name="Value">值</param> 
        public static bool WriteIniData(string Section, string Key, string Value)
        {
            try
            {
                if (File.Exists(iniFilePath))
                {
                    // WritePrivateProfileString returns zero on failure, which becomes false here.
                    if (WritePrivateProfileString(Section, Key, Value, iniFilePath) == 0)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {

                    // Close releases the handle File.Create opens, so the Win32 write that follows
                    // can open the file.
                    File.Create(iniFilePath).Close();
                    if (WritePrivateProfileString(Section, Key, Value, iniFilePath) == 0)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }

                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 创建ini配置文件
        /// </summary>
        /// <param name="StartupPath">ini文件所在路径</param>
        /// <param name="AppName">ini文件名</param>
        public static void CreateIniFile(string StartupPath, string AppName)
        {
            // The two parts are joined without a separator, so StartupPath must end with one:
            // Config\ and App.ini give Config\App.ini.
            iniFilePath = StartupPath + AppName;
            if (!Directory.Exists(StartupPath))
            {
                Directory.CreateDirectory(StartupPath);
            }
            if (!File.Exists(iniFilePath))
            {
                File.Create(iniFilePath).Close();
            }
        }
        private static string iniFilePath = "Configure.ini";//ini文件所在路径名，在CreateIniFile()中，赋值
    } 

}
