/*
 * Text checks that are used, as the tests show, to reject a library path.
 */
namespace Zensaro.AnalysisApplication.Infrastructure
{
    public static class UtilityHelper
    {
        public static bool StringHasSingleQuotes(string text)
        {
            // A null text throws, because IndexOf is called on it.
            return text.IndexOf('\'') >= 0;
        }

        /// <summary>
        /// True when a character is above 0xFF.
        /// </summary>
        public static bool StringHasWideCharacters(string text)
        {
            foreach (char character in text)
            {
                if (character > 0xFF)
                    return true;
            }
            return false;
        }
    }
}
