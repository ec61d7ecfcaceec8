/*
 * Exports one booking year's ledger movements to a file as an XBRL GL instance document.
 * MaakAuditFile checks through Admin that the year exists and loads its movements sorted by date.
 * It then builds the XML tree: a root xbrl element with its namespace declarations, a schemaRef,
 * one context with id "now", two units, and an accountingEntries block. That block holds document
 * info, entity info and a single entryHeader with one entryDetail per movement. XBRLUtils formats
 * dates and maps the domain enums to XBRL GL code values, and BL shows progress feedback, which is
 * closed before each of the three returns.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Renterel.BusinessLayer.RenterelObjects;
using CommonTypes.Entities;
using CommonTypes;
using CommonTypes.Clauses;
using MelriNor;
using MelriNor.Xml;

namespace Renterel.BusinessLayer.IO.Export
{
        /// <summary>
        /// Builds the audit file from the two dependencies passed to the constructor; MaakAuditFile
        /// is its only method and uses both.
        /// </summary>
        internal class XBRLGL_old
        {
            /// <summary>
            /// Source of the booking year lookup, registration settings, account schema and
            /// administration currency used in the export.
            /// </summary>
            private Administratie Admin;
            /// <summary>
            /// Used here only to open and close the progress feedback around the export.
            /// </summary>
            private IxviVio BL;
            
            /// <summary>
            /// Stores both references as given; no null checks are made, so a null argument fails
            /// only when MaakAuditFile first uses it.
            /// </summary>
            public XBRLGL_old(IxviVio bl, Administratie admin)
            {
                Admin = admin;
                BL = bl;
            }

            /// <summary>
            /// Returns false without writing anything when the year is unknown or has no movements,
            /// and true after the document is saved to fileName; maxFactuurDagen is not read in
            /// this method.
            /// </summary>
            public bool MaakAuditFile(string fileName, int boekjaar, int maxFactuurDagen)
            {
                // Opened before any check, so every exit from this method has to close it again,
                // as both early returns below do.
                BL.OpenProgressFeedback("Bezit met maken van auditfile", false);
                Registratie reg = Admin.Settings.GetRegistratieData();

                // A null result means the booking year does not exist in this administration, and
                // the export stops before any XML is built.
                if (Admin.Boekjaar.SelectJaar(boekjaar) == null)
                {
                    BL.CloseProgressFeedback();
                    return false;
                }

                // The filter XML fills only the boekjaar element with the requested year and
                // leaves the other filter elements empty.
                B36 id = new B36("0");
                string filters = "<filters><date></date><tgr></tgr><boeknr></boeknr><type></type><status></status><desc></desc><boekjaar>" + boekjaar.ToString() + "</boekjaar></filters>";
                // Sorting ascending on Datum is what lets periodCoveredStart and periodCoveredEnd
                // below take the first and last movement as the earliest and latest date.
                List<OrderBy> orders = new List<OrderBy>();
                orders.Add(new OrderBy(ClauseEntity.Datum, Direction.Ascending));
                String adminCurrency = Admin.AdminValuta;
                // The movements in rek.Mutaties are both the source of the period dates and the
                // list turned into entryDetail elements.
                CommonTypes.Entities.Rekeningkaart rek = Admin.Rekeningschema.SelectRekeningkaartAndMutaties(id, filters, orders, adminCurrency);

                // Besides returning false for an empty year, this check guards the index 0 and
                // Count - 1 accesses used for the covered period further down.
                if (rek.Mutaties.Count == 0)
                {
                    BL.CloseProgressFeedback();
                    return false;
                }

                Document xmldoc = new Document();
                string xbrli = "http://www.xbrl.org/2003/instance"; //instance document
                string xbrll = "http://www.xbrl.org/2003/linkbase"; //contains schemaRef
                string xlink = "http://www.w3.org/1999/xlink"; //contains schemaRef
                string xsi = "http://www.w3.org/2001/XMLSchema-instance"; //contains schemaRef
                string glcor = "http://www.xbrl.org/int/gl/cor/2006-10-25"; //core
                string glmuc = "http://www.xbrl.org/int/gl/muc/2006-10-25"; //multicurrency
                string glbus = "http://www.xbrl.org/int/gl/bus/2006-10-25"; //business
                string glplt = "http://www.xbrl.org/int/gl/plt/2006-10-25"; //documents
                string iso4217 = "http://www.xbrl.org/2003/iso4217"; //iso code for currency
                string iso639 = "http://www.xbrl.org/2005/iso639"; //iso code for language e.g. English

                // The prefixes registered here match the prefixes passed to every CreateElement
                // call below, and the root element repeats them as xmlns attributes.
                xmldoc.AddNamespace("xbrli", xbrli);
                xmldoc.AddNamespace("xbrll", xbrll);
                xmldoc.AddNamespace("xlink", xlink);
                xmldoc.AddNamespace("xsi", xsi);
                xmldoc.AddNamespace("gl-cor", glcor);
                xmldoc.AddNamespace("gl-muc", glmuc);
                xmldoc.AddNamespace("gl-bus", glbus);
                xmldoc.AddNamespace("gl-plt", glplt);
                xmldoc.AddNamespace("iso4217", iso4217);
                xmldoc.AddNamespace("iso639", iso639);

                //<xbrl 
                Node xbrl = (Node)xmldoc.CreateElement("xbrli", "xbrl", xbrli);
                ((XmlElement)xbrl).SetAttribute("xmlns:xbrll", xbrll);
                ((XmlElement)xbrl).SetAttribute("xmlns:xlink", xlink);
                ((XmlElement)xbrl).SetAttribute("xmlns:xsi", xsi);
                ((XmlElement)xbrl).SetAttribute("xmlns:gl-cor", glcor);
                ((XmlElement)xbrl).SetAttribute("xmlns:gl-muc", glmuc);
                ((XmlElement)xbrl).SetAttribute("xmlns:gl-bus", glbus);
                ((XmlElement)xbrl).SetAttribute("xmlns:gl-plt", glplt);
                ((XmlElement)xbrl).SetAttribute("xmlns:iso4217", iso4217);
                ((XmlElement)xbrl).SetAttribute("xmlns:iso639", iso639);
                xmldoc.CreateXmlDeclaration("1.0", "UTF-8", "");
                xmldoc.AppendChild(xbrl);

                //<schemaref>
                Node schemaRef = (Node)xmldoc.CreateElement("xbrll", "schemaRef", xbrll);
                ((XmlElement)schemaRef).SetAttribute("type", xlink, "simple");
                ((XmlElement)schemaRef).SetAttribute("arcrole", xlink, "http://www.w3.org/1999/xlink/properties/linkbase");
                ((XmlElement)schemaRef).SetAttribute("href", xlink, "http://www.xbrl.org/taxonomy/int/gl/2006-10-25/plt/case-c-b-m-u-t/gl-plt-2006-10-25.xsd");
                // The schemaRef is a simple xlink to the XBRL GL palette schema, which tells a
                // validator which taxonomy the gl-* elements belong to.
                xmldoc.Root.AppendChild(schemaRef);

                //<context>
                Node context = (Node)xmldoc.CreateElement("xbrli", "context", xbrli);
                // Every fact written below carries contextRef "now", so renaming this id means
                // changing all those SetAttribute calls too.
                context.SetAttribute("id", "now");
                xmldoc.Root.AppendChild(context);

                //<entity>
                Node entity = (Node)xmldoc.CreateElement("xbrli", "entity", xbrli);
                context.AppendChild(entity);

                //<identifier>
                schemaRef = (Node)xmldoc.CreateElement("xbrli", "identifier", xbrli);
                schemaRef.Text = "SAMPLE";
                schemaRef.SetAttribute("scheme", "http://www.xbrl.org/xbrlgl/sample");
                entity.AppendChild(schemaRef);

                //<period>
                Node period = (Node)xmldoc.CreateElement("xbrli", "period", xbrli);
                context.AppendChild(period);

                //<instant>
                schemaRef = (Node)xmldoc.CreateElement("xbrli", "instant", xbrli);
                // The context instant is the export date, not a date from the booking year.
                schemaRef.Text = XBRLUtils.ToXBRLDate(System.DateTime.Now);
                period.AppendChild(schemaRef);

                //<unit>
                Node unit = (Node)xmldoc.CreateElement("xbrli", "unit", xbrli);
                // The id "currency1" is what each amount element refers to through unitRef; with
                // AdminValuta "EUR" the measure text becomes "iso4217:EUR".
                unit.SetAttribute("id", "currency1");
                xmldoc.Root.AppendChild(unit);

                //<measure>
                Node measure = (Node)xmldoc.CreateElement("xbrli", "measure", xbrli);
                measure.Text = "iso4217:" + adminCurrency;
                unit.AppendChild(measure);

                //<unit>
                unit = (Node)xmldoc.CreateElement("xbrli", "unit", xbrli);
                unit.SetAttribute("id", "NotUsed");
                xmldoc.Root.AppendChild(unit);

                //<measure>
                measure = (Node)xmldoc.CreateElement("xbrli", "measure", xbrli);
                measure.Text = "pure";
                unit.AppendChild(measure);

                // Container for all document, entity and entry data; it is appended to the root
                // before its children are filled.
                Node accountingEntries = (Node)xmldoc.CreateElement("gl-cor", "accountingEntries", glcor);
                xmldoc.Root.AppendChild(accountingEntries);

                Node documentInfo = (Node)xmldoc.CreateElement("gl-cor", "documentInfo", glcor);
                schemaRef = (Node)xmldoc.CreateElement("gl-cor", "entriesType", glcor);
                schemaRef.SetAttribute("contextRef", "now");
                schemaRef.Text = "journal";
                documentInfo.AppendChild(schemaRef);
                schemaRef = (Node)xmldoc.CreateElement("gl-cor", "uniqueID", glcor);
                schemaRef.SetAttribute("contextRef", "now");
                schemaRef.Text = "001"; //probably not needed
                documentInfo.AppendChild(schemaRef);
                schemaRef = (Node)xmldoc.CreateElement("gl-cor", "language", glcor);
                schemaRef.SetAttribute("contextRef", "now");
                schemaRef.Text = "iso639:en"; //all is in english, yet
                documentInfo.AppendChild(schemaRef);
                schemaRef = (Node)xmldoc.CreateElement("gl-cor", "creationDate", glcor);
                schemaRef.SetAttribute("contextRef", "now");
                schemaRef.Text = XBRLUtils.ToXBRLDate(System.DateTime.Now);
                documentInfo.AppendChild(schemaRef);
                schemaRef = (Node)xmldoc.CreateElement("gl-bus", "creator", glbus);
                schemaRef.SetAttribute("contextRef", "now");
                schemaRef.Text = "Renterel-4 XBRL Export";
                documentInfo.AppendChild(schemaRef);
                schemaRef = (Node)xmldoc.CreateElement("gl-cor", "entriesComment", glcor);
                schemaRef.SetAttribute("contextRef", "now");
                schemaRef.Text = "Renterel-4 XBRL Export generated on " + XBRLUtils.ToXBRLDate(System.DateTime.Now);
                documentInfo.AppendChild(schemaRef);
                schemaRef = (Node)xmldoc.CreateElement("gl-cor", "periodCoveredStart", glcor);
                schemaRef.SetAttribute("contextRef", "now");
                // Datum is read with .Value, so a movement without a date makes this throw; the
                // first movement is the earliest because of the ascending sort.
                schemaRef.Text = XBRLUtils.ToXBRLDate(rek.Mutaties[0].Datum.Value);
                documentInfo.AppendChild(schemaRef);
                schemaRef = (Node)xmldoc.CreateElement("gl-cor", "periodCoveredEnd", glcor);
                schemaRef.SetAttribute("contextRef", "now");
                // Last movement in the date-sorted list, giving the latest posting date of the
                // year as the end of the covered period.
                schemaRef.Text = XBRLUtils.ToXBRLDate(rek.Mutaties[(rek.Mutaties.Count)- 1].Datum.Value);
                documentInfo.AppendChild(schemaRef);
                schemaRef = (Node)xmldoc.CreateElement("gl-bus", "sourceApplication", glbus);
                schemaRef.SetAttribute("contextRef", "now");
                schemaRef.Text = "Renterel 4 4.x";
                documentInfo.AppendChild(schemaRef);
                // Same currency code as the currency1 unit, so the default currency and the
                // amounts' unit agree.
                schemaRef = (Node)xmldoc.CreateElement("gl-muc", "defaultCurrency", glmuc);
                schemaRef.SetAttribute("contextRef", "now");
                schemaRef.Text = "iso4217:" + adminCurrency;
                documentInfo.AppendChild(schemaRef);
                accountingEntries.AppendChild(documentInfo);

                // The company name from the registration data is written both as organization
                // identifier and as its description.
                Node entityInformation = (Node)xmldoc.CreateElement("gl-cor", "entityInformation", glcor);
                Node organizationIdentifiers = (Node)xmldoc.CreateElement("gl-bus", "organizationIdentifiers", glbus);
                schemaRef = (Node)xmldoc.CreateElement("gl-bus", "organizationIdentifier", glbus);
                schemaRef.SetAttribute("contextRef", "now");
                schemaRef.Text = reg.BedrijfsNaam;
                organizationIdentifiers.AppendChild(schemaRef);
                schemaRef = (Node)xmldoc.CreateElement("gl-bus", "organizationDescription", glbus);
                schemaRef.SetAttribute("contextRef", "now");
                schemaRef.Text = reg.BedrijfsNaam;
                organizationIdentifiers.AppendChild(schemaRef);
                entityInformation.AppendChild(organizationIdentifiers);
                accountingEntries.AppendChild(entityInformation);

                int counter = 1;
                // All movements go under this single entryHeader, which carries the fixed
                // entryNumber "1".
                Node entryHeader = (Node)xmldoc.CreateElement("gl-cor", "entryHeader", glcor);
                accountingEntries.AppendChild(entryHeader);
                schemaRef = (Node)xmldoc.CreateElement("gl-cor", "enteredBy", glcor);
                schemaRef.SetAttribute("contextRef", "now");
                schemaRef.Text = "Renterel export proces";
                entryHeader.AppendChild(schemaRef);

                schemaRef = (Node)xmldoc.CreateElement("gl-cor", "enteredDate", glcor);
                schemaRef.SetAttribute("contextRef", "now");
                schemaRef.Text = XBRLUtils.ToXBRLDate(System.DateTime.Now);
                entryHeader.AppendChild(schemaRef);

                schemaRef = (Node)xmldoc.CreateElement("gl-cor", "sourceJournalID", glcor);
                schemaRef.SetAttribute("contextRef", "now");
                schemaRef.Text = "gj";
                entryHeader.AppendChild(schemaRef);

                schemaRef = (Node)xmldoc.CreateElement("gl-bus", "sourceJournalDescription", glbus);
                schemaRef.SetAttribute("contextRef", "now");
                // The journal description combines fixed text with the export date rather than a
                // date from the booking year.
                schemaRef.Text = "Mutatieveslag DD " + XBRLUtils.ToXBRLDate(System.DateTime.Now);
                entryHeader.AppendChild(schemaRef);

                schemaRef = (Node)xmldoc.CreateElement("gl-cor", "entryType", glcor);
                schemaRef.SetAttribute("contextRef", "now");
                schemaRef.Text = "standard";
                entryHeader.AppendChild(schemaRef);

                schemaRef = (Node)xmldoc.CreateElement("gl-cor", "entryNumber", glcor);
                schemaRef.SetAttribute("contextRef", "now");
                schemaRef.Text = "1";
                entryHeader.AppendChild(schemaRef);

                schemaRef = (Node)xmldoc.CreateElement("gl-cor", "entryComment", glcor);
                schemaRef.SetAttribute("contextRef", "now");
                schemaRef.Text = "Automatic export";
                entryHeader.AppendChild(schemaRef);

                Node entryDetail;
                Node child;
                foreach (CommonTypes.Entities.Mutatie mut in rek.Mutaties)
                {
                    //RekeningkaartMutatie only has the rekeningschema-nr set. Normally the Mutatie contains a complete Rekeningkaart. So lets get the whole rekeningkaart
                    if (mut.Rek == null) mut.Rek = Admin.Rekeningschema.Select(mut.RekNr);
                    // Both lookups write the found account back into the movement objects of
                    // rek.Mutaties; when a lookup still yields null, the code below falls back to
                    // the bare number.
                    if (mut.Tgr == null) mut.Tgr = Admin.Rekeningschema.Select(mut.TgrNr); //is often saved as 0



                    // Each movement becomes one entryDetail under the shared entryHeader, in list
                    // order.
                    entryDetail = (Node)xmldoc.CreateElement("gl-cor", "entryDetail", glcor);
                    entryHeader.AppendChild(entryDetail);

                    child = (Node)xmldoc.CreateElement("gl-cor", "lineNumber", glcor);
                    child.SetAttribute("contextRef", "now");
                    child.Text = counter.ToString();
                    entryDetail.AppendChild(child);

                    Node account = (Node)xmldoc.CreateElement("gl-cor", "account", glcor);
                    entryDetail.AppendChild(account);

                    child = (Node)xmldoc.CreateElement("gl-cor", "accountMainID", glcor); //unique identifier
                    child.SetAttribute("contextRef", "now");
                    // The account number is written as the main id even when no account card was
                    // found for it.
                    child.Text = mut.RekNr.ToString();
                    account.AppendChild(child);

                    child = (Node)xmldoc.CreateElement("gl-cor", "accountMainDescription", glcor); //full description
                    child.SetAttribute("contextRef", "now");
                    // Without a looked-up account the description repeats the account number, so
                    // the element is never left empty for that reason.
                    if (mut.Rek == null)
                    {
                        child.Text = mut.RekNr.ToString(); //missing soms data op test db
                    }
                    else
                    {
                        child.Text = mut.Rek.Description;
                    }
                    account.AppendChild(child);

                    child = (Node)xmldoc.CreateElement("gl-cor", "accountPurposeCode", glcor);
                    child.SetAttribute("contextRef", "now");
                    child.Text = "primary";
                    account.AppendChild(child);

                    child = (Node)xmldoc.CreateElement("gl-cor", "accountType", glcor); //always set to accounts als default
                    child.SetAttribute("contextRef", "now");
                    // A missing account gets the generic type "account"; otherwise the account
                    // card's type is mapped through XBRLUtils.
                    if (mut.Rek == null)
                    {
                        child.Text = "account";
                    }
                    else
                    {
                        child.Text = XBRLUtils.RekTypeToAccountType(mut.Rek.Type); 
                    }
                    account.AppendChild(child);

                    child = (Node)xmldoc.CreateElement("gl-cor", "amount", glcor);
                    child.SetAttribute("contextRef", "now");
                    child.SetAttribute("decimals", "2");
                    child.SetAttribute("unitRef", "currency1"); //refers to unit where data is listed in a valuta
                    // The amount is formatted from AbsBedrag with two decimals and unitRef
                    // currency1; the direction is recorded separately in debitCreditCode.
                    child.Text = MelriNor.Conversions.ToXmlDecimal(mut.AbsBedrag.Value);
                    entryDetail.AppendChild(child);

                    child = (Node)xmldoc.CreateElement("gl-cor", "debitCreditCode", glcor);
                    child.SetAttribute("contextRef", "now");
                    // Only a non-null Debet gives "D"; every other movement, including one with
                    // neither side set, is written as credit "C".
                    if (mut.Debet != null)
                        child.Text = "D";
                    else
                        child.Text = "C";
                    entryDetail.AppendChild(child);

                    child = (Node)xmldoc.CreateElement("gl-cor", "postingDate", glcor);
                    child.SetAttribute("contextRef", "now");
                    child.Text = XBRLUtils.ToXBRLDate(mut.Datum.Value);
                    entryDetail.AppendChild(child);

                    Node identifierReference = (Node)xmldoc.CreateElement("gl-cor", "identifierReference", glcor);
                    entryDetail.AppendChild(identifierReference);

                    // The counter-account number is written as the identifier code whether or not
                    // its account card was found.
                    child = (Node)xmldoc.CreateElement("gl-cor", "identifierCode", glcor);
                    child.SetAttribute("contextRef", "now");
                    child.Text = mut.TgrNr.ToString();
                    identifierReference.AppendChild(child);

                    child = (Node)xmldoc.CreateElement("gl-cor", "identifierDescription", glcor);
                    child.SetAttribute("contextRef", "now");
                    // As with the main account, a missing counter-account falls back to its number
                    // for the description and to "other" for its type.
                    if (mut.Tgr == null)
                    {
                        child.Text = mut.TgrNr.ToString();
                    }
                    else
                    {
                        child.Text = mut.Tgr.Description;
                    }
                    identifierReference.AppendChild(child);

                    child = (Node)xmldoc.CreateElement("gl-cor", "identifierType", glcor); //klant, bank, rekening, anders
                    child.SetAttribute("contextRef", "now");
                    if (mut.Tgr == null)
                    {
                        child.Text = "other";
                    }
                    else
                    {
                        child.Text = XBRLUtils.RekTypeToIdentifierType(mut.Tgr.Type);
                    }
                    identifierReference.AppendChild(child);

                    child = (Node)xmldoc.CreateElement("gl-cor", "documentType", glcor);
                    child.SetAttribute("contextRef", "now");
                    // The movement type picks the document type through XBRLUtils, with "other"
                    // for any type not mapped there.
                    child.Text = XBRLUtils.MutTypeToDocumentType(mut.Type);
                    entryDetail.AppendChild(child);

                    child = (Node)xmldoc.CreateElement("gl-cor", "postingStatus", glcor);
                    child.SetAttribute("contextRef", "now");
                    child.Text = "posted";
                    entryDetail.AppendChild(child);

                    child = (Node)xmldoc.CreateElement("gl-cor", "detailComment", glcor);
                    child.SetAttribute("contextRef", "now");
                    child.Text = mut.Description;
                    entryDetail.AppendChild(child);

                    // Advanced after each movement so that lineNumber stays consecutive.
                    ++counter;
                };

                // The file is written only here, after the whole tree is built; an exception
                // earlier leaves no file and skips the close call below.
                xmldoc.Save(fileName);

                BL.CloseProgressFeedback();
                return true;
            }

        }

        /// <summary>
        /// Converts dates and domain enums into the string values that the XBRL GL elements above
        /// expect.
        /// </summary>
        internal static class XBRLUtils
        {
            /// <summary>
            /// Builds year-month-day with invariant digits and zero-padded month and day, so month
            /// 3 and day 5 become "03" and "05"; the time of day is dropped.
            /// </summary>
            public static string ToXBRLDate(DateTime dt)
            {
                return dt.Year.ToString(System.Globalization.CultureInfo.InvariantCulture) + '-' + dt.Month.ToString(System.Globalization.CultureInfo.InvariantCulture).PadLeft(2, '0') + '-' + dt.Day.ToString(System.Globalization.CultureInfo.InvariantCulture).PadLeft(2, '0');
            }

            /// <summary>
            /// Factuur maps to "invoice" and Betaling to "payment-other"; every other movement type
            /// falls through to "other".
            /// </summary>
            public static string MutTypeToDocumentType(MutatieType mt)
            {
                switch (mt)
                {
                    case MutatieType.Factuur:
                        return "invoice"; 
                    case MutatieType.Betaling:
                        return "payment-other";
                    default:
                        return "other";
                }
            }

            /// <summary>
            /// Crediteur, Debiteur and KBG map to "vendor", "customer" and "bank"; any other card
            /// type becomes the generic "account".
            /// </summary>
            public static string RekTypeToAccountType(RekeningkaartType rt)
            {
                switch (rt)
                {
                    case RekeningkaartType.Crediteur:
                        return "vendor";
                    case RekeningkaartType.Debiteur:
                        return "customer";
                    case RekeningkaartType.KBG:
                        return "bank";
                    default:
                        return "account";
                }
            }
            /// <summary>
            /// Only Debiteur and Crediteur have their own identifier type here, so a KBG card is
            /// written as "other" even though its account type is "bank".
            /// </summary>
            public static string RekTypeToIdentifierType(RekeningkaartType rt)
            {
                switch (rt)
                {
                    case RekeningkaartType.Debiteur:
                        return "customer";
                    case RekeningkaartType.Crediteur:
                        return "vendor";
                    default:
                        return "other";
                }
            }
         
        };
    }
