/*
 * Extension methods that let a key string translate itself through LanguageManager, formatting
 * arguments when given.
 */
namespace Language
{
    public static class StringExtensions
    {
        public static string Translated(this string key)
        {
            return LanguageManager.GetString(key);
        }

        public static string Translated(this string key, params object[] args)
        {
            string format = LanguageManager.GetString(key);
            return args.Length > 0 ? string.Format(format, args) : format;
        }
    }
}
