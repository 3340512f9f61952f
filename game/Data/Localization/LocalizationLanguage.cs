/*
 * Languages available for localization: English is 0 and Russian 1.
 */
namespace Data.Localization
{
    public enum LocalizationLanguage
    {
        English,
        Russian
    }
}
