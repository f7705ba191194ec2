namespace Bralerio.Shared
{
    /// <summary>
    /// String helpers for building SQL text.
    /// </summary>
    public static class StringLibrary
    {
        /// <summary>
        /// Returns value as a quoted literal: each quote inside it is preceded by escape, and
        /// the whole is enclosed in quote. ("it's", "'", "'") gives 'it''s'.
        /// </summary>
        public static string ConvertToEscapeQuote(string value, string quote, string escape)
        {
            return quote + value.Replace(quote, escape + quote) + quote;
        }
    }
}
