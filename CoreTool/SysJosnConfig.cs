/*
 * Loads Config/Configs.json into the static dynamic Params so other code can read settings from it
 * after InitConfig has run.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Windows.Forms;

namespace CoreTool
{
    /// <summary>
    /// 系统json配置文件相关控制
    /// </summary>
    public class SysJosnConfig
    {
        /// <summary>
        /// 配置文件访问路径
        /// </summary>
        static readonly string ConfigPath = FileHelper.GetAbsolutePath("Config/Configs.json");

        /// <summary>
        /// 系统其它参数
        /// </summary>
        public static dynamic Params { get; set; }
       
        /// <summary>
        /// 加载系统配置信息
        /// </summary>
        public static void InitConfig()
        {
            try
            {
                // A missing file returns silently and leaves Params unchanged, which is null if
                // nothing was loaded before.
                if (!File.Exists(ConfigPath)) return;
                try
                {
                    // The parsed JToken is stored as dynamic so settings can be read as members,
                    // such as Params.Name on an object root.
                    using (var file = File.OpenText(ConfigPath))
                    using (var reader = new JsonTextReader(file))
                        Params = JToken.ReadFrom(reader);
                }
                catch (System.Exception ex)
                {

                    throw new Exception(ex.Message);
                }
            }
            catch (System.Exception ex)
            {
                // Any read or parse error is rethrown as a plain Exception carrying only the
                // original message, so the original exception type cannot be caught.
                throw new Exception(ex.Message);
            }
            
        }
    }
}
