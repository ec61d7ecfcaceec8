namespace Renterel.BusinessLayer.IO.Export
{
    using System;
    using System.Data;
    using System.Globalization;
    using Renterel.BusinessLayer;
    using Renterel.BusinessLayer.RenterelObjects;
    using CommonTypes;
    using CommonTypes.Entities;
    using MelriNor;
    using MelriNor.Xml;

    /// <summary>
    /// Writes a bookkeeping administration as an XAF 3.2 audit file; the shared export flow lives
    /// in AuditFileBase and this class fills in the XAF element names, codes and formats.
    /// </summary>
    internal class XAF : AuditFileBase
	{
		public string CompanyIdent ="";

		public XAF(IxviVio bl, Renterel.BusinessLayer.RenterelObjects.Administratie admin) : base(bl, admin){}

        /// <summary>
        /// Returns false without writing a file when the fiscal year does not exist. The whole
        /// fiscal year is period 1; every mutation is a transaction in the journal of its Rek
        /// account, the dagboek (the jrnID the subledger lines refer to), and mutations with a
        /// debtor or creditor account as Rek or Tgr also go into the subledgers.
        /// </summary>
        public override bool MaakAuditFile(string fileName, int boekjaar)
        {
            BL.OpenProgressFeedback("Bezig met maken van auditfile", false);
            Reset();
            LoadBasicData(boekjaar);
            if (Boekjaar == null)
            {
                BL.CloseProgressFeedback();
                return false;
            }
            const int periode = 1;
            Document doc = CreateBasicDocument();

            Node header = doc.Root.AppendChild("header");
            header.AppendChild("fiscalYear", Boekjaar.Jaar.ToString(CultureInfo.InvariantCulture));
            header.AppendChild("startDate", _ToXAFDate(Boekjaar.StartDatum.Value));
            header.AppendChild("endDate", _ToXAFDate(Boekjaar.EindDatum.Value));
            header.AppendChild("curCode", Admin.AdminValuta);
            header.AppendChild("dateCreated", _ToXAFDate(BL.GetProgramDate().Value));
            header.AppendChild("softwareDesc", "Renterel");
            header.AppendChild("softwareVersion", BL.AppInfo.VersionLong);

            Node company = doc.Root.AppendChild("company");
            if (CompanyIdent.Length > 0)
            {
                company.AppendChild("companyIdent", CompanyIdent);
            }
            company.AppendChild("companyName", RegistratieData.BedrijfsNaam);
            company.AppendChild("taxRegistrationCountry", "NL");
            company.AppendChild("taxRegIdent", RegistratieData.BtwNr);
            Node address = company.AppendChild("streetAddress");
            address.AppendChild("streetname", RegistratieData.Adres);
            address.AppendChild("city", RegistratieData.Plaats);
            address.AppendChild("postalCode", RegistratieData.Postcode);

            CreateCustSupSection(company);
            CreateGeneralLedgerSection(company);
            CreateVATSection(company);
            CreatePeriodSection(company, periode);

            BL.SetProgressFeedbackAction(99999, "Mutaties");
            if (OpeningsBalansMutaties.Count > 0)
            {
                Node openingBalance = company.AppendChild("openingBalance");
                openingBalance.AppendChild("opBalDate", _ToXAFDate(Boekjaar.StartDatum.Value));
                AddTotals(openingBalance, OpeningsBalansMutaties, false);
                foreach (CommonTypes.Entities.Mutatie m in OpeningsBalansMutaties)
                {
                    Node obLine = openingBalance.AppendChild("obLine");
                    obLine.AppendChild("nr", m.ID.ToString());
                    obLine.AppendChild("accID", m.RekNr.ToString());
                    obLine.AppendChild("amnt", _ToXAFDecimal(m.AbsBedrag));
                    obLine.AppendChild("amntTp", m.Credit != null ? "C" : "D");
                }
                AddSubledgers(openingBalance, "obSubledgers", "obSubledger", OpeningsBalansMutaties, true);
            }

            Node transactions = company.AppendChild("transactions");
            AddTotals(transactions, TransactieMutaties, true);
            System.Collections.Generic.Dictionary<string, Node> journals = new System.Collections.Generic.Dictionary<string, Node>();
            foreach (CommonTypes.Entities.Mutatie m in TransactieMutaties)
            {
                Node journal;
                if (!journals.TryGetValue(m.RekNr.ToString(), out journal))
                {
                    journal = transactions.AppendChild("journal");
                    journal.AppendChild("jrnID", m.RekNr.ToString());
                    journal.AppendChild("desc", m.Rek.Description);
                    journal.AppendChild("jrnTp", _ToJournalType(m.Rek.Type));
                    journals.Add(m.RekNr.ToString(), journal);
                }
                AddJournaalMutatie(m, journal, periode);
            }
            AddSubledgers(transactions, "subledgers", "subledger", TransactieMutaties, false);

            doc.Save(fileName);
            BL.CloseProgressFeedback();
            return true;
        }

        /// <summary>
        /// Writes linesCount, totalDebit and totalCredit of the mutations; amounts are absolute
        /// and the side follows Credit, as on the lines themselves. bothSides counts the two lines
        /// of a transaction, Rek and Tgr, one on each side, and its BTW line (see BtwKaart). In the
        /// subledger of sbType a mutation counts on the side of its debtor or creditor (see IsCredit).
        /// </summary>
        protected void AddTotals(Node section, MutatieCollection muts, bool bothSides, RekeningkaartType? sbType = null)
        {
            decimal debit = 0;
            decimal credit = 0;
            int btwLines = 0;
            foreach (CommonTypes.Entities.Mutatie m in muts)
            {
                if (bothSides)
                {
                    debit += m.AbsBedrag.Value;
                    credit += m.AbsBedrag.Value;
                    if (BtwKaart(m) != null)
                    {
                        btwLines++;
                    }
                }
                else if (IsCredit(m, sbType))
                {
                    credit += m.AbsBedrag.Value;
                }
                else
                {
                    debit += m.AbsBedrag.Value;
                }
            }
            section.AppendChild("linesCount", (bothSides ? 2 * muts.Count + btwLines : muts.Count).ToString(CultureInfo.InvariantCulture));
            section.AppendChild("totalDebit", _ToXAFDecimal(debit));
            section.AppendChild("totalCredit", _ToXAFDecimal(credit));
        }

        /// <summary>
        /// One subledger for the customers and one for the suppliers: the mutations whose Rek or
        /// Tgr is a debtor or creditor account. Nothing is written when there are none.
        /// </summary>
        protected void AddSubledgers(Node parent, string name, string subName, MutatieCollection muts, bool openingsbalans)
        {
            Node subledgers = null;
            foreach (RekeningkaartType type in new RekeningkaartType[] { RekeningkaartType.Debiteur, RekeningkaartType.Crediteur })
            {
                MutatieCollection sbMuts = new MutatieCollection();
                foreach (CommonTypes.Entities.Mutatie m in muts)
                {
                    if (m.Rek.Type == type || m.Tgr.Type == type)
                    {
                        sbMuts.Add(m);
                    }
                }
                if (sbMuts.Count == 0)
                {
                    continue;
                }
                if (subledgers == null)
                {
                    subledgers = parent.AppendChild(name);
                }
                Node subledger = subledgers.AppendChild(subName);
                subledger.AppendChild("sbType", _ToXAFSubledgerType(type));
                subledger.AppendChild("sbDesc", type == RekeningkaartType.Debiteur ? "Debiteuren" : "Crediteuren");
                AddTotals(subledger, sbMuts, false, type);
                foreach (CommonTypes.Entities.Mutatie m in sbMuts)
                {
                    if (openingsbalans)
                    {
                        AddOBSubledgerMutatie(m, subledger, type);
                    }
                    else
                    {
                        AddSubledgerMutatie(m, subledger, type);
                    }
                }
            }
        }

        protected override Document CreateBasicDocument()
        {
            Document doc = new Document("<auditfile/>");

            const string schema = "http://www.w3.org/2001/XMLSchema-instance";
            doc.Root.SetAttribute("xmlns", "http://www.auditfiles.nl/XAF/3.2");
            doc.Root.SetAttribute("xmlns:xsi", schema); 
            ((System.Xml.XmlElement)(System.Xml.XmlNode)doc.Root).SetAttribute("schemaLocation", schema, "http://www.auditfiles.nl/XAF/3.2 XmlAuditfileFinancieel3.2.xsd");

            return doc;
        }
   
        //Mutaties van het journaal
        protected void AddJournaalMutatie(CommonTypes.Entities.Mutatie m, Node journal, int periodeNummer)
        {
            Node transaction = journal.AppendChild("transaction");

            transaction.AppendChild("nr", m.ID.ToString());
            transaction.AppendChild("desc", m.Description);
            transaction.AppendChild("periodNumber", periodeNummer.ToString());//periodenummer is geen datum maar een nummer
            transaction.AppendChild("trDt", _ToXAFDate(m.Datum.Value));//invoer datum
            transaction.AppendChild("amnt", _ToXAFDecimal(m.AbsBedrag));//bedrag in valuta administratie
            // The indicator depends only on whether Credit is set, never on the sign of the
            // amount. Amounts are written as absolute values, so this element alone carries the
            // direction.
            if (m.Credit != null)//Credit amount indicator. Possible values: 'C' = credit, 'D' = debit
            {
                transaction.AppendChild("amntTp", "C");
            }
            else
            {
                transaction.AppendChild("amntTp", "D");
            }

            // The mutation is two-sided: the line of Rek (the dagboek) takes the side of the
            // amount and the mutation ID as its number, the line of Tgr the other side, so each
            // transaction balances. With BTW on a BTW card the Tgr line is without the BTW, and a
            // third line puts the BTW on that card, on the same side.
            CommonTypes.Entities.Rekeningkaart btwKaart = BtwKaart(m);
            AddTrLine(transaction, m.ID.ToString(), m.RekNr, m.Rek, m, m.AbsBedrag, m.Credit != null);
            Node line = AddTrLine(transaction, m.ID.ToString() + "-2", m.TgrNr, m.Tgr, m, btwKaart != null ? m.AbsBedrag - m.AbsBtw : m.AbsBedrag, m.Credit == null);

            if(m.Type == MutatieType.Factuur || m.Type == MutatieType.Betaling) 
            {
                line.AppendChild("invRef", m.BoekNr.ToString());
            }

            AddBtwEnValuta(line, m, m.Credit == null);
            if (btwKaart != null)
            {
                AddTrLine(transaction, m.ID.ToString() + "-3", btwKaart.Code, btwKaart, m, m.AbsBtw, m.Credit == null);
            }
        }

        /// <summary>
        /// The card of type BTW that holds the BTWCode of a mutation with BTW, as the ledger
        /// inquiry finds it; null without BTW or without such a card.
        /// </summary>
        protected CommonTypes.Entities.Rekeningkaart BtwKaart(CommonTypes.Entities.Mutatie m)
        {
            if (m.BTWCode == null || m.BTWCode.Value == 0 || m.AbsBtw == null || m.AbsBtw.Value == 0)
            {
                return null;
            }
            foreach (CommonTypes.Entities.Rekeningkaart rek in Admin.Rekeningschema.GetAllType(RekeningkaartType.BTW))
            {
                if (rek.BTWCode == m.BTWCode)
                {
                    return rek;
                }
            }
            return null;
        }

        /// <summary>
        /// One transaction line of the mutation on account accNr (card kaart) with amount amnt,
        /// credit or debit; a customer or supplier account also gets its custSupID.
        /// </summary>
        protected Node AddTrLine(Node transaction, string nr, B36 accNr, CommonTypes.Entities.Rekeningkaart kaart, CommonTypes.Entities.Mutatie m, CommonTypes.Entities.Money amnt, bool credit)
        {
            Node line = transaction.AppendChild("trLine");
            line.AppendChild("nr", nr);   //uniek nummer van deze tranactieregel
            line.AppendChild("accID", accNr.ToString());   //grootboekrekening
            line.AppendChild("docRef", m.BoekNr.ToString());//factuurnummer
            line.AppendChild("effDate", _ToXAFDate(m.Datum.Value));   //datum factuur
            line.AppendChild("desc", m.Description);   //omschrijving transactie
            line.AppendChild("amnt", _ToXAFDecimal(amnt)); //bedrag in valuta administratie
            line.AppendChild("amntTp", credit ? "C" : "D"); //Credit amount indicator. Possible values: 'C' = credit, 'D' = debit
            if (kaart.Type == RekeningkaartType.Debiteur || kaart.Type == RekeningkaartType.Crediteur)
            {
                line.AppendChild("custSupID", kaart.Code.ToString());   //Referentie van geboekte klant/leverancier
            }
            return line;
        }

        /// <summary>
        /// Writes one subledger line for a mutation, on the side and with the code of its debtor or
        /// creditor of type sbType. trNr and trLineNr match the nr values that AddJournaalMutatie
        /// writes for the transaction and for the line of that account (Rek, or Tgr with "-2").
        /// </summary>
        protected void AddSubledgerMutatie(CommonTypes.Entities.Mutatie m, Node subLedger, RekeningkaartType sbType)
        {
            Node sbLine = subLedger.AppendChild("sbLine");
            sbLine.AppendChild("nr", m.ID.ToString());   //Uniek nummer van de afboeking
			sbLine.AppendChild("jrnID", m.RekNr.ToString());
            sbLine.AppendChild("trNr", m.ID.ToString());
            sbLine.AppendChild("trLineNr", m.ID.ToString() + (m.Rek.Type == sbType ? "" : "-2"));
            sbLine.AppendChild("desc", m.Description);
            sbLine.AppendChild("amnt", _ToXAFDecimal(m.AbsBedrag));
            //Credit-/DebitIndicator
            if(IsCredit(m, sbType))
            {
                sbLine.AppendChild("amntTp", "C");
            }
            else
            {
                sbLine.AppendChild("amntTp", "D");
            }
            sbLine.AppendChild("custSupID", (m.Rek.Type == sbType ? m.RekNr : m.TgrNr).ToString()); //rekening nummer van debiteur crediteur
            sbLine.AppendChild("invRef", m.BoekNr.ToString());
            sbLine.AppendChild("invPurSalTp", _ToXAFPurchaseSalesType(m)); //indicator of the item was a “P” = purchase or an “S” = sales
            sbLine.AppendChild("invTp", this.IsCreditFactuur(m) ? "C" : "D");//“C” = credit invoice or a “D” = debet invoice.
            // Datum.Value is read without a check here and in the journal line, so every exported
            // mutation needs a date.
            sbLine.AppendChild("invDt", _ToXAFDate(m.Datum.Value));
            sbLine.AppendChild("mutTp", _ToXAFMutationType(m.Type));

            AddBtwEnValuta(sbLine, m, IsCredit(m, sbType));
        }

        /// <summary>
        /// The vat element of the mutation's BTW groep, on the side of the line (credit or debit),
        /// and, for a currency other than the administration's, the original amount, on a
        /// transaction or subledger line.
        /// </summary>
        protected void AddBtwEnValuta(Node line, CommonTypes.Entities.Mutatie m, bool credit)
        {
            //Btw groep: BTWCode is the code of the group, as in vatCodes
            CommonTypes.Entities.BTWGroep btwGroep = Admin.BTWGroep.Select(m.BTWCode);
            if(btwGroep != null)
            {
                Node vatRec = line.AppendChild("vat");
                vatRec.AppendChild("vatID", m.BTWCode.ToString());   //code van de btw groep
                vatRec.AppendChild("vatPerc",  _ToXAFDecimal(btwGroep.Percentage)); //%-Satz der Umsatzsteuer: z.B. 15, 07, 00 etc.
                vatRec.AppendChild("vatAmnt", _ToXAFDecimal(m.AbsBtw)); // #decimal Umsatzsteuerbetrag in der Währung, in der das Konto geführt wird
                
                //Credit-/DebitIndicator
                if(credit)
                {
                    vatRec.AppendChild("vatAmntTp", "C");
                }
                else
                {
                    vatRec.AppendChild("vatAmntTp", "D");
                }
            }

            //Als valuta afwijkt van de administratie dan ook het originele bedrag en valuta tonen
            if (m.OriginalValuta != Admin.AdminValuta)
            {
                Node currency = line.AppendChild("currency");
                currency.AppendChild("curCode", m.OriginalValuta);	//valuta
                currency.AppendChild("curAmnt", _ToXAFDecimal(m.OriginalBedrag));	//bedrag in originele valuta
            }
        }

        //Debiteuren en crediteuren ophalen
        protected void CreateCustSupSection(Node company)
        {
            BL.SetProgressFeedbackAction(99999, "Debiteuren en crediteuren");

            // With no customers or suppliers, the customersSuppliers element is left out entirely
            // instead of being written empty.
            if (DebCreds.Count > 0)
            {
                Node custSup = company.AppendChild("customersSuppliers");

                foreach (CommonTypes.Entities.DebCred debCred in DebCreds)
                {
                    CommonTypes.Entities.Rekeningkaart rekKaart = null;
                    // The debtor cards are searched first and the creditor cards only on a miss,
                    // so a code present in both is typed as a customer. Entries found in neither
                    // are skipped.
                    rekKaart = DebKaarten.FindCode(debCred.Code.ToString());
                    if (rekKaart == null)
                    {
                        rekKaart = CredKaarten.FindCode(debCred.Code.ToString());
                    }

                    if (rekKaart != null)
                    {
                        Node custSupecord =custSup.AppendChild("customerSupplier");//verplicht

                        custSupecord.AppendChild("custSupID", debCred.Code.ToString());//rekeningnummer verplicht
                        custSupecord.AppendChild("custSupName", debCred.Naam);//naam verplicht

                        // Contact, phone, VAT number, type, address and bank account are written
                        // only when a main address exists; without one the record holds just the
                        // ID and name.
                        if (debCred.Adres != null)
                        {
                            if (debCred.Adres.Naam2 != null && debCred.Adres.Naam2.Length > 0)
                            {
                                custSupecord.AppendChild("contact", debCred.Adres.Naam2);
                            }
                            custSupecord.AppendChild("telephone", debCred.Adres.Tel);
                            custSupecord.AppendChild("fax", debCred.Adres.Fax);
                            custSupecord.AppendChild("eMail", debCred.Adres.Mail);

                            custSupecord.AppendChild("taxRegIdent", debCred.BTWNummer);

                            // custSupTp is "C" only for a debtor card; anything else found falls
                            // through to "S".
                            if(rekKaart.Type == RekeningkaartType.Debiteur)
                            {
                                custSupecord.AppendChild("custSupTp", "C");
                            }
                            else
                            {
                                custSupecord.AppendChild("custSupTp", "S");
                            }

                            AddDCAdress(custSupecord, debCred);

                            custSupecord.AppendChild("bankAccount").AppendChild("bankAccNr", debCred.RekeningNr);
                        }
                    }
                }
            }
        }

        //Rekeningkaarten ophalen
        protected void CreateGeneralLedgerSection(Node company)
        {
            Node generalLedger = company.AppendChild("generalLedger");

            BL.SetProgressFeedbackAction(99999, "Rekeningkaarten");

            foreach (CommonTypes.Entities.Rekeningkaart rkaart in Admin.Rekeningschema.Rekeningschema)
            {
				// Accounts of type Overig are excluded from the general ledger, so no
				// ledgerAccount is written for them.
				if (rkaart.Type != RekeningkaartType.Mutatieverslag)
                {
                    Node kaart = generalLedger.AppendChild("ledgerAccount");
                    kaart.AppendChild("accID", rkaart.Code.ToString());//rekeningnummer
                    // The description is cut to the first 999 characters.
                    kaart.AppendChild("accDesc", StringOps.Left(rkaart.Description, 999));//Omschrijving van de rekening. 
                    kaart.AppendChild("accTp", this._ToXAFAccountType(rkaart.BalansVW));//P = Profit and Loss Item B = Balance Sheet Item
                    // subelement vat bewaren we niet
                }
            }
        }

        protected void CreateVATSection(Node company)
        {
            BL.SetProgressFeedbackAction(99999, "BTW Groepen");

            Node vatCodes = company.AppendChild("vatCodes");

            // VAT codes are taken from the VAT accounts in the chart of accounts. An account whose
            // group cannot be found adds nothing.
            foreach (CommonTypes.Entities.Rekeningkaart rek in Admin.Rekeningschema.GetAllType(RekeningkaartType.BTW))
            {
                CommonTypes.Entities.BTWGroep btwCode = Admin.BTWGroep.Select(rek.BTWCode);
                if (btwCode != null)
                {
                    Node code = vatCodes.AppendChild("vatCode");
                    code.AppendChild("vatID", btwCode.Code.ToString());   // de niet-unieke sleutel tbv rapportage en boekingen
                    code.AppendChild("vatDesc", btwCode.Description);//Omschrijving van btw-code

                    // The type text in the group's extra data decides between the pay and claim
                    // account elements. Any other value gives a vatCode with neither account.
                    if(btwCode.Extra.Root.GetText("type") == "afdragen")
                    {
                        code.AppendChild("vatToPayAccID", rek.Code.ToString());   // Rekeningnummer - rekeningschema
                    }
                    else if(btwCode.Extra.Root.GetText("type") == "vorderen")
                    {
                        code.AppendChild("vatToClaimAccID", rek.Code.ToString());
                    }
                }
            }
        }

        //Periodes voor een periode
        protected void CreatePeriodSection(Node company, int periodeNummer)
        {
            BL.SetProgressFeedbackAction(99999, "Periodes");

            //huidige boekjaar moet binnen komen!
            Node period = company.AppendChild("periods").AppendChild("period");
            period.AppendChild("periodNumber", periodeNummer.ToString());
            period.AppendChild("periodDesc", this.Boekjaar.Description);// Text Enige vrij definieerbare omschrijving die bij elke periode wordt weergegeven
            period.AppendChild("startDatePeriod",  _ToXAFDate(Boekjaar.StartDatum.Value));//Startdatum van een periode (incl. dag)
            period.AppendChild("endDatePeriod", _ToXAFDate(Boekjaar.EindDatum.Value));//Einddatum van een periode (incl. dag)
        }



        //Mutaties van het openstaande posten
        protected void AddOBSubledgerMutatie(CommonTypes.Entities.Mutatie m, Node subLedger, RekeningkaartType sbType)
        {
            // Open items reuse the mutation ID for both nr and obLineNr.
            Node obSbLine = subLedger.AppendChild("obSbLine");
            obSbLine.AppendChild("nr", m.ID.ToString());   //Uniek nummer van de openstaande post
            obSbLine.AppendChild("obLineNr", m.ID.ToString());
            obSbLine.AppendChild("desc", m.Description);
            obSbLine.AppendChild("amnt", _ToXAFDecimal(m.AbsBedrag));
            //Credit-/DebitIndicator
            if(IsCredit(m, sbType))
            {
                obSbLine.AppendChild("amntTp", "C");
            }
            else
            {
                obSbLine.AppendChild("amntTp", "D");
            }
            obSbLine.AppendChild("custSupID", (m.Rek.Type == sbType ? m.RekNr : m.TgrNr).ToString()); //rekening nummer van debiteur crediteur
            obSbLine.AppendChild("invRef", m.BoekNr.ToString());
            obSbLine.AppendChild("invPurSalTp", _ToXAFPurchaseSalesType(m)); //indicator of the item was a “P” = purchase or an “S” = sales
            obSbLine.AppendChild("invTp", this.IsCreditFactuur(m) ? "C" : "D");//“C” = credit invoice or a “D” = debet invoice.
            obSbLine.AppendChild("invDt", _ToXAFDate(m.Datum.Value));
            obSbLine.AppendChild("mutTp", _ToXAFMutationType(m.Type));
        }

        protected bool IsCreditFactuur(CommonTypes.Entities.Mutatie m)
        {
            // A mutation counts as a credit invoice when it books the customer or supplier account
            // on the side opposite its invoices: a sales invoice debits the customer and a
            // purchase invoice credits the supplier, so C on a customer via Rek, D on a customer
            // via Tgr, and the reverse for suppliers. Rek and Tgr must both be non-null, because
            // every branch reads their Type.
            if( (m.Rek.Type == RekeningkaartType.Debiteur && m.DC == 'C') ||
                (m.Tgr.Type == RekeningkaartType.Debiteur && m.DC == 'D') ||
                (m.Rek.Type == RekeningkaartType.Crediteur && m.DC == 'D') ||
                (m.Tgr.Type == RekeningkaartType.Crediteur && m.DC == 'C') )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Whether the line of m stands on the credit side: the side of its Rek, or the other side
        /// in the subledger of sbType when its debtor or creditor is the Tgr.
        /// </summary>
        protected static bool IsCredit(CommonTypes.Entities.Mutatie m, RekeningkaartType? sbType)
        {
            return (m.Credit != null) == (sbType == null || m.Rek.Type == sbType);
        }

        //adres ophalen verzendadres en factuuradres falen terug op adres.
        protected void AddDCAdress(Node custSup, CommonTypes.Entities.DebCred dc)
        {
            if (dc.AdresVerzend != null)
            {
                Node streetAddress = custSup.AppendChild("streetAddress");
                // A non-empty Format string replaces the separate fields and goes into streetname
                // as the whole address text.
                if (dc.AdresVerzend.Format == null || (dc.AdresVerzend.Format != null && dc.AdresVerzend.Format.Length == 0))
                {
                    streetAddress.AppendChild("streetname", dc.AdresVerzend != null ? dc.AdresVerzend.Adres : "");
                    // property is always written empty.
                    streetAddress.AppendChild("property", StringOps.Left("", 20));
                    streetAddress.AppendChild("city", dc.AdresVerzend != null ? dc.AdresVerzend.Plaats : "");
                    streetAddress.AppendChild("postalCode", dc.AdresVerzend != null ? dc.AdresVerzend.Postcode : "");
                    streetAddress.AppendChild("region", dc.AdresVerzend != null ? StringOps.Left(dc.AdresVerzend.Staat, 20) : "");
                }
                else
                {
                    streetAddress.AppendChild("streetname", dc.AdresVerzend.Format);
                }

                // The invoice address is only considered when a shipping address exists. Without a
                // shipping address only the main address is written, as streetAddress.
                if (dc.AdresFactuur != null)
                {
                    Node postalAddress = custSup.AppendChild("postalAddress");
                    if (dc.AdresFactuur.Format == null || (dc.AdresFactuur.Format != null && dc.AdresFactuur.Format.Length == 0))
                    {
                        postalAddress.AppendChild("streetname", dc.AdresFactuur != null ? dc.AdresFactuur.Adres : "");
                        postalAddress.AppendChild("city", dc.AdresFactuur != null ? dc.AdresFactuur.Plaats : "");
                        postalAddress.AppendChild("postalCode", dc.AdresFactuur != null ? dc.AdresFactuur.Postcode : "");
                        postalAddress.AppendChild("region", dc.AdresFactuur != null ? StringOps.Left(dc.AdresFactuur.Staat, 20) : "");
                    }
                    else
                    {
                        postalAddress.AppendChild("streetname", dc.AdresFactuur.Format);
                    }
                }
            }
            else if (dc.Adres != null)
            {
                Node streetAddress = custSup.AppendChild("streetAddress");
                if (dc.Adres.Format == null || (dc.Adres.Format != null && dc.Adres.Format.Length == 0))
                {
                    streetAddress.AppendChild("streetname", dc.Adres != null ? dc.Adres.Adres : "");
                    streetAddress.AppendChild("city", dc.Adres != null ? dc.Adres.Plaats : "");
                    streetAddress.AppendChild("postalCode", dc.Adres != null ? dc.Adres.Postcode : "");
                    streetAddress.AppendChild("region", dc.Adres != null ? StringOps.Left(dc.Adres.Staat, 20) : "");
                }
                else
                {
                    streetAddress.AppendChild("streetname", dc.Adres.Format);
                }
            }
        }

        protected string _ToXAFDate(System.DateTime dt)
        {
            // Keeps the first 10 characters of the XML date, which is the yyyy-MM-dd date part
            // without time or zone.
            return StringOps.SubString(Conversions.ToXmlDate(dt), 0, 10);
        }

        protected string _ToXAFDecimal(CommonTypes.Entities.Decimal value)
        {
            // A null amount becomes an empty string, so the element is still written, just without
            // content.
            if (value == null)
            {
                return "";
            }
            else
            {
                return _ToXAFDecimal(value.Value);
            }
        }

        protected string _ToXAFDecimal(CommonTypes.Entities.Money value)
        {
            if (value == null)
            {
                return "";
            }
            else
            {
                return _ToXAFDecimal(value.Value);
            }
        }

        protected string _ToXAFDecimal(decimal value)
        {
            // Always uses a dot and two decimals whatever the machine's culture: 1234.5 becomes
            // "1234.50", and -3 becomes "-3.00".
            return value.ToString("0.00", CultureInfo.InvariantCulture);
        }

        protected string _ToXAFAccountType(BalansVW bvwType)
        {
            switch (bvwType)
            {
                // Any value not listed here, just like Anders, maps to "M".
                case BalansVW.Anders:
                    return "M";
                case BalansVW.Balans:
                    return "B";
                case BalansVW.VerliesWinst:
                    return "P";
                default:
                    return "M";
            }
        }

        protected string _ToXAFPurchaseSalesType(CommonTypes.Entities.Mutatie m)
        {
            // Any customer on either side makes the line a sale ("S"), even when the other side is
            // a supplier; every other combination, including no customer or supplier at all, is
            // reported as a purchase ("P").
            if (m.Rek.Type == RekeningkaartType.Debiteur || m.Tgr.Type == RekeningkaartType.Debiteur)
            {
                return "S";
            }
            else
            {
                return "P";
            }
        }

        /// <summary>
        /// Maps customer accounts to "CU", supplier accounts to "SU" and every other type to "ZZ".
        /// </summary>
        protected string _ToXAFSubledgerType(RekeningkaartType rekType)
        {
            switch (rekType)
            {
                case RekeningkaartType.Debiteur:
                    return "CU";
                case RekeningkaartType.Crediteur:
                    return "SU";
                default:
                    return "ZZ";
            }
        }

        /// <summary>
        /// Automatic input maps to "I", general ledger to "P" and every other mutation type to "Z".
        /// </summary>
        protected string _ToXAFMutationType(MutatieType mutType)
        {
            switch (mutType)
            {
                case MutatieType.Factuur:
                    return "I";
                case MutatieType.Betaling:
                    return "P";
                default:
                    return "Z";
            }
        }

        protected override string _ToJournalType(RekeningkaartType rekType)
        {
            switch (rekType)
            {
                case RekeningkaartType.KBG:
                    return "B";
                case RekeningkaartType.Grootboek:
                case RekeningkaartType.BTW:
                case RekeningkaartType.Overboek:
                case RekeningkaartType.Mutatieverslag:
                    return "M";
                case RekeningkaartType.Openingsbalans:
                    return "O";
                case RekeningkaartType.Inkoop:
                case RekeningkaartType.InkoopSplitsing:
                    return "P";
                case RekeningkaartType.Verkoop:
                case RekeningkaartType.VerkoopSplitsing:
                    return "S";
                // Customer and supplier accounts share the default journal type "Z".
                case RekeningkaartType.Debiteur:
                case RekeningkaartType.Crediteur:
                default:
                    return "Z";
            }
        }
    }
}
