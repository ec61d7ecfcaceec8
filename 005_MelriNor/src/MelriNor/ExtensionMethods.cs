using System;

namespace MelriNor
{
	/// <summary>
	/// Extension-method forms of the Conversions and Misc helpers.
	/// </summary>
	public static class ExtensionMethods
	{
		public static string ToXmlDate(this DateTime value)
		{
			return Conversions.ToXmlDate(value);
		}

		public static string DecimalToString(this decimal value)
		{
			return Conversions.DecimalToString(value);
		}

		public static int StringToInt(this string value)
		{
			return Conversions.StringToInt(value);
		}

		public static bool StringToBool(this string value)
		{
			return Conversions.StringToBool(value);
		}

		public static string EscapeCSV(this string value)
		{
			return Misc.EscapeCSV(value);
		}

		/// <summary>
		/// SQL string literal: quoted, with each single quote doubled, so it's becomes 'it''s'. A
		/// null string gives the keyword null.
		/// </summary>
		public static string EscapeString(this string value)
		{
			if (value == null)
				return "null";
			return "'" + value.Replace("'", "''") + "'";
		}
	}
}
