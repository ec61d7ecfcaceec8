/*
 * Turns one column condition into SQL text. WhereClause keeps a column name, a match type, a list
 * of values and a flag saying whether the values are strings; ToString picks a builder by match
 * type. String values pass through Database.EscapeString or EscapeStringLike, and numeric values
 * through FormatNumber, which lets finite numbers through as written and escapes anything else as
 * a string. The column name is inserted as given, and match types the switch does not list give
 * empty text.
 */
using System;
using System.Globalization;
using System.Text;

using CommonTypes.Exceptions;
using CommonTypes.Clauses;


using MelriNor.Data;

namespace Renterel.DataLayer
{
    /// <summary>
    /// Subclasses must give their SQL through ToString, so a WhereItem can be concatenated straight
    /// into a query.
    /// </summary>
    abstract class WhereItem
    {
        public override abstract string ToString();
    }
    class WhereClause : WhereItem
    {
        string _columnName;
        StringCollection _fieldValue;
        ClauseMatchType _matchType;
        bool _valueIsString;

        /// <summary>
        /// isString chooses between quoted, escaped output and numeric formatting in every builder
        /// below.
        /// </summary>
        internal WhereClause(string columnName, ClauseMatchType matchType, StringCollection fieldValue, bool isString)
        {
            _columnName = columnName;
            _fieldValue = fieldValue;
            _matchType = matchType;
            _valueIsString = isString;
        }

        public override string ToString()
        {
            return CreateWhereClause();
        }

        #region SQLite specific methods and constants
        private string CreateWhereClause()
        {
            StringBuilder b = new StringBuilder();
            // Any match type not listed falls through and gives an empty string.
            switch (_matchType)
            {
                // Ignores the values entirely and only needs the column name.
                case ClauseMatchType.DummyInt:
                    b.Append(_columnName + " >=0 ");
                    break;
                case ClauseMatchType.Equals:
                    b.Append(this.CreateSingleMatch(" = "));
                    break;
                case ClauseMatchType.GreaterThan:
                    b.Append(this.CreateSingleMatch(" > "));
                    break;
                case ClauseMatchType.LessThan:
                    b.Append(this.CreateSingleMatch(" < "));
                    break;
                case ClauseMatchType.GreaterThanOrEqual:
                    b.Append(this.CreateSingleMatch(" >= "));
                    break;
                case ClauseMatchType.LessThanOrEqual:
                    b.Append(this.CreateSingleMatch(" <= "));
                    break;
                case ClauseMatchType.NotEqual:
                    b.Append(this.CreateSingleMatch(" <> "));
                    break;

                case ClauseMatchType.Contains:
                    b.Append(this.CreateContains(ClauseMatchType.Contains));
                    break;
                case ClauseMatchType.ContainsAND:
                    b.Append(this.CreateContains(ClauseMatchType.ContainsAND));
                    break;
                case ClauseMatchType.NotContains:
                    b.Append(CreateContains(ClauseMatchType.NotContains));
                    break;
                case ClauseMatchType.StartsWith:
                    b.Append(this.CreateStartsWith());
                    break;
                

                 //For sets.
                case ClauseMatchType.ListMatch:
                case ClauseMatchType.NotListMatch:
                    b.Append(this.CreateMultipleMatch(_matchType));
                    break;
                // The value list, or a NULL column.
                case ClauseMatchType.ListMatchOrNull:
                    // The parentheses keep the OR from mixing with a surrounding AND. With no
                    // values this gives "( 0=1 OR col IS NULL)", which matches only NULL rows.
                    b.Append("(" + this.CreateMultipleMatch(ClauseMatchType.ListMatch) + " OR " + _columnName + " IS NULL)");
                    break;
                case ClauseMatchType.IsNotNull:
                    b.Append(_columnName + " IS NOT NULL");
                    break;
                case ClauseMatchType.IsNull:
                    b.Append(_columnName + " IS NULL");
                    break;

                // Shares the prefix match with StartsWith.
                case ClauseMatchType.Path:
                    b.Append(this.CreateStartsWith());
                    break;

                case ClauseMatchType.NotEmpty:
                    // For non-string columns nothing is written and the condition comes out empty.
                    if (_valueIsString)
                        b.Append("(" + _columnName + " IS NOT NULL AND " + _columnName + "<>'')");
                    break;
                case ClauseMatchType.Range:
                     b.Append(this.CreateRangeMatch(true));
                     break;
                 case ClauseMatchType.NotInRange:
                     b.Append(this.CreateRangeMatch(false));
                     break;
            }
            return b.ToString();
        }
 
        /// <summary>
        /// Needs exactly two values, or it returns "". Numeric values ["1", " 5"] give "col BETWEEN
        /// 1 AND 5", because FormatNumber trims them.
        /// </summary>
        private string CreateRangeMatch(bool contains)
        {
            string v = "";
            if (_fieldValue.Count == 2)
            {
                if (_valueIsString)
                    if (contains)
                        v = _columnName + " BETWEEN " + Database.EscapeString(_fieldValue[0]) + " AND " + Database.EscapeString(_fieldValue[1]);
                    else
                        v = _columnName + " NOT BETWEEN " + Database.EscapeString(_fieldValue[0]) + " AND " + Database.EscapeString(_fieldValue[1]);
                else
                    if (contains)
                        v = _columnName + " BETWEEN " + FormatNumber(_fieldValue[0]) + " AND " + FormatNumber(_fieldValue[1]);
                    else
                        v = _columnName + " NOT BETWEEN " + FormatNumber(_fieldValue[0]) + " AND " + FormatNumber(_fieldValue[1]);
                    
            }
            return v;
        }

        /// <summary>
        /// Each value becomes a prefix match LIKE 'value%', and several values are joined by OR. An
        /// empty list gives "".
        /// </summary>
        private string CreateStartsWith()
        {
            string v = "";
            char escapeChar = '\\';
            if (_fieldValue.Count > 0)
            {
                for (int i = 0; i < _fieldValue.Count; i++)
                {
                    if (i > 0) v += " OR ";
                    // The same escape character goes to EscapeStringLike and into the ESCAPE
                    // clause, so the two must change together.
                    v += _columnName + " LIKE '" + Database.EscapeStringLike(_fieldValue[i], escapeChar) + "%' ESCAPE " + Database.EscapeString(escapeChar.ToString());
                }
            }
            return v;
        }

        /// <summary>
        /// Contains joins per-value LIKE '%v%' tests with OR, ContainsAND with AND, and NotContains
        /// joins NOT LIKE tests with AND, so no value may appear. An empty list gives LIKE '%' or
        /// NOT LIKE '%' on the column.
        /// </summary>
        private string CreateContains(ClauseMatchType clauseMatchType)
        {
            string v = "";
            char escapeChar = '\\';
            switch (clauseMatchType)
            {
                case ClauseMatchType.Contains: //Check for "OR" operator
                    if (_fieldValue.Count > 0)
                    {
                        for (int i = 0; i < _fieldValue.Count; i++)
                        {
                            if (i > 0) v += " OR ";
                            v += _columnName + " LIKE '%" + Database.EscapeStringLike(_fieldValue[i], escapeChar) + "%' ESCAPE " + Database.EscapeString(escapeChar.ToString());
                        }
                    }
                    else
                        v += _columnName + " LIKE '%'";
                    break;
                case ClauseMatchType.ContainsAND: //Check for "AND" operator
                    if (_fieldValue.Count > 0)
                    {
                        for (int i = 0; i < _fieldValue.Count; i++)
                        {
                            if (i > 0) v += " AND ";
                            v += _columnName + " LIKE '%" + Database.EscapeStringLike(_fieldValue[i], escapeChar) + "%' ESCAPE " + Database.EscapeString(escapeChar.ToString());
                        }
                    }
                    else
                        v += _columnName + " LIKE '%'";
                    break;
                case ClauseMatchType.NotContains: //Check for "AND" operator
                    if (_fieldValue.Count > 0)
                    {
                        for (int i = 0; i < _fieldValue.Count; i++)
                        {
                            if (i > 0) v += " AND ";
                            v += _columnName + " NOT LIKE '%" + Database.EscapeStringLike(_fieldValue[i], escapeChar) + "%' ESCAPE " + Database.EscapeString(escapeChar.ToString());
                        }
                    }
                    else
                        v = _columnName + " NOT LIKE '%'";
                    break;
            }
            return v;
        }

        /// <summary>
        /// A numeric match uses only the first value. With no values, a string match compares with
        /// '' and a numeric match gives "".
        /// </summary>
        private string CreateSingleMatch(string matchSign)
        {
            string v = "";
            if (_fieldValue.Count > 0)
                if (_valueIsString)
                    v = _columnName + matchSign + _fieldValue.ToString(',', '\'', "''", 0);
                else
                    v = _columnName + matchSign + FormatNumber(_fieldValue[0]);
            else
                if (_valueIsString)
                    v = _columnName + matchSign + "''";

            return v;
        }

        /// <summary>
        /// String lists are escaped as a whole through Database.EscapeString; numeric lists go
        /// through FormatNumbers.
        /// </summary>
        private string CreateMultipleMatch(ClauseMatchType clauseMatchType)
        {
            string v = "";
            switch (clauseMatchType)
            {
                case ClauseMatchType.ListMatch:
                    // An empty set gives " 0=1", which is always false; an empty NotListMatch gives "
                    // 1=1", which is always true. This keeps "IN ()" out of the SQL.
                    if (_fieldValue.Count == 0)
                        v = " 0=1";
                    else
                        if (_valueIsString)
                            v = _columnName + " IN (" + Database.EscapeString(_fieldValue) + ")";
                        else
                            v = _columnName + " IN (" + FormatNumbers(_fieldValue) + ")";
                    break;
                case ClauseMatchType.NotListMatch:
                    if (_fieldValue.Count == 0)
                        v = " 1=1";
                    else
                        if (_valueIsString)
                            v = _columnName + " NOT IN (" + Database.EscapeString(_fieldValue) + ")";
                        else
                            v = _columnName + " NOT IN (" + FormatNumbers(_fieldValue) + ")";
                    break;
            }
            return v;
        }

        /// <summary>
        /// NumberStyles.Float allows surrounding spaces, a sign, a decimal point and an exponent
        /// but no thousands separators. " 42 " gives "42" and "1e3" stays "1e3", while "12,5" and
        /// "NaN" fail the test and go out as escaped strings. Null is escaped as an empty string.
        /// </summary>
        private static string FormatNumber(string value)
        {
            double d;
            if (value != null
                && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d)
                && !double.IsNaN(d) && !double.IsInfinity(d))
                return value.Trim();
            return Database.EscapeString(value ?? "");
        }

        /// <summary>
        /// Values are joined by commas with no spaces. Each value is checked on its own, so ["1",
        /// "x"] gives "1," followed by "x" as an escaped string.
        /// </summary>
        private static string FormatNumbers(StringCollection values)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < values.Count; i++)
            {
                if (i > 0) sb.Append(',');
                sb.Append(FormatNumber(values[i]));
            }
            return sb.ToString();
        }
        #endregion
    }
}
