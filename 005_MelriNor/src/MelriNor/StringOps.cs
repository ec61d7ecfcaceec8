using System;
using System.Globalization;
using System.Text;

namespace MelriNor
{
	/// <summary>
	/// String helpers for search codes, sort keys, proper case and safe substrings.
	/// </summary>
	public static class StringOps
	{
		/// <summary>
		/// Builds a search/sort code from a name: its letters and digits in upper case, so
		/// "De Vries B.V." gives "DEVRIESBV".
		/// </summary>
		public static string MaakZoekCode(string naam)
		{
			StringBuilder sb = new StringBuilder();
			foreach (char c in naam)
			{
				if (char.IsLetterOrDigit(c))
					sb.Append(char.ToUpper(c, CultureInfo.InvariantCulture));
			}
			return sb.ToString();
		}

		/// <summary>
		/// Text whose ordinal order follows the value: numbers are written with a fixed number of
		/// leading zeros and four decimals, dates as yyyy-MM-ddTHH:mm:ss; anything else by its
		/// ToString(). Negative numbers all sort before positive ones.
		/// </summary>
		public static string ToSortableString(object value)
		{
			if (value is DateTime)
				return Conversions.ToXmlDate((DateTime)value);
			if (value is int || value is long || value is short || value is decimal || value is double || value is float)
				return Convert.ToDecimal(value).ToString("000000000000000.0000", CultureInfo.InvariantCulture);
			return value.ToString();
		}

		/// <summary>
		/// Proper case: the first letter of every word upper case, the rest lower case.
		/// </summary>
		public static string PCase(string s)
		{
			return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(s.ToLower(CultureInfo.CurrentCulture));
		}

		/// <summary>
		/// The first length characters, or the whole string when it is shorter.
		/// </summary>
		public static string Left(string s, int length)
		{
			return SubString(s, 0, length);
		}

		/// <summary>
		/// Like String.Substring, but a start or length past the end gives a shorter result (or
		/// "") instead of an exception. A null string is returned as is.
		/// </summary>
		public static string SubString(string s, int start, int length)
		{
			if (s == null)
				return null;
			if (start >= s.Length)
				return "";
			return s.Substring(start, Math.Min(length, s.Length - start));
		}
	}
}
