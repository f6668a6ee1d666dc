/*
 * Looks up localized text in the assembly's "Language.Languages" resources for one process-wide
 * culture and caches each text found. Start-up takes the thread's UI culture, then applies any
 * PreferredLanguage value saved in the exe config. ChangeLanguage and LoadLanguageResource replace
 * the culture or resource set, clear the cache and raise LanguageChanged so listeners can fetch
 * text again. Only ChangeLanguage writes the choice back to the config. GetString and the helpers
 * built on it return the key itself when no text exists.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Resources;
using System.Reflection;
using System.Globalization;
using System.Threading;

namespace Language
{
    public static class LanguageManager
    {
        public static ResourceManager rm;
        private static CultureInfo currentCulture;
        /// <summary>
        /// Starts as "zh" even though lookups start in the thread's UI culture, so the two can
        /// disagree until ChangeLanguage runs.
        /// </summary>
        public static string LanguageCode = "zh";
        /// <summary>
        /// Keyed by resource key only, so it must be emptied whenever the culture or resource
        /// manager changes, or text from the old language would keep being returned.
        /// </summary>
        private static Dictionary<string, string> translationCache = new Dictionary<string, string>();

        // 定义语言改变事件
        public static event EventHandler LanguageChanged;

        static LanguageManager()
        {
            rm = new ResourceManager("Language.Languages", typeof(LanguageManager).Assembly);
            // Must be set before LoadSavedLanguage, which keeps this value when nothing valid is
            // saved.
            currentCulture = CultureInfo.CurrentUICulture;

            // 加载用户保存的语言设置
            LoadSavedLanguage();
        }

        public static void ChangeLanguage(string languageCode)
        {
            // A code such as "zh" or "en-US" is accepted; an unknown culture name makes the
            // CultureInfo constructor throw before anything is set, saved or raised.
            currentCulture = new CultureInfo(languageCode);
            LanguageCode = languageCode;
            Thread.CurrentThread.CurrentUICulture = currentCulture;
            translationCache.Clear();

            // 保存用户语言设置
            SaveLanguagePreference(languageCode);

            // 触发语言改变事件
            LanguageChanged?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// A cache hit skips the resource lookup entirely.
        /// </summary>
        public static string GetString(string key)
        {
            // 首先检查缓存
            if (translationCache.TryGetValue(key, out string cachedValue))
            {
                return cachedValue;
            }

            // 从资源文件获取译文
            string value = rm.GetString(key, currentCulture);

            // 缓存译文
            if (value != null)
            {
                translationCache[key] = value;
            }

            // An unknown key such as "Foo" comes back as "Foo", so missing text shows up as its
            // key.
            return value ?? key;
        }

        public static string GetLocalizedString(string key, params object[] args)
        {
            string format = GetString(key);
            // With no arguments the text is returned untouched, so braces in it are never parsed;
            // with 3 and text "{0} items" the result is "3 items".
            return args.Length > 0 ? string.Format(format, args) : format;
        }

        public static string[] WeekNames
        {
            get
            {
                // A new array on each read, Sunday first, so index 0 to 6 follows DayOfWeek order.
                return new[]
                {
                    GetString("Sunday"),
                    GetString("Monday"),
                    GetString("Tuesday"),
                    GetString("Wednesday"),
                    GetString("Thursday"),
                    GetString("Friday"),
                    GetString("Saturday")
                };
            }
        }

        /// <summary>
        /// 加载指定的语言资源文件
        /// </summary>
        /// <param name="resourcePath">资源文件路径，例如 "Language.Languages.zh-CN"</param>
        public static void LoadLanguageResource(string resourcePath)
        {
            // A culture suffix such as ".zh-CN" names a satellite of the base name, not a base
            // name: it is taken off and becomes the culture of the lookups. The saved preference
            // stays.
            CultureInfo culture = Array.Find(CultureInfo.GetCultures(CultureTypes.AllCultures),
                c => c.Name.Length > 0 && resourcePath.EndsWith("." + c.Name, StringComparison.OrdinalIgnoreCase));
            if (culture != null)
            {
                currentCulture = culture;
                // For "Language.Languages.zh-CN" the match is zh-CN, and the five-letter name plus
                // its dot are cut, leaving "Language.Languages".
                resourcePath = resourcePath.Substring(0, resourcePath.Length - culture.Name.Length - 1);
            }
            // LanguageCode and the thread's UI culture are not changed here.
            rm = new ResourceManager(resourcePath, typeof(LanguageManager).Assembly);
            translationCache.Clear();
            LanguageChanged?.Invoke(null, EventArgs.Empty);
        }

        private static void SaveLanguagePreference(string languageCode)
        {
            try
            {
                var configFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                var settings = configFile.AppSettings.Settings;

                // The key is added on first save and overwritten after that.
                if (settings["PreferredLanguage"] == null)
                {
                    settings.Add("PreferredLanguage", languageCode);
                }
                else
                {
                    settings["PreferredLanguage"].Value = languageCode;
                }

                configFile.Save(ConfigurationSaveMode.Modified);
                // Makes later AppSettings reads see the saved value instead of the copy read at
                // start.
                ConfigurationManager.RefreshSection(configFile.AppSettings.SectionInformation.Name);
            }
            catch (ConfigurationErrorsException ex)
            {
                // A failed save is only printed; the new language stays in effect for this run.
                Console.WriteLine("Error writing app settings: " + ex.Message);
            }
            catch (IOException ex)
            {
                Console.WriteLine("Error accessing configuration file: " + ex.Message);
            }
        }

        private static void LoadSavedLanguage()
        {
            try
            {
                string savedLanguage = ConfigurationManager.AppSettings["PreferredLanguage"];
                if (!string.IsNullOrEmpty(savedLanguage))
                {
                    // Goes through ChangeLanguage, so the saved value is also written back to the
                    // config on every start.
                    ChangeLanguage(savedLanguage);
                }
            }
            catch (ConfigurationErrorsException ex)
            {
                Console.WriteLine("Error reading app settings: " + ex.Message);
            }
            catch (CultureNotFoundException ex)
            {
                // A saved language that is no culture leaves the start-up culture in force.
                Console.WriteLine("Error reading app settings: " + ex.Message);
            }
        }

        // 获取当前语言
        public static string GetCurrentLanguage()
        {
            // Reports the culture used for lookups, which after LoadLanguageResource can differ
            // from LanguageCode.
            return currentCulture.Name;
        }
    }
}
