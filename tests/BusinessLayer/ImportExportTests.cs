/*
 * Drives the business layer the way three screens do and checks the results. The first test backs
 * up a filled administratie into a new SQLite file and restores that file into a second
 * administratie. The second builds Renterel 3 data files by hand and imports them. The third runs
 * an update check against a local HTTP server process started for the test. Each test holds its
 * TestAdmin instances in using blocks, so their folders and administraties last only for that
 * test. The helpers supply shared fixtures: Boek posts entries, Boekingen renders the 2020 entries
 * as sorted strings so two administraties compare with one Equal, and Schrijf writes binary
 * records.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Entities;
using MelriNor.Data;
using Renterel.BusinessLayer;
using Renterel.BusinessLayer.IO.Conversie;
using Xunit;
using Administratie = Renterel.BusinessLayer.RenterelObjects.Administratie;

namespace Renterel.Tests
{
    /// <summary>
    /// Backup and restore as frmBackup runs them, the Renterel 3 import as frmRenterel3Import runs
    /// it, and the version check of frmCheckUpdate against the stand-in update server.
    /// </summary>
    public class ImportExportTests
    {
        /// <summary>
        /// Every entry posted through this helper runs from card 1000 against contra card 8000, so
        /// both cards must exist before it is called.
        /// </summary>
        static void Boek(Administratie a, string datum, string bedrag, string dc, string desc)
        {
            TestAdmin.Boek(a, "1000", "8000", datum, bedrag, dc, desc);
        }

        /// <summary>The entries of 2020 as text, sorted.</summary>
        static string[] Boekingen(Administratie a)
        {
            Query q = new Query();
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Boekjaar, 2020, ClauseMatchType.Equals));
            // Each line joins card, contra card, ISO date, the amount with two decimals in the
            // invariant culture, and the description. The array is then sorted, so neither row
            // order nor machine culture affects a comparison; the imported debit of 121 on
            // 15-01-2020, for example, reads "1000 8000 2020-01-15 121.00 Kasverkoop".
            return a.Mutatie.Select(q).Cast<Mutatie>().Select(m => m.RekNr + " " + m.TgrNr + " " + m.Datum.Value.ToString("yyyy-MM-dd") + " "
                + m.Bedrag.Value.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + " " + m.Description).OrderBy(s => s).ToArray();
        }

        /// <summary>
        /// Collects the year of every boekjaar in the administratie; Backup and Restore take this
        /// list, so every year present is copied.
        /// </summary>
        static IntCollection Jaren(Administratie a)
        {
            IntCollection jaren = new IntCollection();
            foreach (CommonTypes.Entities.Boekjaar bj in a.Boekjaar.LoadAll())
                jaren.Add(bj.Jaar);
            return jaren;
        }

        [Fact]
        public void BackupRestoredIntoNewAdministratieHoldsTheSameEntries()
        {
            using (TestAdmin t = new TestAdmin())
            using (TestAdmin t2 = new TestAdmin())
            {
                Administratie a = t.Administratie;
                a.Boekjaar.CreateBoekjaar(2020);
                TestAdmin.Kaart(a, "1000", "Kas", RekeningkaartType.KBG, 0, BalansVW.Balans);
                TestAdmin.Kaart(a, "8000", "Omzet", RekeningkaartType.Verkoop, 0, BalansVW.VerliesWinst);
                DebCred d = a.DebCred.CreateEmptyItem();
                d.Code = new B36(a.DebCred.GetFreeDebNummer());
                d.Type = 1;
                d.Naam = "Jansen";
                Assert.True(a.DebCred.Insert(d).Success);
                Boek(a, "15-01-2020", "121", "D", "Kasverkoop");
                Boek(a, "20-01-2020", "50", "C", "Retour");
                a.Settings.SetSetting("contantdesc", "Contant");
                CommonTypes.Entities.Factuur order = a.Facturen.CreateEmptyItem(2020, FactuurType.Order);
                order.Debiteur = d.Clone();
                order.Nummer = 3;
                a.Facturen.Insert(order);
                // OR-ing every value of the enum selects all data kinds at once for both the
                // backup and the restore.
                ExportData eds = ExportData.None;
                foreach (ExportData e in Enum.GetValues(typeof(ExportData)))
                    eds |= e;

                // frmBackup, backup: every boekjaar into a new administratie file. It copies the
                // empty structure from beside the program, here beside the test assembly.
                IxviVio bl = t.BusinessLayer;
                string file = Path.Combine(t.Folder, "backup.db3");
                bl.SpecialPath.RenterelDirectory = AppDomain.CurrentDomain.BaseDirectory;
                AdministratieInfo ai = new AdministratieInfo { Naam = "backup", Type = DatabaseType.SQLite, DBNaam = file, SpecialPath = bl.SpecialPath };
                // The empty administratie must be created before it can be opened as the backup
                // target.
                Assert.True(bl.CreateEmptyAdministratie(ai));
                Administratie doel = bl.OpenAdministratieForImportExport(ai);
                // Replace mode copies all collected years of a into the new file.
                Assert.True(bl.Backup(Jaren(a), null, null, a, doel, eds, MergeMode.Replace));
                // The target is closed and disposed before the restore opens the same file through
                // the second business layer.
                doel.Close();
                doel.Dispose();

                // frmBackup, restore: the file's boekjaren into another, new administratie.
                Administratie bron = t2.BusinessLayer.OpenAdministratieForImportExport(new AdministratieInfo { Naam = "backup", Type = DatabaseType.SQLite, DBNaam = file, SpecialPath = t2.BusinessLayer.SpecialPath });
                // Restore runs first in Replace mode, then again in AddOnly mode after the invoice
                // table has been dropped.
                Assert.True(t2.BusinessLayer.Restore(bron, t2.Administratie, Jaren(bron), eds, MergeMode.Replace));
                // Restore with AddOnly puts back the numbered order that the administratie lacks.
                t2.Administratie.Facturen.DeleteTable();
                Assert.True(t2.BusinessLayer.Restore(bron, t2.Administratie, Jaren(bron), eds, MergeMode.AddOnly));
                // Each ID from SelectID is loaded again and its Nummer read, so the check is on
                // the order number 3, not on a row ID.
                Assert.Equal(new[] { 3 }, t2.Administratie.Facturen.SelectID(new Query()).IDs.Cast<int>().Select(id => t2.Administratie.Facturen.Select(id).Nummer).ToArray());
                bron.Close();
                bron.Dispose();

                // The source must hold both entries, so the equality on the next line cannot pass
                // on two empty arrays.
                Assert.Equal(2, Boekingen(a).Length);
                Assert.Equal(Boekingen(a), Boekingen(t2.Administratie));
                // The relation, the setting and the entries all arrive, covering several of the
                // ExportData kinds.
                Assert.Equal("Jansen", t2.Administratie.DebCred.SelectDebiteur(d.Code).Naam);
                Assert.Equal("Contant", t2.Administratie.Settings.GetSetting("contantdesc"));
            }
        }

        /// <summary>A Renterel 3 file: a header of the given size, then the records as the reader marshals them.</summary>
        static void Schrijf<T>(string file, byte[] header, params T[] records) where T : struct
        {
            // The header bytes go first, unchanged, and each record follows at its marshalled size
            // with no padding between records.
            using (FileStream f = System.IO.File.Create(file))
            {
                f.Write(header, 0, header.Length);
                foreach (T r in records)
                {
                    byte[] b = new byte[Marshal.SizeOf(typeof(T))];
                    // The buffer is pinned so StructureToPtr can write into it through a raw
                    // address; the handle is freed before the bytes are written out.
                    GCHandle h = GCHandle.Alloc(b, GCHandleType.Pinned);
                    Marshal.StructureToPtr(r, h.AddrOfPinnedObject(), false);
                    h.Free();
                    f.Write(b, 0, b.Length);
                }
            }
        }

        static Renterel3Structs.Rekeningschema R3Kaart(string code, char kode0, char kode1, char kId, string omsch, string rapport)
        {
            // kaartnr carries the card code as its B36 numeric value; status0 and kode2 are the
            // same for every card these tests build.
            return new Renterel3Structs.Rekeningschema { status0 = 'R', kode0 = kode0, kode1 = kode1, kode2 = '0', k_id = kId, omsch = omsch, rapport = rapport, kaartnr = (uint)new B36(code).Value };
        }

        static Renterel3Structs.Mutatie R3Mutatie(char status, char dc, int boeknr, double bedrag, int dag, string omschrijving)
        {
            // Every record books card 1000 against 8000. datum uses the DOS date layout: years
            // since 1980 from bit 9 up, the month in bits 5 to 8 and the day in the low five bits.
            // For day 15 that gives (40 << 9) | (1 << 5) | 15 = 20480 + 32 + 15 = 20527, which is
            // 15 January 2020.
            return new Renterel3Structs.Mutatie { status0 = status, debcr = dc, rek = (uint)new B36("1000").Value, tgr = (uint)new B36("8000").Value, boeknr = boeknr,
                bedrag = bedrag, datum = (ushort)(((2020 - 1980) << 9) | (1 << 5) | dag), omschrijving = omschrijving };
        }

        [Fact]
        public void Renterel3SchemaMutatiesAndDebCredImport()
        {
            using (TestAdmin t = new TestAdmin())
            {
                string schema = Path.Combine(t.Folder, "REKSCHEM.DAT"), muts = Path.Combine(t.Folder, "MUTATIES.DAT");
                // 1000 and 8000 are main cards (kode1 '1'), 1100 a card below them (kode1 '2').
                Schrijf(schema, new byte[460], R3Kaart("1000", '0', '1', '4', "Kas", "S"), R3Kaart("1100", '0', '2', '5', "Bank", "S.T"), R3Kaart("8000", '9', '1', '5', "Omzet", ""));
                // The mutaties header is all zeros except the currency text placed at offset 454.
                byte[] header = new byte[466];
                System.Text.Encoding.ASCII.GetBytes("EUR").CopyTo(header, 454);
                // Two records have status 'M' and one has 'X'. Only the two 'M' records appear
                // among the entries asserted below, and the credit record of 50 comes out as
                // -50.00.
                Schrijf(muts, header, R3Mutatie('M', 'D', 1, 121, 15, "Kasverkoop"), R3Mutatie('M', 'C', -2, 50, 20, "Retour"), R3Mutatie('X', 'D', 3, 7, 21, "Geen mutatie"));
                string debcred = Path.Combine(t.Folder, "DEBCRED.DAT");
                // This one file feeds both ImportDebiteur and ImportCrediteur. The assertion at
                // the end expects the 'D' record as type 1 and the 'C' record as type 2, each
                // appearing once.
                Schrijf(debcred, new byte[648], new Renterel3Structs.DebCred { status = 'D', debnummer = "12", naam = "Bakkerij Jansen", plaats = "Utrecht", korting = "2" },
                    new Renterel3Structs.DebCred { status = 'C', debnummer = "40", naam = "Groothandel Smit", plaats = "Gouda", korting = "" });

                // As frmRenterel3Import.cmdImport_Click with the schema and mutaties files and boekjaar 2020.
                Administratie a = t.Administratie;
                Renterel3Conversie c = t.BusinessLayer.Conversie;
                c.ImportRekeningschema(schema, a);
                c.ImportMutaties(muts, 2020, false, a);
                c.ImportDebiteur(debcred, a);
                c.ImportCrediteur(debcred, a);
                // Runs once, after all four imports and before any of the reads below.
                a.SendReloadEvent();
                a.Refresh();

                Rekeningkaart kas = a.Rekeningschema.Select(new B36("1000"));
                Assert.Equal("Kas", kas.Description);
                Assert.Equal(BalansVW.Balans, kas.BalansVW);
                // Card 8000, with kode0 '9', comes in as a sales card.
                Assert.Equal(RekeningkaartType.Verkoop, a.Rekeningschema.Select(new B36("8000")).Type);
                // A lower card hangs under the main card of its type and takes its balans/VW.
                Rekeningkaart bank = a.Rekeningschema.Select(new B36("1100"));
                Assert.Equal(kas.ID, bank.ParentID);
                Assert.Equal(BalansVW.Balans, bank.BalansVW);
                // Each character of the rapport field is a list the card is on: "S" becomes list SS.
                Assert.Equal(2, a.Rapport.Select(new B36("SS")).LinkedItems.Count);
                Assert.Equal(new[] { "1000 8000 2020-01-15 121.00 Kasverkoop", "1000 8000 2020-01-20 -50.00 Retour" }, Boekingen(a));
                // Each relation is rendered as type, code, name and place, then sorted so the
                // insertion order does not matter.
                Assert.Equal(new[] { "1 12 Bakkerij Jansen Utrecht", "2 40 Groothandel Smit Gouda" },
                    a.DebCred.LoadAll().Cast<DebCred>().Select(d => d.Type + " " + d.Code + " " + d.Naam + " " + d.AdresVestiging.Plaats).OrderBy(x => x).ToArray());
            }
        }

        /// <summary>frmCheckUpdate without showing it: the download and the reading of the version data.</summary>
        class CheckUpdate : Renterel.Forms.Management.frmCheckUpdate
        {
            /// <summary>
            /// Runs the form's two protected steps in the order the form needs: fetch the version
            /// data, then parse it. No window is shown.
            /// </summary>
            public void Zoek() { DownloadUpdateData(); LoadVersionData(); }
            /// <summary>
            /// These properties expose the protected values that the parse step fills in.
            /// </summary>
            public Version Huidig { get { return CurrentVersion; } }
            public Version Nieuwste { get { return LatestVersion; } }
            public string Url { get { return DownloadUrl; } }
        }

        [Fact]
        public void UpdateCheckReadsNewerVersionFromServer()
        {
            using (TestAdmin t = new TestAdmin())
            {
                // Binding to port 0 lets the system choose a free port. The listener is stopped at
                // once so the server process can bind that same port.
                TcpListener l = new TcpListener(IPAddress.Loopback, 0);
                l.Start();
                int port = ((IPEndPoint)l.LocalEndpoint).Port;
                l.Stop();
                string www = Path.Combine(t.Folder, "www");
                Directory.CreateDirectory(Path.Combine(www, "versioncheck"));
                // The file holds two entries, 5.0 and 4.0. The expected version and address show
                // that the 4.0 entry is the one read, and only its download address points at this
                // server.
                System.IO.File.WriteAllText(Path.Combine(www, "versioncheck", "index.xml"), "<versions>"
                    + "<currentversion main=\"5.0\"><version>5.0.0.0</version><download>http://127.0.0.1/x5.exe</download><changelog/></currentversion>"
                    + "<currentversion main=\"4.0\"><version>4.0.1.0</version><download>http://127.0.0.1:" + port + "/download/setup.exe</download>"
                    + "<changelog><version v=\"4.0.1.0\" d=\"01-02-2020\"><li>Fix</li></version></changelog></currentversion></versions>");
                // The server runs under mono and takes the port and the folder to serve as
                // arguments.
                ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateServer.exe") + "\" " + port + " \"" + www + "\"");
                psi.UseShellExecute = false;
                psi.RedirectStandardOutput = true;
                using (Process server = Process.Start(psi))
                {
                    try
                    {
                        // Reading the first output line blocks until the server reports that it is
                        // serving, so no request is sent before it listens.
                        Assert.StartsWith("Serving", server.StandardOutput.ReadLine());
                        t.BusinessLayer.Master.Settings.SetSetting("updateurl", "http://127.0.0.1:" + port + "/versioncheck/");
                        // The form reaches the business layer through App.Current, so it is set
                        // here and cleared in the finally block.
                        App.Current = new Renterel4Application { BusinessLayer = t.BusinessLayer };
                        using (CheckUpdate f = new CheckUpdate())
                        {
                            f.Zoek();
                            Assert.Equal(new Version(4, 0, 1, 0), f.Nieuwste);
                            // SetNewVersionDisplay reports an update when the running version is lower.
                            Assert.True(f.Huidig.CompareTo(f.Nieuwste) < 0);
                            // The download address gets an sn parameter, empty here, and v, the
                            // running version 4.0.0.0.
                            Assert.Equal("http://127.0.0.1:" + port + "/download/setup.exe?sn=&v=4.0.0.0", f.Url);
                        }
                        // No entry for this version: Handmatig downloaden has no address and does nothing.
                        System.IO.File.WriteAllText(Path.Combine(www, "versioncheck", "index.xml"), "<versions/>");
                        using (CheckUpdate f = new CheckUpdate())
                        {
                            f.Zoek();
                            // The click handler is non-public, so it is invoked through reflection
                            // with a null sender. The test passes as long as the call throws
                            // nothing.
                            typeof(Renterel.Forms.Management.frmCheckUpdate).GetMethod("handmatigDownloadenToolStripMenuItem_Click", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(f, new object[] { null, EventArgs.Empty });
                        }
                    }
                    finally
                    {
                        // Runs even when an assertion fails: App.Current is reset so no later code
                        // sees this business layer, and the server is killed and waited for.
                        App.Current = null;
                        server.Kill();
                        server.WaitForExit();
                    }
                }
            }
        }
    }
}
