/*
 * Adds a null-tolerant upper-case extension: null comes back as null, and any other string is
 * upper-cased using invariant culture.
 */
using System;

namespace MeldaRen.Core.HelperClasses
{
    public static class StringExtensions
    {
        internal static string ToUpperIgnoreNull(this string value)
        {
            if (value != null)
                value = value.ToUpperInvariant();
            return value;
        }
    }
}
