/*
 * Adapts the shared MT940 importer to the ABN layout by overriding how the :25: account line is
 * read and how a file is recognised.
 */
using System.IO;
using Renterel.BusinessLayer.RenterelObjects;
using CommonTypes.Entities;
using MelriNor;
using System;

namespace Renterel.BusinessLayer.IO.Telebankieren.MT940
{
    /// <summary>
    /// Importeren van Bankmutaties.
    /// Formaat: ABN AMRO
    /// </summary>
    public class TBImportMT940ABN : TBImportMT940
    {
        #region Constructor

        public TBImportMT940ABN(Administratie blRoot) : base(blRoot)
        {
        }

        #endregion //Constructor

        #region Protected Methods

        protected override void Process25(string line, BankMutatie bm)
        {
            // Drops the four-character :25: tag and strips leading zeros, so 0012345 becomes
            // 12345; with a null bm nothing is stored.
            string rek = line.Substring(4, line.Length - 4);
            if (bm != null)
                bm.Rek = rek.TrimStart("0".ToCharArray());
        }

        protected override bool TestFile(string fileName)
        {
            bool foundABN = false;

            using (StreamReader sr = new StreamReader(fileName))
            {
                int line = 0;
                while (true)
                {
                    string s = sr.ReadLine();
                    // Only a second line starting with 940, in any case, accepts the file; the
                    // third read stops the loop with false, so shorter files fail too.
                    if (line == 1 && s != null && s.StartsWith("940", StringComparison.OrdinalIgnoreCase))
                    {
                        foundABN = true;
                        break;
                    }
                    if (line > 1 && !foundABN)
                    {
                        foundABN = false;
                        break;
                    }
                    line++;
                }
            }
            return foundABN;
        }

        #endregion //Protected Methods
    }
}
