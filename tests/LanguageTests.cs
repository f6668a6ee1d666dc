/*
 * Checks LanguageManager: switching language changes the week names and translated texts, raises
 * LanguageChanged for each switch, and saves the choice as PreferredLanguage in the application's
 * .config file. The second test starts fresh application domains on that file to see the saved
 * language applied at start, and to see a saved value that is no culture ignored.
 * LocalLanguage.GetText is checked for formatting with arguments and for returning the key when
 * nothing matches.
 */
using System;
using System.Configuration;
using System.IO;
using Language;
using Xunit;

namespace Tests
{
    public class LanguageTests
    {
        [Fact]
        public void ChangeLanguage_switches_texts_raises_event_and_saves_preference()
        {
            Ui.Run(() =>
            {
                int raised = 0;
                EventHandler handler = (s, e) => raised++;
                // LanguageChanged is static, so the handler is removed in finally to stop it
                // counting in other tests.
                LanguageManager.LanguageChanged += handler;
                try
                {
                    LanguageManager.ChangeLanguage("en");
                    Assert.Equal("Sunday", LanguageManager.WeekNames[0]);
                    // Translated takes the Chinese text as its key and returns the current
                    // language's version of it.
                    Assert.Equal("Export succeeded", "导出成功".Translated());
                    // The argument fills the placeholder in the en text for
                    // ExcelExporter_MessageTip1.
                    Assert.Equal("Export failed: disk full", LanguageManager.GetLocalizedString("ExcelExporter_MessageTip1", "disk full"));
                    Assert.Equal("en", LanguageManager.GetCurrentLanguage());
                    Assert.Equal("en", SavedLanguage());

                    LanguageManager.ChangeLanguage("zh");
                    Assert.Equal("星期日", LanguageManager.WeekNames[0]);
                    Assert.Equal("星期六", LanguageManager.WeekNames[6]);
                    Assert.Equal("zh", SavedLanguage());
                    // Two ChangeLanguage calls so far, each raising the event once.
                    Assert.Equal(2, raised);
                    // A key with no resource comes back as itself.
                    Assert.Equal("No_Such_Key", "No_Such_Key".Translated());

                    // A resource name with a culture suffix, as LoadLanguageResource's documentation has it.
                    LanguageManager.LoadLanguageResource("Language.Languages.en");
                    // Loading a resource directly also raises LanguageChanged and switches the
                    // week names, here to English.
                    Assert.Equal(3, raised);
                    Assert.Equal("Monday", LanguageManager.WeekNames[1]);
                }
                finally
                {
                    LanguageManager.LanguageChanged -= handler;
                    // Puts zh back, as the other tests start from it.
                    LanguageManager.ChangeLanguage("zh");
                }
            });
        }

        [Fact]
        public void Saved_language_is_in_force_at_the_next_start()
        {
            Ui.Run(() => LanguageManager.ChangeLanguage("en"));
            try
            {
                // A new application domain on the same .config stands for the program's next start.
                var setup = new AppDomainSetup
                {
                    ApplicationBase = Path.GetDirectoryName(typeof(LanguageManager).Assembly.Location),
                    ConfigurationFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).FilePath
                };
                // The new domain is given the same .config file, which is how the saved language
                // reaches it.
                AppDomain next = AppDomain.CreateDomain("next-start", null, setup);
                try
                {
                    next.DoCallBack(ReportLanguage);
                    Assert.Equal("en|Sunday", next.GetData("language"));
                }
                finally
                {
                    AppDomain.Unload(next);
                }

                // A saved language that is no culture: the next start keeps its own culture.
                Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                // The saved value is overwritten in the file with a name that is no culture.
                config.AppSettings.Settings["PreferredLanguage"].Value = "no-such-culture";
                config.Save(ConfigurationSaveMode.Modified);
                next = AppDomain.CreateDomain("bad-start", null, setup);
                try
                {
                    next.DoCallBack(ReportLanguage);
                    // Only the language prefix is checked; the week name the domain reports is
                    // not.
                    Assert.StartsWith("zh|", (string)next.GetData("language"));
                }
                finally
                {
                    AppDomain.Unload(next);
                }
            }
            finally
            {
                // Sets and saves zh again, since the .config file outlives the test.
                Ui.Run(() => LanguageManager.ChangeLanguage("zh"));
            }
        }

        private static string SavedLanguage()
        {
            // Read back from the file itself, as the next start reads it.
            return ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings["PreferredLanguage"]?.Value;
        }

        /// <summary>
        /// Runs inside the other domain and passes LanguageCode and the first week name back as one
        /// string through the domain's data.
        /// </summary>
        private static void ReportLanguage()
        {
            AppDomain.CurrentDomain.SetData("language", LanguageManager.LanguageCode + "|" + LanguageManager.WeekNames[0]);
        }

        [Fact]
        public void LocalLanguage_GetText_formats_by_language_and_falls_back_to_the_key()
        {
            // The en text formats its argument; the zh text for MessageTips5 takes none.
            Assert.Equal("Error loading language settings: bad file", LocalLanguage.GetText("MessageTips8", "en", "bad file"));
            Assert.Equal("初始化完成", LocalLanguage.GetText("MessageTips5", "zh"));
            // Language codes are matched case-sensitively: EN finds nothing, and the key comes
            // back.
            Assert.Equal("MessageTips5", LocalLanguage.GetText("MessageTips5", "EN"));
            // An unknown key comes back as itself, and the argument is not used.
            Assert.Equal("NoSuchTip", LocalLanguage.GetText("NoSuchTip", "en", "x"));
        }
    }
}
