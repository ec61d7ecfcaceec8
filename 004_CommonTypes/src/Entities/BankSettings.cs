/*
 * Serializable BankSettingsBase entity that adds only a TempVolgNr field alongside the two base
 * constructors.
 */
using System;

using MelriNor.Data;

using CommonTypes.Format;
using MelriNor.Xml;

namespace CommonTypes.Entities
{
	[Serializable]
    public class BankSettings : BankSettingsBase
    {
        public int TempVolgNr;

		#region Constructors
        public BankSettings()
		{
		}

        public BankSettings(int id)
			: base(id)
		{
		}
		#endregion
    }
}
