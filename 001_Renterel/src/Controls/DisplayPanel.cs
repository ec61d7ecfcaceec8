/*
 * Builds a read-only display layout when the panel definition has no template yet. It generates a
 * table with a header row of field titles and a data row of read-only field inputs. The override
 * fills the hook that the base panel provides for generating a table template, and the constructor
 * turns on scrolling.
 */
using System.Windows.Forms;
using MelriNor.Xml;
using MelriNor;
using Renterel.Controls;
using MelriNor.Data;

namespace Renterel.Controls
{
    public class DisplayPanel : EditPanel
    {
        public DisplayPanel()
            : base()
        {
            AutoScroll = true;
            InitializeComponent();
        }

        protected override void GenerateTableTemplate()
        {
            // A template is only generated when none exists, so a template already written in the
            // definition is kept and repeated calls do not add a second one.
            if ((PanelDef != null) && (PanelDef.SelectSingleNode("template") == null))
            {
                Node baseNode = PanelDef.AppendChild("template").AppendChild("table");
                // Both rows are created detached and are appended to the table only after they are
                // filled.
                Node rowHead = baseNode.CreateElement("row");
                Node rowData = baseNode.CreateElement("row");

                foreach (Node fieldDef in PanelDef.SelectNodes("fields//field"))
                {
                    if (!fieldDef.GetAttributeBool("invisible"))
                    {
                        Node colHead = rowHead.AppendChild("col", "").AppendChild("fieldtitle", "");
                        colHead.SetAttribute("name", fieldDef.GetAttribute("name"));
                        colHead.SetAttribute("width", fieldDef.GetAttribute("width"));
                        colHead.SetAttribute("height", fieldDef.GetAttribute("height"));
                        if (fieldDef.HasAttribute("title"))
                        {
                            colHead.SetAttribute("title", fieldDef.GetAttribute("title"));
                        }

                        Node colData = rowData.AppendChild("col", "").AppendChild("fieldinput", "");
                        colData.SetAttribute("name", fieldDef.GetAttribute("name"));
                        colData.SetAttribute("readonly", "true");
                        colData.SetAttribute("width", fieldDef.GetAttribute("width"));
                        colData.SetAttribute("height", fieldDef.GetAttribute("height"));
                        // Dropdown and multiline settings are copied only for visible fields;
                        // hidden inputs below get just size and visibility.
                        colData.SetAttribute("dropdown", fieldDef.GetAttribute("dropdown"));
                        colData.SetAttribute("multiline", fieldDef.GetAttribute("multiline"));
                    }
                }

                // A second pass puts every invisible field after all visible ones, so the first
                // data columns line up with the header columns and the hidden inputs have no
                // header column of their own.
                foreach (Node fieldDef in PanelDef.SelectNodes("fields//field"))
                {
                    if (fieldDef.GetAttributeBool("invisible"))
                    {
                        Node colData = rowData.AppendChild("col", "").AppendChild("fieldinput", "");
                        colData.SetAttribute("name", fieldDef.GetAttribute("name"));
                        colData.SetAttribute("readonly", "true");
                        colData.SetAttribute("width", fieldDef.GetAttribute("width"));
                        colData.SetAttribute("height", fieldDef.GetAttribute("height"));
                        colData.SetAttribute("visible", "false");
                    }
                }

                baseNode.AppendChild(rowHead);
                baseNode.AppendChild(rowData);
            }
        }
    }
}
