using System;
using System.Linq;

namespace Da
{
    /// <summary>Search texts.</summary>
    public static class Q
    {
        /// <summary>
        /// The search text for a name: trimmed, with each run of white space reduced to one space.
        /// </summary>
        public static string toCodeName(string name) =>
            string.Join(" ", (name ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
    }
}
