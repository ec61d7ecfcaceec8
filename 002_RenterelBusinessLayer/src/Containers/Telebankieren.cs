/*
 * Holds the telebanking import for one administration: the constructor passes the Administratie to
 * the base and creates a TBImport on that same Administratie, reachable through the public Import
 * field.
 */
using Renterel.BusinessLayer.RenterelObjects;
using Renterel.BusinessLayer.IO.Telebankieren;
using MelriNor;
using CommonTypes;
using CommonTypes.Entities;


namespace Renterel.BusinessLayer.Containers
{
    //Class to manage Telebankieren Import
    public class Telebankieren : AdministratieBase
    {

        public Renterel.BusinessLayer.IO.Telebankieren.TBImport Import;

        
        
        public Telebankieren(Administratie admin)
            : base(admin)
        {
            Import = new TBImport(admin);

        }

    }
}
