using System.Globalization;
using MelriNor;

namespace CommonTypes.Format
{
  /// <summary>
  /// How numbers and dates are shown to the user. Numbers get DecimalSeparator, an optional
  /// ThousandSeparator and DecimalPositions decimals (-1: as many as needed); a non-empty
  /// NumberPattern replaces that. Dates use DatePattern, date-times add TimePattern. DateFormat is
  /// the day/month order used when reading dates typed by the user.
  /// </summary>
  public class DataFormat
  {
    public char DecimalSeparator;
    public string NumberPattern;
    public string DatePattern;
    public string TimePattern;
    public Conversions.DateFormat DateFormat;
    public string ThousandSeparator;
    public int DecimalPositions = 2;

    /// <summary>
    /// Dates and month names are written in Dutch.
    /// </summary>
    private static readonly CultureInfo Dutch = new CultureInfo("nl-NL");

    public DataFormat(char decimalSeparator, string numberPattern, string datePattern, string timePattern, Conversions.DateFormat dateFormat)
      : this(decimalSeparator, numberPattern, datePattern, timePattern, dateFormat, "")
    {
    }

    public DataFormat(char decimalSeparator, string numberPattern, string datePattern, string timePattern, Conversions.DateFormat dateFormat, string thousandSeparator)
    {
      DecimalSeparator = decimalSeparator;
      NumberPattern = numberPattern;
      DatePattern = datePattern;
      TimePattern = timePattern;
      DateFormat = dateFormat;
      ThousandSeparator = thousandSeparator;
    }

    /// <summary>
    /// Dutch defaults: 1234,50 and 31-12-2024 23:59. A new instance is made on each read, so
    /// changing DecimalPositions on one does not change the others.
    /// </summary>
    public static DataFormat DefaultFormat
    {
      get { return new DataFormat(',', "", "dd-MM-yyyy", "HH:mm", Conversions.DateFormat.dmy); }
    }

    /// <summary>
    /// Example: 1234.5 with ',' and "." and 2 positions gives "1.234,50"; halves are rounded away
    /// from zero.
    /// </summary>
    internal string Format(decimal value)
    {
      NumberFormatInfo nfi = (NumberFormatInfo)NumberFormatInfo.InvariantInfo.Clone();
      nfi.NumberDecimalSeparator = DecimalSeparator.ToString();
      nfi.NumberGroupSeparator = ThousandSeparator;
      if (NumberPattern.Length > 0)
        return value.ToString(NumberPattern, nfi);
      if (DecimalPositions < 0)
        return value.ToString("#,##0.############################", nfi);
      return value.ToString("N" + DecimalPositions.ToString(CultureInfo.InvariantCulture), nfi);
    }

    /// <summary>
    /// Without a DatePattern the order of DateFormat decides: dd-MM-yyyy or MM-dd-yyyy. The time
    /// is added only when asked for and TimePattern is set.
    /// </summary>
    internal string Format(System.DateTime value, bool withTime)
    {
      string pattern = DatePattern;
      if (pattern.Length == 0)
        pattern = (DateFormat == Conversions.DateFormat.mdy) ? "MM-dd-yyyy" : "dd-MM-yyyy";
      if (withTime && TimePattern.Length > 0)
        pattern += " " + TimePattern;
      return value.ToString(pattern, Dutch);
    }
  }
}
