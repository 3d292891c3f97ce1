/*
 * Formats a composite format string using the current thread's culture for numbers and dates.
 */
using System.Globalization;

namespace FendaVia.Em2s;

public static class StringHelper
{
    public static string FormatCurrentCulture(string format, params object?[] args)
    {
        return string.Format(CultureInfo.CurrentCulture, format, args);
    }
}
