using System;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine.UI;

public static class StringUtil
{
    private static readonly Regex EmailRegex = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

    /// <summary>
    /// Average width of a character of the game's UI font, in pixels, for CalculateLength.
    /// </summary>
    private const int CHARACTER_WIDTH = 16;

    /// <summary>
    /// True for text shaped like an e-mail address (name@domain.zone), spaces around it ignored.
    /// </summary>
    public static bool IsEmail(string text)
    {
        return !string.IsNullOrEmpty(text) && EmailRegex.IsMatch(text.Trim());
    }

    /// <summary>
    /// Width in pixels of the Text's longest line, at the UI font's average character width.
    /// </summary>
    public static int CalculateLength(Text text)
    {
        if (text == null || string.IsNullOrEmpty(text.text))
        {
            return 0;
        }

        int longestLine = 0;
        foreach (string line in text.text.Split('\n'))
        {
            longestLine = Math.Max(longestLine, line.Length);
        }

        return longestLine * CHARACTER_WIDTH;
    }

    /// <summary>
    /// The number written in `text`, or `defaultValue` when it is none ("4.99" gives
    /// defaultValue, as does null).
    /// </summary>
    public static int TryToInt(this string text, int defaultValue = 0)
    {
        int value;
        if (text != null && int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
        {
            return value;
        }

        return defaultValue;
    }
}
