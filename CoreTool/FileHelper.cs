using System;
using System.IO;

namespace CoreTool
{
    /// <summary>
    /// 文件路径相关工具
    /// </summary>
    public class FileHelper
    {
        /// <summary>
        /// 获取相对于程序所在目录的绝对路径
        /// </summary>
        /// <param name="relativePath">相对路径，例如 "Config/Configs.json"</param>
        public static string GetAbsolutePath(string relativePath)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, relativePath);
        }
    }
}
