/*
 * Evaluates small report expressions and fills bracketed placeholders in text. Tokenize turns an
 * expression into a string of @N markers that index the tokens list. ParseFormula folds each
 * innermost parenthesised group into a further formula token. ParseFormula1 then splits the marker
 * string at operators, passing operand pairs to Calc, Logical or Compare, and resolving leaf
 * markers as literals, through Func or through the TokenValue callback; ParseCondition reduces the
 * result to a bool. ParseModifiers, reached through the nested ParseCode2 and the static
 * ParseCodes, formats an entity field according to the letters after a colon, while the instance
 * ParseCode substitutes raw callback values. The tokens list and TokenValue are instance state
 * replaced by each public entry call, and Tokenize must have run before ParseFormula1 reads any
 * marker.
 */
using System;
using System.Collections.Generic;
using System.Web;
using MelriNor;
using Misc = MelriNor.Misc;
using CommonTypes;
using CommonTypes.Entities;
using CommonTypes.Format;
using System.Text.RegularExpressions;
using Decimal = CommonTypes.Entities.Decimal;
using DateTime = CommonTypes.Entities.DateTime;

namespace Renterel.BusinessLayer.Report
{
    public class ConditionParser2
    {
        /// <summary>
        /// Resolves a variable name, meaning the text of a var token, to its value. ParseCode
        /// invokes TokenValue directly, so the protected ParseFormula relies on a public entry
        /// point having set the callback first.
        /// </summary>
        public delegate object GetValue(string key);
        public GetValue TokenValue;

        public class Token
        {
            public string text;
            public string type;
            public object value;
        }
        private List<Token> tokens;
        /// <summary>
        /// Group names of the tokenizer regex in group-number order, so ReplaceToken can map the
        /// index of a successful group to a token type.
        /// </summary>
        private string[] groupNames;

        /// <summary>
        /// Truthiness of the result: null is false, a bool is used as is, a string is true when
        /// non-empty, int, decimal, Decimal and Money are true when non-zero, and any other
        /// non-null value, such as a Date, is true.
        /// </summary>
        public bool ParseCondition(string p, GetValue gv)
        {
            TokenValue = gv;

            bool ret = false;
            object r = ParseFormula(p);
            if (r != null)
            {
                if (r is bool)
                    ret = (bool)ParseFormula(p);
                else if (r is string)
                    ret = (r.ToString().Length != 0);
                else if (r is int)
                    ret = (int)r != 0;
                else if (r is decimal)
                    ret = (decimal)r != decimal.Zero;
                else if (r is Decimal)
                    ret = ((Decimal)r).Value != decimal.Zero;
                else if (r is Money)
                    ret = ((Money)r).Value != decimal.Zero;
                else
                    ret = true;
                return ret;
            }
            return false;
        }

        /// <summary>
        /// Installs the callback and returns the raw value, which may be an int, Decimal, Money,
        /// string, bool, null or whatever the callback returned.
        /// </summary>
        public object ParseFormula(string p, GetValue gv)
        {
            TokenValue = gv;
            return ParseFormula(p);
        }

        /// <summary>
        /// Parentheses are not tokens, so they survive Tokenize as literal characters around the
        /// markers and are handled here.
        /// </summary>
        protected object ParseFormula(string formula)
        {
            string pf = Tokenize(formula);
            // Matches an innermost group: a parenthesis pair with at least one character and no
            // other parenthesis inside.
            Regex prx = new Regex(@"\(([^\(\)]+)\)");
            // Each pass folds one innermost group into a new formula token, working outward.
            // Example: "(a+(b*2))" tokenizes to "(@0@1(@2@3@4))"; the first pass adds @5 =
            // "@2@3@4" giving "(@0@1@5)", the second adds @6 = "@0@1@5" giving "@6".
            while (true)
            {
                Match m = prx.Match(pf);
                if (!m.Success)
                    break;

                string tkn = "";
                // The pattern needs at least one character, so this holds for every match; the
                // index is taken before Add, so it equals the new token's position.
                if (m.Groups[1].Value.Length > 0)
                {
                    tkn = "@" + tokens.Count.ToString();

                    Token tk = new Token();
                    tk.type = "formula";
                    tk.text = m.Groups[1].Value;
                    tokens.Add(tk);
                }
                // The marker replaces the whole group including its parentheses, so the loop ends
                // once no pair is left. A function call keeps its name marker in front:
                // "@0(@1,@2)" becomes "@0@3", which ParseFormula1 reads as name plus parameter
                // list.
                pf = (m.Index > 0 ? pf.Substring(0, m.Index) : "") + tkn + (m.Index + m.Length < pf.Length ? pf.Substring(m.Index + m.Length) : "");
            }

            return ParseFormula1(pf);
        }

        protected string Tokenize(string s)
        {
            // Alternatives are tried in order and case-insensitively, so == and <> win over = and
            // <, and/or win over a variable name, and a number wins over a variable. ABS or SUBSTR
            // becomes a func only when a "(" follows, otherwise it is a variable. Quoted text
            // keeps its escape sequences as written; a bracketed var may contain dots, colons and
            // parentheses.
            Regex rx = new Regex(@"(?:'(?<string>(?:(?:\\')|(?:\\)|(?:[^']))*)')|(?:""(?<string>(?:(?:\\"")|(?:\\)|(?:[^""]))*)"")" +
                @"|(?<comparison>==|!=|<>|>=|<=|>|<|!|=)" +
                @"|(?<calc1>\*|\/)" +
                @"|(?<calc2>\+|\-)" +
                @"|(?<logical>\b(?:and|or)\b)" + 
                @"|(?:\[(?<var>[\w\.\:\(\)]+)\])" +
                @"|(?<number>\d+(?:\.\d+)?)" +
                @"|(?:(?<func>ABS|SUBSTR)\s*(?=\())" +
                @"|(?<var>[\w\.\:]+)" +
                @"|(?<whitespace>\s+)"
                , RegexOptions.IgnoreCase);

            // Reset on every call, so markers from an earlier formula mean nothing afterwards.
            tokens = new List<Token>();
            groupNames = rx.GetGroupNames();
            // Example: "[Qty] * 2 > 10" becomes "@0@1@2@3@4", with the spaces dropped and the
            // tokens var Qty, calc1 *, number 2, comparison > and number 10.
            return rx.Replace(s, ReplaceToken);
        }

        /// <summary>
        /// Every capturing group in the regex is named, so group number i lines up with
        /// groupNames[i], and the first successful group gives the token type. Whitespace returns
        /// an empty replacement and adds no token, which keeps the indexes consecutive.
        /// </summary>
        protected string ReplaceToken(Match m)
        {
            int index = tokens.Count;
            Token token = new Token();

            for (int i = 1; i < m.Groups.Count; i++)
            {
                if (m.Groups[i].Success)
                {
                    if (groupNames[i] == "whitespace")
                        return "";
                    token.type = groupNames[i];
                    token.text = m.Groups[i].Value;
                    break;
                }
            }

            tokens.Add(token);
            return "@" + index.ToString();
        }

        /// <summary>
        /// Splits at the loosest operator found, in this order: the last + or -, the last * or /,
        /// the first and/or, the first comparison. Taking the last arithmetic operator makes it
        /// left-associative: "10-3-2" splits at the second minus into (10-3)-2 = 5. Arithmetic is
        /// split before comparison, so "[a] = [b] + 1" evaluates as ([a] = [b]) + 1, and an
        /// arithmetic operand of a comparison needs parentheses.
        /// </summary>
        protected object ParseFormula1(string formula)
        {
            // Formula Looks like this:
            // @<number>

            Regex rx = new Regex(@"@(\d+)");
            MatchCollection mc = rx.Matches(formula);
            Token token = null;
            Match m;

            int i = findLastToken(mc, "calc2", ref token);
            if (i >= 0)
            {
                m = mc[i];
                // An empty side is passed as null, so a leading sign works as unary: "-5" gives
                // Calc(null, "-", 5), where Calc supplies 0 and returns -5.
                return Calc(m.Index > 0 ? ParseFormula1(formula.Substring(0, m.Index)) : null,
                    token.text,
                    m.Index + m.Length < formula.Length ? ParseFormula1(formula.Substring(m.Index + m.Length)) : null);
            }

            i = findLastToken(mc, "calc1", ref token);
            if (i >= 0)
            {
                m = mc[i];
                return Calc(m.Index > 0 ? ParseFormula1(formula.Substring(0, m.Index)) : null,
                    token.text,
                    m.Index + m.Length < formula.Length ? ParseFormula1(formula.Substring(m.Index + m.Length)) : null);
            }

            // Logical operators split at their first occurrence, so and and or have equal standing
            // and group to the right: "A or B and C" is A or (B and C). Both sides are fully
            // evaluated before Logical runs.
            i = findToken(mc, "logical", ref token);
            if (i >= 0)
            {
                m = mc[i];
                return Logical(m.Index > 0 ? ParseFormula1(formula.Substring(0, m.Index)) : null,
                    token.text,
                    m.Index + m.Length < formula.Length ? ParseFormula1(formula.Substring(m.Index + m.Length)) : null);
            }

            // A leading "!" with nothing before it reaches Compare with a null left side, which
            // turns "!x" into x = false.
            i = findToken(mc, "comparison", ref token);
            if (i >= 0)
            {
                m = mc[i];
                return Compare(m.Index > 0 ? ParseFormula1(formula.Substring(0, m.Index)) : null,
                    token.text,
                    m.Index + m.Length < formula.Length ? ParseFormula1(formula.Substring(m.Index + m.Length)) : null);
            }

            // No operator is left, so the first marker is a leaf: a formula recurses into its
            // folded text, a func takes the next marker's text as its parameter list, a var goes
            // to the callback, a number becomes a value, and strings or stray operators return
            // their text.
            if (mc.Count > 0)
            {
                int t = Conversions.StringToInt(mc[0].Groups[1].Value);
                if (t >= 0 && t < tokens.Count)
                {
                    if (tokens[t].type == "formula")
                        return ParseFormula1(tokens[t].text);
                    else if (tokens[t].type == "func")
                    {
                        // Look for the parameter list of the function
                        string ps = null;
                        // Only the second marker is read as the parameter list, so this needs the
                        // func name to be the first marker, which holds when the call is an
                        // operand on its own.
                        if (mc.Count > 1)
                        {
                            int param = Conversions.StringToInt(mc[1].Groups[1].Value);
                            if (param >= 0 && param < tokens.Count)
                                ps = tokens[param].text;
                        }
                        return Func(tokens[t].text, ps);
                    }
                    else if (tokens[t].type == "var")
                        return ParseCode(tokens[t].text);
                    else if (tokens[t].type == "number")
                    {
                        // A number with a dot becomes Decimal and one without becomes int: "2.50"
                        // gives Decimal 2.50 and "7" gives int 7.
                        if (tokens[t].text.Contains("."))
                            return new Decimal(Conversions.StringToDecimal(tokens[t].text));
                        else
                            return Conversions.StringToInt(tokens[t].text);
                    }
                    else
                        return tokens[t].text;
                }
            }
            // Reached when the text holds no marker at all, such as an empty SUBSTR parameter, and
            // returns that text unchanged.
            return formula;
        }

        /// <summary>
        /// Brings both operands to one type, then applies + - * /. A missing side becomes the zero
        /// of the other side's type (0, Decimal 0, Money 0, B36 0 or ""). Enums become their int
        /// and bools become 1 or 0, so true + true is 2. Widening then runs int to Decimal to Money
        /// to string in either direction: 7 / 2.0 lifts 7 to Decimal and gives 3.5.
        /// </summary>
        protected object Calc(object v1, string oper, object v2)
        {
            if (v1 == null && v2 != null)
            {
                if (v2 is int)
                    v1 = 0;
                else if (v2 is Decimal)
                    v1 = new Decimal(decimal.Zero);
                else if (v2 is Money)
                    v1 = new Money(decimal.Zero);
                else if (v2 is B36)
                    v1 = new B36(0L);
                else if (v2 is string)
                    v1 = "";
            }
            if (v2 == null && v1 != null)
            {
                if (v1 is int)
                    v2 = 0;
                else if (v1 is Decimal)
                    v2 = new Decimal(decimal.Zero);
                else if (v1 is Money)
                    v2 = new Money(decimal.Zero);
                else if (v1 is B36)
                    v2 = new B36(0L);
                else if (v1 is string)
                    v2 = "";
            }

            if (v1 is Enum)
                v1 = (int)v1;
            if (v2 is Enum)
                v2 = (int)v2;

            // To simplify the logic, we convert bools to numbers
            if (v1 is bool)
                v1 = ((bool)v1 ? 1 : 0);
            if (v2 is bool)
                v2 = ((bool)v2 ? 1 : 0);

            // ints are converted to decimals
            if (v1 is int && v2 is Decimal)
            {
                v1 = new Decimal((decimal)(int)v1);
            }
            if (v1 is int && v2 is Money)
            {
                v1 = new Money((decimal)(int)v1);
            }
            if (v1 is int && v2 is string)
            {
                v1 = v1.ToString();
            }
            // Decimals are converted to Money
            if (v1 is Decimal && v2 is Money)
            {
                // A Decimal lifted to Money takes the Money operand's Code; an int lifted to Money
                // above gets only its value.
                v1 = new Money(((Decimal)v1).Value, ((Money)v2).Code);
            }
            if (v1 is Decimal && v2 is string)
            {
                v1 = v1.ToString();
            }

            // Money is converted to string
            if (v1 is Money && v2 is string)
            {
                v1 = v1.ToString();
            }

            // Again, but in reverse directions
            if (v2 is int && v1 is Decimal)
            {
                v2 = new Decimal((decimal)(int)v2);
            }
            if (v2 is int && v1 is Money)
            {
                v2 = new Money((decimal)(int)v2);
            }
            if (v2 is int && v1 is string)
            {
                v2 = v2.ToString();
            }
            if (v2 is Decimal && v1 is Money)
            {
                v2 = new Money(((Decimal)v2).Value, ((Money)v1).Code);
            }
            if (v2 is Decimal && v1 is string)
            {
                v2 = v2.ToString();
            }
            if (v2 is Money && v1 is string)
            {
                v2 = v2.ToString();
            }

            try
            {
                if (v1 is int && v2 is int)
                {
                    switch (oper)
                    {
                        case "+":
                            return ((int)v1) + ((int)v2);
                        case "-":
                            return ((int)v1) - ((int)v2);
                        case "*":
                            return ((int)v1) * ((int)v2);
                        case "/":
                            // int division truncates toward zero, so 7 / 2 = 3 and -7 / 2 = -3; a
                            // zero divisor throws and ends in "ERR".
                            return ((int)v1) / ((int)v2);
                    }
                }

                if (v1 is Decimal && v2 is Decimal)
                {
                    switch (oper)
                    {
                        case "+":
                            return ((Decimal)v1) + ((Decimal)v2);
                        case "-":
                            return ((Decimal)v1) - ((Decimal)v2);
                        case "*":
                            return ((Decimal)v1) * ((Decimal)v2);
                        case "/":
                            return ((Decimal)v1) / ((Decimal)v2);
                    }
                }
                if (v1 is Money && v2 is Money)
                {
                    switch (oper)
                    {
                        case "+":
                            return ((Money)v1) + ((Money)v2);
                        case "-":
                            return ((Money)v1) - ((Money)v2);
                        case "*":
                            return ((Money)v1) * ((Money)v2);
                        case "/":
                            return ((Money)v1) / ((Money)v2);
                    }
                }
                // Between strings + concatenates, so 1 + 'a' gives "1a" once the int is turned
                // into text; -, * and / parse both sides as decimals and return a Decimal.
                if (v1 is string && v2 is string)
                {
                    switch (oper)
                    {
                        case "+":
                            return ((string)v1) + ((string)v2);
                        case "-":
                            return new Decimal(Conversions.StringToDecimal((string)v1) - Conversions.StringToDecimal((string)v2));
                        case "*":
                            return new Decimal(Conversions.StringToDecimal((string)v1) * Conversions.StringToDecimal((string)v2));
                        case "/":
                            return new Decimal(Conversions.StringToDecimal((string)v1) / Conversions.StringToDecimal((string)v2));
                    }
                }
                // Pairs that match no block above, such as two Dates or a Date and an int, and
                // unlisted operators return the left operand unchanged; when both sides were null
                // this is null.
                return v1;
            }
            catch (Exception)
            {
                // Any exception in the arithmetic yields the text "ERR" instead of reaching the
                // caller.
                return "ERR";
            }
        }

        /// <summary>
        /// Brings two operands to comparable types, then applies the operator to an IComparable
        /// result. The form with a null operator is an internal truthiness test. Operators not
        /// listed in the final switch return true.
        /// </summary>
        protected object Compare(object v1, string oper, object v2)
        {
            if (v1 == null && oper == "!")
                return Compare(v2, "=", false);
            // Truthiness form: null is false, Decimal, Money, int and B36 are true when non-zero,
            // a bool is used as is, and anything else is true when its trimmed text is non-empty.
            if (oper == null)
            {
                if (v1 == null)
                    return false;
                else if (v1 is Decimal)
                    return ((Decimal)v1) != (Decimal)decimal.Zero;
                else if (v1 is Money)
                    return ((Money)v1) != decimal.Zero;
                else if (v1 is bool)
                    return ((bool)v1);
                else if (v1 is int)
                    return ((int)v1) != 0;
                else if (v1 is B36)
                    return ((B36)v1).Value != 0;
                else
                    return v1.ToString().Trim().Length > 0;
            }

            // Decided before nulls are replaced: only two real string operands make "=" a
            // containment test.
            bool like = false;
            if (v1 is string && v2 is string)
                like = true;

            // Clone oper in case we need to change it
            string law = oper;

            // Reverse the sign if the things are in the incorrect order.
            switch (oper)
            {
                // The mirrored operator is used whenever operands are swapped below. "5 < '10'"
                // becomes Compare("10", ">", 5); the text becomes 10, and 10 > 5 keeps the
                // meaning, giving true.
                case "<":
                    law = ">";
                    break;
                case "<=":
                case "=<":
                    law = ">=";
                    break;
                case ">":
                    law = "<";
                    break;
                case ">=":
                case "=>":
                    law = "<=";
                    break;
            }

            // A missing side becomes "" against a string and false otherwise. Against 0 it
            // therefore ends as false versus false through the bool rules, so a missing value = 0
            // is true.
            if (v1 == null)
            {
                if (v2 is string)
                    v1 = "";
                else
                    v1 = false;
            }
            if (v2 == null)
            {
                if (v1 is string)
                    v2 = "";
                else
                    v2 = false;
            }

            if (v1 is Enum)
                v1 = (int)v1;
            if (v2 is Enum)
                v2 = (int)v2;

            // Money is compared by value as a Decimal, and its Code plays no part.
            if (v1 is Money)
                v1 = new Decimal(((Money)v1).Value);
            if (v2 is Money)
                v2 = new Decimal(((Money)v2).Value);

            // Perform conversions to make things easier later
            // when we need to compare two things.

            if (v1 is int && v2 is string)
            {
                // The swaps put the operand to be converted on the left, by rank: string, int,
                // bool, Date, DateTime, Decimal or Money, B36. After any swap the left side is
                // converted to the right side's type.
                return Compare(v2, law, v1);
            }

            if (v1 is bool)
            {
                if (v2 is string || v2 is int)
                    return Compare(v2, law, v1);
            }
            if (v1 is Date)
            {
                if (v2 is string || v2 is int || v2 is bool )
                    return Compare(v2, law, v1);
            }
            if (v1 is DateTime)
            {
                if (v2 is string || v2 is int || v2 is bool || v2 is Date)
                    return Compare(v2, law, v1);
            }
            if (v1 is Decimal || v1 is Money)
            {
                if (v2 is string || v2 is int || v2 is bool || v2 is Date || v2 is DateTime)
                    return Compare(v2, law, v1);
            }
            if (v1 is B36)
            {
                if (v2 is string || v2 is int || v2 is bool || v2 is Date || v2 is DateTime ||
                    v2 is Decimal || v2 is Money)
                    return Compare(v2, law, v1);
            }

            // Text takes the right side's type: parsed as int, decimal, Money or B36, read as a
            // date through Conversions.FromXmlDate, or true when its trimmed text is non-empty.
            if (v1 is string)
            {
                if (v2 is int)
                    v1 = Conversions.StringToInt(v1.ToString());
                if (v2 is bool)
                    v1 = v1.ToString().Trim().Length > 0;
                if (v2 is Date)
                    v1 = new Date(Conversions.FromXmlDate(v1.ToString()));
                if (v2 is DateTime)
                    v1 = new DateTime(Conversions.FromXmlDate(v1.ToString()));
                if (v2 is Decimal)
                    v1 = new Decimal(Conversions.StringToDecimal(v1.ToString()));
                if (v2 is Money)
                    v1 = new Money(Conversions.StringToDecimal(v1.ToString()));
                if (v2 is B36)
                    v1 = new B36(v1.ToString());
            }
            else if (v1 is int)
            {
                if (v2 is bool)
                    v1 = ((int)v1) != 0;
                if (v2 is Decimal)
                    v1 = new Decimal(new decimal((int)v1));
                if (v2 is Money)
                    v1 = new Money(new decimal((int)v1));
                if (v2 is B36)
                    v1 = new B36(v1.ToString());
            }

            else if (v1 is bool)
            {
                // Against a bool the other side is reduced to its truthiness through the
                // null-operator form.
                v2 = Compare(v2, null, null);
            }
            else if (v1 is Date)
            {
                // A Date against a DateTime compares dates only, through a Date built from the
                // DateTime's value. Against any other type the result is false for every operator,
                // including != and <>.
                if (v2 is DateTime)
                    v2 = new Date(((DateTime)v2).Value);
                else if (!(v2 is Date))
                    return false;
            }
            else if (v1 is DateTime)
            {
                // A DateTime against anything but a DateTime is false for every operator.
                if (!(v2 is DateTime))
                    return false;
            }
            else if (v1 is Decimal)
            {
                if (v2 is B36)
                {
                    // A Decimal against a B36 is truncated to int, so 12.9 becomes 12, and is then
                    // built as a B36 from that text.
                    int tmpInt = (int)((Decimal)v1).Value;
                    v1 = new B36(tmpInt.ToString());
                }
            }
            else if (v1 is Money)
            {
                if (v2 is B36)
                {
                    int tmpInt = (int)((Money)v1).Value;
                    v1 = new B36(tmpInt.ToString());
                }
            }
            else
            {
                // Any other left type is compared by its text.
                v1 = v1.ToString();
                v2 = v2.ToString();
            }

            // Upper-casing makes every text comparison case-insensitive.
            if (v1 is string)
                v1 = v1.ToString().ToUpper();
            if (v2 is string)
                v2 = v2.ToString().ToUpper();
     
            // If the left side is not IComparable, comp stays 0 and the values count as equal. A
            // pair that no rule converted, such as an int against a Date, reaches CompareTo with
            // mismatched types, and int.CompareTo then throws ArgumentException.
            int comp = 0;

            if (v1 is IComparable)
                comp = ((IComparable)v1).CompareTo(v2);


            switch (oper)
            {
                // A plain = between two original strings is a case-insensitive containment test:
                // 'Hello World' = 'world' is true, and any text = '' is true. == always needs
                // exact equality.
                case "=":
                    if (like)
                        return v1.ToString().Contains(v2.ToString());
                    else
                        return comp == 0;

                case "==":
                    return comp == 0;

                case "<>":
                case "!=":
                    return comp != 0;

                case ">":
                    return comp > 0;

                case "<":
                    return comp < 0;

                case ">=":
                case "=>":
                    return comp >= 0;

                case "<=":
                case "=<":
                    return comp <= 0;
            }

            // Any operator not handled above returns true; this covers "!" when a left operand is
            // present.
            return true;
        }

        /// <summary>
        /// Only bool true, non-zero int and non-empty string count as true. Null, Decimal, Money
        /// and dates count as false, so a Decimal 1.5 operand is false here although ParseCondition
        /// treats it as true.
        /// </summary>
        protected bool Logical(object v1, string oper, object v2)
        {
            // Check if our condition is true
            bool cond1 = false;
            bool cond2 = false;

            if (v1 is bool && ((bool)v1) == true)
                cond1 = true;
            else if (v1 is int && ((int)v1) != 0)
                cond1 = true;
            else if (v1 is string && ((string)v1).Length > 0)
                cond1 = true;

            if (v2 is bool && ((bool)v2) == true)
                cond2 = true;
            else if (v2 is int && ((int)v2) != 0)
                cond2 = true;
            else if (v2 is string && ((string)v2).Length > 0)
                cond2 = true;


            // There is no short-circuit: both sides were evaluated before this call, so a callback
            // on the right runs even when the left side decides the result.
            switch (oper.ToLower())
            {
                case "and":
                    return cond1 && cond2;
                case "or":
                    return cond1 || cond2;
            }
            return true;
        }

        protected object Func(string name, string parameters)
        {
            string[] param = null;
            if (parameters != null)
                param = parameters.Split(",".ToCharArray());


            switch (name.ToLower())
            {
                // Returns the absolute value for int, Decimal and Money; other values pass
                // through. With no parameter list the switch falls out to the unknown-function
                // text.
                case "abs":
                    if (param != null && param.Length > 0)
                    {
                        object p = ParseFormula1(param[0]);
                        if (p is int) return Math.Abs((int)p);
                        if (p is Decimal) return new Decimal(Math.Abs(((Decimal)p).Value));
                        if (p is Money) return new Money() { Value = Math.Abs(((Money)p).Value) };
                        return p;
                    }
                    break;
                // Takes a zero-based start (default 0) and a length (default 99999) as an int or
                // numeric text; other types reset them to these defaults. SUBSTR('abcdef', 2, 3)
                // gives "cde". A length past the end is cut to the rest, and a start at or beyond
                // the end returns the whole text.
                case "substr":
                    if (param != null)
                    {
                        object src = null;
                        int start = 0;
                        int length = 99999;
                        if (param.Length > 0)
                            src = ParseFormula1(param[0]);
                        if (param.Length > 1)
                        {
                            object p = ParseFormula1(param[1]);
                            if (p != null)
                            {
                                if (p is string)
                                    start = Conversions.StringToInt(p.ToString());
                                else if (p is int)
                                    start = (int)p;
                                else
                                    start = 0;
                            }
                        }
                        if (param.Length > 2)
                        {
                            object p = ParseFormula1(param[2]);
                            if (p != null)
                            {
                                if (p is string)
                                    length = Conversions.StringToInt(p.ToString());
                                else if (p is int)
                                    length = (int)p;
                                else
                                    length = 99999;
                            }
                        }
                        if (src != null)
                        {
                            string s = src.ToString();
                            // A negative start or length reaches Substring, which throws
                            // ArgumentOutOfRangeException; nothing here catches it.
                            if (start < s.Length)
                                if (length > s.Length - start)
                                    return s.Substring(start, s.Length - start);
                                else
                                    return s.Substring(start, length);
                            else
                                return s;
                        }
                    }
                    // Reached when there is no parameter list or the first parameter evaluated to
                    // null.
                    return null;
            }
            // Only ABS without a parameter list gets here, because the tokenizer makes func tokens
            // for ABS and SUBSTR alone.
            return "?FUNC: " + name + "?";
        }

        /// <summary>
        /// The var text goes to the callback as written, without brackets, so it may still carry
        /// dots, colons or parentheses for the callback to interpret.
        /// </summary>
        private object ParseCode(string code)
        {
            return TokenValue(code);
        }
        /// <summary>
        /// Scans from the right for the last operator of the type and skips one that directly
        /// follows + - * or /, which treats it as a sign. "3*-2" splits at *, and "-2" later
        /// becomes 0-2, giving -6. A sign after a comparison is not skipped, so "[a] = -1" splits
        /// at the minus, while "[a] = (-1)" compares with -1.
        /// </summary>
        private int findLastToken(MatchCollection mc, string type, ref Token token)
        {
            for (int i = mc.Count - 1; i >= 0; i--)
            {
                int t = Conversions.StringToInt(mc[i].Groups[1].Value);
                if (t < 0 || t >= tokens.Count || tokens[t].type != type)
                    continue;
                if (i > 0)
                {
                    int pt = Conversions.StringToInt(mc[i - 1].Groups[1].Value);
                    if (pt >= 0 && pt < tokens.Count && (tokens[pt].type == "calc1" || tokens[pt].type == "calc2"))
                        continue;
                }
                token = tokens[t];
                return i;
            }
            return -1;
        }
        /// <summary>
        /// Returns the position within mc of the first marker of the type, not the token index;
        /// markers out of range are ignored.
        /// </summary>
        protected int findToken(MatchCollection mc, string type, ref Token token)
        {
            for (int i = 0; i < mc.Count; i++)
            {
                int t = Conversions.StringToInt(mc[i].Groups[1].Value);
                if (t >= 0 && t < tokens.Count)
                {
                    if (tokens[t].type == type)
                    {
                        token = tokens[t];
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Applies modifier letters in a fixed order, whatever their order in the string: d, K, N,
        /// then G or g, L, l, s, the number formats, then H/h. Each letter is a case-sensitive
        /// substring test, and each step sees the result of the last: with "dK" a zero becomes ""
        /// and K leaves that text alone.
        /// </summary>
        public static object ParseModifiers(object value, string modifiers, DataFormat defaultFormat)
        {
            // d blanks a zero int, Decimal or Money.
            if (modifiers.Contains("d"))
            {
                if (value is int)
                {
                    if ((int)value == 0)
                        value = "";
                }
                else
                    if (value is Decimal)
                    {
                        if ((Decimal)value == (Decimal)decimal.Zero)
                            value = "";
                    }
                    else
                        if (value is Money)
                        {
                            if ((Money)value == decimal.Zero)
                                value = "";
                        }
            }
            // K takes the absolute value and N below negates, so "KN" always yields the negated
            // absolute value: -5 and 5 both become -5.
            if (modifiers.Contains("K"))
            {
                if (value is int)
                {
                    value = Math.Abs((int)value);
                }
                else
                    if (value is Decimal)
                    {
                        value = new Decimal(Math.Abs(((Decimal)value).Value));
                    }
                    else
                        if (value is Money)
                        {
                            value = new Money(Math.Abs(((Money)value).Value), ((Money)value).Code);
                        }
            }
            if (modifiers.Contains("N"))
            {
                if (value is int)
                {
                    value = ((int)value) * -1;
                }
                else
                    if (value is Decimal)
                    {
                        value = new Decimal(((Decimal)value).Value * -1);
                    }
                    else
                        if (value is Money)
                        {
                            value = new Money(((Money)value).Value * -1, ((Money)value).Code);
                        }
            }
            // G keeps the int returned by Misc.RoundDown; a negative value whose integer part is 0
            // becomes "-0" so the sign is kept. The int result is still formatted as a Decimal if
            // an A, a, B, b or f modifier follows.
            if (modifiers.Contains("G"))
            {
                bool neg = false;
                if (value is Decimal)
                {
                    if ((Decimal)value < (Decimal)decimal.Zero)
                        neg = true;
                    value = (int)Misc.RoundDown(((Decimal)value).Value);
                    if (((int)value) == 0 && neg)
                        value = "-0";
                }
                else
                    if (value is Money)
                    {
                        if ((Money)value < (decimal)decimal.Zero)
                            neg = true;
                        value = (int)Misc.RoundDown(((Money)value).Value);
                        if (((int)value) == 0 && neg)
                            value = "-0";
                    }
            }
            else if (modifiers.Contains("g"))
            {
                // g gives the fractional digits as text: the absolute value's fraction is shifted
                // by decPlaces (2 unless g1 to g4 says otherwise), floored and left-padded with
                // zeros. 12.05 with g2 keeps 0.05, shifts to 5 and pads to "05". A value that is
                // not Decimal or Money counts as 0.
                int decPlaces = 2;
                decimal d = new decimal();
                if (value is Decimal)
                {
                    d = Math.Abs(((Decimal)value).Value);
                }
                else if (value is Money)
                    d = Math.Abs(((Money)value).Value);
                if (modifiers.Contains("g1"))
                    decPlaces = 1;
                else if (modifiers.Contains("g2"))
                    decPlaces = 2;
                else if (modifiers.Contains("g3"))
                    decPlaces = 3;
                else if (modifiers.Contains("g4"))
                    decPlaces = 4;

                // Get rid of the 1s
                d = Math.Abs(d) % decimal.One;

                // Shift decimal over by decPlaces
                d = (decimal)Math.Floor(d * (decimal)Math.Pow(10, decPlaces));

                value = d.ToString().PadLeft(decPlaces, '0');
            }
            // Date and DateTime values become text in fixed patterns: L a long form with weekday,
            // l the same without, s six digits day, month, year. After L the value is text, so a
            // later l or s no longer changes it.
            if (modifiers.Contains("L"))
            {
                if (value is Date)
                {
                    value = ((Date)value).ToString(new DataFormat(',', "", "dddd d MMMM yyyy", "", Conversions.DateFormat.dmy));
                }
                else if (value is CommonTypes.Entities.DateTime)
                {
                    value = ((CommonTypes.Entities.DateTime)value).ToString(new DataFormat(',', "", "dddd d MMMM yyyy", "", Conversions.DateFormat.dmy));
                }
            }
            if (modifiers.Contains("l"))
            {
                if (value is Date)
                {
                    value = ((Date)value).ToString(new DataFormat(',', "", "d MMMM yyyy", "", Conversions.DateFormat.dmy));
                }
                else if (value is CommonTypes.Entities.DateTime)
                {
                    value = ((CommonTypes.Entities.DateTime)value).ToString(new DataFormat(',', "", "d MMMM yyyy", "", Conversions.DateFormat.dmy));
                }
            }
            if (modifiers.Contains("s"))
            {
                if (value is Date)
                {
                    value = ((Date)value).ToString(new DataFormat(',', "", "ddMMyy", "", Conversions.DateFormat.dmy));
                }
                else if (value is CommonTypes.Entities.DateTime)
                {
                    value = ((CommonTypes.Entities.DateTime)value).ToString(new DataFormat(',', "", "ddMMyy", "", Conversions.DateFormat.dmy));
                }
            }
            // A, a, B and b each pick a fixed DataFormat, with the first in that order winning;
            // without them the caller's defaultFormat is used. f0 to f4 and fx set
            // DecimalPositions, the lowest listed winning. int and decimal are wrapped as Decimal
            // so they are formatted too; other types pass through.
            if (modifiers.Contains("A") ||
                modifiers.Contains("a") ||
                modifiers.Contains("B") ||
                modifiers.Contains("b") ||
                modifiers.Contains("f0") ||
                modifiers.Contains("f1") ||
                modifiers.Contains("f2") ||
                modifiers.Contains("f3") ||
                modifiers.Contains("f4") ||
                modifiers.Contains("fx"))
            {
                DataFormat newFormat = defaultFormat;

                if (modifiers.Contains("A"))
                    newFormat = new DataFormat('.', "", "", "", Conversions.DateFormat.dmy);
                else if (modifiers.Contains("a"))
                    newFormat = new DataFormat(',', "", "", "", Conversions.DateFormat.dmy);
                else if (modifiers.Contains("B"))
                    newFormat = new DataFormat('.', "", "", "", Conversions.DateFormat.dmy, ",");
                else if (modifiers.Contains("b"))
                    newFormat = new DataFormat(',', "", "", "", Conversions.DateFormat.dmy, ".");

                if (modifiers.Contains("f0"))
                    newFormat.DecimalPositions = 0;
                else if (modifiers.Contains("f1"))
                    newFormat.DecimalPositions = 1;
                else if (modifiers.Contains("f2"))
                    newFormat.DecimalPositions = 2;
                else if (modifiers.Contains("f3"))
                    newFormat.DecimalPositions = 3;
                else if (modifiers.Contains("f4"))
                    newFormat.DecimalPositions = 4;
                else if (modifiers.Contains("fx"))
                    newFormat.DecimalPositions = -1;
                if (value is int)
                    value = new Decimal((decimal)(int)value);
                if (value is decimal)
                    value = new Decimal((decimal)value);
                if (value is Decimal)
                    value = ((Decimal)value).ToString(newFormat);
                if (value is Money)
                    value = ((Money)value).ToString(newFormat);
            }
            // The value becomes text first, a BaseEntity through defaultFormat. "Hh" applies
            // StringOps.PCase, otherwise H upper-cases and h alone lower-cases; null stays null.
            if (modifiers.Contains("H") || modifiers.Contains("h"))
            {
                if (value != null)
                {
                    if (value is decimal)
                        value = new Decimal((decimal)value);
                    if (value is BaseEntity)
                        value = ((BaseEntity)value).ToString(defaultFormat);
                    else
                        value = value.ToString();
                    if (modifiers.Contains("Hh"))
                        value = StringOps.PCase(value.ToString());
                    else
                        if (modifiers.Contains("H"))
                            value = value.ToString().ToUpper();
                        else
                            if (modifiers.Contains("h"))
                                value = value.ToString().ToLower();
                }
            }
            return value;
        }

        /// <summary>
        /// Fills [code:modifiers] placeholders from one entity. Parse stores the source and format
        /// in fields before Regex.Replace calls ParseCodeEvaluator for each match.
        /// </summary>
        internal class ParseCode2
        {
            private BaseEntity Source;
            private DataFormat DataFormat;
            public string Parse(string input, BaseEntity source, DataFormat dataFormat)
            {
                // The bracket content cannot contain ']', so placeholders do not nest; text
                // outside brackets is copied unchanged.
                Regex prx = new Regex(@"\[([^\]]+)]");
                string s = input;
                Source = source;
                DataFormat = dataFormat;
                return prx.Replace(s, ParseCodeEvaluator);
            }
            protected string ParseCodeEvaluator(Match m)
            {
                string code = m.Groups[1].Value;
                string modifiers = "";

                // Split off the modifiers that follow the colon
                int ind = code.IndexOf(":", StringComparison.OrdinalIgnoreCase);
                // Splits at the first colon: "Amount:Kf2" looks up "Amount" with modifiers "Kf2";
                // any later colons stay in the modifiers.
                if (ind >= 0)
                {
                    modifiers = code.Substring(ind + 1);
                    code = code.Substring(0, ind);
                }

                object value = Source[code];
                value = ParseModifiers(value, modifiers, DataFormat);
                if (value != null)
                    return value.ToString();
                // A null value leaves the placeholder in place with its brackets, whereas the
                // instance ParseCode substitutes an empty string.
                return m.Groups[0].Value;
            }
        }

        /// <summary>
        /// Creates a fresh ParseCode2 for each call, so the stored source and format belong to this
        /// input only.
        /// </summary>
        public static object ParseCodes(string input, BaseEntity source, DataFormat dataFormat)
        {
            ParseCode2 p = new ParseCode2();
            return p.Parse(input, source, dataFormat);
        }
        /// <summary>
        /// Replaces each bracket with the callback's value for the whole bracket text, colon and
        /// all, with no modifier handling; a null value becomes empty text.
        /// </summary>
        public object ParseCode(string input, GetValue gv)
        {
            TokenValue = gv;
            Regex prx = new Regex(@"\[([^\]]+)]");
            return prx.Replace(input, ParseCodeEvaluator);
        }
        protected string ParseCodeEvaluator(Match m)
        {
            object result = ParseCode(m.Groups[1].Value);
            if (result != null)
                return result.ToString();
            else
                return "";
        }
    }
}
