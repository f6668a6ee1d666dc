/*
 * Serves localized message text from an in-memory table keyed first by language code and then by
 * message key. The static constructor builds the table once, before any GetText call can run. Both
 * GetText overloads test the language and the key with ContainsKey and return the key itself when
 * either is absent, so callers always get a displayable string. The params overload also fills
 * numbered placeholders with string.Format, and it returns the key when the template and arguments
 * do not match.
 */
using System;
using System.Collections.Generic;

namespace Language
{
    public class LocalLanguage
    {

        /// <summary>
        /// The outer key is a language code (zh, en, ja, ms, hu, vi), and the inner dictionary maps
        /// a message key to its template. Every language defines the same nine keys, MessageTips1
        /// through MessageTips9. A key added to only one table makes lookups for the other
        /// languages fall back to the bare key.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> _languageData;
        private static string _currentLanguage;

        /// <summary>
        /// Runs once before the first static member access, so GetText can rely on _languageData
        /// already being filled.
        /// </summary>
        static LocalLanguage()
        {
            _currentLanguage = "zh";
            InitializeLanguageData();
        }

        private static void InitializeLanguageData()
        {
            // MessageTips7 expects two format arguments, the exception message and the stack
            // trace, and its lines are split by \r\n. MessageTips8 expects one argument.
            _languageData = new Dictionary<string, Dictionary<string, string>>
            {
                ["zh"] = new Dictionary<string, string>
                {
                    ["MessageTips1"] = "软件已经启动，请在后台确认。",
                    ["MessageTips2"] = "正在初始化日志系统...",
                    ["MessageTips3"] = "正在设置异常处理...",
                    ["MessageTips4"] = "正在读取配置...",
                    ["MessageTips5"] = "初始化完成",
                    ["MessageTips6"] = "致命错误",
                    ["MessageTips7"] = "程序出现大异常，请联系 【北明自动化软件设计部】。\r\n异常信息: {0}\r\n异常堆栈：{1}",
                    ["MessageTips8"] = "加载语言设置时出错: {0}",
                    ["MessageTips9"] = "语言加载错误",

                },
                ["en"] = new Dictionary<string, string>
                {
                    ["MessageTips1"] = "The software has been started, please confirm in the background.",
                    ["MessageTips2"] = "Initializing the logging system",
                    ["MessageTips3"] = "Setting up exception handling",
                    ["MessageTips4"] = "Reading configuration",
                    ["MessageTips5"] = "Initialization completed",
                    ["MessageTips6"] = "fatal error",
                    ["MessageTips7"] = "The program has encountered a major exception. Please contact the Beiming Automation Software Design Department.\r\nAbnormal information: {0}\r\nException Stack：{1}",
                    ["MessageTips8"] = "Error loading language settings: {0}",
                    ["MessageTips9"] = "Language loading error",

                },
                ["ja"] = new Dictionary<string, string>
                {
                    ["MessageTips1"] = "ソフトウェアが起動しました。バックグラウンドで確認してください。",
                    ["MessageTips2"] = "ログシステムを初期化しています...",
                    ["MessageTips3"] = "例外処理を設定しています...",
                    ["MessageTips4"] = "構成を読み込み中...",
                    ["MessageTips5"] = "初期化完了",
                    ["MessageTips6"] = "致命的なエラー",
                    ["MessageTips7"] = "プログラムに大きな異常が発生した場合は、【北明自動化ソフトウェア設計部】に連絡してください。日本語の\r\n例外情報: {0}\r\n例外スタック：{1}",
                    ["MessageTips8"] = "言語設定のロードエラー: {0}",
                    ["MessageTips9"] = "言語ロードエラー",

                },
                ["ms"] = new Dictionary<string, string>
                {
                    ["MessageTips1"] = "Perisian telah dimulakan, sila sahkan di latar belakang.",
                    ["MessageTips2"] = "Memulakan sistem log",
                    ["MessageTips3"] = "Menetapkan pengendalian pengecualian",
                    ["MessageTips4"] = "Membaca konfigurasi",
                    ["MessageTips5"] = "Pemulaan selesai",
                    ["MessageTips6"] = "Ralat Fatal",
                    ["MessageTips7"] = "Program telah menghadapi pengecualian utama. Sila hubungi Jabatan Ralat Perisian Automatisasi Beiming.\r\nMaklumat tidak normal: {0}\r\nStack Kecualian：{1}",
                    ["MessageTips8"] = "Ralat memuatkan tetapan bahasa: {0}",
                    ["MessageTips9"] = "Ralat memuatkan bahasa",

                },
                ["hu"] = new Dictionary<string, string>
                {
                    ["MessageTips1"] = "A szoftver elindult, kérjük, erősítse meg a háttérben.",
                    ["MessageTips2"] = "A naplózási rendszer indítása",
                    ["MessageTips3"] = "Kivételek kezelésének beállítása",
                    ["MessageTips4"] = "Olvasási beállítások",
                    ["MessageTips5"] = "Inicializálás befejezve",
                    ["MessageTips6"] = "Halálos hiba",
                    ["MessageTips7"] = "A program jelentős kivétellel szembesült. Kérjük, lépjen kapcsolatba a Beiming Automation Software Design Osztállyal. \r\nKóros információk: {0}\r\nKivételek stack：{1}",
                    ["MessageTips8"] = "Hiba történt a nyelvbeállítások betöltésével: {0}",
                    ["MessageTips9"] = "Nyelvbetöltési hiba",

                },

                ["vi"] = new Dictionary<string, string>
                {
                    ["MessageTips1"] = "Phần mềm đã được khởi chạy, hãy xác nhận trong nền.",
                    ["MessageTips2"] = "Đang khởi chạy hệ thống nhật ký...",
                    ["MessageTips3"] = "Thiết lập xử lý ngoại lệ...",
                    ["MessageTips4"] = "Đang đọc cấu hình...",
                    ["MessageTips5"] = "Khởi tạo xong",
                    ["MessageTips6"] = "Lỗi nghiêm trọng",
                    ["MessageTips7"] = "Chương trình xuất hiện đại dị thường, xin liên hệ 【 Bắc Minh tự động hóa phần mềm thiết kế bộ 】.\r\nThông tin ngoại lệ: {0}\r\nNgăn xếp ngoại lệ：{1}",
                    ["MessageTips8"] = "Gặp lỗi khi tải cài đặt ngôn ngữ: {0}",
                    ["MessageTips9"] = "Lỗi tải ngôn ngữ",

                }

            };
        }

        /// <summary>
        /// Returns the template without formatting, so placeholders such as {0} stay in the text. A
        /// call with exactly two arguments binds here rather than to the params overload. Example:
        /// GetText("MessageTips5", "en") gives "Initialization completed", while
        /// GetText("MessageTips5", "fr") gives "MessageTips5" because there is no fr table. A null
        /// key or languageCode makes ContainsKey throw ArgumentNullException.
        /// </summary>
        public static string GetText(string key,string languageCode)
        {
            // Both checks are needed because indexing a missing language or key with [] would
            // throw KeyNotFoundException.
            if (_languageData.ContainsKey(languageCode) &&
                _languageData[languageCode].ContainsKey(key))
            {
                return _languageData[languageCode][key];
            }
            else
                return key;

        }
        /// <summary>
        /// Lookups use the caller's languageCode; the static default is never read here. Example:
        /// GetText("MessageTips8", "en", "bad file") yields "Error loading language settings: bad
        /// file".
        /// </summary>
        public static string GetText(string key, string languageCode, params object[] args)
        {
            // Only FormatException is caught, so the ArgumentNullException from a null
            // languageCode or key still leaves the method.
            try
            {
                if (_languageData.ContainsKey(languageCode) &&
                    _languageData[languageCode].ContainsKey(key))
                {
                    string template = _languageData[languageCode][key];
                    // A null or empty args array returns the template unformatted, which matches
                    // the two-argument overload.
                    if (args != null && args.Length > 0)
                    {
                        // string.Format throws FormatException when a placeholder index is beyond
                        // the argument count. For example, GetText("MessageTips7", "en", "boom")
                        // supplies nothing for {1}, lands in the catch and returns "MessageTips7".
                        // Surplus arguments are ignored.
                        return string.Format(template, args);
                    }
                    return template;
                }
                return key;
            }
            catch (FormatException ex)
            {
                // The caller receives the bare key, not the template, so a formatting failure
                // shows up as the key. The detail goes only to Debug output, which is emitted only
                // when DEBUG is defined.
                System.Diagnostics.Debug.WriteLine($"Language format error - Key: {key}, Error: {ex.Message}");
                return key;
            }
        }


    }
}
