using System.Linq;

namespace PelnoDor.Infrastructure
{
    public static class TextRule
    {
        /// <summary>
        /// True when the text is digits only.
        /// </summary>
        public static bool IsNumber(string text)
        {
            return !string.IsNullOrEmpty(text) && text.All(char.IsDigit);
        }
    }
}
