/*
 * Checks text against a regex built from the word list in Resources at Data/badWords, after
 * removing punctuation, whitespace and digits. Empty text passes, and all text passes when the
 * list fails to load.
 */
using System;
using System.Text.RegularExpressions;

public class BadWordFilter
{
    /// <summary>
    /// Matches two Unicode punctuation ranges, ASCII punctuation, whitespace and digits. Stripping
    /// them means "w.o r1d" is tested as "word".
    /// </summary>
    private const string PUNCTUATION_PATTERN = "[\\u2000-\\u206F\\u2E00-\\u2E7F\\\\'!\"#$%&()*+,\\-.\\/:;<=>?@\\[\\]^_`{|}~\\s\\d]";
    private static Regex _badWordRegex;
    private static Regex _punctiationRegex;

    static BadWordFilter()
    {
        UnityEngine.TextAsset badWordsText = UnityEngine.Resources.Load<UnityEngine.TextAsset>("Data/badWords");
        if (badWordsText != null)
        {
            string text = badWordsText.text;
            // Each line of the word list becomes one regex alternative, and spaces are stripped.
            // Trailing newlines are trimmed so they do not add an empty alternative.
            string delimiter = text.Contains("\r\n") ? "\r\n" : "\n";
            string res = text.TrimEnd('\r', '\n')
                .Replace(delimiter, "|")
                .Replace(" ", string.Empty);
            // The pattern wraps all alternatives in .*( ).* and ignores case, so a listed word
            // found anywhere inside the text fails the check.
            string pattern = string.Format(".*({0}).*", res);
            _badWordRegex = new Regex(pattern, RegexOptions.IgnoreCase);
        }

        _punctiationRegex = new Regex(PUNCTUATION_PATTERN, RegexOptions.IgnoreCase);
    }
    public static bool IsBadWordSafe(string text)
    {
        if (Utils.IsEmpty(text))
        {
            return true;
        }

        if (_badWordRegex != null)
        {
            text = _punctiationRegex.Replace(text, string.Empty);
            return !_badWordRegex.IsMatch(text);
        }

        return true;
    }
}
