/*
 * Supplies print templates to the base Templates class: CreateEmptyItem can seed a new template
 * with a starter XML document, the overridden properties give the base "mailtemplate" as the root
 * node to hide, "template" as the required root node, and "printer,pdf" as the default targets,
 * and GetTemplate adds attachment text to templates loaded with type Anders.
 */
using System;
using CommonTypes;
using CommonTypes.Entities;

using Renterel.BusinessLayer.RenterelObjects;
using MelriNor.Xml;
using MelriNor.Data;

namespace Renterel.BusinessLayer.Containers
{
    public class PrintTemplates : Templates
    {
        public PrintTemplates(Administratie admin) : base(admin)
        {
        }

        /// <summary>
        /// With withXml false the Template comes back with no Xml assigned; with true it gets a
        /// named template holding one Arial font with id 0 and one empty portrait page of 210 by
        /// 297 with padding "10,20,10,20".
        /// </summary>
        public override Template CreateEmptyItem(bool withXml)
        {
            Template item = new Template();
            if (withXml)
            {
                // The string is built with tab indentation and \r\n line endings and declares
                // utf-8 encoding.
                string xml = "";
                xml += "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n";
                xml += "<template name=\"Nieuwe template\" type=\"template\">\r\n";
                xml += "\t<fonts>\r\n";
                xml += "\t\t<font id=\"0\" name=\"Arial\" height=\"3.5\"/>\r\n";
                xml += "\t</fonts>\r\n";
                xml += "\t<pages>\r\n";
                xml += "\t\t<page orientation=\"portrait\" width=\"210\" height=\"297\" padding=\"10,20,10,20\">\r\n";
                xml += "\t\t</page>\r\n";
                xml += "\t</pages>\r\n";
                xml += "</template>\r\n";

                item.Xml= xml;
            }

            return item;
        }

        protected override StringCollection RootNodesToHide
        {
            get
            {
                // A new collection is built on every get, so a caller that changes the returned
                // list does not affect later reads.
                StringCollection l = new StringCollection();
                l.Add("mailtemplate");
                return l;
            }
        }

        protected override string RequiredRootNode
        {
            get
            {
                return "template";
            }
        }

        // returns the default targets separated by a comma
        public override string DefaultTarget
        {
            get
            {
                return "printer,pdf";
            }
        
        }

        /// <summary>
        /// Only type Anders gets Attachment text, and only when an attachment child exists whose
        /// template attribute is non-empty; e.g. template="Factuur" and type="pdf" give "Template:
        /// Factuur, type: pdf".
        /// </summary>
        protected override Template GetTemplate(Node template)
        {
            Template t = base.GetTemplate(template);
            if (t.Type == TemplateType.Anders)
            {
                Node an = template.SelectSingleNode("attachment");
                if (an != null && an.GetText("@template").Length > 0)
                {
                    t.Attachment = "Template: " + an.GetText("@template") + ", type: " + an.GetText("@type");
                }

            }
            return t;
        }
    }
}
