using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;

namespace MelriNor
{
/// <summary>
/// Static-only helper; the private constructor keeps it from being instantiated.
/// </summary>
public sealed class Conversions
{
	private Conversions()
	{
	}

	public static decimal LbsToKg( int weightInLbs )
	// Rechnet Pound in kg um auf die nächste runde Zahl
	{
		// Exact table values come first so common round weights map to agreed figures instead of
		// the formula, e.g. 100 lbs gives 45 rather than 45.36 rounded to 45 and 220 gives 100
		// rather than 99.79 rounded to 100.
		switch( weightInLbs )
		{
			case 1:
				return 1;
			case 100:
				return 45;
			case 220:
				return 100;
			case 550:
				return 250;
			case 660:
				return 300;
			case 1100:
				return 500;
			case 2200:
				return 1000;
			case 4400:
				return 2000;
			case 5500:
				return 2500;
		}
		decimal decWeight;
		// Non-table input uses the exact factor 0.45359237 kg per pound, then rounds to whole
		// kilograms with banker's rounding, e.g. 10 lbs is 4.54 and becomes 5.
		decWeight = weightInLbs * (decimal)0.45359237;
		decWeight = Math.Round(decWeight);
		return decWeight;
	}


	/// <summary>
	/// The double overload has no lookup table, so 220.0 lbs gives 100 here only because 99.79
	/// rounds up.
	/// </summary>
	public static double LbsToKg( double weightInLbs )
	// Rechnet Pound in kg um auf die nächste runde Zahl
	{
		double dblWeight = weightInLbs * 0.45359237;
		dblWeight = Math.Round(dblWeight); 
		return dblWeight;
	}


	public static decimal KgToLbs( int weightInKg )
	// Rechnet Kilogram in  Pounds um auf 5 Pound genau
	{
		// Reverse table that matches the LbsToKg table, so the listed pairs round-trip exactly,
		// e.g. 45 kg gives 100 lbs and not the formula's 100 kg to 220 nearest-five value.
		switch( weightInKg )
		{
			case 1:
				return 1;
			case 45:
				return 100;
			case 100:
				return 220;
			case 250:
				return 550;
			case 300:
				return 660;
			case 500:
				return 1100;
			case 1000:
				return 2200;
			case 2000:
				return 4400;
			case 2500:
				return 5500;
		}
		// Divide by 5, round, multiply by 5 to snap to the nearest 5 pounds, e.g. 7 kg is 15.43
		// lbs, 3.09 rounds to 3, giving 15.
		decimal decWeight = (decimal)weightInKg * 2.2046226218487756m;
		decWeight /= 5;
		decWeight = Math.Round(decWeight);
		decWeight *= 5;
		return decWeight;
	}

	public static double KgToLbs( double weightInKg )
	// Rechnet Kilogram in  Pounds um auf 5 Pound genau
	{
		double dblWeight = weightInKg * 2.2046226218487757;
		dblWeight /= 5;
		dblWeight = Math.Round(dblWeight); 
		dblWeight *= 5;
		return dblWeight;
	}


	public static double CmToInch( double s )
		// Rechnet Zentimeter in Zoll um
	{
		// Rounds to whole inches, so 3 cm (1.18 in) gives 1 and any value under 1.27 cm gives 0.
		s /= 2.54;
		s = Math.Round( s );
		return s;
	}


	public static double InchToCm( double s )
		// Rechnet Zoll in Zentimeter um
	{
		s *= 2.54;
		s = Math.Round( s );
		return s; 
	}


	/// <summary>
	/// Rounds to whole cubic feet, e.g. 0.5 m3 is 17.66 and gives 18.
	/// </summary>
	public static double M3ToFt3( double s )
		// Rechnet Kubikmeter in Kubikfuss um
	{
		s *= 35.3146667;
		s = Math.Round( s );
		return s;
	}


	public static double Ft3ToM3( double s )
		// rechnet Kubikfuss in Kubikmeter um
	{
		s /= 35.3146667;
		// Scaling by 10 around Math.Round keeps one decimal, e.g. 100 ft3 is 2.8317 m3 and gives
		// 2.8.
		s *= 10;
		s = Math.Round( s );
		s /= 10;
		return s;
	}


	public static bool IsNumeric( Object expression )
		// Returns True if _Expression_ is numeric.
	{
		Double numd;
		// Any NumberStyles with invariant format allows currency signs, thousands separators,
		// exponents and surrounding spaces, and a null object becomes an empty string and yields
		// false.
		bool isNum = Double.TryParse( Convert.ToString( expression ), 
			System.Globalization.NumberStyles.Any, 
			NumberFormatInfo.InvariantInfo, out numd );
		return isNum;
	}


	public static int StringToInt( string value )
		// Converts the string value to its int equivalent
		// returns 0 if string value is invalid
	{
		if ( value == null )
			return 0;
		// The regex takes the first optional-minus digit run found anywhere, so "abc 42kg" gives
		// 42; a run too big for int fails TryParse and gives 0.
		Match m = reInt.Match( value );
		int val = 0;
		if ( m.Success && int.TryParse( m.Value,
		                                NumberStyles.Any,
		                                CultureInfo.InvariantCulture,
		                                out val ) )
			return val;
		return 0;
        
	}

	/// <summary>
	/// Digits and letters map to 0-35 with no check against radix, and any other character counts
	/// as 0 but still shifts the result, e.g. "1F" in radix 16 gives 31. Overflow wraps silently.
	/// </summary>
	public static int StringToInt( string value, int radix )
	{
		if( value == null ) return 0;
		// Radix 10 goes through the regex parser so its sign and whitespace handling match
		// StringToInt(string).
		if( radix == 10 ) return StringToInt( value );
		int rc = 0;
		char ch;
		int n;
		string s = value.ToUpper( CultureInfo.InvariantCulture );
		for( int i=0; i<s.Length; i++ )
		{
			ch = s[i];
			n = 0;
			if( ch >= '0' && ch <= '9' ) n = ch - '0';
			else if( ch >= 'A' && ch <= 'Z' ) n = ch - 'A' + 10;
			rc *= radix;
			rc += n;
		}
		return rc;
	}
		
	
	public static bool StringToBool( string value )
		// Converts the string value to its bool equivalent
	{
		// always return false, if string is NULL
		if ( value == null )
			return false;
		// transform value string to uppercase
		if( value.ToUpper( CultureInfo.InvariantCulture ) == "TRUE" )
			return true;
		return false;
	}

	/// <summary>
	/// A null argument throws here, whereas StringToInt(string) alone accepts null.
	/// </summary>
	public static int? StringToNullableInt( string value )
	{
		if( value.Length == 0 ) return null;	
		return StringToInt( value );
	}
	
	
	public static decimal StringToDecimal( string value )
		// Converts the string value to its decimal equivalent
	{
		decimal val;
		if ( decimal.TryParse( 
			value, NumberStyles.Any, CultureInfo.InvariantCulture, out val ) )
			return val;
		return 0;
	}
	
	
	public static decimal StringToDecimal( string value, char decimalSeparator )
	{
		// Swapping the separator to '.' lets the invariant culture parse it, e.g. "3,5" with ','
		// gives 3.5; if ',' is also used as thousands separator this changes the number.
		if( decimalSeparator != '.' ) value = value.Replace( decimalSeparator, '.' );
		decimal val;
		if ( decimal.TryParse( value, NumberStyles.Any, CultureInfo.InvariantCulture, out val ) )
			return val;
		return 0;
	}
	
	public static string DecimalToString( decimal value )
	{
		// Always two decimals and a '.' separator, e.g. 5 gives "5.00".
		return value.ToString( "#0.00", CultureInfo.InvariantCulture );
	}


	public static decimal? StringToNullableDecimal( string value )
	{
		if( value.Length == 0 )	return null;
		return Conversions.StringToDecimal( value );
	}

	public static float? StringToNullableFloat( string value )
	{
		if( value.Length == 0 ) return null;
		return StringToFloat( value );
	}

	public static float StringToFloat( string value )
	{
		return (float) StringToDouble( value );
	}

	public static string FloatToString( float value )
	{
		return value.ToString( CultureInfo.InvariantCulture );
	}

	public static double? StringToNullableouble( string value )
	{
		if( value.Length == 0 ) return null;
		return StringToDouble( value );
	}

	/// <summary>
	/// Hand-rolled parser that ignores everything but digits, '-', '.' and ','. A '-' anywhere
	/// makes the result negative, the first separator starts the fraction, later separators are
	/// ignored, e.g. "1.234,5" gives 1.2345. Exponents are not understood, and null throws.
	/// </summary>
	public static double StringToDouble( string value )
	{
		double cur = 0;
		double sign = 1;
		double fraction = 0;
		bool isFraction = true;
		double q;
		double fracdiv = 1;
		foreach( char s in value.ToCharArray() )
		{
			if( s == '-' ) sign = -1;
			else if( s == '.' || s == ',' ) isFraction = false;
			else if( s >= '0' && s <= '9' )
			{
				q = s - '0';
				if( isFraction )
				{
					cur = (cur * 10) + q;
				}
				else
				{
					fraction = (fraction * 10) + q;
					fracdiv *= 10;
				}
			}
		}
		// Fraction digits are collected as an integer and scaled once at the end, e.g. "2.05"
		// gives 5 / 100 added to 2.
		fraction = fraction / fracdiv;
		cur += fraction;
		return cur * sign;
	}


	public static string ToXmlValue( string source )
		// wandelt die für XML verbotenen Zeichen aus der übergebenen Zeichenkette um
	{
		// vorm & mut nachgeschaut werden, da man sich sonst gegenseitig überschreibt
		source = source.Replace( @"&",  @"&amp;" );
		// '&' must be replaced first; otherwise the '&' in the entities added below would be
		// escaped again.
		source = source.Replace( @"""", @"&quot;" );
		source = source.Replace( @"'",  @"&apos;" );
		source = source.Replace( @"<",  @"&lt;" );
		source = source.Replace( @">",  @"&gt;" );
		return source;
	}


	public static string FromXmlValue( string source )
		// wandelt die für XML verbotenen Zeichen aus der übergebenen Zeichenkette um
	{
		// '&amp;' must be decoded last, so that "&amp;lt;" becomes "&lt;" and not "<".
		source = source.Replace( @"&gt;",   @">" );
		source = source.Replace( @"&lt;",   @"<" );
		source = source.Replace( @"&apos;", @"'" );
		source = source.Replace( @"&quot;", @"""" );
		source = source.Replace( @"&amp;",  @"&" );
		return source;
	}


	public static string ToXmlDate( System.DateTime input )
	{
		return ToXmlDate( input, false );
	}


	public static string ToIsoDate( System.DateTime input )
	// Wandelt ein Datum ins Datenbankformat um.
		// Datenbankformat ist xsd.dateTime
	{
		return ToXmlDate( input, false );
	}

	public static string ToIsoDate( System.DateTime input, bool showMilliseconds )
		// Wandelt ein Datum ins Datenbankformat um.
		// Datenbankformat ist xsd.dateTime
	{
		return ToXmlDate( input, showMilliseconds );
	}

	public static string ToXmlDate( System.DateTime input, bool showMilliseconds )
		// Wandelt ein Datum ins Datenbankformat um.
		// Datenbankformat ist xsd.dateTime
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		// Fixed-width invariant fields give "yyyy-MM-ddTHH:mm:ss[.fff]" with no time zone, e.g.
		// 2004-11-09T15:46:10.159.
		sb.Append( input.Year.ToString( CultureInfo.InvariantCulture ).PadLeft(4, '0') );
		sb.Append( "-" );
		sb.Append( input.Month.ToString( CultureInfo.InvariantCulture ).PadLeft(2, '0') );
		sb.Append( "-" );
		sb.Append( input.Day.ToString( CultureInfo.InvariantCulture ).PadLeft(2, '0') );
		sb.Append( "T" );
		sb.Append( input.Hour.ToString( CultureInfo.InvariantCulture ).PadLeft(2, '0') );
		sb.Append( ":" );
		sb.Append( input.Minute.ToString( CultureInfo.InvariantCulture ).PadLeft(2, '0') );
		sb.Append( ":" );
		sb.Append( input.Second.ToString( CultureInfo.InvariantCulture).PadLeft(2, '0') );
		if( showMilliseconds )
		{
			sb.Append( "." );
			sb.Append( input.Millisecond.ToString( CultureInfo.InvariantCulture ).PadLeft(3, '0') );
		}
		return sb.ToString();
	}
	
	
	public static DateTime FromXmlDate( string isoDate, DateTime defaultValue )
		// Wandelt einen String, der nach dem Datenbankformat formatiert wurde, in ein
		// DateTime - Element
		// Datenbankformat ist ein xsd.dateTime
	{
		DateTime? result = FromXmlDateNullable( isoDate );
		if( result.HasValue ) return result.Value;
		return defaultValue;
	}


	public static DateTime FromXmlDate( string isoDate )
	{
		DateTime? result = FromXmlDateNullable( isoDate );
		if( result.HasValue ) return result.Value;
		return new DateTime( 1900, 1, 1 );
	}

	public static DateTime? FromXmlDateNullable( string isoDate )
	// Wandelt einen String, der nach dem Datenbankformat formatiert wurde, in ein
	// DateTime - Element
	// Datenbankformat ist ein xsd.dateTime
	{
		// All spaces are removed before parsing, so a space-separated date and time runs together
		// and loses its time part.
		isoDate = isoDate.Replace( " ", "" );
		isoDate = isoDate.ToUpperInvariant();
		if( isoDate.Length == 0 ) return null;
		// A year of "0000" is treated as no date. Input of 1 to 3 characters throws here instead
		// of returning null.
		if( isoDate.Substring(0, 4) == "0000" ) return null ;
		// isoDate := 2004-11-09T15:46:10.159
		// isoDate := 2004-10-25
		// isoDate := 0000-
		string[] isoParts = isoDate.Split('T'); // isoParts := 2004-11-09T15:46:10.159
		// isoParts := 2004-10-25

		//Datum auswerten
		string isoDatePart = isoParts[0]; // isoDatePart := 2004-11-09
		// isoDatePart := 2004-10-25
		string[] isoDateParts = isoDatePart.Split('-');
		if( isoDateParts.Length != 3 ) return null;
        
		string isoYear = isoDateParts[0];
		string isoMonthPart = isoDateParts[1];    // := 11
		// := 10
		string isoMonth = isoMonthPart.TrimStart('0');
		string isoDayPart = isoDateParts[2];
		string isoDay = isoDayPart.TrimStart('0');

		//Zeit auswerten
		string isoTimePart = "12:00:00";
		if( isoParts.Length > 1 )
			isoTimePart = isoParts[1];

		// A trailing time zone suffix or offset is dropped and the clock time is kept as given.
		int isoZone = isoTimePart.IndexOfAny( new char[] { 'Z', '+', '-' } );
		if( isoZone >= 0 )
			isoTimePart = isoTimePart.Substring( 0, isoZone );

		// Fraction digits are scaled to milliseconds, so ".5" means 500 ms; digits after the
		// third are dropped.
		string[] isoTimeMSec = isoTimePart.Split('.');
		string isoMSec = "0";
		if( isoTimeMSec.Length > 1 )
			isoMSec = isoTimeMSec[1].PadRight( 3, '0' ).Substring( 0, 3 );

		string[] isoTime = isoTimeMSec[0].Split(':');
		string isoHour = "0";
		string isoMinute = "0";
		string isoSecond = "0";
		
		if( isoTime.Length > 2 )
		{
			isoHour   = isoTime[0];
			isoMinute = isoTime[1];
			isoSecond = isoTime[2];
		}
		DateTime? result;
		try
		{
			// Only format and overflow errors are caught. Out-of-range values such as month 13
			// throw ArgumentOutOfRangeException to the caller.
			result = new DateTime(
				Convert.ToInt32(isoYear, CultureInfo.InvariantCulture  ),
				Convert.ToInt32(isoMonth, CultureInfo.InvariantCulture ), 
				Convert.ToInt32(isoDay, CultureInfo.InvariantCulture   ),
				Convert.ToInt32(isoHour, CultureInfo.InvariantCulture  ),
				Convert.ToInt32(isoMinute, CultureInfo.InvariantCulture),
				Convert.ToInt32(isoSecond, CultureInfo.InvariantCulture),
				Convert.ToInt32(isoMSec, CultureInfo.InvariantCulture  ) );
		}
		catch( FormatException )
		{
			result = null;
		}
		catch( OverflowException )
		{
			result = null;
		}
		return result;
	}

	
	private static int IsMonth( string v )
	{
		// English and Dutch/German three-letter month abbreviations; any other text gives -1,
		// which later makes StringToDate return null.
		switch( v.ToLower( CultureInfo.InvariantCulture ) )
		{
			case "jan":
				return 1;
			case "feb":
				return 2;
			case "mar": case "mrz":
				return 3;
			case "apr":
				return 4;
			case "may": case "mei":
				return 5;
			case "jun":
				return 6;
			case "jul":
				return 7;
			case "aug":
				return 8;
			case "sep":
				return 9;
			case "oct": case "okt":
				return 10;
			case "nov":
				return 11;
			case "dec":
				return 12;
		}
		return -1;
	}

	public enum DateFormat
	{
		dmy,
		mdy
	}

	public static DateTime? StringToDate( string value )
		// Converts the string value to its datetime equivalent
		// returns null, if string value is invalid
	{
		return StringToDate( value, DateFormat.dmy );
	}
	
	public static DateTime? StringToDate( string value, DateFormat dmy )
		// Converts the string value to its datetime equivalent
		// returns null, if string value is invalid
	{
		int p1;
		int p2;
		int p3;
		int day = 0;
		int month = 0;
		int year = 0;

		// Patterns are tried in a fixed order and the first match wins. Regex.Match is unanchored,
		// so each pattern may match inside longer text.
		value = value.ToLower( CultureInfo.InvariantCulture );
		
		// we have some predefined formats
		// xml
		Match m = Regex.Match( value, @"(\d{4})[-/](\d{2})[-/](\d{2})" );
		if( m.Success )
		{
			year    = StringToInt( m.Groups[1].Value );
			month   = StringToInt( m.Groups[2].Value );
			day     = StringToInt( m.Groups[3].Value );
		}
		else
		{
			m = Regex.Match( value, @"(\d+)[ -/,]+([a-z]+)[ -/,]+(\d+)" );
			if( m.Success )
			{
				day   = StringToInt( m.Groups[1].Value );
				month = IsMonth( m.Groups[2].Value );
				year  = StringToInt( m.Groups[3].Value );
				// Two-digit years pivot at 50: 49 becomes 2049 and 50 becomes 1950.
				if( year < 100 )
				{
					year += 1900;
					if( year < 1950 ) year += 100;
				}
			}
			else
			{
				m = Regex.Match( value, @"([a-z]+)[ -/,]+(\d+)[ -/,]+(\d+)" );
				if( m.Success )
				{
					day   = StringToInt( m.Groups[2].Value );
					month = IsMonth( m.Groups[1].Value );
					year  = StringToInt( m.Groups[3].Value );
					if( year < 100 )
					{
						year += 1900;
						if( year < 1950 ) year += 100;
					}
				}
				else
				{
					m = Regex.Match( value, @"(\d+)([a-z]+)(\d+)" );
					if( m.Success )
					{
						day   = StringToInt( m.Groups[1].Value );
						month = IsMonth( m.Groups[2].Value );
						year  = StringToInt( m.Groups[3].Value );
						if( year < 100 )
						{
							year += 1900;
							if( year < 1950 ) year += 100;
						}
					}
					else
					{
						m = Regex.Match( value, @"(\d+)[ -/,]+(\d+)[ -/,]+(\d+)" );
						if( m.Success )
						{
							p1 = StringToInt( m.Groups[1].Value );
							p2 = StringToInt( m.Groups[2].Value );
							p3 = StringToInt( m.Groups[3].Value );
							if( dmy == DateFormat.mdy )
							{
								day   = p2;
								month = p1;
								year  = p3;				
							}
							else
							{
								day   = p1;
								month = p2;
								year  = p3;		
							}
							if( year < 100 )
							{
								year += 1900;
								if( year < 1950 ) year += 100;
							}
						}
						else
						{
							// An eight-digit block is read as DDMMYYYY or MMDDYYYY depending on
							// the format argument.
							m = Regex.Match( value, @"\s*(\d{8})\s*" );
							if( m.Success )
							{
								p1 = StringToInt( m.Groups[1].Value.Substring( 0, 2 ) );
								p2 = StringToInt( m.Groups[1].Value.Substring( 2, 2 ) );
								p3 = StringToInt( m.Groups[1].Value.Substring( 4, 4 ) );
								if( dmy == DateFormat.mdy )
								{
									day   = p2;
									month = p1;
									year  = p3;				
								}
								else
								{
									day   = p1;
									month = p2;
									year  = p3;		
								}
							}
							else
							{
								// A six-digit block has a two-digit year and uses the same pivot
								// at 50.
								m = Regex.Match( value, @"\s*(\d{6})\s*" );
								if( m.Success )
								{
									p1 = StringToInt( m.Groups[1].Value.Substring( 0, 2 ) );
									p2 = StringToInt( m.Groups[1].Value.Substring( 2, 2 ) );
									p3 = StringToInt( m.Groups[1].Value.Substring( 4, 2 ) );
									p3 += 1900;
									if( p3 < 1950 ) p3 += 100;
									if( dmy == DateFormat.mdy )
									{
										day   = p2;
										month = p1;
										year  = p3;				
									}
									else
									{
										day   = p1;
										month = p2;
										year  = p3;		
									}
								}
							}
						}
					}
				}
			}
		}
		// swap day and month
		if( month > 12 && day < 13 )
		{
			p1    = day;
			day   = month;
			month = p1;
		}
		int daysInMonth;
		DateTime dt;
		// Range and days-in-month checks return null instead of throwing; year 0 or a year above
		// 9999 still throws from DaysInMonth, because that call sits outside the try.
		if( day > 0 && day < 32 && month > 0 && month < 13  )
		{
			daysInMonth = DateTime.DaysInMonth( year, month );
			if( day > daysInMonth ) return null;
			try
			{
				dt = new DateTime( year, month, day );
			}
			catch( ArgumentOutOfRangeException )
			{
				return null;
			}			
		}
		else
		{
			return null;
		}
		return dt;
	}


	
	public static decimal? FromXmlDecimal( string value )
	// Wandelt einen String mit einer Zahl - Xml - Element in ein nullable decimal - Element
	{
		if( value == null ) return null;
		if( value.Length == 0 ) return null;
		decimal tempdecimal;
		if( Decimal.TryParse( value, NumberStyles.Any, CultureInfo.InvariantCulture, out tempdecimal ) )
			return tempdecimal;
		else
			return null;
	}




	public static string ToXmlDecimal( decimal? value )
	{
		if( !value.HasValue )
			return "";
		else
			return value.Value.ToString( CultureInfo.InvariantCulture );
	}

	public static string ToXmlNumber( int? value )
	{
		if( !value.HasValue ) return "";
		return value.Value.ToString( CultureInfo.InvariantCulture );
	}


	public static int? FromXmlNumber( string value )
	// Wandelt einen String mit einer Zahl - Xml - Element in ein nullable int - Element
	{
		if( value == null ) return null;
		if( value.Length == 0 ) return null;
		int tempint;
		if( int.TryParse( value, NumberStyles.Any, CultureInfo.InvariantCulture, out tempint ) )
			return tempint;
		else
			return null;
	}


	public static int UnixTimeToSeconds( DateTime dt )
	{
		long lDt = dt.Ticks;
		lDt /= 10000000;
		// 62135596800 is the number of seconds from 0001-01-01 to 1970-01-01, so this gives Unix
		// seconds, ignoring DateTime.Kind. Convert.ToInt32 throws for dates after January 2038.
		lDt -= 62135596800;
		return Convert.ToInt32( lDt );
	}

	public static DateTime SecondsToUnixTime( int seconds )
	{
		long lSeconds;
		try
		{
			lSeconds = Convert.ToInt64( seconds );
		}
		catch( FormatException )
		{
			lSeconds = 0;
		}
		catch( OverflowException )
		{
			lSeconds = 0;		
		}
		// Adds the same epoch offset back in and converts seconds to 100 ns ticks; the result has
		// Kind Unspecified.
		lSeconds += 62135596800; 
		lSeconds *= 10000000;
		return new DateTime( lSeconds );
	}


	public static bool IsNumeric( string s )
	{
		// Digits only, with optional surrounding spaces: "12" is true, "a1", "-1" and "1.5" are
		// false. This differs from IsNumeric(object), which parses.
		return reNumeric.IsMatch( s );
	}


	private static readonly Regex reInt = new Regex( @"\s*\-?\d+" );
	private static readonly Regex reNumeric = new Regex( @"^\s*\d+\s*$", RegexOptions.Compiled );
}
}
