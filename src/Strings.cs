using System;
using System.Collections.Generic;

namespace Utilities
{
	/// <summary>
	/// Utility methods for working with strings
	/// </summary>
	public static class Strings
	{
		/// <summary>
		/// Default indenting string for methods which auto-indent
		/// </summary>
		public const string DEFAULT_INDENT = "  ";

		/// <summary>
		/// Applies String.Join to an IEnumerable of strings.
		/// Useful for fully-qualified methods to avoid ambiguous calls
		/// with Join in other namespaces.
		/// </summary>
		public static string Join(this IEnumerable<string> enumerable, string separator) => string.Join(separator, enumerable);

		/// <summary>
		/// Indents all lines of a multiline string with the given indent.
		/// </summary>
		/// <param name="str">The string to indent.</param>
		/// <param name="indent">Defaults to two spaces.</param>
		/// <returns>
		/// The indented input string. If the string ends in a newline then
		/// the text following it will also be indented.
		/// </returns>
		public static string Indent(this string str, string indent = DEFAULT_INDENT) => indent + str.Replace(Environment.NewLine, Environment.NewLine + indent);

		/// <summary>
		/// Starts a new line and indents all lines of the string including the first line using the given indent value.
		/// </summary>
		/// <param name="str">String to indent.</param>
		/// <param name="indent">Indent to use. Defaults to two spaces.</param>
		public static string IndentDown(this string str, string indent = DEFAULT_INDENT) => Environment.NewLine + Indent(str, indent);

		/// <summary>
		/// Produces a string concatenated in a sequence 'count' times using 'value' as the initial string.
		/// </summary>
		public static string Repeat(this string value, int count) {
			// A negative count falls through to the StringBuilder and its capacity check throws.
			if (count == 0) {
				return string.Empty;
			}
			// Returns the same instance, so no new string is allocated.
			if (count == 1) {
				return value;
			}

			// large expansion count highly recommends a StringBuilder
			// the more expanions, the more recommended
			return new System.Text.StringBuilder(value.Length * count)
				.Insert(0, value, count)
				.ToString();
		}
		
		/// <summary>
		/// Counts single-character inserts, deletes and substitutions; e.g. "kitten" to "sitting"
		/// is 3. Null counts the same as empty.
		/// </summary>
		public static int LevenshteinDistance(string s, string t) {
			if (string.IsNullOrEmpty(s)) {
				if (string.IsNullOrEmpty(t))
					return 0;
				return t.Length;
			}

			if (string.IsNullOrEmpty(t)) {
				return s.Length;
			}

			int n = s.Length;
			int m = t.Length;
			// The table is (n+1) x (m+1) ints, so memory grows with the product of both lengths.
			int[,] d = new int[n + 1, m + 1];

			// initialize the left column and top row of the table to 0, 1, 2, ...
			for (int i = 0; i <= n; d[i, 0] = i++);
			// Starts at 1 because d[0, 0] was already set by the loop above.
			for (int j = 1; j <= m; d[0, j] = j++);

			for (int i = 1; i <= n; i++) {
				for (int j = 1; j <= m; j++) {
					// d[i, j] is the distance between the first i chars of s and the first j chars
					// of t.
					int cost = (t[j - 1] == s[i - 1]) ? 0 : 1;
					int min1 = d[i - 1, j] + 1;
					int min2 = d[i, j - 1] + 1;
					int min3 = d[i - 1, j - 1] + cost;
					d[i, j] = Math.Min(Math.Min(min1, min2), min3);
				}
			}
			return d[n, m];
		}
	}
}
