namespace Data.Localization
{
    /// <summary>
    /// Short static access to LocalizationManager. A missing key returns the key itself.
    /// </summary>
    public static class Locale
    {
        public static LocalizationLanguage Current
        {
            get { return LocalizationManager.Instance.Current; }
        }

        /// <summary>
        /// The text of the key in the current language; with arguments it is used as a format
        /// string, e.g. Get("shop_coins_value", 100).
        /// </summary>
        public static string Get(string key, params object[] args)
        {
            string text = LocalizationManager.Instance.GetLocalizedText(key);
            if (args == null || args.Length == 0)
            {
                return text;
            }

            return string.Format(text, args);
        }

        /// <summary>
        /// The text of the key in the default language (English), for analytics.
        /// </summary>
        public static string GetDefault(this string key)
        {
            return LocalizationManager.Instance.GetLocalizedTextByDefault(key);
        }
    }
}
