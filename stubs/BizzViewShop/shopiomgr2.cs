// Replacement for the client of the webshop sync web service (shopiomgr2), which can't be had here.
// Written from its callers (IO/Webshop/Webshop.cs) only; it works on a local folder instead of a
// server. The identification in the requests is not checked.
//
// Url (the administration setting "webshop.server") names the folder: a file: URL
// (file:///home/me/webshop) or a plain local path (/home/me/webshop, C:\webshop). A folder that
// does not exist makes every call fail with that message (TestWebserviceConnection shows it).
//   EchoString(s)     gives s back.
//   PostData(doc)     writes the posted <shopdata> document to posted/<yyyyMMddHHmmssfff>.xml and
//                     gives <result><file>that name</file></result>.
//   RetrieveData(doc) for each element of the request besides identification and version, e.g.
//                     <customers><dmodified>2020-01-01T10:00:00*</dmodified></customers> or <orders/>,
//                     gives the rows of the files in the folder of that name, in file name order:
//                     <result><customers><row>...</row>...</customers></result>.
//                     Each file there holds one <row> element. A child of the request element
//                     filters on the row field of that name: "value*" keeps rows whose field is
//                     that value or later (ordinal, so xml dates compare by time), "value" keeps
//                     equal ones; a row without the field is left out.
// Rows as ShopData.cs reads them: a customer <row> has cboid, dmodified, ccompname or
// cfirstname/cmiddlenam/clastname, caddress1, czipcode, ccity, ccountry, cemailaddr, cphonenumb,
// cbtwnr, cbanknr, ...; an order <row> has iid, ccustboid (the customer's cboid), dorder (xml
// date), ccurcode, cdel* delivery fields, crefnr, cremarks and
// <orderlines><orderline><cartboid/><cdescshort/><nquantity/><nprice/> (incl. VAT)
// <nvatrate/><npriceqty/><ndiscount/></orderline></orderlines>.
using System;
using System.ComponentModel;
using System.IO;
using System.Text;

namespace Renterel.BusinessLayer.BizzViewShop
{
    using MelriNor.Xml;

    public class shopiomgr2 : Component
    {
        public string Url { get; set; }

        private string Folder()
        {
            Uri uri;
            string folder = Uri.TryCreate(Url, UriKind.Absolute, out uri) && uri.IsFile ? uri.LocalPath : Url;
            if (!Directory.Exists(folder))
                throw new DirectoryNotFoundException("Webshop map niet gevonden: " + Url);
            return folder;
        }

        public string EchoString(string s)
        {
            Folder();
            return s;
        }

        public string PostData(string data)
        {
            string folder = Path.Combine(Folder(), "posted");
            Directory.CreateDirectory(folder);
            string name = DateTime.Now.ToString("yyyyMMddHHmmssfff", System.Globalization.CultureInfo.InvariantCulture) + ".xml";
            File.WriteAllText(Path.Combine(folder, name), data);
            return "<result>" + Utils.TaggedXmlValue("file", name) + "</result>";
        }

        public string RetrieveData(string data)
        {
            string folder = Folder();
            StringBuilder sb = new StringBuilder("<result>");
            foreach (Node request in new Document(data).Root.SelectNodes("*"))
            {
                if (request.Name == "identification" || request.Name == "version")
                    continue;
                sb.Append("<" + request.Name + ">");
                string table = Path.Combine(folder, request.Name);
                string[] files = Directory.Exists(table) ? Directory.GetFiles(table, "*.xml") : new string[0];
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string f in files)
                {
                    Node row = new Document(File.ReadAllText(f)).Root;
                    if (Matches(row, request))
                        sb.Append(row.OuterXml);
                }
                sb.Append("</" + request.Name + ">");
            }
            return sb.Append("</result>").ToString();
        }

        private static bool Matches(Node row, Node request)
        {
            foreach (Node filter in request.SelectNodes("*"))
            {
                if (row.SelectSingleNode(filter.Name) == null)
                    return false;
                string value = row.GetText(filter.Name);
                string wanted = filter.InnerText;
                if (wanted.EndsWith("*") ? string.CompareOrdinal(value, wanted.TrimEnd('*')) < 0 : value != wanted)
                    return false;
            }
            return true;
        }
    }

    // Named by the *CompletedEventHandler delegates in barcodeWS.cs; nothing raises them.
    public class AuthenticateCompletedEventArgs : EventArgs { }
    public class ClearShopCompletedEventArgs : EventArgs { }
    public class EchoStringCompletedEventArgs : EventArgs { }
    public class GetStructureCompletedEventArgs : EventArgs { }
    public class PostDataCompletedEventArgs : EventArgs { }
    public class RetrieveDataCompletedEventArgs : EventArgs { }
    public class SendMailCompletedEventArgs : EventArgs { }
}
