/*
 * Per-administration key/value settings stored in an AdminSettingsTable, with an in-memory read
 * cache in front of it. GetSetting checks the cache and then the table, and caches only non-empty
 * results. SetSetting writes to the table and then drops the cache entry, so the next read fetches
 * the new value. Print template, mail template and printer settings map a TemplateType to a short
 * key and append "_template", "_mailtemplate" or "_printer". Template paths pass through
 * SpecialPath.UnTranslate on write and Translate on read. Registration data lives under "reg..."
 * keys, and in the demo version it is replaced by fixed placeholder values.
 */
using System;
using System.Collections.Generic;
using Renterel.DataLayer.Tables;
using System.Data.OleDb;
using CommonTypes;
using CommonTypes.Entities;

namespace Renterel.BusinessLayer.RenterelObjects
{
    // Administratie-Specifieke Overig instellingen
    public class AdminSettings : AdministratieBase
    {
        /// <summary>
        /// Backing table for every read and write; the cache is filled only from values read
        /// through it.
        /// </summary>
        protected AdminSettingsTable DLTable;

        /// <summary>
        /// Keyed by the key exactly as passed to GetSetting. It holds only non-null, non-empty
        /// values, and an entry is removed when SetSetting is called with the same key.
        /// </summary>
        protected Dictionary<string, string> Cache = new Dictionary<string, string>();

        internal AdminSettings(Administratie blRoot, AdminSettingsTable dlTable)
            : base(blRoot)
        {
            this.DLTable = dlTable;
        }

        public override bool CanImport()
        {
            return true;
        }

        public void Init()
        {
        }

        /// <summary>
        /// A cache hit returns immediately. On a miss the table is read, and a null or empty result
        /// is returned without caching, so each later call for that key goes back to the table. For
        /// example, reading "factuur_template" twice hits the table once if it holds "x", but twice
        /// if it holds "".
        /// </summary>
        public string GetSetting(string key)
        {
            if (Cache.ContainsKey(key))
                return Cache[key];

            string res = DLTable.GetSetting(key);

            if (res == null || res.Length == 0)
                return res;

            Cache.Add(key, res);

            return res;
        }

        /// <summary>
        /// Key and value are trimmed before storing, so a null key or value throws at Trim;
        /// SetRegistratieData checks each field for null before calling this. Eviction and the
        /// "valuta" check use the untrimmed key, while the table receives the trimmed one.
        /// </summary>
        public void SetSetting(string key, string value)
        {
            DLTable.SetSetting(key.Trim(), value.Trim());

            // AdminValuta receives the untrimmed value, while the table stores the trimmed value.
            if (key == "valuta")
                Administratie.AdminValuta = value;

            // Only evicts; the new value is not cached here, so the next GetSetting reloads it
            // from the table.
            if (Cache.ContainsKey(key))
                Cache.Remove(key);
        }

        /// <summary>
        /// The path is made relative with UnTranslate before storing. Factuur becomes key
        /// "factuur", stored under setting "factuur_template". TemplateType values not listed, such
        /// as None, store nothing.
        /// </summary>
        public void SetDefaultPrintTemplate(TemplateType tt, string templateFilename)
        {
            string rel = this.Administratie.AdministratieInfo.SpecialPath.UnTranslate(templateFilename);

            switch (tt)
            {
                case TemplateType.Artikelen: SetDefaultPrintTemplate("artikel", rel); break;
                case TemplateType.Contantbon: SetDefaultPrintTemplate("contantbon", rel); break;
                case TemplateType.DebCred: SetDefaultPrintTemplate("debcred", rel); break;
                case TemplateType.Factuur: SetDefaultPrintTemplate("factuur", rel); break;
                case TemplateType.FactuurOverzicht: SetDefaultPrintTemplate("factuuroverzicht", rel); break;
                case TemplateType.Order: SetDefaultPrintTemplate("order", rel); break;
                case TemplateType.Rapport: SetDefaultPrintTemplate("rapport", rel); break;
                case TemplateType.Rekeningkaart: SetDefaultPrintTemplate("rekkaart", rel); break;
                case TemplateType.Rekeningschema: SetDefaultPrintTemplate("rekschema", rel); break;
            }
        }

        /// <summary>
        /// Unlisted types leave res as "", and Translate is still applied. A setting that was never
        /// stored comes back from GetSetting as whatever the table returns, possibly null, and is
        /// passed to Translate unchanged.
        /// </summary>
        public string GetDefaultPrintTemplate(TemplateType tt)
        {
            string res = "";
            switch (tt)
            {
                case TemplateType.Artikelen: res = GetDefaultPrintTemplate("artikel"); break;
                case TemplateType.Contantbon: res = GetDefaultPrintTemplate("contantbon"); break;
                case TemplateType.DebCred: res = GetDefaultPrintTemplate("debcred"); break;
                case TemplateType.Factuur: res = GetDefaultPrintTemplate("factuur"); break;
                case TemplateType.FactuurOverzicht: res = GetDefaultPrintTemplate("factuuroverzicht"); break;
                case TemplateType.Order: res = GetDefaultPrintTemplate("order"); break;
                case TemplateType.Rapport: res = GetDefaultPrintTemplate("rapport"); break;
                case TemplateType.Rekeningkaart: res = GetDefaultPrintTemplate("rekkaart"); break;
                case TemplateType.Rekeningschema: res = GetDefaultPrintTemplate("rekschema"); break;
            }

            return this.Administratie.AdministratieInfo.SpecialPath.Translate(res);
        }

        /// <summary>
        /// Appends "_template" to the short key, e.g. "order" becomes "order_template".
        /// </summary>
        public void SetDefaultPrintTemplate(string key, string value)
        {
            SetSetting(key + "_template", value);
        }

        public string GetDefaultPrintTemplate(string key)
        {
            return GetSetting(key + "_template");
        }


        /// <summary>
        /// Same mapping as SetDefaultPrintTemplate, but stored under "&lt;key&gt;_mailtemplate",
        /// with the path made relative first.
        /// </summary>
        public void SetDefaultEmailTemplatePath(TemplateType tt, string templateFilename)
        {
            string rel = this.Administratie.AdministratieInfo.SpecialPath.UnTranslate(templateFilename);

            switch (tt)
            {
                case TemplateType.Artikelen: SetDefaultEmailTemplatePath("artikel", rel); break;
                case TemplateType.Contantbon: SetDefaultEmailTemplatePath("contantbon", rel); break;
                case TemplateType.DebCred: SetDefaultEmailTemplatePath("debcred", rel); break;
                case TemplateType.Factuur: SetDefaultEmailTemplatePath("factuur", rel); break;
                case TemplateType.FactuurOverzicht: SetDefaultEmailTemplatePath("factuuroverzicht", rel); break;
                case TemplateType.Order: SetDefaultEmailTemplatePath("order", rel); break;
                case TemplateType.Rapport: SetDefaultEmailTemplatePath("rapport", rel); break;
                case TemplateType.Rekeningkaart: SetDefaultEmailTemplatePath("rekkaart", rel); break;
                case TemplateType.Rekeningschema: SetDefaultEmailTemplatePath("rekschema", rel); break;
            }
        }

        /// <summary>
        /// Reads "&lt;key&gt;_mailtemplate" and converts the relative path back with Translate;
        /// unlisted types translate "".
        /// </summary>
        public string GetDefaultEmailTemplatePath(TemplateType tt)
        {
            string res = "";
            switch (tt)
            {
                case TemplateType.Artikelen: res = GetDefaultEmailTemplatePath("artikel"); break;
                case TemplateType.Contantbon: res = GetDefaultEmailTemplatePath("contantbon"); break;
                case TemplateType.DebCred: res = GetDefaultEmailTemplatePath("debcred"); break;
                case TemplateType.Factuur: res = GetDefaultEmailTemplatePath("factuur"); break;
                case TemplateType.FactuurOverzicht: res = GetDefaultEmailTemplatePath("factuuroverzicht"); break;
                case TemplateType.Order: res = GetDefaultEmailTemplatePath("order"); break;
                case TemplateType.Rapport: res = GetDefaultEmailTemplatePath("rapport"); break;
                case TemplateType.Rekeningkaart: res = GetDefaultEmailTemplatePath("rekkaart"); break;
                case TemplateType.Rekeningschema: res = GetDefaultEmailTemplatePath("rekschema"); break;
            }

            return this.Administratie.AdministratieInfo.SpecialPath.Translate(res);
        }
       
        public void SetDefaultEmailTemplatePath(string key, string value)
        {
            SetSetting(key + "_mailtemplate", value);
        }

        public string GetDefaultEmailTemplatePath(string key)
        {
            return GetSetting(key + "_mailtemplate");
        }

        /// <summary>
        /// Maps a short key back to its TemplateType, returning None for anything unknown. This
        /// switch uses "factoverzicht", while the other methods build keys from "factuuroverzicht",
        /// so KeyToTemplateType("factuuroverzicht") returns None.
        /// </summary>
        public TemplateType KeyToTemplateType(string key)
        {
            switch (key)
            {
                case "factuur": return TemplateType.Factuur; 
                case "order": return TemplateType.Order;
                case "contantbon": return TemplateType.Contantbon;
                case "rapport": return TemplateType.Rapport;
                case "rekkaart": return TemplateType.Rekeningkaart;
                case "rekschema": return TemplateType.Rekeningschema;
                case "debcred": return TemplateType.DebCred;
                case "artikel": return TemplateType.Artikelen;
                case "factoverzicht": return TemplateType.FactuurOverzicht;
                default: return TemplateType.None;
            }
        }

        /// <summary>
        /// Printer names are returned as stored, with no path translation; unlisted types give "".
        /// </summary>
        public string GetPrinter(TemplateType tt)
        {
            string printerSetting = "";
            switch (tt)
            {
                case TemplateType.Artikelen: printerSetting = GetPrinter("artikel"); break;
                case TemplateType.Contantbon: printerSetting = GetPrinter("contantbon"); break;
                case TemplateType.DebCred: printerSetting = GetPrinter("debcred"); break;
                case TemplateType.Factuur: printerSetting = GetPrinter("factuur"); break;
                case TemplateType.FactuurOverzicht: printerSetting = GetPrinter("factuuroverzicht"); break;
                case TemplateType.Order: printerSetting = GetPrinter("order"); break;
                case TemplateType.Rapport: printerSetting = GetPrinter("rapport"); break;
                case TemplateType.Rekeningkaart: printerSetting = GetPrinter("rekkaart"); break;
                case TemplateType.Rekeningschema: printerSetting = GetPrinter("rekschema"); break;
                default: printerSetting = ""; break;
            }

            return printerSetting;
        }

        /// <summary>
        /// Stores under "&lt;key&gt;_printer", e.g. "rapport_printer".
        /// </summary>
        public void SetPrinter(string key, string value)
        {
            SetSetting(key + "_printer", value);
        }

        public string GetPrinter(string key)
        {
            return GetSetting(key + "_printer");
        }

        /// <summary>
        /// Unlike the template setters, the printer name is stored without UnTranslate; unlisted
        /// types store nothing.
        /// </summary>
        public void SetPrinter(TemplateType tt, string printerName)
        {
            switch (tt)
            {
                case TemplateType.Artikelen: SetPrinter("artikel", printerName); break;
                case TemplateType.Contantbon: SetPrinter("contantbon", printerName); break;
                case TemplateType.DebCred: SetPrinter("debcred", printerName); break;
                case TemplateType.Factuur: SetPrinter("factuur", printerName); break;
                case TemplateType.FactuurOverzicht: SetPrinter("factuuroverzicht", printerName); break;
                case TemplateType.Order: SetPrinter("order", printerName); break;
                case TemplateType.Rapport: SetPrinter("rapport", printerName); break;
                case TemplateType.Rekeningkaart: SetPrinter("rekkaart", printerName); break;
                case TemplateType.Rekeningschema: SetPrinter("rekschema", printerName); break;
            }
        }

        /// <summary>
        /// In the demo version every field comes from constants and the settings table is not read;
        /// BtwNr stays at the Registratie default.
        /// </summary>
        public Registratie GetRegistratieData()
        {
            Registratie res = new Registratie();

            if (this.Administratie.BusinessLayer.DemoVersion)
            {
                res.Adres = "Voorbeeldstraat 1"; 
                res.Land = "Nederland";
                res.BedrijfsNaam = "Renterel 4 Demoversie"; 
                res.Plaats = "Voorbeeldstad"; 
                res.Postcode = "1234 AB";
                res.SerieNummer = "0";
                res.SofiNr = "0";
            }
            else
            {
                // Each field is read separately through the cache; a missing setting yields
                // whatever the table returns for it.
                res.Adres = GetSetting("regadres");
                res.BedrijfsNaam = GetSetting("regnaam");
                res.Land = GetSetting("regland");
                res.Plaats = GetSetting("regplaats");
                res.Postcode = GetSetting("regpostcode");
                res.SerieNummer = GetSetting("regserienr");
                res.BtwNr = GetSetting("regbtwnr");
                res.SofiNr = GetSetting("regsofinr");
            }

            return res;
        }

        /// <summary>
        /// Does nothing in the demo version. A null field is skipped, so its stored value stays,
        /// while an empty string is written and overwrites it. Seven fields are written; SofiNr,
        /// which GetRegistratieData reads, is not among them.
        /// </summary>
        public void SetRegistratieData(Registratie r)
        {
            if (!this.Administratie.BusinessLayer.DemoVersion)
            {
                if (r.Adres != null) SetSetting("regadres", r.Adres);
                if (r.BedrijfsNaam != null) SetSetting("regnaam", r.BedrijfsNaam);
                if (r.Land != null) SetSetting("regland", r.Land);
                if (r.Plaats != null) SetSetting("regplaats", r.Plaats);
                if (r.Postcode != null) SetSetting("regpostcode", r.Postcode);
                if (r.SerieNummer != null) SetSetting("regserienr", r.SerieNummer);
                if (r.BtwNr != null) SetSetting("regbtwnr", r.BtwNr);
            }
        }
    }
}
