/*
 * Printer entity whose identity is its name, compared case-insensitively by both Equals and the
 * hash code, and whose key marks ID 0 as a system printer.
 */
using System;
using System.Windows.Forms;

namespace CommonTypes.Entities
{
	[Serializable]
    public class RenterelPrinter : RenterelPrinterBase
    {
		public override bool Equals(object obj)
		{
			RenterelPrinter pr = obj as RenterelPrinter;
			if (pr != null && Naam.Equals(pr.Naam, StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
			return false;
		}

		public override int GetHashCode()
		{
			// The hash ignores case, matching Equals.
			return StringComparer.OrdinalIgnoreCase.GetHashCode(Naam);
		}

        public override string ToString()
		{
			return Naam;
		}

		public string PrinterKey
		{
			get
			{
				string key = "";
				// ID 0 gets "sys_" and any other ID "usr_", so a printer named "Laser" with ID 0
				// has the key "sys_Laser".
				if (this.ID == 0)
					key += "sys_";
				else
					key += "usr_";
				key += Naam;
				return key;
			}
		}

        #region Constructors
        public RenterelPrinter()
		{
		}

		public RenterelPrinter(int id)
			: base(id)
		{
		}
		#endregion
	}
}
