/*
 * Converts records returned by Renterel3FileReader into CommonTypes entities and stores them
 * through the Administratie passed to each public method. It covers journal entries, the chart of
 * accounts with its reports and VAT groups, report contents, list titles, debtors, creditors,
 * articles, settings and invoices. Most imports read their whole file first and map only records
 * with the expected status character into a local collection. They then write that collection in
 * batches, updating the progress text as they go. Most loops poll the cancel request and return at
 * once, so a cancelled import can leave part of its data stored. Report codes follow one
 * convention throughout: a lowercase letter stands for a single-letter code, and an uppercase
 * letter stands for the letter doubled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Renterel.BusinessLayer;
using Renterel.BusinessLayer.RenterelObjects;
using CommonTypes;
using CommonTypes.Entities;
using MelriNor;
using MelriNor.Data;
using Decimal = CommonTypes.Entities.Decimal;

namespace Renterel.BusinessLayer.IO.Conversie
{
    public class Renterel3Conversie
    {
        /// <summary>
        /// Used here only to log the exception raised while reading the currency of a journal file,
        /// so that failure does not stop the import.
        /// </summary>
        protected IxviVio BL;
        /// <summary>
        /// One reader instance is shared by every import method. Each call passes it a file name,
        /// or the full path of one invoice file.
        /// </summary>
        private Renterel3FileReader fileReader = new Renterel3FileReader();
        public const decimal EuroConv = 2.20371m;

        public Renterel3Conversie(IxviVio bl)
        {
            BL = bl;
        }

        /// <summary>
        /// Import mutaties uit RENTEREL
        /// </summary>
        /// <param name="boekjaar">0=Uit boekjaar van de import file</param>
        public void ImportMutaties(string fileName, int boekjaar, bool overwrite, Administratie administratie)
        {
            // With no active book year and no year given, there is no year to book the entries
            // into. The import ends without reading the file, showing progress or reporting
            // anything.
            if (administratie.Boekjaar.ActiefBoekjaar == null && boekjaar == 0)
            {
                return;
            }

            // A given year is made active only when no year is active yet. If one is already
            // active, it stays active, and the entries below are still stored under the given year
            // number.
            if (administratie.Boekjaar.ActiefBoekjaar == null)
            {
                // SelectJaar is tried first, so the year record is created only when it does not
                // exist yet. The result is then made the active year.
                CommonTypes.Entities.Boekjaar newBoekjaar = administratie.Boekjaar.SelectJaar(boekjaar);
                if (newBoekjaar == null)
                {
                    newBoekjaar = administratie.Boekjaar.CreateBoekjaar(boekjaar);
                }
                administratie.Boekjaar.SetActiefBoekjaar(newBoekjaar);
            }
            
            administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Mutaties laden...");

            string valuta = "EUR";
            // A failed currency read is logged and the import continues in euros. This includes a
            // null result, whose Trim throws inside the try.
            try
            {
                valuta = fileReader.ReadMutatieValuta(fileName).Trim();
            }
            catch (Exception ex)
            {
                BL.WriteErrorLog(ex);
            }
            // This is the first cancel point. Nothing has been stored yet, apart from a possibly
            // created or activated book year.
            if (administratie.BusinessLayer.GetProgressFeedbackCancelRequest() == true) return;

            // NUL characters are stripped before the emptiness test, so a currency field made only
            // of NULs also falls back to "EUR".
            valuta = valuta.Replace("\0", "");

            if (valuta.Length == 0)
            {
                valuta = "EUR";
            }


            // ReadMutaties sits outside the try, so a failure while reading the records propagates
            // to the caller instead of being logged.
            List<Renterel3Structs.Mutatie> mutaties = fileReader.ReadMutaties(fileName);
            MutatieCollection mc = new MutatieCollection();
            foreach (Renterel3Structs.Mutatie am in mutaties)
            {
                if (administratie.BusinessLayer.GetProgressFeedbackCancelRequest() == true) return;

                // Only records whose status0 is 'M' become entries. Every other record is skipped
                // without notice or progress.
                if (am.status0 != 'M')
                    continue;

                CommonTypes.Entities.Mutatie m = new CommonTypes.Entities.Mutatie();
                // Account and contra-account numbers are converted to Int64 and then to B36 codes.
                // Their string form is looked up in the current chart, so the lookups on the
                // following lines can only find cards already stored by ImportRekeningschema.
                m.RekNr = new B36(Convert.ToInt64(am.rek));
                m.TgrNr = new B36(Convert.ToInt64(am.tgr));
                m.Rek = administratie.Rekeningschema.Rekeningschema.FindCode(m.RekNr.ToString());
                m.Tgr = administratie.Rekeningschema.Rekeningschema.FindCode(m.TgrNr.ToString());
                // Amount and VAT both carry the currency read above, so all entries from one file
                // share a single currency.
                m.Bedrag = new Money(Convert.ToDecimal(am.bedrag), valuta);
                m.Btw = new Money(Convert.ToDecimal(am.btwbedrag), valuta);
                // Year 0 means the active year. The checks at the start guarantee that an active
                // year exists whenever boekjaar is 0 at this point.
                m.Boekjaar = (boekjaar == 0 ? administratie.Boekjaar.ActiefBoekjaar.Jaar : boekjaar);
                // Negative booking numbers are stored as their absolute value. For example, -17
                // becomes 17, so only the sign is lost.
                m.BoekNr = Math.Abs(am.boeknr);
                // The packed date field is decoded by DosDateToDateTime. An undecodable value
                // falls back to its fixed default date rather than failing the import.
                m.Datum = new Date(DosDateToDateTime(am.datum));

                // Amounts are stored signed. A record with debcr 'C' negates both the amount and
                // its VAT, so 125.00 with VAT 21.70 becomes -125.00 and -21.70. Any other debcr
                // value keeps both positive.
                if (am.debcr == 'C')
                {
                    m.Bedrag = -m.Bedrag;
                    m.Btw = -m.Btw;
                }

                m.Description = am.omschrijving;
                // Guid is cleared, and Created and Modified get the same UTC time, taken
                // separately for each entry as it is mapped.
                m.Guid = null;
                m.Created = new CommonTypes.Entities.DateTime(System.DateTime.UtcNow);
                m.Modified = new CommonTypes.Entities.DateTime(System.DateTime.UtcNow);

                mc.Add(m);
            }

            // The delete runs only after the whole file has been mapped. A cancel during the loop
            // therefore returns before any existing entries of the year are removed. The year is
            // chosen by the same rule as Boekjaar above.
            if (overwrite == true)
            {
                administratie.Mutatie.DeleteFullBoekjaar(boekjaar == 0 ? administratie.Boekjaar.ActiefBoekjaar.Jaar : boekjaar);
            }

            // The hierarchy is built before import because Import runs with MergeMode.Merge on
            // the finished collection.
            mc.BuildHierarchy();

            administratie.Mutatie.Import(mc, MergeMode.Merge);

            administratie.BusinessLayer.GetProgressFeedbackCancelRequest();
            return;
        }

        /// <summary>
        /// Decodes a packed MS-DOS date. Bits 0–4 hold the day, bits 5–8 the month, and the
        /// remaining high bits the years since 1980; the time is set to noon. Example: 111 gives
        /// day 111 &amp; 31 = 15, then month (111 &gt;&gt; 5) &amp; 15 = 3, then year 0 + 1980.
        /// </summary>
        public System.DateTime DosDateToDateTime(int dosDate)
        {
            try
            {
                int day = dosDate & 31;
                dosDate = dosDate >> 5;
                int month = dosDate & 15;
                dosDate = dosDate >> 4;
                return new System.DateTime(dosDate + 1980, month, day, 12, 0, 0);
            }
            catch (Exception)
            {
                // An impossible day or month, such as 0 from an all-zero field, makes the DateTime
                // constructor throw. The fallback is 1 January 1980 at midnight, not at noon like
                // decoded dates.
                return new System.DateTime(1980, 1, 1);
            }
        }

        /// <summary>
        /// Builds the chart in a fixed order. First come the cards, then the reports named in each
        /// card's rapport field, and then the links from each report to its cards. After that,
        /// top-level cards are inserted, then child cards attached to a top-level card of the same
        /// Type, and finally the VAT codes of journal entries are reset. Top-level versus child is
        /// decided by kode1 while mapping.
        /// </summary>
        public void ImportRekeningschema(string fileName, Administratie administratie)
        {
            administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Rekeningschema laden...");
            // The file is read as a whole. Its records are walked twice: once to map cards and
            // collect report letters, and once to link cards to reports.
            List<Renterel3Structs.Rekeningschema> rekeningschema = fileReader.ReadSchema(fileName);
            RekeningkaartCollection rc = new RekeningkaartCollection();

            administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Gekoppelde Lijsten / Rapporten voorbereiden ...");

            UniqueStringCollection rekeningstaten = new UniqueStringCollection();

            foreach (Renterel3Structs.Rekeningschema r in rekeningschema)
            {
                if (administratie.BusinessLayer.GetProgressFeedbackCancelRequest() == true) return;

                CommonTypes.Entities.Rekeningkaart k = new CommonTypes.Entities.Rekeningkaart();
                k.Code = new B36(Convert.ToInt64(r.kaartnr));
                // Five reserved card codes are never imported, whatever their status. All other
                // codes need status0 'R' to become a card.
                switch (k.Code.ToString())
                {
                    case "0":
                    case "99998":
                    case "99999":
                    case "9999C":
                    case "9999D":
                        break;

                    default:
                        if (r.status0 == 'R')
                        {
                            // Lijst S/T/T00T1 bijvoorbeeld
                            foreach (char c in r.rapport.Replace(".", "").Trim().ToCharArray())
                            {
                                // Each character of the rapport field, with dots removed, names
                                // one report. For example, "S.t" adds "S" and "t" for the report
                                // pass below.
                                rekeningstaten.Add(c.ToString());
                            }

                            k.Description = r.omsch.Trim();

                            // kode0 chooses the card type: '0' to '3' give Grootboek, '7'
                            // Overboek, '8' BTW and '9' Verkoop. Values '2' and '3' also set
                            // SubType Binnenland whatever kode2 holds. Any other kode0 leaves Type
                            // at its default.
                            switch (r.kode0)
                            {
                                case '0':
                                    k.Type = RekeningkaartType.Grootboek;
                                    break;

                                case '1':
                                    k.Type = RekeningkaartType.Grootboek;
                                    break;

                                case '2':
                                    k.Type = RekeningkaartType.Grootboek;
                                    if (r.kode2 == '1')
                                    {
                                        k.SubType = RekeningkaartSubtype.Binnenland;
                                    }
                                    else
                                    {
                                        k.SubType = RekeningkaartSubtype.Binnenland;
                                    }
                                    break;

                                case '3':
                                    k.Type = RekeningkaartType.Grootboek;
                                    if (r.kode2 == '1')
                                    {
                                        k.SubType = RekeningkaartSubtype.Binnenland;
                                    }
                                    else
                                    {
                                        k.SubType = RekeningkaartSubtype.Binnenland;
                                    }
                                    break;

                                case '7':
                                    k.Type = RekeningkaartType.Overboek;
                                    break;

                                case '8':
                                    k.Type = RekeningkaartType.BTW;
                                    break;

                                case '9':
                                    k.Type = RekeningkaartType.Verkoop;
                                    break;
                            }
                            // kode1 values '2', '3', '7', '8' and '9' mark the card as a child
                            // with ParentID -1. Any other kode1 leaves ParentID 0, which later
                            // makes the card a top-level group.
                            switch (r.kode1)
                            {
                                case '2':
                                case '3':
                                case '7':
                                case '8':
                                case '9':
                                    k.ParentID = -1;
                                    break;
                            }

                            // Only cards with kode0 '0', '7', '8' or '9' take a VAT group. The
                            // group comes from the kode2 character, where '0' means no group.
                            bool btwGroepLezen = false;
                            switch (r.kode0)
                            {
                                case '0':
                                case '7':
                                case '8':
                                case '9':
                                    btwGroepLezen = true;
                                    break;
                            }

                            if (btwGroepLezen == true)
                            {
                                if (r.kode2 != '0')
                                {
                                    // A missing group is created with percentage 0. Its
                                    // description comes from the first record whose kode0 and
                                    // kode1 are both '9' and whose kode2 matches; otherwise it is
                                    // "BTW Groep " plus the character. ImportSettings later fills
                                    // in percentages for codes 1 to 9.
                                    CommonTypes.Entities.BTWGroep btw = administratie.BTWGroep.Select(new B36(r.kode2.ToString().Trim()));
                                    if (btw == null)
                                    {
                                        btw = new CommonTypes.Entities.BTWGroep();
                                        btw.Code = new B36(r.kode2.ToString().Trim());
                                        btw.Description = "BTW Groep " + r.kode2.ToString();
                                        btw.Percentage = 0;
                                        foreach (Renterel3Structs.Rekeningschema r1 in rekeningschema)
                                        {
                                            if (r1.kode0 == '9' && r1.kode1 == '9' && r1.kode2 == r.kode2)
                                            {
                                                btw.Description = r1.omsch.Trim();
                                                break;
                                            }
                                        }
                                        administratie.BTWGroep.Import(btw, false);
                                    }
                                    k.BTWCode = btw.Code;
                                }
                            }

                            // k_id '4' marks a Balans card and '5' a VerliesWinst card. A child
                            // card that later finds a parent overwrites this with the parent's
                            // BalansVW.
                            switch (r.k_id)
                            {
                                case '4':
                                    k.BalansVW = BalansVW.Balans;
                                    break;

                                case '5':
                                    k.BalansVW = BalansVW.VerliesWinst;
                                    break;
                            }

                            rc.Add(k);
                        }
                        break;
                }
            }

            #region Build Rapporten/Lijsten
            // Each collected letter gets one report. MaakRapportCode doubles anything that is not
            // lowercase, and FindOrCreateRapport uppercases the result. So "t" gives code "T", "T"
            // gives "TT" and "1" gives "11".
            RapportCollection rapColl = new RapportCollection();
            foreach (string rcode in rekeningstaten)
            {
                if (administratie.BusinessLayer.GetProgressFeedbackCancelRequest() == true) return;

                string rCode = MaakRapportCode(rcode);

                // The description is "Lijst " plus the letter as found. It is only used when the
                // report does not exist yet; an existing report keeps its description.
                CommonTypes.Entities.Rapport rap = FindOrCreateRapport(rCode, "Lijst " + rcode.ToString(), administratie);
                rapColl.Add(rap);
            }

            foreach (Renterel3Structs.Rekeningschema r in rekeningschema)
            {
                if (administratie.BusinessLayer.GetProgressFeedbackCancelRequest() == true) return;

                // This pass repeats the code conversion and skip rules of the first pass, so
                // exactly the cards mapped above are linked.
                B36 RekeningKaartCode = new B36(Convert.ToInt64(r.kaartnr));
                switch (RekeningKaartCode.ToString())
                {
                    case "0":
                    case "99998":
                    case "99999":
                    case "9999C":
                    case "9999D":
                        break;

                    default:
                        if (r.status0 == 'R')
                        {
                            foreach (char c in r.rapport.Replace(".", "").Trim().ToCharArray())
                            {
                                // The code is built as in the first pass and then uppercased. This
                                // matches the code FindOrCreateRapport gave the report, so
                                // FindCode on rapColl finds it.
                                B36 RapportlijstCode = new B36(MaakRapportCode(c.ToString()).ToUpper(System.Globalization.CultureInfo.InvariantCulture));
                                CommonTypes.Entities.Rapport rap = rapColl.FindCode(RapportlijstCode.ToString());
                                if (rap != null)
                                {
                                    // Card links use type 1, while AddRapportToRapport treats type
                                    // 0 as report-to-report links. The Contains check stops a card
                                    // that names the same letter twice from being linked twice.
                                    if (rap.LinkedItems.Contains(RekeningKaartCode, 1) == false)
                                    {
                                        rap.LinkedItems.Add(new RapportLink(1, RekeningKaartCode));
                                    }
                                }
                            }
                        }
                        break;
                }
            }
            #endregion

            foreach (CommonTypes.Entities.Rapport a in rapColl)
            {
                if (administratie.BusinessLayer.GetProgressFeedbackCancelRequest() == true) return;

                // Reports are imported with their linked items updated. They are written only
                // after both loops above have filled LinkedItems.
                administratie.Rapport.Import(a, true/*linked items bijwerken*/, false/*do not temp save new code*/);
            }

            administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Rekeningschema import voorbereiding ok...");

            RekeningkaartCollection bewaardRekeningkaarten = new RekeningkaartCollection();

            foreach (CommonTypes.Entities.Rekeningkaart k1 in rc)
            {
                if (administratie.BusinessLayer.GetProgressFeedbackCancelRequest() == true) return;

                // Cards still at ParentID 0 are the top-level groups. They are set aside so each
                // child can look up its group by Type.
                if (k1.ParentID == 0)
                {
                    bewaardRekeningkaarten.Add(k1);
                }
            }
            // Schrijf eerst Hoofd Groepen
            RekeningkaartCollection rk = new RekeningkaartCollection();

            // rkct counts top-level and child cards together. The progress text therefore runs
            // from 1 up to rc.Count across both insert phases, since every child lands in crp.
            int rkct = 0;
            foreach (CommonTypes.Entities.Rekeningkaart k1 in bewaardRekeningkaarten)
            {
                if (administratie.BusinessLayer.GetProgressFeedbackCancelRequest() == true) return;

                if (k1.ParentID == 0)
                {
                    rk.Add(k1);
                    // Cards are inserted in batches of 100, with the remainder written after the
                    // loop. Top-level groups go first, so a child can resolve its parent from the
                    // database afterwards.
                    if (rk.Count >= 100)
                    {
                        administratie.Rekeningschema.Insert(rk);
                        rk = new RekeningkaartCollection();
                    }
                }
                administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Rekeningschema " + (++rkct).ToString(System.Globalization.CultureInfo.InvariantCulture) + "/" + rc.Count.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            if (rk.Count > 0)
            {
                administratie.Rekeningschema.Insert(rk);
                rk = new RekeningkaartCollection();
            }

            administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Rekeningschema " + rkct.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/" + rc.Count.ToString(System.Globalization.CultureInfo.InvariantCulture));

            // Rekeningkaarten splitsen in Hoofdgroepen en Onderliggende posten
            // Dit moet in 2 stappen omdat het rekeningschema in 3 pijlers is gebouwd en niet in een hierarchisch verband
            //
            // Hoofdgroepen
            // 1 Activa
            // - 1 Vaste activa
            // - 2 Immateriele vaste activa
            // 2 Passiva
            // - 1 Eigen Vermogen
            // - 2 Schulden op lange termijn
            //
            // 1 Kosten
            // - 1 Inkopen
            // - 2 Arbeid
            //
            // 1 Omzet
            // - 1 Omzet
            //
            // und so weiter

            // Correct postens
            RekeningkaartCollection crp = new RekeningkaartCollection();
            foreach (CommonTypes.Entities.Rekeningkaart r in rc)
            {
                if (administratie.BusinessLayer.GetProgressFeedbackCancelRequest() == true) return;

                if (r.ParentID != 0)
                {
                    // Each child takes the first top-level group with the same Type. The inner
                    // loop stops at that first match whether or not a parent ID was found.
                    foreach (CommonTypes.Entities.Rekeningkaart k1 in bewaardRekeningkaarten)
                    {
                        if (r.Type == k1.Type)
                        {
                            // A group whose in-memory ID is still 0 is looked up by code in the
                            // database. If it is not there, the child keeps ParentID -1.
                            if (k1.ID == 0)
                            {
                                // See if already in db
                                CommonTypes.Entities.Rekeningkaart seldb = administratie.Rekeningschema.Select(k1.Code);
                                if (seldb == null)
                                {
                                    break;
                                }
                                else
                                {
                                    r.ParentID = seldb.ID;
                                    r.Parent = seldb;
                                }
                            }
                            else
                            {
                                r.ParentID = k1.ID;
                                r.Parent = k1;
                            }
                            break;
                        }
                    }
                    // Only a resolved parent passes down its BalansVW. An unresolved child is
                    // reset to ParentID 0 and stored as a top-level card with its own BalansVW.
                    if (r.ParentID > 0)
                    {
                        // Take balansvw from parent
                        if (r.Parent != null)
                        {
                            r.BalansVW = ((CommonTypes.Entities.Rekeningkaart)r.Parent).BalansVW;
                        }
                        crp.Add(r);
                    }
                    else
                    {
                        r.ParentID = 0;
                        crp.Add(r);
                    }
                }
            }

            // Schrijf Onderliggende posten
            rk = new RekeningkaartCollection();
            foreach (CommonTypes.Entities.Rekeningkaart r in crp)
            {
                if (administratie.BusinessLayer.GetProgressFeedbackCancelRequest() == true) return;

                // Children are inserted in batches of 100 like the groups. The counter continues
                // from where the group phase stopped.
                rk.Add(r);
                if (rk.Count >= 100)
                {
                    administratie.Rekeningschema.Insert(rk);
                    rk = new RekeningkaartCollection();
                }
                administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Rekeningschema " + (++rkct).ToString(System.Globalization.CultureInfo.InvariantCulture) + "/" + rc.Count.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            if (rk.Count > 0)
            {
                administratie.Rekeningschema.Insert(rk);
                rk = new RekeningkaartCollection();
            }

            if (administratie.BusinessLayer.GetProgressFeedbackCancelRequest() == true) return;

            // Resets the VAT codes on journal entries. This runs only when the import was not
            // cancelled, after all cards with their BTWCode are stored.
            administratie.Mutatie.ResetBTWCodes();
        }

        /// <summary>
        /// Only the first character is tested. A lowercase first character is returned unchanged;
        /// anything else is doubled, so "t" stays "t", "S" becomes "SS" and "1" becomes "11". An
        /// empty string throws.
        /// </summary>
        private string MaakRapportCode(string rCode)
        {
            string RapportlijstAlphaCode;
            if (Char.IsLower(rCode.ToCharArray()[0]))
            {
                RapportlijstAlphaCode = rCode;
            }
            else
            {
                RapportlijstAlphaCode = rCode + rCode;
            }
            return RapportlijstAlphaCode;
        }

        /// <summary>
        /// Adds rapCode to the type-0 links of the report with ID rapId, keeping all other links as
        /// they are. SetLinkedItems gets both lists and is called only when the code is new. An ID
        /// that selects nothing does nothing.
        /// </summary>
        private void AddRapportToRapport(int rapId, B36 rapCode, Administratie administratie)
        {
            CommonTypes.Entities.Rapport rapport = administratie.Rapport._Select(rapId);
            if (rapport != null)
            {
                List<B36> rap = new List<B36>();
                List<B36> als = new List<B36>();

                foreach (RapportLink rl2 in rapport.LinkedItems)
                {
                    if (rl2.Type == 0)
                    {
                        rap.Add(rl2.Code);
                    }
                    else
                    {
                        als.Add(rl2.Code);
                    }
                }

                if (rap.Contains(rapCode) == false)
                {
                    rap.Add(rapCode);
                    administratie.Rapport.SetLinkedItems(rapport.ID, als, rap);
                }
            }
        }

        /// <summary>
        /// The code is uppercased and trimmed for both lookup and creation, so "tt" and "TT" are
        /// the same report. A new report is stored only when naam is non-empty; otherwise the
        /// unsaved object is returned. The result is therefore never null.
        /// </summary>
        private CommonTypes.Entities.Rapport FindOrCreateRapport(string rapCode, string naam, Administratie administratie)
        {
            // Lowercase = Alfa enkel letter
            // Uppercase = Alfa dubbele letter
            CommonTypes.Entities.Rapport newRap = administratie.Rapport.Select(new B36(rapCode.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Trim()));
            if (newRap == null)
            {
                newRap = new CommonTypes.Entities.Rapport();
                newRap.Code = new B36(rapCode.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Trim());
                newRap.Description = naam;
                if (naam.Length > 0)
                {
                    administratie.Rapport.Import(newRap, false, false);
                }
            }
            return newRap;
        }

        /// <summary>
        /// Reads report definitions and links each report to the sub-reports named in its makinhoud
        /// field, through AddRapportToRapport.
        /// </summary>
        public void ImportRapport(string fileName, Administratie administratie)
        {
            administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Rapporten laden...");
            List<Renterel3Structs.Rapport> raplist = fileReader.ReadRapport(fileName);
            int cnt = 0;
            foreach (Renterel3Structs.Rapport r in raplist)
            {
                if (administratie.BusinessLayer.GetProgressFeedbackCancelRequest() == true) return;

                string makkop = r.makkop.Replace(".", "").Trim();
                // Records whose makkop header is empty after removing dots are skipped, but they
                // are still counted in the progress text.
                if (makkop.Length > 0)
                {
                    CommonTypes.Entities.Rapport rap = FindOrCreateRapport(r.m_id, makkop, administratie);

                    if (rap != null)
                    {
                        // Report codes starting with C, in any case, list two-character codes.
                        // makinhoud is cut two characters at a time and an odd last character is
                        // dropped, so "SSTT1" yields "SS" and "TT".
                        if (r.m_id.StartsWith("C", StringComparison.OrdinalIgnoreCase) == true)
                        {
                            // In dubbele sectie 454565656t65
                            for (string c1 = r.makinhoud.Replace(".", "").Trim(); c1.Length > 1; c1 = c1.Remove(0, 2))
                            {
                                string c = c1.Substring(0, 2);
                                AddRapportToRapport(rap.ID, new B36(c.Trim()), administratie);
                            }
                        }
                        else
                        {
                            // in enkele sectie S/T/XT2T1T3
                            foreach (char c in r.makinhoud.Replace(".", "").Trim().ToCharArray())
                            {
                                // Lowercase = Alfa enkel letter
                                // Uppercase = Alfa dubbele letter
                                string rc = "";
                                // Lowercase letters are uppercased and kept single, and uppercase
                                // letters are doubled. Other characters stay single, so "sT1"
                                // yields "S", "TT" and "1".
                                if (c >= 'a' && c <= 'z')
                                {
                                    rc = c.ToString().ToUpper(System.Globalization.CultureInfo.InvariantCulture);
                                }
                                else if (c >= 'A' && c <= 'Z')
                                {
                                    rc = c.ToString() + c.ToString();
                                }
                                else
                                {
                                    rc = c.ToString();
                                }
                                AddRapportToRapport(rap.ID, new B36(rc.Trim()), administratie);
                            }
                        }
                    }
                }
                administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Rapporten " + (++cnt).ToString(System.Globalization.CultureInfo.InvariantCulture) + "/" + raplist.Count.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Applies list titles to the reports whose codes the list records name, creating reports
        /// that do not exist yet.
        /// </summary>
        public void ImportLijst(string fileName, Administratie administratie)
        {
            administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Lijsten laden...");
            List<Renterel3Structs.Lijst> lijstlist = fileReader.ReadLijst(fileName);

            RapportCollection updColl = new RapportCollection();

            int cnt = 0;
            foreach (Renterel3Structs.Lijst l in lijstlist)
            {
                if (administratie.BusinessLayer.GetProgressFeedbackCancelRequest() == true) return;

                // A     is Alfa key,
                // AA    is Alfa is dubbele sleutel
                // 1     is 1 regel Print kop
                // 2     is 2 regels Print kop
                string tt = "";
                // An uppercase code character is doubled, and any other character is used as it
                // is, without uppercasing. So 'S' gives "SS", 't' gives "t" and '1' gives "1".
                if (char.IsUpper(l.code) == true)
                {
                    tt = l.code.ToString() + l.code.ToString();
                }
                else
                {
                    tt = l.code.ToString();
                }
                // Existing reports take the title as description only when it is non-empty. The
                // updates are collected and written after the loop, so a cancel inside the loop
                // saves none of them.
                CommonTypes.Entities.Rapport r = administratie.Rapport.Select(new B36(tt.Trim()));

                string rapportnaam = l.titel.Trim().Replace(".", "");

                if (r == null)
                {
                    // A missing report is stored only when its title is non-empty, following the
                    // rule in FindOrCreateRapport.
                    FindOrCreateRapport(tt, rapportnaam, administratie);
                }
                else
                {
                    if (rapportnaam.Length > 0)
                    {
                        r.Description = rapportnaam;
                        updColl.Add(r);
                    }
                }
                administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Lijsten bijwerken " + (++cnt).ToString(System.Globalization.CultureInfo.InvariantCulture) + "/" + lijstlist.Count.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }

            foreach (CommonTypes.Entities.Rapport r in updColl)
            {
                if (administratie.BusinessLayer.GetProgressFeedbackCancelRequest() == true) return;

                administratie.Rapport.Update(r);
            }

            administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Gewijzigde lijsten opgeslagen");
        }

        /// <summary>
        /// Records with status 'D' become DebCred with Type 1. ImportCrediteur reads the same
        /// layout and keeps the 'C' records as Type 2, so one file can be passed to both.
        /// </summary>
        public void ImportDebiteur(string fileName, Administratie administratie)
        {
            administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Debiteuren laden...");
            List<Renterel3Structs.DebCred> debcredlist = fileReader.ReadDebCred(fileName);
            DebCredCollection dc = new DebCredCollection();

            foreach (Renterel3Structs.DebCred d in debcredlist)
            {
                if (administratie.BusinessLayer.GetProgressFeedbackCancelRequest() == true) return;

                switch (d.status)
                {
                    case 'D':
                        CommonTypes.Entities.DebCred dcd = new CommonTypes.Entities.DebCred();
                        dcd.AdresVestiging = new CommonTypes.Entities.Adres();
                        dcd.AdresVestiging.Adres = d.adres.Trim();
                        dcd.AdresVestiging.Naam1 = d.naam.Trim();
                        dcd.AdresVestiging.Plaats = d.plaats.Trim();
                        dcd.AdresVestiging.Postcode = d.postkode.Trim();
                        // The debtor number is trimmed and used as the code. The discount text
                        // goes through StringToDecimal, and the Extra fields are copied untrimmed.
                        dcd.Code = new B36(d.debnummer.Trim());
                        dcd.Type = 1;
                        dcd.Naam = d.naam.Trim();
                        dcd.ZoekCode = d.sort.Trim();
                        dcd.Extra1 = d.extra1;
                        dcd.Extra2 = d.extra2;
                        dcd.Extra3 = d.extra3;
                        dcd.Extra4 = d.extra4;
                        dcd.Extra5 = d.extra5;
                        dcd.KortingPercentage = new Decimal(MelriNor.Conversions.StringToDecimal(d.korting.Trim()));
                        dc.Add(dcd);
                        break;
                }
            }

            int cnt = 0;
            DebCredCollection bulk = new DebCredCollection();
            foreach (CommonTypes.Entities.DebCred d in dc)
            {
                if (administratie.BusinessLayer.GetProgressFeedbackCancelRequest() == true) return;

                bulk.Add(d);
                // Debtors are imported in batches of 50, with the remainder after the loop. The
                // final progress line repeats the count reached.
                if (bulk.Count >= 50)
                {
                    administratie.DebCred.Import(bulk, false);
                    bulk = new DebCredCollection();
                }
                administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Debiteuren " + (++cnt).ToString(System.Globalization.CultureInfo.InvariantCulture) + "/" + dc.Count.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            if (bulk.Count > 0)
            {
                if (administratie.BusinessLayer.GetProgressFeedbackCancelRequest() == true) return;

                administratie.DebCred.Import(bulk, false);
                bulk = new DebCredCollection();
            }

            administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Debiteuren " + cnt.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/" + dc.Count.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Same steps as ImportDebiteur, except that only status 'C' records are kept and Type is
        /// 2.
        /// </summary>
        public void ImportCrediteur(string fileName, Administratie administratie)
        {
            administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Crediteuren laden...");
            List<Renterel3Structs.DebCred> debcredlist = fileReader.ReadDebCred(fileName);
            DebCredCollection dc = new DebCredCollection();

            foreach (Renterel3Structs.DebCred d in debcredlist)
            {
                if (administratie.BusinessLayer.GetProgressFeedbackCancelRequest() == true) return;

                switch (d.status)
                {
                    case 'C':
                        CommonTypes.Entities.DebCred dcc = new CommonTypes.Entities.DebCred();
                        dcc.AdresVestiging = new CommonTypes.Entities.Adres();
                        dcc.AdresVestiging.Adres = d.adres.Trim();
                        dcc.AdresVestiging.Naam1 = d.naam.Trim();
                        dcc.AdresVestiging.Plaats = d.plaats.Trim();
                        dcc.AdresVestiging.Postcode = d.postkode.Trim();
                        dcc.Code = new B36(d.debnummer.Trim());
                        dcc.Type = 2;
                        dcc.Naam = d.naam.Trim();
                        dcc.ZoekCode = d.sort.Trim();
                        dcc.Extra1 = d.extra1;
                        dcc.Extra2 = d.extra2;
                        dcc.Extra3 = d.extra3;
                        dcc.Extra4 = d.extra4;
                        dcc.Extra5 = d.extra5;
                        dcc.KortingPercentage = new Decimal(MelriNor.Conversions.StringToDecimal(d.korting.Trim()));
                        dc.Add(dcc);
                        break;
                }
            }

            int cnt = 0;
            DebCredCollection bulk = new DebCredCollection();
            foreach (CommonTypes.Entities.DebCred d in dc)
            {
                if (administratie.BusinessLayer.GetProgressFeedbackCancelRequest() == true) return;

                bulk.Add(d);
                // Creditors are imported in batches of 50, and a cancel between batches leaves the
                // earlier batches stored.
                if (bulk.Count >= 50)
                {
                    administratie.DebCred.Import(bulk, false);
                    bulk = new DebCredCollection();
                }
                administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Crediteuren " + (++cnt).ToString(System.Globalization.CultureInfo.InvariantCulture) + "/" + dc.Count.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            if (bulk.Count > 0)
            {
                if (administratie.BusinessLayer.GetProgressFeedbackCancelRequest() == true) return;

                administratie.DebCred.Import(bulk, false);
                bulk = new DebCredCollection();
            }

            administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Crediteuren " + cnt.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/" + dc.Count.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Records with status 'A' become articles, written in batches of 100.
        /// </summary>
        public void ImportArtikel(string fileName, Administratie administratie)
        {
            administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Artikelen laden...");
            List<Renterel3Structs.Artikel> artikelen = fileReader.ReadArtikel(fileName);
            ArtikelCollection ac = new ArtikelCollection();

            foreach (Renterel3Structs.Artikel a in artikelen)
            {
                if (administratie.BusinessLayer.GetProgressFeedbackCancelRequest() == true) return;

                switch (a.status)
                {
                    case 'A':
                        CommonTypes.Entities.Artikel art = new CommonTypes.Entities.Artikel();
                        art.Nummer = a.artnummer;
                        // A '+' in btwkode1 means prices exclude VAT. Any other character,
                        // including a blank, means they include it; invoice lines use the same
                        // rule.
                        if (a.btwkode1 == '+')
                        {
                            art.BTWInclusief = false;
                        }
                        else
                        {
                            art.BTWInclusief = true;
                        }
                        art.Eenheid = a.eenheid;
                        // The group field is trimmed and used as the code of the sales card
                        // (OmzetKaartNr).
                        art.OmzetKaartNr = new B36(a.groep.Trim());
                        // Purchase and sales prices are built as Money without a currency
                        // argument, unlike journal amounts.
                        art.InkoopPrijs = new Money(MelriNor.Conversions.StringToDecimal(a.inkoop.Trim()));
                        art.Korting = new Decimal(MelriNor.Conversions.StringToDecimal(a.korting.Trim()));
                        art.Leverancier = a.lever;
                        art.MinVoorraad = new Decimal(MelriNor.Conversions.StringToDecimal(a.minvoorraad.Trim()));
                        art.Omschrijving = a.omschrijving;
                        art.ZoekCode = a.sort;
                        art.VerkoopPrijs = new Money(MelriNor.Conversions.StringToDecimal(a.verkoop.Trim()));
                        art.Voorraad = new Decimal(MelriNor.Conversions.StringToDecimal(a.voorraad.Trim()));
                        art.BestelAantal = new Decimal(MelriNor.Conversions.StringToDecimal(a.vrdbestel.Trim()));
                        ac.Add(art);
                        break;
                }
            }

            int cnt = 0;
            ArtikelCollection bulk = new ArtikelCollection();
            foreach (CommonTypes.Entities.Artikel a in ac)
            {
                if (administratie.BusinessLayer.GetProgressFeedbackCancelRequest() == true) return;

                bulk.Add(a);
                // Articles are imported in batches of 100, with the remainder after the loop.
                if (bulk.Count >= 100)
                {
                    administratie.Artikelen.Import(bulk, false);
                    bulk = new ArtikelCollection();
                }
                administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Artikelen " + (++cnt).ToString(System.Globalization.CultureInfo.InvariantCulture) + "/" + ac.Count.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            if (bulk.Count > 0)
            {
                if (administratie.BusinessLayer.GetProgressFeedbackCancelRequest() == true) return;

                administratie.Artikelen.Import(bulk, false);
                bulk = new ArtikelCollection();
            }

            administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Artikelen " + cnt.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/" + ac.Count.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Copies VAT percentages, the default debtor and two number sequences from the settings
        /// file. It has no cancel checks or progress text.
        /// </summary>
        public void ImportSettings(string fileName, Administratie administratie)
        {
            Renterel3Structs.Settings sett = fileReader.ReadSettings(fileName);

            BTWGroepCollection btws1 = administratie.BTWGroep.LoadAll();
            BTWGroepCollection btws2 = new BTWGroepCollection();

            foreach (CommonTypes.Entities.BTWGroep btw in btws1)
            {
                // Groups "1" to "9" take btwp0 to btwp8 in that order, so group "3" gets btwp2.
                // Any other group keeps its percentage, yet every loaded group is written back.
                switch (btw.Code.ToString())
                {
                    case "1":
                        btw.Percentage = new Decimal(Convert.ToDecimal(sett.btwp0));
                        break;
                    case "2":
                        btw.Percentage = new Decimal(Convert.ToDecimal(sett.btwp1));
                        break;
                    case "3":
                        btw.Percentage = new Decimal(Convert.ToDecimal(sett.btwp2));
                        break;
                    case "4":
                        btw.Percentage = new Decimal(Convert.ToDecimal(sett.btwp3));
                        break;
                    case "5":
                        btw.Percentage = new Decimal(Convert.ToDecimal(sett.btwp4));
                        break;
                    case "6":
                        btw.Percentage = new Decimal(Convert.ToDecimal(sett.btwp5));
                        break;
                    case "7":
                        btw.Percentage = new Decimal(Convert.ToDecimal(sett.btwp6));
                        break;
                    case "8":
                        btw.Percentage = new Decimal(Convert.ToDecimal(sett.btwp7));
                        break;
                    case "9":
                        btw.Percentage = new Decimal(Convert.ToDecimal(sett.btwp8));
                        break;
                }
                btws2.Add(btw);
            }
            foreach (CommonTypes.Entities.BTWGroep btw in btws2)
            {
                administratie.BTWGroep.Update(btw);
            }

            B36 b36;

            // algnummer is turned into a B36 code and stored as text under "defaultdeb", and
            // "omslagnr" is set to the fixed value "1000". ImportFactuur reads both settings.
            b36 = new B36(sett.algnummer);
            administratie.Settings.SetSetting("defaultdeb", b36.ToString());
            administratie.Settings.SetSetting("omslagnr", "1000");
            // The invoice and order number sequences continue from the file values. omslagnummer
            // is cast to int.
            administratie.Boekjaar.SetFactuurVolgNr(sett.maxfak);
            administratie.Boekjaar.SetOrderVolgNr((int)sett.omslagnummer);
        }

        /// <summary>
        /// Reads every file directly in the folder, without subfolders, in groups. It then updates
        /// the doorgeboekt status of invoices once, after all groups.
        /// </summary>
        public void ImportFactuur(string factuurFolder, Administratie administratie)
        {
            administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Facturen laden...");

            // Both settings come from ImportSettings and are handed unchanged to each group.
            B36 defaultDeb = new B36(administratie.Settings.GetSetting("defaultdeb"));
            B36 omslag = new B36(administratie.Settings.GetSetting("omslagnr"));

            DirectoryInfo di = new DirectoryInfo(factuurFolder);
            List<FileInfo> fibulk = new List<FileInfo>();

            FileInfo[] fileInfos = di.GetFiles();
            int cnt = 0;

            foreach (FileInfo fi in fileInfos)
            {
                if (administratie.BusinessLayer.GetProgressFeedbackCancelRequest() == true) return;

                fibulk.Add(fi);
                // A group is processed once it holds more than 25 files, that is at 26. The
                // progress text shows the files counted before the current one, so the first group
                // reports 25.
                if (fibulk.Count > 25)
                {
                    administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Facturen " + cnt.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/" + fileInfos.Length.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    ProcessFactuurOrderItems(fibulk, administratie, defaultDeb, omslag);
                    fibulk = new List<FileInfo>();
                }
                cnt++;
            }
            if (fibulk.Count > 0)
            {
                // A cancel inside ProcessFactuurOrderItems only returns from that call. The checks
                // here then end the whole import.
                if (administratie.BusinessLayer.GetProgressFeedbackCancelRequest() == true) return;

                ProcessFactuurOrderItems(fibulk, administratie, defaultDeb, omslag);
                fibulk = new List<FileInfo>();
            }

            administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Facturen " + cnt.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/" + fileInfos.Length.ToString(System.Globalization.CultureInfo.InvariantCulture));

            if (administratie.BusinessLayer.GetProgressFeedbackCancelRequest() == true) return;

            // Runs only when the import was not cancelled, after every group has been imported.
            administratie.Facturen.UpdateDoorgeboektStatus();
        }

        /// <param name="defaultDeb">Is vast gevormd (Normaal=10000000001)</param>
        /// <param name="omslag">Is algemeen (Normaal=1000)</param>
        private void ProcessFactuurOrderItems(List<FileInfo> files, Administratie administratie, B36 defaultDeb, B36 omslag)
        {
            // VAT groups are loaded once per call and used for every line of every file in the
            // group.
            BTWGroepCollection btws = administratie.BTWGroep.LoadAll();

            FactuurCollection fc = new FactuurCollection();

            foreach (FileInfo fi in files)
            {
                if (administratie.BusinessLayer.GetProgressFeedbackCancelRequest() == true) return;

                // Only files whose names start with &, %, # or $ are read, and others in the group
                // are ignored. & and % give Type 1, and # and $ give Type 2.
                if (fi.Name.StartsWith("&", StringComparison.OrdinalIgnoreCase) == true ||
                    fi.Name.StartsWith("%", StringComparison.OrdinalIgnoreCase) == true ||
                    fi.Name.StartsWith("#", StringComparison.OrdinalIgnoreCase) == true ||
                    fi.Name.StartsWith("$", StringComparison.OrdinalIgnoreCase) == true)
                {
                    CommonTypes.Entities.Factuur f = new CommonTypes.Entities.Factuur();

                    Renterel3FileReader.FactuurImport fact = fileReader.ReadFactuur(fi.FullName);
                    fact.FileName = fi.Name;

                    if (fi.Name.StartsWith("&", StringComparison.OrdinalIgnoreCase) == true)
                    {
                        f.Type = 1; // Factuur
                    }
                    else if (fi.Name.StartsWith("%", StringComparison.OrdinalIgnoreCase) == true)
                    {
                        f.Type = 1; // Factuur
                    }
                    else if (fi.Name.StartsWith("#", StringComparison.OrdinalIgnoreCase) == true)
                    {
                        f.Type = 2;
                    }
                    else if (fi.Name.StartsWith("$", StringComparison.OrdinalIgnoreCase) == true)
                    {
                        f.Type = 2;
                    }

                    f.Debiteur.AdresFactuur = new CommonTypes.Entities.Adres();

                    // The invoice address fields are copied from the file without trimming, while
                    // the debtor code below is trimmed.
                    f.Debiteur.AdresFactuur.Adres = fact.Debiteur.adres;
                    f.Debiteur.AdresFactuur.Deleted = 0;
                    f.Debiteur.AdresFactuur.Naam1 = fact.Debiteur.naam;
                    f.Debiteur.AdresFactuur.Plaats = fact.Debiteur.plaats;
                    f.Debiteur.AdresFactuur.Postcode = fact.Debiteur.postkode;
                    f.Debiteur.Extra1 = fact.Debiteur.extra1;
                    f.Debiteur.Extra2 = fact.Debiteur.extra2;
                    f.Debiteur.Extra3 = fact.Debiteur.extra3;
                    f.Debiteur.Extra4 = fact.Debiteur.extra4;
                    f.Debiteur.Extra5 = fact.Debiteur.extra5;
                    // The date is parsed as day-month-year. When parsing yields null, Datum keeps
                    // its default.
                    System.DateTime? dt = Conversions.StringToDate(fact.FactuurDatum.fdatum, Conversions.DateFormat.dmy);
                    if (dt != null) f.Datum = new Date(dt.Value);
                    f.Debiteur.Code = new B36(fact.Debiteur.debnummer.Trim());
                    f.Deleted = 0;
                    f.Debiteur.Naam = fact.Debiteur.naam;
                    // Leading zeros are removed before the integer parse, so "000123" becomes 123.
                    f.Nummer = Conversions.StringToInt(fact.FactuurDatum.faktuurnr.TrimStart("0".ToCharArray()));
                    B36 val = new B36((long)fact.FactuurDatum.placeh);
                    if (fact.FactuurDatum.placeh == 0)
                    {
                        f.Valuta = new CommonTypes.Entities.Valuta("NLG"); // Verplicht voor conversie
                    }
                    else
                    {
                        // Any non-zero placeh value is turned into a B36 code whose text becomes
                        // the currency code.
                        f.Valuta = new CommonTypes.Entities.Valuta(val.ToString());
                    }
                    f.Regels = new FactuurRegelCollection();
                    int i = 0;
                    foreach (Renterel3Structs.fArtTag fa in fact.Artikelen)
                    {
                        if (administratie.BusinessLayer.GetProgressFeedbackCancelRequest() == true) return;

                        CommonTypes.Entities.FactuurRegel r = new CommonTypes.Entities.FactuurRegel();

                        // Line types map A to 0, M to 1 and T to 2. Any other status skips the
                        // line, and that line does not consume a Rank number.
                        switch (fa.status)
                        {
                            case 'A':
                                r.Type = 0;
                                break;
                            case 'M':
                                r.Type = 1;
                                break;
                            case 'T':
                                r.Type = 2;
                                break;
                            default:
                                continue;
                        }

                        r.Aantal = (Decimal)Conversions.StringToDecimal(fa.aantal.Trim());
                        r.ArtikelNummer = fa.artnummer;
                        if (fa.btwkode1 == '+')
                        {
                            r.PrijsIncBTW = false;
                        }
                        else
                        {
                            r.PrijsIncBTW = true;
                        }
                        r.KortingBedrag = null;
                        r.KortingPercentage = new Decimal(MelriNor.Conversions.StringToDecimal(fa.korting.Trim()));
                        r.Omschrijving = fa.omschrijving;
                        r.OmzetKaartNr = new B36(fa.groep.Trim());
                        // The price is parsed without trimming and stored per single unit, since
                        // PrijsPer is 1.
                        r.Prijs = new Money(Conversions.StringToDecimal(fa.verkoop));
                        r.PrijsPer = 1;

                        // For lines of type 0 and 1, the VAT percentage is derived from the
                        // amounts when both are non-zero. For example, bedrag 200.00 and btwbedrag
                        // 42.00 give 42 / 200 * 100 = 21. Otherwise it is 0, and type 2 lines
                        // leave it unset.
                        if (r.Type != 2)
                        {
                            decimal bedrag = Conversions.StringToDecimal(fa.bedrag);
                            decimal btwbedrag = Conversions.StringToDecimal(fa.btwbedrag);
                            if (bedrag != 0M && btwbedrag != 0M)
                            {
                                r.BTWPercentage = new Decimal(((btwbedrag / bedrag) * 100M));
                            }
                            else
                            {
                                r.BTWPercentage = (Decimal)0M;
                            }
                        }

                        CommonTypes.Entities.BTWGroep z = null;

                        // btwkode0 letters 'A' to 'I' select the loaded VAT groups "1" to "9". Any
                        // other letter, or a group missing from the list, leaves BTWCode unset.
                        switch (fa.btwkode0)
                        {
                            case 'A':
                                z = btws.FindCode("1");
                                break;
                            case 'B':
                                z = btws.FindCode("2");
                                break;
                            case 'C':
                                z = btws.FindCode("3");
                                break;
                            case 'D':
                                z = btws.FindCode("4");
                                break;
                            case 'E':
                                z = btws.FindCode("5");
                                break;
                            case 'F':
                                z = btws.FindCode("6");
                                break;
                            case 'G':
                                z = btws.FindCode("7");
                                break;
                            case 'H':
                                z = btws.FindCode("8");
                                break;
                            case 'I':
                                z = btws.FindCode("9");
                                break;
                        }
                        if (z != null)
                        {
                            r.BTWCode = z.Code;
                        }

                        // Kept lines are ranked from 0 in file order.
                        r.Rank = i;
                        i++;

                        f.Regels.Add(r);
                    }
                    fc.Add(f);
                }
            }
            if (administratie.BusinessLayer.GetProgressFeedbackCancelRequest() == true) return;

            FactuurCollection bulk = new FactuurCollection();
            foreach (CommonTypes.Entities.Factuur f in fc)
            {
                if (administratie.BusinessLayer.GetProgressFeedbackCancelRequest() == true) return;

                bulk.Add(f);
                // Invoices are imported in batches of 51, since the test is more than 50, with the
                // remainder after the loop. A cancel between batches leaves earlier invoices
                // stored.
                if (bulk.Count > 50)
                {
                    administratie.Facturen.Import(bulk, false);
                    bulk = new FactuurCollection();
                }
            }
            if (bulk.Count > 0)
            {
                if (administratie.BusinessLayer.GetProgressFeedbackCancelRequest() == true) return;

                administratie.Facturen.Import(bulk, false);
                bulk = new FactuurCollection();
            }
        }
    } // class
} // namespace
