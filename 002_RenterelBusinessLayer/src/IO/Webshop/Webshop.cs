/*
 * Exchanges customer and order data with a web shop through a web-service proxy, and turns
 * approved shop records into debtors and orders. Synchroniseer first uploads the accept or reject
 * decisions on stored shop records, then downloads changed customers and orders, which
 * CreateShopData and InsertUpdateItems store as shop records in batches. VerwerkProspects and
 * VerwerkOrders then act on records that carry a status: approved prospects become new or merged
 * debtors, and approved orders become orders with debtor codes looked up per shop record. PostData
 * and RetrieveData wrap each request in an envelope carrying credentials from the settings, and
 * they turn service exceptions into an error document. Long loops check the shared
 * progress-feedback cancel flag and stop between items or batches.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using CommonTypes.Data;
using CommonTypes.Entities;
using MelriNor;
using MelriNor.Data;
using MelriNor.Xml;
using Renterel.DataLayer;
using Renterel.BusinessLayer;
using Renterel.BusinessLayer.RenterelObjects;
using Administratie = Renterel.BusinessLayer.RenterelObjects.Administratie;
using ImportStatus = CommonTypes.Entities.ShopDataWithStatus.ImportStatus;

namespace Renterel.BusinessLayer.IO.Webshop
{
    /// <summary>
    /// Inherits from AdministratieBase, which supplies the Administratie root used for every
    /// setting, data-access and progress call in this class.
    /// </summary>
    public class Webshop : AdministratieBase
    {
        internal Webshop(Administratie blRoot) : base(blRoot) {}

        public string TestWebserviceConnection(string server) {
            // A blank or whitespace-only server gives a message without contacting anything; a
            // null server throws at Trim before any check.
            if (server.Trim().Length == 0)
                return "Geen server ingesteld";

            BizzViewShop.shopiomgr2 shopsync = new Renterel.BusinessLayer.BizzViewShop.shopiomgr2();
            string returnvalue = "";
            try {
                shopsync.Url = server.Trim();
                string echostr = "test WSDL";
                // A round trip through EchoString: the connection counts as working only when the
                // service returns exactly the string it was sent.
                string retval = shopsync.EchoString(echostr);
                if (echostr == retval)
                    returnvalue = "OK";
                else
                    returnvalue = "Onbekend probleem opgetreden: Server antwoord niet correct. Input: " + echostr + ", output: " + retval;
            }
            catch(Exception ex) {
                Administratie.BusinessLayer.WriteErrorLog(ex);
                // Any failure, from a bad URL to a network error, is logged and its message
                // becomes the return value, so callers always get a string and never an exception
                // from the call itself.
                returnvalue = ex.Message;
            }
 
            // Dispose sits after the try/catch rather than in a finally; it is still reached
            // because the catch does not rethrow.
            shopsync.Dispose();
            return returnvalue;
        }        
        
        /// <summary>
        /// Sends data upward. Unlike RetrieveData it does not check for an empty server setting,
        /// and the envelope is built outside the try, so an exception from a settings lookup
        /// reaches the caller instead of becoming an error document.
        /// </summary>
        protected string PostData(string data) {
            BizzViewShop.shopiomgr2 shopsync = new Renterel.BusinessLayer.BizzViewShop.shopiomgr2();
            string serverconfig = Administratie.Settings.GetSetting("webshop.server");
            shopsync.Url = serverconfig.Trim();
            System.Text.StringBuilder file = new System.Text.StringBuilder();
            file.Append("<shopdata>");
            file.Append("<identification>");
            // The identification block is identical in PostData and RetrieveData. Setting values
            // are concatenated without escaping, so they must not contain XML special characters.
            file.Append("<bizguid>" + Administratie.Settings.GetSetting("webshop.guid") + "</bizguid>");
            file.Append("<username>" + Administratie.Settings.GetSetting("webshop.username") + "</username>");
            file.Append("<password>" + Administratie.Settings.GetSetting("webshop.password") + "</password>");
            file.Append("<clientproduct>Renterel</clientproduct>");
            file.Append("<clientversion>4.x</clientversion>");
            file.Append("</identification>");
            // The caller's fragment must already be well-formed XML, such as the customers or
            // orders element built in SendBoIDChange.
            file.Append(data);
            file.Append("</shopdata>");

            string retval;
            try {
                retval = shopsync.PostData(file.ToString());
            }
            catch(Exception ex) {
                // A failed call is turned into an error document with code 0 and the exception
                // message. SendBoIDChange detects it by the root name "error", and the download
                // methods detect it with SelectSingleNode("error").
                retval = "<error>";
                retval += MelriNor.Xml.Utils.TaggedXmlValue("code", "0");
                retval += MelriNor.Xml.Utils.TaggedXmlValue("description", ex.Message);
                retval += "</error>";
            }
            shopsync.Dispose();
            return retval;
        }

        protected string RetrieveData(string data) {
            string serverconfig = Administratie.Settings.GetSetting("webshop.server");
            // An empty server setting returns an error document immediately, so downloads report
            // an error instead of throwing. Only an empty value is checked; a whitespace-only
            // value is trimmed below and reaches the proxy.
            if (serverconfig.Length == 0)
                return "<error>Configuratie fout</error>";

            BizzViewShop.shopiomgr2 shopsync = new Renterel.BusinessLayer.BizzViewShop.shopiomgr2();
            string retval;
            try {
                shopsync.Url = serverconfig.Trim();
                System.Text.StringBuilder file = new System.Text.StringBuilder();
                file.Append("<shopdata>");
                file.Append("<identification>");
                file.Append("<bizguid>" + Administratie.Settings.GetSetting("webshop.guid") + "</bizguid>");
                file.Append("<username>" + Administratie.Settings.GetSetting("webshop.username") + "</username>");
                file.Append("<password>" + Administratie.Settings.GetSetting("webshop.password") + "</password>");
                file.Append("<clientproduct>Renterel</clientproduct>");
                file.Append("<clientversion>4.x</clientversion>");
                file.Append("</identification>");
                file.Append(data);
                file.Append("</shopdata>");
                // The whole envelope is built inside the try here, so failures while reading
                // settings are also returned as an error document.
                retval = shopsync.RetrieveData(file.ToString());
            }
            catch(Exception ex) {
                retval = "<error>";
                retval += MelriNor.Xml.Utils.TaggedXmlValue("code", "0");
                retval += MelriNor.Xml.Utils.TaggedXmlValue("description", ex.Message);
                retval += "</error>";
            }
            shopsync.Dispose();
            return retval;
        }

        /// <summary>
        /// Splits the prospects so that only those that are both not yet existing and approved get
        /// fresh debtor numbers. Every other status, and any existing approved prospect, goes to
        /// the merge or reject path.
        /// </summary>
        public void VerwerkProspects(List<Prospect> prospects) {
            Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Klanten verwerken");

            List<Prospect> nieuw = new List<Prospect>();
            List<Prospect> anders = new List<Prospect>();
            foreach(Prospect pr in prospects) {
                // Example: a new approved prospect goes to nieuw, while an existing approved
                // prospect or one marked Merge goes to anders. New debtors are created first, then
                // the others are handled.
                if (!pr.Existing && pr.Status == ImportStatus.Goedgekeurd) {
                    nieuw.Add(pr);
                    continue;
                }
                anders.Add(pr);
            }

            VerwerkNieuweProspects(nieuw);
            VerwerkBestaandeEnAfgekeurdeProspects(anders);
        }

        protected void VerwerkBestaandeEnAfgekeurdeProspects(List<Prospect> prospects) {
            // A cancel request made during the new-prospect step also skips this whole step.
            if (Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
                return;

            DebCredCollection verwerk = new DebCredCollection();

            foreach(Prospect pr in prospects) {
                switch (pr.Status) {
                    case ImportStatus.Afgekeurd:
                        // A rejected prospect that already exists has its shop record deleted. A
                        // new one is kept and only marked rejected, so SendBoIDChange can still
                        // report the decision to the shop.
                        if (pr.Existing)
                            Administratie.ShopData.Delete(pr.ID, DeletedBy.System);
                        else
                            Administratie.ShopData.SetStatus(pr.ID, ImportStatus.Afgekeurd);
                        break;

                    case ImportStatus.Merge:
                    case ImportStatus.Goedgekeurd:
                        // Without a chosen number, either null or zero, the prospect's own Nummer
                        // is used as the debtor to merge into.
                        if (pr.NieuwNummer == null || pr.NieuwNummer.Value == 0)
                            pr.NieuwNummer = new B36(pr.Nummer);

                        CommonTypes.Entities.DebCred existing = Administratie.DebCred.SelectDebiteur(pr.NieuwNummer);
                        // When no debtor has that number, nothing happens: the record's status is
                        // left unchanged and no order codes are rewritten.
                        if (existing != null) {
                            CommonTypes.Entities.DebCred update = Administratie.ShopData.ProspectToDebCred(pr.ShopData.Data);
                            // Shop values are merged into the stored debtor and written back.
                            // Status and order codes are updated right away, while the debtor row
                            // is written only in a later batch.
                            existing.Merge(update);
                            verwerk.Add(existing);

                            Administratie.ShopData.SetStatus(pr.ID, ImportStatus.Goedgekeurd, existing.Code.ToString());
                            Administratie.ShopData.UpdateOrderDebCode(pr.Nummer, pr.NieuwNummer.ToString());
                        }
                        break;
                }
                // Updates are flushed once more than 50 debtors are queued, so a batch holds 51.
                // The remainder is written after the loop.
                if (verwerk.Count > 50) {
                    Administratie.DebCred.Update(verwerk);
                    verwerk.Clear();
                }
            }

            if (verwerk.Count > 0) {
                Administratie.DebCred.Update(verwerk);
            }
        }

        protected void VerwerkNieuweProspects(List<Prospect> nieuw) {
            // Returns before reserving any numbers, so a cancel leaves the new prospects
            // untouched.
            if (Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
                return;

            //Nummers per stuk (nettere nummers, vooraf reserveren levertop)
            for (int i = 0; i < nieuw.Count; i++) {
                // Pre-assigns a contiguous block. If GetFreeDebNummer gives N, the prospects get
                // N, N.Next(), N.Next().Next() and so on, in list order.
                if (i == 0)
                    nieuw[i].NieuwNummer = new B36(Administratie.DebCred.GetFreeDebNummer());
                else
                    nieuw[i].NieuwNummer = nieuw[i - 1].NieuwNummer.Next();
            }

            DebCredCollection verwerk = new DebCredCollection();
            Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Nieuwe debiteuren toevoegen...");
            for (int i = 0; i < nieuw.Count; i++) {
                Prospect pr = nieuw[i];
                CommonTypes.Entities.DebCred update = Administratie.ShopData.ProspectToDebCred(pr.ShopData.Data);

                // If the pre-assigned number is already a debtor or fails the ledger check, a
                // fresh free number is fetched. Every later prospect is then renumbered
                // consecutively from it, so the block stays contiguous. Earlier prospects keep the
                // numbers they already received; those still pending are inserted first, so the
                // free number lies past them.
                if (!this.NummerCheckDC(pr.NieuwNummer) || !this.NummerCheckRek(pr.NieuwNummer)) {
                    // Pending debtors are inserted before a new free number is fetched, so that
                    // number is looked up after them and cannot collide with them.
                    if (verwerk.Count > 0) {
                        Administratie.DebCred.Insert(verwerk);
                        verwerk.Clear();
                    }
                    pr.NieuwNummer = new B36(Administratie.DebCred.GetFreeDebNummer());
                    for (int j = i + 1; j < nieuw.Count; j++) {
                        nieuw[j].NieuwNummer = nieuw[j - 1].NieuwNummer.Next();
                    }
                }
                // The counter shown is the zero-based index, so the first item is reported as
                // 0/count.
                Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Nieuwe debiteuren toevoegen " + i.ToString() + "/" + nieuw.Count.ToString());

                // nieuwnr instellen
                update.Code = pr.NieuwNummer;
                // The status, with the debtor number, and the orders' debtor codes are written
                // before the debtor itself is inserted in the batch.
                Administratie.ShopData.SetStatus(pr.ID, ImportStatus.Goedgekeurd, pr.NieuwNummer.ToString());

                verwerk.Add(update);
                
                Administratie.ShopData.UpdateOrderDebCode(pr.Nummer, pr.NieuwNummer.ToString());
              
                // Same batch rule as the merge path: an insert happens when the queue exceeds 50
                // items.
                if (verwerk.Count > 50) {
                    Administratie.DebCred.Insert(verwerk);
                    verwerk.Clear();
                }

                // Cancelling stops after the current prospect. Debtors already queued are still
                // inserted below, and the remaining prospects keep their unsaved pre-assigned
                // numbers and their status.
                if (Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
                    break;               
            }
            if (verwerk.Count > 0) {
                Administratie.DebCred.Insert(verwerk);
            }
        }

        public void VerwerkOrders(List<ImportObjectOrder> orders) {
            Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Orders verwerken");
            // The revenue ledger card comes from the "webshop.omzetkaart" setting and is passed to
            // every order built below.
            CommonTypes.Entities.Rekeningkaart omzetkaart = Administratie.Rekeningschema.Select(new B36(Administratie.Settings.GetSetting("webshop.omzetkaart")));

            int count = 0;
            
            Dictionary<int, string> debcodes = new Dictionary<int, string> ();
            MelriNor.Data.IntCollection ids = new MelriNor.Data.IntCollection();
            foreach (ImportObjectOrder o in orders) {
                ids.Add(o.ShopData.ID);
                // Debtor codes are fetched in groups once more than 20 ids are collected. For 45
                // orders the lookups take 21, 21 and 3 ids.
                if (ids.Count > 20) {
                    foreach (KeyValuePair<int, string> pair in Administratie.ShopData.SelectDebUpdates(ids))
                        debcodes.Add(pair.Key, pair.Value);
                    ids.Clear();
                }
            }
            if (ids.Count > 0) {
                foreach (KeyValuePair<int, string> pair in Administratie.ShopData.SelectDebUpdates(ids))
                    debcodes.Add(pair.Key, pair.Value);
            }
            
            foreach (ImportObjectOrder o in orders)
                o.ShopData.DebCode = debcodes[o.ShopData.ID];

            foreach(ImportObjectOrder o in orders) {
                Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Orders verwerken " + count.ToString() + "/" + orders.Count.ToString());
                // Only approved and rejected orders are acted on. Orders with any other status are
                // counted and left as they are.
                switch (o.Status) {
                    case ImportStatus.Goedgekeurd:
                        // The debtor code comes from the lookup above, not from the ccustboid
                        // value stored at download time.
                        B36 debcode = new B36(o.ShopData.DebCode);
                        CommonTypes.Entities.Factuur fact = Administratie.ShopData.CreateFullOrder(o.ShopData.Data, omzetkaart, debcode);
                        // The next definitive order number, as frmOrder takes when it saves.
                        fact.Nummer = Administratie.Facturen.GetDefinitiefOrderVolgNr(fact, Renterel.BusinessLayer.RenterelObjects.Factuur.FactuurNummerMode.NummerJaar);

                        // The order is marked accepted before it is inserted. Each order is stored
                        // before the next is numbered, so a number taken past the highest stored
                        // order also counts the orders before it.
                        Administratie.ShopData.SetStatus(o.ShopData.ID, ImportStatus.Goedgekeurd);
                        Administratie.Facturen.Insert(new FactuurCollection(fact));
                        break;
                    case ImportStatus.Afgekeurd:
                        // A rejected order only gets its status set; no order is created.
                        Administratie.ShopData.SetStatus(o.ShopData.ID, ImportStatus.Afgekeurd);
                        break;
                }
                // The progress text is written before the increment, so it shows how many orders
                // were finished before the current one.
                count++;
            }
        }

        public bool DownloadSpecifiekeOrder(string ordernummer) {
            string filter = "";
            return this.DownloadOrders(filter);
        }

        public bool DownloadSpecifiekeKlant(string klantnummer) {
            string filter = "";
            return this.DownloadProspects(filter);
        }

        public void Synchroniseer(bool downloadProspects, bool downloadOrders, bool uploadCustomers, bool uploadOrders) {
            // Each stage checks the cancel flag between steps. A cancel during the upload still
            // skips both downloads, and the closing message reports whether a cancel was
            // requested.
            Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Synchroniseer met webwinkel...");
            if (Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
                return;
            // Decisions go up before downloading, which would set re-sent items back to new.
            this.SendBoIDChange(uploadCustomers, uploadOrders);
            
            if (downloadProspects) {
                // The result of the download is ignored here; a failed customer download does not
                // stop the order download.
                this.DownloadProspects("");
            }
            if (Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
                return;

            if (downloadOrders) {
                string filter = "";
                this.DownloadOrders(filter);
            }
            
            if (!Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
                Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Synchronisatie voltooid");
            else
                Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Synchronisatie gestopt");
        }

        protected void SendBoIDChange(bool uploadCustomers, bool uploadOrders) {
            Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Lokale wijzigingen uploaden...");
            // Approved and rejected items go to the shop with the debtor number they got; they are
            // removed here once the shop has taken them, and kept when posting fails.
            IntCollection statuses = new IntCollection();
            // Only records marked approved or rejected are uploaded. Records still waiting for a
            // decision stay local.
            statuses.Add((int)ImportStatus.Goedgekeurd);
            statuses.Add((int)ImportStatus.Afgekeurd);
            foreach (string table in new string[] { "customers", "orders" }) {
                // The customers table is sent only when uploadCustomers is set, and orders only
                // when uploadOrders is set. Each table is posted as its own request.
                if (!(table == "customers" ? uploadCustomers : uploadOrders))
                    continue;
                CommonTypes.Entities.ShopDataCollection changes = Administratie.ShopData.SelectBoidByStatus(table, statuses);
                if (changes.Count == 0)
                    continue;
                System.Text.StringBuilder sb = new System.Text.StringBuilder("<" + table + ">");
                foreach (CommonTypes.Entities.ShopData sd in changes)
                    sb.Append("<row>" + Utils.TaggedXmlValue("cboid", sd.CBoID) + Utils.TaggedXmlValue("newcboid", sd.NewCBoID) + Utils.TaggedXmlValue("status", sd.Status) + "</row>");
                // Only a response whose root element is "error" counts as a failure. Any other
                // well-formed reply counts as success and leads to deletion; a reply that is not
                // XML throws from Document.
                if (new MelriNor.Xml.Document(this.PostData(sb.Append("</" + table + ">").ToString())).Root.Name == "error")
                    continue;
                foreach (CommonTypes.Entities.ShopData sd in changes)
                    Administratie.dlAdmin.ShopData.Delete(sd.CBoID, table);
            }
        }

        protected bool DownloadProspects(string filter) {
            string prov_filter;
            // Haal het laatste synchronisatie tijdstip op
            string lastsync = Administratie.Settings.GetSetting("lastsynctimedeb");
            if (lastsync.Length > 0) {
                // 1 uur veiligheidsmarge
                CommonTypes.Entities.DateTime date = new CommonTypes.Entities.DateTime(Conversions.FromXmlDate(lastsync));
                // Example: a stored sync time of 14:30 asks the shop for customers modified from
                // 13:30 on.
                date = new CommonTypes.Entities.DateTime(date.Value.Subtract(new TimeSpan(1, 0, 0)));

                prov_filter = "<dmodified>" + Conversions.ToXmlDate(date.Value) + "*</dmodified>";
            } else
                prov_filter = "";

            Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Klantgegevens downloaden...");
            string prov_data = this.RetrieveData("<version>1</version><customers>" + prov_filter + "</customers>");

            if (Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
                return false;

            MelriNor.Xml.Document mapping = new MelriNor.Xml.Document("<mapping/>");
            // The extra-field mapping is optional. If the stored text cannot be parsed, the error
            // is logged and an empty mapping is used, so no extra fields are copied.
            string currentmapping = Administratie.Settings.GetSetting("webshopdebmapping");
            if (currentmapping.Length > 0) {
                try {
                    mapping.LoadXml(currentmapping);
                }
                catch (Exception ex) { 
                    Administratie.BusinessLayer.WriteErrorLog(ex);
                    mapping = new MelriNor.Xml.Document("<mapping/>"); 
                }
            }

            if (Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
                return false;

            MelriNor.Xml.Document result = new MelriNor.Xml.Document("<result/>");
            try {
                // A response that is not XML is logged and replaced by an empty result. The
                // customers node is then missing, CreateShopData returns false, and the sync time
                // is not advanced.
                result.LoadXml(prov_data);
            }
            catch (Exception ex) { 
                Administratie.BusinessLayer.WriteErrorLog(ex);
                result = new MelriNor.Xml.Document("<result/>"); 
            }

            Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Klanten download compleet..");

            // An error document from RetrieveData, or from the shop, stops processing and shows
            // the description.
            if (result.SelectSingleNode("error") != null) {
                Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Fout bij downloaden orders: " + result.GetText("error"));
                return false;
            }

            bool f =  this.CreateShopData(result.SelectSingleNode("result/customers"), mapping);
            // The sync time is stored only when the download succeeded and was not cancelled, so a
            // failed or cancelled download is fetched again from the old point next time. It records
            // the moment after processing, not the moment of the query; the one-hour margin covers
            // that gap.
            if(f && !Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
                Administratie.Settings.SetSetting("lastsynctimedeb", Conversions.ToXmlDate(System.DateTime.Now));
            return f;
        }

        protected bool DownloadOrders(string filter) {
            Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Begin met Orders downloaden...");
            // Orders have no stored sync time. The filter is passed unchanged inside the orders
            // element.
            string prov_data = this.RetrieveData("<version>1</version><orders>" + filter + "</orders>");
            if (Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
                return false;

            MelriNor.Xml.Document result = new MelriNor.Xml.Document("<result/>");
            try {
                result.LoadXml(prov_data);
            } catch (Exception ex) { 
                Administratie.BusinessLayer.WriteErrorLog(ex);
                result = new MelriNor.Xml.Document("<result/>"); 
            }

            Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Orders download compleet..");

            if (result.SelectSingleNode("error") != null) {
                Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Fout bij downloaden orders: " + result.GetText("error"));
                return false;
            }

            // Orders take no mapping. CreateShopData touches the mapping only for customers, so
            // null is allowed here.
            return this.CreateShopData(result.SelectSingleNode("result/orders"), null);
        }

        /// <summary>
        /// A missing customers or orders node yields false without touching stored data. A
        /// customer gets extra1..extra10 from the shop fields that the mapping names.
        /// </summary>
        private bool CreateShopData(MelriNor.Xml.Node data, MelriNor.Xml.Document mapping) {
            if (data == null)
                return false;

            bool anythingadded = true;
            NodeList items = null;
            switch (data.Name) {
                case "customers":
                    // Both tables read their row elements the same way; the table name decides the
                    // key fields below.
                    items = data.SelectNodes("row");
                    break;
                case "orders":
                    items = data.SelectNodes("row");
                    break;
            }
            int itemcount = 0;

            CommonTypes.Entities.ShopDataCollection toinsert = new CommonTypes.Entities.ShopDataCollection();
            foreach (MelriNor.Xml.Node item in items) {
                // A cancel returns false mid-list. Batches already passed to InsertUpdateItems
                // stay stored, and rows still queued in toinsert are dropped.
                if (Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
                    return false;

                CommonTypes.Entities.ShopData cd = new CommonTypes.Entities.ShopData();
                // Each row's own XML is kept as the record's data. Status 0 and an empty NewCBoID
                // mark it as not yet decided.
                cd.Data = new MelriNor.Xml.Document(item.OuterXml);
                cd.NewCBoID = "";
                cd.Status = 0;
                cd.Date = System.DateTime.Now;
                cd.DebCode = "";
                switch (data.Name) {
                    case "customers":
                        // Customers are keyed by cboid, and orders by iid with the shop's customer
                        // id kept as DebCode.
                        cd.CBoID = item.GetText("cboid");
                        cd.Table = "customers";
                        for (int i = 1; i <= 10; i++) {
                            // Example: if the mapping root has an extra3 element whose text is the
                            // name of a row field, that field's text from the row is written into
                            // an extra3 element of the stored data. Empty or missing entries are
                            // skipped.
                            string field = mapping.Root.GetText("extra" + i.ToString(CultureInfo.InvariantCulture));
                            if (field.Length > 0)
                                cd.Data.Root.SetText("extra" + i.ToString(CultureInfo.InvariantCulture), item.GetText(field));
                        }
                        break;
                    case "orders":
                        cd.CBoID = item.GetText("iid");
                        cd.Table = "orders";
                        cd.DebCode = item.GetText("ccustboid");
                        break;
                }
                toinsert.Add(cd);
                Administratie.BusinessLayer.SetProgressFeedbackAction(-1, data.Name + " " + (++itemcount).ToString(CultureInfo.InvariantCulture) + "/" + items.Count.ToString(CultureInfo.InvariantCulture));
                // Rows are stored in batches of exactly 20, with the remainder after the loop.
                if (toinsert.Count >= 20) {
                    anythingadded = true;
                    this.InsertUpdateItems(toinsert);
                    toinsert.Clear();
                }
            }

            if (toinsert.Count > 0) {
                anythingadded = true;
                this.InsertUpdateItems(toinsert);
            }

            return anythingadded;
        }

        protected void InsertUpdateItems(CommonTypes.Entities.ShopDataCollection items) {
            // Looks up which incoming ids already exist, so each item is updated in place instead
            // of being inserted twice.
            CommonTypes.Entities.ShopDataCollection existing = Administratie.ShopData.SelectMinimalExisting(items.CBoIDs);

            CommonTypes.Entities.ShopDataCollection toinsert = new CommonTypes.Entities.ShopDataCollection();
            CommonTypes.Entities.ShopDataCollection toupdate = new CommonTypes.Entities.ShopDataCollection();
            foreach (CommonTypes.Entities.ShopData cd in items) {
                foreach (CommonTypes.Entities.ShopData exis in existing) {
                    if (exis.Table == cd.Table && exis.CBoID == cd.CBoID) {
                        cd.ID = exis.ID;
                        break;
                    }
                    else if (exis.CBoID.CompareTo(cd.CBoID) > 0)
                        break;
                }
                // An ID still at 0 means no stored match was found, which relies on new ShopData
                // objects starting with ID 0.
                if (cd.ID == 0)
                    toinsert.Add(cd);
                else
                    toupdate.Add(cd);
            }
            Administratie.ShopData.Insert(toinsert);
            Administratie.ShopData.Update(toupdate);
        }

        /// <summary>
        /// True only when the number is not null and no debtor or creditor exists with that code.
        /// </summary>
        protected bool NummerCheckDC(B36 code) {
            if (code == null)
                return false;
            else
                return !Administratie.dlAdmin.DebCred.Exists(code);
        }

        /// <summary>
        /// Accepts a number only if it is at or above the "omslagnr" setting and no ledger account
        /// in the account schema has the same code. A null code or any number below the setting is
        /// rejected.
        /// </summary>
        protected bool NummerCheckRek(B36 code) {
            if (code == null)
                return false;

            B36 omslagnr = new B36(Administratie.Settings.GetSetting("omslagnr"));
            // Compared by Value, so the setting must parse to a number on the same scale as the
            // debtor codes.
            if (code.Value >= omslagnr.Value) {
                if (Administratie.Rekeningschema.Rekeningschema.FindCode(code.ToString()) != null)
                    return false;
                else
                    return true;
            }
            return false;
        }
    }
}
