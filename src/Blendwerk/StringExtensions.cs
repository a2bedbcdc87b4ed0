/*
 * Extensions that uppercase only the first character of a string, using either the current culture
 * or the invariant culture. Null and empty strings come back unchanged.
 */
using System;

namespace Blendwerk
{
	public static class StringExtensions
	{
		public static string ToUpperFirst (this string str)
		{
			if (string.IsNullOrEmpty (str)) {
				return str;
			}

			if (str.Length == 1) {
				return str.ToUpper ();
			}

			return string.Concat (char.ToUpper (str [0]), str.Substring (1));
		}

		public static string ToUpperFirstInvariant (this string str)
		{
			if (string.IsNullOrEmpty (str)) {
				return str;
			}

			if (str.Length == 1) {
				return str.ToUpperInvariant ();
			}

			return string.Concat (char.ToUpperInvariant (str [0]), str.Substring (1));
		}
	}
}
