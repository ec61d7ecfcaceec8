using System;
using System.Net.Mail;

namespace CommonTypes.Entities
{
	[Serializable]
    public class Boekjaar : BoekjaarBase
    {
        public AdministratieInfo AI;
        public override string ToString()
        {
            // Falls back to the year when there is no description; a null Description counts as none.
            if (!string.IsNullOrEmpty(Description))
            {
                return Description;
            }
            else
            {
                return Jaar.ToString(); 
            }
        }

		#region Constructors
        public Boekjaar()
		{
		}

        public Boekjaar(int id)
			: base(id)
		{
		}
		#endregion
    }
}
