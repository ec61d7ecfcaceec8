using System.Xml;
using Renterel.BusinessLayer.RenterelObjects;
using CommonTypes.Entities;
using MelriNor;

namespace Renterel.BusinessLayer.IO.Telebankieren.CAMT
{
    /// <summary>
    /// Importeren van Bankmutaties.
    /// Formaat: ISO 20022 CAMT.053 (camt.053.001.02) XML: each Stmt holds the account
    /// (Acct/Id/IBAN) and its entries (Ntry) with the amount, CdtDbtInd, the booking date and,
    /// in NtryDtls/TxDtls, the related party and the remittance text.
    /// </summary>
    public class TBImportCAMT053 : TBImport
    {
        #region Constructor

        public TBImportCAMT053(Administratie blRoot) : base(blRoot)
        {
        }

        #endregion //Constructor

        #region Protected Methods

        /// <summary>
        /// Maak de Banktransacties, in the order of the statements and their entries.
        /// </summary>
        protected override BankMutatieCollection MaakBankMutaties(CommonTypes.Entities.BankSettings settings)
        {
            BankMutatieCollection bms = new BankMutatieCollection();
            if (!TestFile(settings.FileName))
            {
                bms.Status = BankMutatie.BankMutatiesStatus.FileError;
                return bms;
            }

            XmlDocument doc = new XmlDocument();
            doc.Load(settings.FileName);
            // The prefix c stands for the namespace of the document, whichever camt.053 version.
            XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("c", doc.DocumentElement.NamespaceURI);
            foreach (XmlNode stmt in doc.SelectNodes("//c:Stmt", ns))
            {
                string rek = Tekst(stmt, "c:Acct/c:Id/c:IBAN", ns);
                foreach (XmlNode ntry in stmt.SelectNodes("c:Ntry", ns))
                {
                    BankMutatie bm = new BankMutatie();
                    bm.Rek = rek;
                    bm.Valuta = Tekst(ntry, "c:Amt/@Ccy", ns);
                    bm.ValutaDatum = ToDate(Tekst(ntry, "c:BookgDt/c:Dt", ns));
                    // AfBij is set after the amount, as it signs the amount: DBIT is stored negative.
                    bm.Bedrag = Conversions.StringToDecimal(Tekst(ntry, "c:Amt", ns));
                    bool debit = Tekst(ntry, "c:CdtDbtInd", ns) == "DBIT";
                    bm.AfBij = debit ? "af" : "bij";
                    // The other party of a debit is the creditor, of a credit the debtor.
                    string partij = debit ? "Cdtr" : "Dbtr";
                    XmlNode tx = ntry.SelectSingleNode("c:NtryDtls/c:TxDtls", ns);
                    if (tx != null)
                    {
                        bm.TgrNaam = Tekst(tx, "c:RltdPties/c:" + partij + "/c:Nm", ns);
                        bm.Tgr = Tekst(tx, "c:RltdPties/c:" + partij + "Acct/c:Id/c:IBAN", ns);
                        foreach (XmlNode ustrd in tx.SelectNodes("c:RmtInf/c:Ustrd", ns))
                            bm.Description = (bm.Description + " " + ustrd.InnerText).Trim();
                    }
                    bms.Add(bm);
                }
            }
            return bms;
        }

        /// <summary>
        /// Accepts an XML file whose document is in a camt.053 namespace.
        /// </summary>
        protected bool TestFile(string fileName)
        {
            try
            {
                using (XmlReader reader = XmlReader.Create(fileName))
                {
                    reader.MoveToContent();
                    return reader.NamespaceURI.Contains("camt.053");
                }
            }
            catch (XmlException)
            {
                return false;
            }
        }

        #endregion //Protected Methods

        #region Private Methods

        /// <summary>
        /// The text of the node at the path; empty when there is none.
        /// </summary>
        private static string Tekst(XmlNode node, string xpath, XmlNamespaceManager ns)
        {
            XmlNode n = node.SelectSingleNode(xpath, ns);
            return n != null ? n.InnerText.Trim() : "";
        }

        #endregion //Private Methods
    }
}
