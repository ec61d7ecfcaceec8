/*
 * Helpers for XML text: converting DateTime to and from a fixed yyyy-MM-ddTHH:mm:ss layout,
 * escaping and unescaping the five predefined entities, and building a single element whose
 * content and attribute values pass through EncodeValue.
 */
using System;
using System.Text;

namespace MelriNor.Xml {
    public static class Utils {
        #region DateTime conversions

        /// <summary>
        /// No time zone or fraction is written, and XmlDateToDateTime reads the same fixed offsets
        /// back.
        /// </summary>
        public static string DateTimeToXmlDate(DateTime dt) {
            return dt.Year.ToString().PadLeft(4, '0') + "-" +
                    dt.Month.ToString().PadLeft(2, '0') + "-" +
                    dt.Day.ToString().PadLeft(2, '0') + "T" +
                    dt.Hour.ToString().PadLeft(2, '0') + ":" +
                    dt.Minute.ToString().PadLeft(2, '0') + ":" +
                    dt.Second.ToString().PadLeft(2, '0');
        }

        public static DateTime? XmlDateToNullableDateTime(string xml) {
            if (xml.Length == 0) {
                return null;
            }
            return XmlDateToDateTime(xml);
        }

        /// <summary>
        /// Parts are read by position, not by separator, and a shorter string keeps the defaults:
        /// 10 characters give midnight, and fewer than 10 keep year 2000, month 1, day 1.
        /// </summary>
        public static DateTime XmlDateToDateTime(string xml) {
            int year = 2000;
            int month = 1;
            int day = 1;
            int hour = 0;
            int minute = 0;
            int second = 0;
            if (xml.Length >= 10) {
                int.TryParse(xml.Substring(0, 4), out year);
                int.TryParse(xml.Substring(5, 2), out month);
                int.TryParse(xml.Substring(8, 2), out day);
            }
            if (xml.Length >= 13) {
                int.TryParse(xml.Substring(11, 2), out hour);
            }

            if (xml.Length >= 16) {
                int.TryParse(xml.Substring(14, 2), out minute);
            }

            if (xml.Length >= 19) {
                int.TryParse(xml.Substring(17, 2), out second);
            }

            // A failed TryParse leaves 0, so a non-numeric year or month makes the constructor
            // throw, as does month 13; either case returns the 1900 fallback instead.
            try {
                return new DateTime(year, month, day, hour, minute, second);
            } catch (Exception) {
            }
            return new DateTime(1900, 01, 01, 0, 0, 0);
        }


        #endregion


        public static string EncodeValue(string value) {
            if (value == null) {
                return "";
            }
            // & goes first, because escaping it after < would turn the freshly made &lt; into
            // &amp;lt;.
            value = value.Replace("&", "&amp;");
            value = value.Replace("<", "&lt;");
            value = value.Replace(">", "&gt;");
            value = value.Replace("'", "&apos;");
            value = value.Replace("\"", "&quot;");
            return value;
        }

        public static string DecodeValue(string value) {
            if (value == null) {
                return "";
            }
            // &amp; is decoded last, so the input "&amp;lt;" becomes "&lt;" rather than "<".
            value = value.Replace("&lt;", "<");
            value = value.Replace("&gt;", ">");
            value = value.Replace("&apos;", "'");
            value = value.Replace("&quot;", "\"");
            value = value.Replace("&amp;", "&");
            return value;
        }

        /// <summary>
        /// Unlike TaggedXmlValue, a null value yields no element at all rather than an empty one.
        /// </summary>
        public static string TaggedXmlValue2(string tag, object value) {
            if (value != null) {
                return TaggedXmlValue(tag, value);
            }
            return "";
        }

        /// <summary>
        /// Attributes are name, value pairs, and a trailing unpaired entry is skipped because the
        /// loop stops at Length - 1; tag and attribute names are written as given and only values
        /// are escaped.
        /// </summary>
        public static string TaggedXmlValue(string tag, object value, params string[] attributes) {
            string stringValue = "";
            if (value == null) {
                value = "";
            }

            switch (Type.GetTypeCode(value.GetType())) {
                case TypeCode.Boolean:
                    stringValue = (bool)value ? "true" : "false";
                    break;
                case TypeCode.DateTime:
                    DateTime dt = (DateTime)value;
                    stringValue = Conversions.ToXmlDate(dt);
                    break;
                // Double and decimal ToString follow the current culture, so a comma decimal mark
                // such as 1,5 is turned into 1.5.
                case TypeCode.Double:
                case TypeCode.Decimal:
                    stringValue = value.ToString().Replace(',', '.');
                    break;
                default:
                    stringValue = value.ToString();
                    break;
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("<" + tag);
            if (attributes != null) {
                for (int i = 0; i < attributes.Length - 1; i += 2) {
                    sb.Append(" " + attributes[i] + "=\"" + EncodeValue(attributes[i + 1]) + "\"");
                }
            }
            sb.Append(">" + EncodeValue(stringValue) + "</" + tag + ">");
            return sb.ToString();
        }
    }
}
