/*
 * Builds, for each test, a temporary folder holding a master database and an administratie copied
 * from the shipped template, registered in the master and opened through IxviVio. Its helpers
 * store a boekjaar with a BTW group, a rekeningkaart or a journal entry through the same
 * collection calls the screens use, and fail the test when an insert does not succeed. Dispose
 * closes the administratie before the business layer and then removes the folder.
 */
using System;
using System.IO;
using CommonTypes;
using CommonTypes.Entities;
using Renterel.BusinessLayer;
using Xunit;
using Administratie = Renterel.BusinessLayer.RenterelObjects.Administratie;

namespace Renterel.Tests
{
    /// <summary>
    /// A master database and a new administratie from EmptyStructures in a temporary folder,
    /// opened through IxviVio as the program does.
    /// </summary>
    public class TestAdmin : IDisposable
    {
        /// <summary>
        /// General, business, data, SQL and mail logging all write to general.log and errors to
        /// error.log in the test folder, which is where the tests look for failed steps and failed
        /// SQL.
        /// </summary>
        class TestLog : CommonTypes.Log.ILog
        {
            public MelriNor.Log.Log GeneralLog { get; set; }
            public MelriNor.Log.Log BlLog { get; set; }
            public MelriNor.Log.Log DlLog { get; set; }
            public MelriNor.Log.Log SqlLog { get; set; }
            public MelriNor.Log.Log ErrorLog { get; set; }
            public MelriNor.Log.Log MailLog { get; set; }
            public TestLog(string folder)
            {
                GeneralLog = BlLog = DlLog = SqlLog = MailLog = new MelriNor.Log.Log(Path.Combine(folder, "general.log"));
                ErrorLog = new MelriNor.Log.Log(Path.Combine(folder, "error.log"));
            }
        }

        /// <summary>
        /// A new Guid per instance gives every TestAdmin its own folder, so tests never share
        /// database files.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "renterel-test-" + Guid.NewGuid().ToString("N"));
        public IxviVio BusinessLayer;
        public Administratie Administratie;
        public AdministratieInfo Info;

        public TestAdmin()
        {
            Directory.CreateDirectory(Folder);
            BusinessLayer = new IxviVio(Folder, new TestLog(Folder), DatabaseType.SQLite, Guid.NewGuid().ToString(),
                Path.Combine(Folder, "RenterelMaster.db3"), new ApplicatieInfo { VersionShort = "4.0", VersionLong = "4.0.0.0" });
            Info = new AdministratieInfo { Naam = "Proef BV", Type = DatabaseType.SQLite, DBNaam = Path.Combine(Folder, "proef.db3"), SpecialPath = BusinessLayer.SpecialPath };
            // IxviVio.CreateEmptyAdministratie copies EmptyStructures from the exe's folder, which is
            // the test host's here: copy the shipped template as it does.
            System.IO.File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EmptyStructures", "Renterel.db3"), Info.DBNaam);
            // The administratie is registered in the master before it is opened, and the Master
            // test expects exactly this entry.
            BusinessLayer.Master.AdministratieInfo.Insert(Info);
            Administratie = BusinessLayer.OpenAdministratie(Info);
        }

        /// <summary>Boekjaar jaar, made active, with BTW group 2 "Hoog" at 21%.</summary>
        public void BoekjaarMetBtwHoog(int jaar)
        {
            // CreateBoekjaar's result is passed straight to SetActiefBoekjaar, so the new year is
            // the active one.
            Administratie.Boekjaar.SetActiefBoekjaar(Administratie.Boekjaar.CreateBoekjaar(jaar));
            BTWGroep g = Administratie.BTWGroep.CreateEmptyItem();
            g.Code = new B36("2");
            g.Description = "Hoog";
            g.Percentage = (CommonTypes.Entities.Decimal)21M;
            Administratie.BTWGroep.Insert(g);
        }

        /// <summary>A rekeningkaart as the Rekeningschema screen stores it.</summary>
        public static void Kaart(Administratie a, string code, string naam, RekeningkaartType type, int btw, BalansVW bvw)
        {
            Rekeningkaart r = a.Rekeningschema.CreateEmptyItem();
            r.Code = new B36(code);
            r.Description = naam;
            r.Type = type;
            // The BTW code is built from the int, so the card refers to a BTW group by its code,
            // such as 2 from BoekjaarMetBtwHoog.
            r.BTWCode = new B36(btw);
            r.BalansVW = bvw;
            Assert.True(a.Rekeningschema.Insert(r).Success);
        }

        /// <summary>
        /// A journal entry as the entry screen stores it; velden are further field/value pairs set
        /// before the insert.
        /// </summary>
        public static Mutatie Boek(Administratie a, string rek, string tgr, string datum, string bedrag, string dc, string desc, params string[] velden)
        {
            // Every field is set as display text through FromDisplayString, the way the entry
            // screen passes its input.
            Mutatie m = a.Mutatie.CreateEmptyItem(2020);
            a.Mutatie.FromDisplayString(m, "reknr", rek, a.AdminValuta);
            a.Mutatie.FromDisplayString(m, "tgrnr", tgr, a.AdminValuta);
            a.Mutatie.FromDisplayString(m, "datum", datum, a.AdminValuta);
            a.Mutatie.FromDisplayString(m, "absbedrag", bedrag, a.AdminValuta);
            a.Mutatie.FromDisplayString(m, "dc", dc, a.AdminValuta);
            a.Mutatie.FromDisplayString(m, "description", desc, a.AdminValuta);
            // velden is read in field/value pairs; an odd last element has no value and is
            // skipped, e.g. {"absbtw", "0"} sets absbtw to 0 once.
            for (int i = 0; i + 1 < velden.Length; i += 2)
                a.Mutatie.FromDisplayString(m, velden[i], velden[i + 1], a.AdminValuta);
            Assert.True(a.Mutatie.Insert(m).Success);
            return m;
        }

        public void Dispose()
        {
            // The administratie is closed and disposed before the business layer that opened it.
            if (Administratie != null) { Administratie.Close(); Administratie.Dispose(); }
            BusinessLayer.Dispose();
            // An IOException while removing the folder is ignored, so a file still held open
            // leaves the folder behind instead of failing the test.
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
