/*
 * Holds one code and description pair for the template-code list, with ordering and equality based
 * only on Code, compared ordinally and ignoring case. Because of this, sorting a list orders it by
 * code, and two items whose codes differ only in letter case count as equal. The static Compare
 * places a null left operand before any item, and the < and > operators both go through it.
 */
using System;

namespace Renterel.Forms.Management.Templates
{
    public class TemplateHelpItem : IComparable<TemplateHelpItem>
    {
        public string Code;
        public string Description;

        public TemplateHelpItem()
        {

        }

        public TemplateHelpItem(string c, string d)
        {
            Code = c;
            Description = d;
        }

        #region IComparable<TemplateHelpItem> Members

        /// <summary>
        /// Ordinal and case-insensitive: "Date" and "date" give 0, and "A" sorts before "b".
        /// </summary>
        public int CompareTo(TemplateHelpItem other)
        {
            return String.Compare(this.Code, other.Code, StringComparison.OrdinalIgnoreCase);
        }

        public static int Compare(TemplateHelpItem left, TemplateHelpItem right)
        {
            if (object.ReferenceEquals(left, right))
            {
                return 0;
            }

            if (object.ReferenceEquals(left, null))
            {
                return -1;
            }

            return left.CompareTo(right);
        }

        #endregion

        public override bool Equals(object obj)
        {
            TemplateHelpItem right = obj as TemplateHelpItem;

            // Null and objects of other types are never equal to an item.
            if (right == null)
            {
                return false;
            }

            return this.CompareTo(right) == 0;
        }

        #region Operators

        public override int GetHashCode()
        {
            return Code.ToCharArray()[0];
        }

        public static bool operator ==(TemplateHelpItem left, TemplateHelpItem right)
        {
            // Casting to object compares references, so this check does not call the == operator
            // again and recurse.
            if ((object)left == null)
            {
                return ((object)right == null);
            }

            return left.Equals(right);
        }

        public static bool operator !=(TemplateHelpItem left, TemplateHelpItem right)
        {
            return !(left == right);
        }

        public static bool operator <(TemplateHelpItem left, TemplateHelpItem right)
        {
            return Compare(left, right) < 0;
        }

        public static bool operator >(TemplateHelpItem left, TemplateHelpItem right)
        {
            return Compare(left, right) > 0;
        }
        #endregion
    }
}
