/*
 * Checks that what the management screens store through the business layer reads back correctly.
 * This covers administratie settings and registration data across a close and reopen, a printer
 * saved to the master and chosen as default, a print template copied into the administratie and
 * made the invoice default, and folder access pins set and removed. The folder test also points
 * XDG_CONFIG_HOME at the test folder for its duration and restores it afterwards.
 */
using System;
using System.Linq;
using CommonTypes.Entities;
using MelriNor.Xml;
using Xunit;
using Administratie = Renterel.BusinessLayer.RenterelObjects.Administratie;

namespace Renterel.Tests
{
    /// <summary>
    /// The management screens through the business layer calls they make: frmAdminSettings,
    /// frmPrintersOverview with frmEditPrinter, frmPrintTemplateOverzicht and frmRepoManager with
    /// dlgSetAccess / dlgRemoveAccess.
    /// </summary>
    public class ManagementTests
    {
        [Fact]
        public void AdminSettingsSurviveReopening()
        {
            using (TestAdmin t = new TestAdmin())
            {
                // As frmAdminSettings.cmdSave_Click / SaveRegistratie (not an admin office: name and serial stay null).
                t.Administratie.Settings.SetSetting("contantdesc", "Kasverkoop");
                t.Administratie.Settings.SetSetting("factprint", "2");
                t.Administratie.Settings.SetRegistratieData(new Registratie { Adres = "Dorpsstraat 1", Land = "Nederland", Plaats = "Ede", Postcode = "6711 AA", BtwNr = "NL001" });
                // Closing, disposing and opening again through t.Info makes the reads below come
                // from storage and not from the object that was written to.
                t.Administratie.Close();
                t.Administratie.Dispose();
                t.Administratie = t.BusinessLayer.OpenAdministratie(t.Info);

                Assert.Equal("Kasverkoop", t.Administratie.Settings.GetSetting("contantdesc"));
                Assert.Equal("2", t.Administratie.Settings.GetSetting("factprint"));
                // FillFields takes .Length of settings never saved.
                Assert.Equal("", t.Administratie.Settings.GetSetting("maakmutatiesfact"));
                Registratie reg = t.Administratie.Settings.GetRegistratieData();
                Assert.Equal("Dorpsstraat 1", reg.Adres);
                Assert.Equal("6711 AA", reg.Postcode);
                Assert.Equal("NL001", reg.BtwNr);
            }
        }

        [Fact]
        public void PrinterAddedAndMadeDefaultReadsBack()
        {
            using (TestAdmin t = new TestAdmin())
            {
                var printers = t.BusinessLayer.Master.Printers;
                // As frmEditPrinter: cmdNext_Click, CollectValues, SaveItem.
                RenterelPrinter p = printers.CreateFromSystem("PDF");
                // The settings string is opaque here; the test only checks that it reads back
                // unchanged.
                p.Naam = "Kantoor";
                p.Settings = "AAEAAAD/////AQAAAAAAAAA=";
                p.RenterelSettings.Root.SetText("textmode", "generic");
                // IsDuplicate is checked before Insert. After the insert, a new printer with only
                // the same name counts as a duplicate.
                Assert.False(printers.IsDuplicate(p));
                Assert.True(printers.Insert(p).Success);
                RenterelPrinter again = printers.CreateFromSystem("PDF");
                again.Naam = "Kantoor";
                Assert.True(printers.IsDuplicate(again));
                // As frmPrintersOverview.cmdDefault_Click.
                t.BusinessLayer.Master.Settings.SetSetting("defaultprinter", "Kantoor");

                // LoadAll(false) lists exactly the one printer that was inserted.
                Assert.Equal(new[] { "Kantoor" }, printers.LoadAll(false).Cast<RenterelPrinter>().Select(x => x.Naam).ToArray());
                // SelectDefault finds the printer named by the defaultprinter setting and returns
                // the Windows name, settings and textmode saved with it.
                RenterelPrinter d = printers.SelectDefault();
                Assert.Equal("PDF", d.WindowsName);
                Assert.Equal("AAEAAAD/////AQAAAAAAAAA=", d.Settings);
                Assert.Equal("generic", d.RenterelSettings.Root.GetText("textmode"));
            }
        }

        [Fact]
        public void TemplateCopiedIntoAdministratieIsListed()
        {
            using (TestAdmin t = new TestAdmin())
            {
                // The program's templates lie beside the test assembly, not beside the test host.
                t.BusinessLayer.SpecialPath.RenterelDirectory = AppDomain.CurrentDomain.BaseDirectory;
                var templates = t.Administratie.Templates;
                // The first template whose source ends in factuur.xml is the source of the copy.
                Template bron = templates.GetAllTemplates().Cast<Template>().First(x => x.Source.EndsWith("factuur.xml"));
                const string target = "DB.admin://factuur.xml";
                // As frmPrintTemplateOverzicht.Kopieer.
                Assert.Null(templates.FindFromSource(target));
                // The copy is made by fetching the target by its source and saving the source
                // template's loaded content into it.
                Assert.True(templates.SaveTemplate(templates.GetTemplate(target), templates.LoadTemplate(bron), System.DateTime.Now));

                // Single asserts that the copy is listed exactly once under the target source.
                Template kopie = templates.GetAllTemplates().Cast<Template>().Single(x => x.Source == target);
                Assert.Equal(bron.Naam, kopie.Naam);
                // This compares the loaded contents, not the template objects.
                Assert.Equal(templates.LoadTemplate(bron), templates.LoadTemplate(kopie));
                // As frmPrintTemplates.SetDefaultTemplate, with no "datafolder" in the master settings.
                t.Administratie.Settings.SetDefaultPrintTemplate(CommonTypes.TemplateType.Factuur, kopie.Source);
                Assert.Equal(target, t.Administratie.Settings.GetDefaultPrintTemplate(CommonTypes.TemplateType.Factuur));
            }
        }

        [Fact]
        public void FolderAccessGrantedAndRemoved()
        {
            using (TestAdmin t = new TestAdmin())
            {
                // The repository stand-in keeps its folder under the application data folder, on Mono $XDG_CONFIG_HOME.
                string xdg = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
                // All repository data of this test goes into the test folder. The old value is put
                // back in finally, even when an assertion fails.
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", t.Folder);
                try
                {
                    Administratie a = t.Administratie;
                    // Serial number 5 is account (volgnr) 3.
                    t.BusinessLayer.Master.Settings.SetSetting("regserienr", "5");
                    Assert.Equal("3", a.RenterelID);
                    // As frmRepoManager.HandleRepoSetPermission / HandleRepoRemovePermission.
                    string path = "repo.files://3\\Facturen";
                    // Grants volgnr 12 access r with pin 1234. The 3 in the path matches
                    // RenterelID.
                    Assert.True(a.SetFolderAccess(path, "12", "1234", "r"));
                    Node pin = a.GetPins(path).Root.SelectSingleNode("pin");
                    Assert.Equal("12", pin.GetText("volgnr"));
                    Assert.Equal("1234", pin.GetText("pin"));
                    Assert.Equal("r", pin.GetText("access"));

                    // Removal is by volgnr, and afterwards no pin element is left for the path.
                    Assert.True(a.RemoveFolderAccess(path, new MelriNor.Data.StringCollection("12")));
                    Assert.Null(a.GetPins(path).Root.SelectSingleNode("pin"));
                }
                finally
                {
                    Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", xdg);
                }
            }
        }
    }
}
