using MelriNor.Data;
using CommonTypes.Feedback;

namespace CommonTypes.Entities
{
	/// <summary>
	/// Info van Renterel
	/// </summary>
	public class ApplicatieInfo
	{
		/// <summary>
		/// Versienr van Renterel in drie cijfers
		/// </summary>
		public string VersionShort = "";
		/// <summary>
		/// Versienr van Renterel in vier cijfers
		/// </summary>
		public string VersionLong = "";
		/// <summary>
		/// Versie code van Renterel
		/// </summary>
		public string Code = "";
		/// <summary>
		/// Nummer van de ontwikkelingsopdracht. Nodig voor aanvragen installaties
		/// </summary>
		public string OSWONr = "";

        /// <summary>
        /// All version fields start empty, not null.
        /// </summary>
        public ApplicatieInfo()
        {
		}
	}
}
