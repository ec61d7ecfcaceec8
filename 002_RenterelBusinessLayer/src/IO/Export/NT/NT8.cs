/*
 * Builds a VAT return as an XBRL instance document for one bookkeeping year and saves it to a
 * file. Omzetbelasting first builds the document frame: a schema reference, one context "Msg" that
 * covers the whole year, and one EUR unit. It then adds contact and software facts, runs a report,
 * and turns the balances of certain sub-reports and accounts into tax facts. It calls
 * InsertAangifteGegevens to add the contact person details. Both methods share the namespace URI
 * fields, and each fact they write refers back to the "Msg" context. Facts appear in the saved
 * file in the order they are appended, so moving a block changes the element order.
 */
using System;
using System.Collections.Generic;
using CommonTypes.Entities;
using CommonTypes.Clauses;
using MelriNor;
using DateTime = System.DateTime;

namespace Renterel.BusinessLayer.IO.Export.NT
{
    /// <summary>
    /// Export file nummer 8
    /// </summary>
	internal class NT8 : NTBase
	{
        /// <summary>
        /// These namespace URIs are used both when registering prefixes on the document and when
        /// creating each element, so a prefix and its URI must stay in step across both methods.
        /// </summary>
        protected string xbrli = "http://www.xbrl.org/2003/instance";
        protected string xbrll = "http://www.xbrl.org/2003/linkbase";
        protected string xlink = "http://www.w3.org/1999/xlink";
        protected string xsi = "http://www.w3.org/2001/XMLSchema-instance";
        protected string iso4217 = "http://www.xbrl.org/2003/iso4217";
        protected string bdob = "http://www.nltaxonomie.nl/8.0.b.1/basis/bd/items/bd-omzetbelasting";
        protected string bdalg = "http://www.nltaxonomie.nl/8.0.b.1/basis/bd/items/bd-algemeen";

        public NT8(IxviVio bl, Renterel.BusinessLayer.RenterelObjects.Administratie admin)
            : base(bl, admin)
		{
		}

        /// <summary>
        /// Returns false without writing a file when the year cannot be selected, and true after
        /// the file has been saved. The alsAdminKantoor flag decides whether the office data or the
        /// taxpayer's own contact data is written.
        /// </summary>
        public override bool Omzetbelasting(string fileName, int boekjaar, bool alsAdminKantoor, AangifteGegevens aangifteGegevens, AangifteGegevens kantoorGegevens)
        {
            // Paired with the CloseProgressFeedback call just before the successful return.
            BL.OpenProgressFeedback("Bezit met maken van omzetbelasting rapportage", false);

            // The VAT number from the registration data is used twice below: as the entity
            // identifier and as the message reference.
            Registratie reg = Admin.Settings.GetRegistratieData();

            // selecteer het juiste boekjaar
            if (Admin.Boekjaar.SelectJaar(boekjaar) == null)
            {
                // At this point no document has been built and nothing has been saved.
                return false;
            }

            // Only the year filter is filled in; the other filter elements are left empty.
            string xmlFilts = "<filters><date></date><tgr></tgr><boeknr></boeknr><type></type><status></status><desc></desc><boekjaar>" + boekjaar.ToString() + "</boekjaar></filters>";
            List<OrderBy> xmlOrds = new List<OrderBy>();
            // Report lines are sorted by date, ascending.
            xmlOrds.Add(new OrderBy(ClauseEntity.Datum, Direction.Ascending));

            MelriNor.Xml.Document znDoc = new MelriNor.Xml.Document();
            // These are the prefixes that the CreateElement calls below pass together with their
            // URIs.
            znDoc.AddNamespace("xbrli", xbrli);
            znDoc.AddNamespace("xbrll", xbrll);
            znDoc.AddNamespace("xlink", xlink);
            znDoc.AddNamespace("xsi", xsi);
            znDoc.AddNamespace("iso4217", iso4217);
            znDoc.AddNamespace("bd-ob", bdob);
            znDoc.AddNamespace("bd-alg", bdalg);

            // The root xbrl element carries xml:lang="nl".
            MelriNor.Xml.Node root = znDoc.CreateElement("xbrli", "xbrl", xbrli);
            root.SetAttribute("xml:lang", "nl");
            // The other prefixes are also declared as xmlns attributes on the root; xbrli is not
            // listed because the root itself is created with that prefix and namespace.
            root.SetAttribute("xmlns:xbrll", xbrll);
            root.SetAttribute("xmlns:xlink", xlink);
            root.SetAttribute("xmlns:xsi", xsi);
            root.SetAttribute("xmlns:bd-ob", bdob);
            root.SetAttribute("xmlns:bd-alg", bdalg);
            root.SetAttribute("xmlns:iso4217", iso4217);

            znDoc.CreateXmlDeclaration("1.0", "UTF-8", "");
            znDoc.AppendChild(root);

            // The node is cast to System.Xml.XmlElement to use its SetAttribute overload that
            // takes a namespace URI, which gives the schema reference xlink-qualified type and
            // href attributes.
            MelriNor.Xml.Node el = znDoc.CreateElement("xbrll", "schemaRef", xbrll);
            ((System.Xml.XmlElement)(System.Xml.XmlNode)el).SetAttribute("type", xlink, "simple");
            ((System.Xml.XmlElement)(System.Xml.XmlNode)el).SetAttribute("href", xlink, "http://www.nltaxonomie.nl/8.0.b.1/report/bd/entrypoints/bd-rpt-ob-aangifte-2014.xsd");

            znDoc.Root.AppendChild(el);

            // Context element
            MelriNor.Xml.Node context = znDoc.CreateElement("xbrli", "context", xbrli);
            // Each fact below refers to this id through contextRef, so it must match the literal
            // "Msg" used there and in InsertAangifteGegevens.
            context.SetAttribute("id", "Msg");

            znDoc.Root.AppendChild(context);

            MelriNor.Xml.Node ent = znDoc.CreateElement("xbrli", "entity", xbrli);
            context.AppendChild(ent);

            el = znDoc.CreateElement("xbrli", "identifier", xbrli);
            el.Text = reg.BtwNr;
            el.SetAttribute("scheme", "www.belastingdienst.nl/omzetbelastingnummer");
            ent.AppendChild(el);

            MelriNor.Xml.Node period = znDoc.CreateElement("xbrli", "period", xbrli);
            context.AppendChild(period);

            el = znDoc.CreateElement("xbrli", "startDate", xbrli);
            // The period spans the full calendar year: for boekjaar 2014 it runs from 1 January
            // 2014 to 31 December 2014.
            el.Text = XBRLUtils.ToXBRLDate(new DateTime(boekjaar, 1, 1));
            period.AppendChild(el);

            el = znDoc.CreateElement("xbrli", "endDate", xbrli);
            el.Text = XBRLUtils.ToXBRLDate(new DateTime(boekjaar, 12, 31));
            period.AppendChild(el);

            MelriNor.Xml.Node unit = znDoc.CreateElement("xbrli", "unit", xbrli);
            // Monetary facts point to this unit through unitRef="EUR".
            unit.SetAttribute("id", "EUR");

            znDoc.Root.AppendChild(unit);

            MelriNor.Xml.Node measure = znDoc.CreateElement("xbrli", "measure", xbrli);
            measure.Text = "iso4217:EUR";
            unit.AppendChild(measure);

            // Filing as the administration office writes contact type INT and the office data,
            // including the consultant number. Otherwise the code writes BPL and the taxpayer's
            // own data without that number. A null data object drops the contact person elements
            // but keeps the contact type.
            if (alsAdminKantoor)
            {
                el = znDoc.CreateElement("bd-ob", "ContactType", bdob);
                el.SetAttribute("contextRef", "Msg");
                el.Text = "INT";
                znDoc.Root.AppendChild(el);
                
                if (kantoorGegevens != null)
                    InsertAangifteGegevens(znDoc, kantoorGegevens, true);                
            }
            else
            {
                el = znDoc.CreateElement("bd-ob", "ContactType", bdob);
                el.SetAttribute("contextRef", "Msg");
                el.Text = "BPL";
                znDoc.Root.AppendChild(el);
                
                if (aangifteGegevens != null)
                    InsertAangifteGegevens(znDoc, aangifteGegevens, false);
            }

            // bericht aanmaakmoment
            el = znDoc.CreateElement("bd-alg", "DateTimeCreation", bdalg);
            el.SetAttribute("contextRef", "Msg");
            // Local time at the moment of export, formatted down to the minute by ToBDDateTime.
            el.Text = ToBDDateTime(DateTime.Now);
            znDoc.Root.AppendChild(el);

            // Btw-nummer licentiehouder
            el = znDoc.CreateElement("bd-alg", "MessageReferenceSupplierVAT", bdalg);
            el.SetAttribute("contextRef", "Msg");
            el.Text = reg.BtwNr;
            znDoc.Root.AppendChild(el);

            // de software versie
            el = znDoc.CreateElement("bd-alg", "SoftwarePackageVersion", bdalg);
            el.SetAttribute("contextRef", "Msg");
            // The version and code come from the application info of the business layer.
            el.Text = BL.AppInfo.VersionLong;
            znDoc.Root.AppendChild(el);

            // de software naam
            el = znDoc.CreateElement("bd-alg", "SoftwarePackageName", bdalg);
            el.SetAttribute("contextRef", "Msg");
            el.Text = BL.AppInfo.Code;
            znDoc.Root.AppendChild(el);

            // Osiris-WinBOKS klanten contract nummer
            el = znDoc.CreateElement("bd-alg", "SoftwareVendorAccountNumber", bdalg);
            el.SetAttribute("contextRef", "Msg");
            el.Text = BL.AppInfo.OSWONr;
            znDoc.Root.AppendChild(el);

            // Generates one report for code 99 over the selected year, in EUR. Its child reports
            // 990, 991 and 992 supply all the tax figures below.
            Rapport rapport = Admin.Rapport.GenerateRapport(new B36("99"), xmlFilts, xmlOrds, "EUR");

            Rapport r990 = null;
            Rapport r992 = null;
            Rapport r991 = null;

            // Child reports are matched by the string form of their code. If a code appears twice,
            // the last match wins, and a missing code leaves its variable null so that its facts
            // are skipped.
            foreach (BaseEntity b in rapport.Children)
            {
                if (b is Rapport)
                {
                    Rapport r = (Rapport)b;
                    if (r.Code.ToString() == "990")
                        r990 = r;
                    if (r.Code.ToString() == "991")
                        r991 = r;
                    if (r.Code.ToString() == "992")
                        r992 = r;
                }
            }

            // Declared outside the r990 block because the input VAT total further down reads them.
            Rekeningkaart parent = null;
            Rekeningkaart parent2 = null;
            if (r990 != null)
            {
                // Each collection holds a single code and is tested with Contains against an
                // account's code.
                B36Collection p1501 = new B36Collection();
                p1501.Add(new B36("1501"));
                B36Collection p1502 = new B36Collection();
                p1502.Add(new B36("1502"));
                B36Collection p1500 = new B36Collection();
                p1500.Add(new B36("1500"));

                B36Collection p1505 = new B36Collection();
                p1505.Add(new B36("1505"));
                B36Collection p1506 = new B36Collection();
                p1506.Add(new B36("1506"));

                B36Collection p1508 = new B36Collection();
                p1508.Add(new B36("1508"));
                B36Collection p1515 = new B36Collection();
                p1515.Add(new B36("1515"));
                B36Collection p1516 = new B36Collection();
                p1516.Add(new B36("1516"));

                Rekeningkaart parentg = null;
                Rekeningkaart parenth = null;
                Rekeningkaart parenti = null;
                Rekeningkaart parentm = null;
                Rekeningkaart parento = null;
                Rekeningkaart parentk = null;

                // Matches each account under report 990 to one fact group: 1501 general tariff,
                // 1502 reduced tariff, 1515 other rates, 1516 private use, 1500 not taxed, 1508
                // transferred taxation, and 1505 and 1506 input VAT. Accounts with other codes are
                // ignored, and if a code occurs twice, the last one wins.
                foreach (BaseEntity b in r990.Children)
                {
                    if (b is Rekeningkaart)
                    {
                        Rekeningkaart r = (Rekeningkaart)b;
                        if (p1501.Contains(r.Code))
                            parentg = r;
                        if (p1502.Contains(r.Code))
                            parenth = r;
                        if (p1500.Contains(r.Code))
                            parenti = r;
                        if (p1508.Contains(r.Code))
                            parentm = r;
                        if (p1515.Contains(r.Code))
                            parento = r;
                        if (p1516.Contains(r.Code))
                            parentk = r;

                        if (p1505.Contains(r.Code))
                            parent = r;
                        if (p1506.Contains(r.Code))
                            parent2 = r;
                    }
                }

                if (parentg != null)
                {
                    // Turnover comes from SaldoBTW and is written with its sign; decimals="INF"
                    // marks the value as exact.
                    el = znDoc.CreateElement("bd-ob", "TaxedTurnoverSuppliesServicesGeneralTariff", bdob);
                    el.SetAttribute("decimals", "INF");
                    el.SetAttribute("contextRef", "Msg");
                    el.SetAttribute("unitRef", "EUR");
                    el.Text = Conversions.ToXmlDecimal(parentg.SaldoBTW.Value);
                    znDoc.Root.AppendChild(el);

                    el = znDoc.CreateElement("bd-ob", "ValueAddedTaxSuppliesServicesGeneralTariff", bdob);
                    el.SetAttribute("decimals", "INF");
                    el.SetAttribute("contextRef", "Msg");
                    el.SetAttribute("unitRef", "EUR");
                    // The tax amount comes from Saldo and is written only when it is positive: a
                    // balance of -12.50 or 0 becomes "0", while 210.00 is written as 210.00. The
                    // same rule holds for each tax fact in this block.
                    if (parentg.Saldo > 0)
                        el.Text = Conversions.ToXmlDecimal(parentg.Saldo.Value);
                    else
                        el.Text = "0";
                    znDoc.Root.AppendChild(el);
                }

                if (parenth != null)
                {
                    el = znDoc.CreateElement("bd-ob", "TaxedTurnoverSuppliesServicesReducedTariff", bdob);
                    el.SetAttribute("decimals", "INF");
                    el.SetAttribute("contextRef", "Msg");
                    el.SetAttribute("unitRef", "EUR");
                    el.Text = Conversions.ToXmlDecimal(parenth.SaldoBTW.Value);
                    znDoc.Root.AppendChild(el);

                    el = znDoc.CreateElement("bd-ob", "ValueAddedTaxSuppliesServicesReducedTariff", bdob);
                    el.SetAttribute("decimals", "INF");
                    el.SetAttribute("contextRef", "Msg");
                    el.SetAttribute("unitRef", "EUR");
                    if (parenth.Saldo > 0)
                        el.Text = Conversions.ToXmlDecimal(parenth.Saldo.Value);
                    else
                        el.Text = "0";
                    znDoc.Root.AppendChild(el);
                }

                if (parento != null)
                {
                    el = znDoc.CreateElement("bd-ob", "TaxedTurnoverSuppliesServicesOtherRates", bdob);
                    el.SetAttribute("decimals", "INF");
                    el.SetAttribute("contextRef", "Msg");
                    el.SetAttribute("unitRef", "EUR");
                    el.Text = Conversions.ToXmlDecimal(parento.SaldoBTW.Value);
                    znDoc.Root.AppendChild(el);

                    el = znDoc.CreateElement("bd-ob", "ValueAddedTaxSuppliesServicesOtherRates", bdob);
                    el.SetAttribute("decimals", "INF");
                    el.SetAttribute("contextRef", "Msg");
                    el.SetAttribute("unitRef", "EUR");
                    if (parento.Saldo > 0)
                        el.Text = Conversions.ToXmlDecimal(parento.Saldo.Value);
                    else
                        el.Text = "0";
                    znDoc.Root.AppendChild(el);
                }

                if (parentk != null)
                {
                    el = znDoc.CreateElement("bd-ob", "TaxedTurnoverPrivateUse", bdob);
                    el.SetAttribute("decimals", "INF");
                    el.SetAttribute("contextRef", "Msg");
                    el.SetAttribute("unitRef", "EUR");
                    el.Text = Conversions.ToXmlDecimal(parentk.SaldoBTW.Value);
                    znDoc.Root.AppendChild(el);

                    el = znDoc.CreateElement("bd-ob", "ValueAddedTaxPrivateUse", bdob);
                    el.SetAttribute("decimals", "INF");
                    el.SetAttribute("contextRef", "Msg");
                    el.SetAttribute("unitRef", "EUR");
                    if (parentk.Saldo > 0)
                        el.Text = Conversions.ToXmlDecimal(parentk.Saldo.Value);
                    else
                        el.Text = "0";
                    znDoc.Root.AppendChild(el);
                }


                if (parenti != null)
                {
                    // Untaxed supplies get only a turnover fact, with no tax fact.
                    el = znDoc.CreateElement("bd-ob", "SuppliesServicesNotTaxed", bdob);
                    el.SetAttribute("decimals", "INF");
                    el.SetAttribute("contextRef", "Msg");
                    el.SetAttribute("unitRef", "EUR");
                    el.Text = Conversions.ToXmlDecimal(parenti.SaldoBTW.Value);
                    znDoc.Root.AppendChild(el);
                }

                if (parentm != null)
                {
                    el = znDoc.CreateElement("bd-ob", "TurnoverSuppliesServicesByWhichVATTaxationIsTransferred", bdob);
                    el.SetAttribute("decimals", "INF");
                    el.SetAttribute("contextRef", "Msg");
                    el.SetAttribute("unitRef", "EUR");
                    el.Text = Conversions.ToXmlDecimal(parentm.SaldoBTW.Value);
                    znDoc.Root.AppendChild(el);

                    el = znDoc.CreateElement("bd-ob", "ValueAddedTaxSuppliesServicesByWhichVATTaxationIsTransferred", bdob);
                    el.SetAttribute("decimals", "INF");
                    el.SetAttribute("contextRef", "Msg");
                    el.SetAttribute("unitRef", "EUR");
                    if (parentm.Saldo > 0)
                        el.Text = Conversions.ToXmlDecimal(parentm.Saldo.Value);
                    else
                        el.Text = "0";
                    znDoc.Root.AppendChild(el);
                }
            }

            if (r992 != null)
            {
                // SaldoBTW is written here with its sign, unlike the within-EC figure below.
                el = znDoc.CreateElement("bd-ob", "SuppliesToCountriesOutsideTheEC", bdob);
                el.SetAttribute("decimals", "INF");
                el.SetAttribute("contextRef", "Msg");
                el.SetAttribute("unitRef", "EUR");
                el.Text = Conversions.ToXmlDecimal(r992.SaldoBTW.Value);
                znDoc.Root.AppendChild(el);
            }

            if (r991 != null)
            {
                el = znDoc.CreateElement("bd-ob", "SuppliesToCountriesWithinTheEC", bdob);
                el.SetAttribute("decimals", "INF");
                el.SetAttribute("contextRef", "Msg");
                el.SetAttribute("unitRef", "EUR");
                // Math.Abs makes the figure positive: a SaldoBTW of -500 is written as 500.
                el.Text = Conversions.ToXmlDecimal(Math.Abs(r991.SaldoBTW.Value));
                znDoc.Root.AppendChild(el);
            }

            // Kept separate from the first r990 block so that the totals come after the EC supply
            // facts in the file.
            if (r990 != null)
            {
                el = znDoc.CreateElement("bd-ob", "ValueAddedTaxOwed", bdob);
                el.SetAttribute("decimals", "INF");
                el.SetAttribute("contextRef", "Msg");
                el.SetAttribute("unitRef", "EUR");
                // The VAT owed. The Abs call only ever sees a positive balance here, because
                // non-positive balances are written as "0".
                if (r990.Saldo > 0)
                    el.Text = Conversions.ToXmlDecimal(Math.Abs(r990.Saldo.Value));
                else
                    el.Text = "0";
                znDoc.Root.AppendChild(el);

                // Starts at zero in EUR, so a missing 1505 or 1506 account adds nothing.
                Money m = new Money(0, "EUR");

                if (parent != null)
                    m += parent.Saldo;
                if (parent2 != null)
                    m += parent2.Saldo;

                el = znDoc.CreateElement("bd-ob", "ValueAddedTaxOnInput", bdob);
                el.SetAttribute("decimals", "INF");
                el.SetAttribute("contextRef", "Msg");
                el.SetAttribute("unitRef", "EUR");
                // Written as an absolute value: balances of -300 and -50 add up to -350, which is
                // written as 350.
                el.Text = Conversions.ToXmlDecimal(Math.Abs(m.Value));
                znDoc.Root.AppendChild(el);

                el = znDoc.CreateElement("bd-ob", "ValueAddedTaxOwedToBePaidBack", bdob);
                el.SetAttribute("decimals", "INF");
                el.SetAttribute("contextRef", "Msg");
                el.SetAttribute("unitRef", "EUR");
                // Unlike ValueAddedTaxOwed, this keeps the sign: a Saldo of -80 is written as "0"
                // above but as a negative value here.
                el.Text = Conversions.ToXmlDecimal(r990.Saldo.Value);
                znDoc.Root.AppendChild(el);
            }

            // The document is written to disk only here, after all facts have been appended.
            znDoc.Save(fileName);
            BL.CloseProgressFeedback();
            return true;
        }

        /// <summary>
        /// Appends the contact initials, prefix, surname and phone number in that fixed order,
        /// followed by TaxConsultantNumber when addConsultantNumber is true; only the office filing
        /// passes true.
        /// </summary>
        protected void InsertAangifteGegevens(MelriNor.Xml.Node target, AangifteGegevens data, bool addConsultantNumber)
        {
            // Elements are created through the target cast to System.Xml.XmlDocument, so the
            // caller must pass the document itself, as Omzetbelasting does with znDoc.
            System.Xml.XmlDocument doc = (System.Xml.XmlDocument)(System.Xml.XmlNode)target;

            MelriNor.Xml.Node el = doc.CreateElement("bd-alg", "ContactInitials", bdalg);
            el.SetAttribute("contextRef", "Msg");
            el.Text = data.Initials;
            target.AppendChild(el);

            el = doc.CreateElement("bd-alg", "ContactPrefix", bdalg);
            el.SetAttribute("contextRef", "Msg");
            el.Text = data.Prefix;
            target.AppendChild(el);

            el = doc.CreateElement("bd-alg", "ContactSurname", bdalg);
            el.SetAttribute("contextRef", "Msg");
            el.Text = data.Surname;
            target.AppendChild(el);

            el = doc.CreateElement("bd-alg", "ContactTelephoneNumber", bdalg);
            el.SetAttribute("contextRef", "Msg");
            el.Text = data.Phone;
            target.AppendChild(el);

            if (addConsultantNumber)
            {
                el = doc.CreateElement("bd-alg", "TaxConsultantNumber", bdalg);
                el.SetAttribute("contextRef", "Msg");
                el.Text = data.ConsultantNumber;
                target.AppendChild(el);
            }
        }
    }
}
