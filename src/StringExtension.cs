/*
 * Returns true when the string equals any of the targets, using the default ordinal string
 * equality.
 */
using System.Collections.Generic;

public static class StringExtension
{
    public static bool AnyEqual(this string self, params string[] targets)
    {
        return new List<string>(targets).Contains(self);
    }
}
