using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace MelriNor
{
	/// <summary>
	/// Small helpers for paths, text, numbers and colours.
	/// </summary>
	public static class Misc
	{
		/// <summary>
		/// Matches text against a pattern in which * stands for any run of characters and ? for
		/// one character, e.g. "*.xml" matches "a.xml". The whole text must match. An empty pattern
		/// (Administratie.GetFileSystemTree: no filter) matches every text.
		/// </summary>
		public static bool WildMatch(string text, string pattern, bool ignoreCase = false)
		{
			if (pattern.Length == 0)
				return true;
			string re = "^" + Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
			return Regex.IsMatch(text, re, RegexOptions.Singleline | RegexOptions.CultureInvariant | (ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None));
		}

		/// <summary>
		/// Appends the directory separator of the running platform unless the path already ends
		/// with a separator.
		/// </summary>
		public static string AddBS(string path)
		{
			if (path.EndsWith(Path.DirectorySeparatorChar.ToString()) || path.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
				return path;
			return path + Path.DirectorySeparatorChar;
		}

		/// <summary>
		/// A path is absolute only with a drive ("C:\x"), as a UNC share ("\\server\x") or, on
		/// Mono/Linux, with a leading '/'. A single leading backslash still counts as relative.
		/// </summary>
		public static bool IsPathRelative(string path)
		{
			if (path.StartsWith(@"\\") || (path.Length > 1 && path[1] == ':'))
				return false;
			return !(Path.DirectorySeparatorChar == '/' && path.StartsWith("/"));
		}

		/// <summary>
		/// ISO 8601 week number: weeks start on Monday and week 1 holds the first Thursday of
		/// the year, so 31 December 2018 is in week 1 and 1 January 2021 in week 53.
		/// </summary>
		public static int WeekNumber(DateTime date)
		{
			Calendar cal = CultureInfo.InvariantCulture.Calendar;
			DayOfWeek day = cal.GetDayOfWeek(date);
			// Monday to Wednesday lie in the same ISO week as the Thursday three days later.
			if (day >= DayOfWeek.Monday && day <= DayOfWeek.Wednesday)
				date = date.AddDays(3);
			return cal.GetWeekOfYear(date, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
		}

		/// <summary>
		/// Drops the fraction, towards zero: 2.7 gives 2 and -0.4 gives 0.
		/// </summary>
		public static decimal RoundDown(decimal value)
		{
			return Math.Truncate(value);
		}

		/// <summary>
		/// True when the text holds at least one character and only the digits 0-9.
		/// </summary>
		public static bool DigitsOnly(string s)
		{
			if (s.Length == 0)
				return false;
			foreach (char c in s)
			{
				if (c < '0' || c > '9')
					return false;
			}
			return true;
		}

		/// <summary>
		/// Puts the value between double quotes and doubles every quote inside, so a"b becomes
		/// "a""b".
		/// </summary>
		public static string EscapeCSV(string value)
		{
			return "\"" + value.Replace("\"", "\"\"") + "\"";
		}

		/// <summary>
		/// Mixes two colours: amount 0 gives color1, 1 gives color2, 0.75 gives three parts
		/// color2 to one part color1.
		/// </summary>
		public static Color BlendColors(Color color1, Color color2, float amount)
		{
			Func<int, int, int> mix = (a, b) => (int)Math.Round(a + (b - a) * amount);
			return Color.FromArgb(mix(color1.A, color2.A), mix(color1.R, color2.R), mix(color1.G, color2.G), mix(color1.B, color2.B));
		}

		/// <summary>
		/// True when both arrays have the same length and the same bytes.
		/// </summary>
		public static bool Compare(byte[] a, byte[] b)
		{
			if (a.Length != b.Length)
				return false;
			for (int i = 0; i < a.Length; i++)
			{
				if (a[i] != b[i])
					return false;
			}
			return true;
		}
	}
}
