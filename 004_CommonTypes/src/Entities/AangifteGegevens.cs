/*
 * Serializable holder for a surname, initials, prefix, phone number and consultant number with no
 * behaviour of its own; every field except Surname starts as an empty string.
 */
using System;

using MelriNor.Data;
using CommonTypes.Feedback;

namespace CommonTypes.Entities
{
	[Serializable]
	public class AangifteGegevens
	{
		public string Surname;
        /// <summary>
        /// Aangiftegegevens
        /// </summary>
        public string Initials = "";
        /// <summary>
        /// Aangiftegegevens
        /// </summary>
        public string Prefix = "";
        /// <summary>
        /// Aangiftegegevens
        /// </summary>
        public string Phone = "";
        /// <summary>
        /// Aangiftegegevens
        /// </summary>
        public string ConsultantNumber = "";

		public AangifteGegevens()
        {
		}
	}
}
