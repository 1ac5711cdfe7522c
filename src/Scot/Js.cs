/*
 * Formats numbers and strings as script literals for the statements sent to the page.
 */
using System.Globalization;
using System.Text;

namespace Scot
{
    // Writes C# values as javascript literals for the statements sent to the page.
    internal static class Js
    {
        internal static string Num(double value)
        {
            // The invariant culture keeps '.' as the decimal point, so 1.5 stays "1.5" under any
            // locale.
            return value.ToString(CultureInfo.InvariantCulture);
        }

        internal static string Str(string text)
        {
            if (text == null)
                return "null";
            StringBuilder b = new StringBuilder("\"");
            foreach (char c in text)
                if (c == '"' || c == '\\')
                    b.Append('\\').Append(c);
                else if (c < ' ' || c == '\u2028' || c == '\u2029')
                    b.Append("\\u").Append(((int) c).ToString("x4"));
                else
                    b.Append(c);
            return b.Append('"').ToString();
        }
    }
}
