/*
 * Pairs display text with a value string for combo lists, showing the display text while equality
 * and hashing use only the value.
 */
using System;
using System.Windows.Forms;

namespace Renterel.Controls
{
	public class ComboBoxItem
	{
		public string Display;
		public string Value;

		public ComboBoxItem(string display, string value) : base()
		{
			Display = display;
			Value = value;
		}

		public override string ToString() 
		{
			return Display;
		}

		/// <summary>
		/// Null and DBNull never match, and a string is compared with Value directly, so an item
		/// equals its own value text.
		/// </summary>
		public override bool Equals(object obj)
		{
			if(obj == null)
				return false;
			else if(obj is DBNull)
				return false;
			else if(obj is string)
				return Value.Equals(obj);
			else
				return Value.Equals(((Renterel.Controls.ComboBoxItem)obj).Value);
		}

		public override int GetHashCode()
		{
			return Value.GetHashCode();
		}
	}
}
