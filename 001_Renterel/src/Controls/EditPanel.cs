using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

using CommonTypes.Entities;
using MelriNor;
using MelriNor.Xml;

namespace Renterel.Controls
{
	/// <summary>
	/// Input panel drawn from a Forms.xml edit definition (PanelDef): fields//field[@name] give
	/// the defaults of each field, template/table/row/col holds fieldtitle and fieldinput elements
	/// (and nested tables) that are laid out with a TablePanel. Without a template, one row per
	/// field is made. Field attributes (fieldinput first, then the field): type (text, checkbox,
	/// combo with option children, button), dropdown (artikel, rekeningkaart, kbg, deb, omzet,
	/// btwmode, balansvw, rekeningkaarttype, templatetype), width, height, multiline, readonly,
	/// visible="false" (or invisible="true" on the field), title.
	/// </summary>
	public class EditPanel : Panel
	{
		public class EditPanelEventArgs : EventArgs
		{
			public string Name;

			public EditPanelEventArgs(string name)
			{
				Name = name;
			}
		}

		public delegate void InputLeaveHandler(EditPanelEventArgs e);
		public delegate void EditPanelFinishedHandler(object sender, EventArgs e);
		public delegate void ButtonClickHandler(EditPanelEventArgs e);

		/// <summary>
		/// A field lost the focus.
		/// </summary>
		public event InputLeaveHandler InputLeave;
		/// <summary>
		/// Enter was pressed: in any field with FinishOnEnter, else in the last field.
		/// </summary>
		public event EditPanelFinishedHandler EditPanelFinished;
		public event ButtonClickHandler ButtonClick;

		public Node PanelDef;
		/// <summary>
		/// The record being edited, as given to EnableEdit.
		/// </summary>
		public int ID;
		public int ParentID;
		public bool FinishOnEnter = true;

		private Dictionary<string, Control> inputs = new Dictionary<string, Control>();
		private List<string> readOnly = new List<string>();
		private TablePanel table;
		private bool autoComplete;

		public EditPanel()
		{
			InitializeComponent();
		}

		protected void InitializeComponent()
		{
			Name = "EditPanel";
		}

		/// <summary>
		/// Lets leaving a dropdown field take the code of the row selected in its popup.
		/// </summary>
		public bool AutoComplete
		{
			get { return autoComplete; }
			set
			{
				autoComplete = value;
				foreach (Control c in inputs.Values)
					if (c is TextBoxDropdownGrid)
						((TextBoxDropdownGrid)c).AutoComplete = value;
			}
		}

		#region drawing
		/// <summary>
		/// Creates the fields of PanelDef on this panel.
		/// </summary>
		public void DrawPanel(Form form)
		{
			Controls.Clear();
			inputs.Clear();
			readOnly.Clear();
			table = null;
			if (PanelDef == null)
				return;
			GenerateTableTemplate();
			Node t = PanelDef.SelectSingleNode("template/table");
			if (t == null)
				return;
			table = new TablePanel();
			Controls.Add(table);
			FillTable(table, t);
			// Laid out at its natural width first; that width is the least it gets on a resize.
			table.CalcLayout();
			table.MinimumSize = table.Size;
			table.Width = Math.Max(table.MinimumSize.Width, ClientSize.Width);
			table.GenerateTabindex();
		}

		/// <summary>
		/// Adds template/table with a title and an input per field when PanelDef has no template.
		/// </summary>
		protected virtual void GenerateTableTemplate()
		{
			if (PanelDef == null || PanelDef.SelectSingleNode("template") != null)
				return;
			Node t = PanelDef.AppendChild("template").AppendChild("table");
			foreach (Node field in PanelDef.SelectNodes("fields//field"))
			{
				Node row = t.AppendChild("row");
				if (!field.GetAttributeBool("invisible") && field.GetAttribute("type") != "button")
					row.AppendChild("col").AppendChild("fieldtitle").SetAttribute("name", field.GetAttribute("name"));
				row.AppendChild("col").AppendChild("fieldinput").SetAttribute("name", field.GetAttribute("name"));
			}
		}

		private void FillTable(TablePanel tp, Node t)
		{
			tp.CellPadding = 2;
			foreach (Node rowNode in t.SelectNodes("row"))
			{
				TablePanel.Row row = new TablePanel.Row();
				foreach (Node colNode in rowNode.SelectNodes("col"))
				{
					TablePanel.Cell cell = new TablePanel.Cell();
					cell.colspan = colNode.GetAttributeInt("colspan", 1);
					cell.CellWidth = colNode.GetAttributeInt("width", 0);
					cell.CellHeight = colNode.GetAttributeInt("height", 0);
					cell.AutoGrow = colNode.GetAttributeBool("autogrow");
					cell.Align = colNode.GetAttribute("align");
					int x = 0;
					foreach (Node n in colNode.SelectNodes("*"))
					{
						Control c = null;
						if (n.Name == "fieldtitle")
							c = CreateTitle(n);
						else if (n.Name == "fieldinput")
							c = CreateInput(n);
						else if (n.Name == "table")
						{
							TablePanel inner = new TablePanel();
							cell.Controls.Add(inner);
							FillTable(inner, n);
							inner.CalcLayout();
							inner.GenerateTabindex();
							c = inner;
						}
						if (c == null)
							continue;
						c.Location = new Point(x, 0);
						x += c.Width + 4;
						cell.Controls.Add(c);
					}
					row.Cells.Add(cell);
				}
				tp.Rows.Add(row);
			}
		}

		/// <summary>
		/// The attribute of the template element, else of the field definition with that name.
		/// </summary>
		private string Attr(Node n, string attr)
		{
			string v = n.GetAttribute(attr);
			if (v.Length > 0)
				return v;
			Node def = PanelDef.SelectSingleNode("fields//field[@name='" + n.GetAttribute("name") + "']");
			return def == null ? "" : def.GetAttribute(attr);
		}

		private Control CreateTitle(Node n)
		{
			Label l = new Label();
			string title = Attr(n, "title");
			l.Text = title.Length > 0 ? title : n.GetAttribute("name");
			l.Size = new Size(l.PreferredWidth, 20);
			l.TextAlign = ContentAlignment.MiddleLeft;
			return l;
		}

		private Control CreateInput(Node n)
		{
			string name = n.GetAttribute("name");
			Control c;
			switch (Attr(n, "type"))
			{
				case "checkbox":
					c = new CheckBox();
					break;
				case "button":
					c = new Button();
					c.Text = Attr(n, "title");
					c.Click += delegate
					{
						if (ButtonClick != null)
							ButtonClick(new EditPanelEventArgs(name));
					};
					break;
				case "combo":
					RenterelCombobox cb = new RenterelCombobox();
					foreach (Node o in n.SelectNodes("option"))
						cb.ComboItems.Add(new RenterelComboboxItem(o.GetAttributeInt("value"), o.Text));
					c = cb;
					break;
				default:
					c = CreateDropdown(Attr(n, "dropdown"));
					if (c == null)
					{
						TextBox tb = new TextBox();
						tb.Multiline = Attr(n, "multiline") == "true";
						tb.AcceptsReturn = tb.Multiline;
						tb.ScrollBars = tb.Multiline ? ScrollBars.Vertical : ScrollBars.None;
						tb.Height = tb.Multiline ? 60 : tb.Height;
						tb.ReadOnly = Attr(n, "readonly") == "true";
						c = tb;
					}
					break;
			}
			c.Name = name;
			int width = Conversions.StringToInt(Attr(n, "width"));
			int height = Conversions.StringToInt(Attr(n, "height"));
			c.Size = new Size(width > 0 ? width : (c is CheckBox ? 20 : 150), height > 0 ? height : c.Height);
			if (Attr(n, "readonly") == "true" && !(c is TextBox))
			{
				c.Enabled = false;
				readOnly.Add(name);
			}
			if (n.GetAttribute("visible") == "false" || Attr(n, "invisible") == "true")
				c.Visible = false;
			if (c is TextBoxDropdownGrid)
				((TextBoxDropdownGrid)c).AutoComplete = autoComplete;
			if (!(c is Button))
			{
				c.Enter += delegate
				{
					if (!(c is CheckBox))
						c.BackColor = App.Current.ActiveControlColor;
				};
				c.Leave += delegate
				{
					c.ResetBackColor();
					if (InputLeave != null)
						InputLeave(new EditPanelEventArgs(name));
				};
			}
			inputs[name] = c;
			return c;
		}

		private static Control CreateDropdown(string dropdown)
		{
			switch (dropdown)
			{
				case "artikel": return new TextboxDropdownArtikel();
				case "rekeningkaart": return new TextBoxDropdownRekeningkaart();
				case "kbg": return new TextboxDropdownKBG();
				case "deb": return new TextboxDropdownDeb();
				case "omzet": return new TextboxDropdownOmzet();
				case "btwmode": return new ComboboxBtwMode();
				case "balansvw": return new ComboboxBalansVW();
				case "rekeningkaarttype": return new ComboboxRekeningkaartType();
				case "templatetype": return new ComboboxTemplateType();
			}
			return null;
		}

		protected override void OnResize(EventArgs eventargs)
		{
			base.OnResize(eventargs);
			if (table != null)
				table.Width = Math.Max(table.MinimumSize.Width, ClientSize.Width);
		}
		#endregion

		#region values
		public string GetFieldValue(string name)
		{
			Control c;
			if (!inputs.TryGetValue(name, out c))
				return "";
			if (c is CheckBox)
				return ((CheckBox)c).Checked ? "true" : "false";
			if (c is RenterelCombobox)
				return ((RenterelCombobox)c).SelectedValue == null ? "" : ((RenterelCombobox)c).SelectedValue.ToString();
			return c.Text;
		}

		/// <summary>
		/// Shows value in the field: entities in the program's data format, enums as their number,
		/// "true" checks a checkbox, a combo selects the item with that value.
		/// </summary>
		public void SetFieldValue(string name, object value)
		{
			Control c;
			if (!inputs.TryGetValue(name, out c))
				return;
			string s;
			if (value == null)
				s = "";
			else if (value is BaseEntity)
				s = ((BaseEntity)value).ToString(App.Current.BusinessLayer.DataFormat);
			else if (value is Enum)
				s = Convert.ToInt32(value).ToString(CultureInfo.InvariantCulture);
			else if (value is bool)
				s = (bool)value ? "true" : "false";
			else
				s = value.ToString();

			if (c is CheckBox)
				((CheckBox)c).Checked = Conversions.StringToBool(s);
			else if (c is RenterelCombobox)
				((RenterelCombobox)c).SelectedValue = Conversions.StringToInt(s);
			else
				c.Text = s;
		}

		/// <summary>
		/// Every field's value by name (buttons left out).
		/// </summary>
		public Dictionary<string, object> GetFormValues()
		{
			Dictionary<string, object> values = new Dictionary<string, object>();
			foreach (KeyValuePair<string, Control> kvp in inputs)
				if (!(kvp.Value is Button))
					values[kvp.Key] = GetFieldValue(kvp.Key);
			return values;
		}

		/// <summary>
		/// Fills every field from the entity's value of the same name.
		/// </summary>
		public void SetFormValues(BaseEntity be)
		{
			foreach (KeyValuePair<string, Control> kvp in inputs)
				if (!(kvp.Value is Button))
					SetFieldValue(kvp.Key, be[kvp.Key]);
		}

		public void ClearForm()
		{
			foreach (string name in inputs.Keys)
				SetFieldValue(name, "");
		}
		#endregion

		#region state
		/// <summary>
		/// Opens the fields for editing record id.
		/// </summary>
		public void EnableEdit(int id, int parentId)
		{
			ID = id;
			ParentID = parentId;
			foreach (KeyValuePair<string, Control> kvp in inputs)
				kvp.Value.Enabled = !readOnly.Contains(kvp.Key);
		}

		/// <summary>
		/// Ends the editing of the record: the fields stay open for the next one.
		/// </summary>
		public void DisableEdit()
		{
			ID = 0;
			ParentID = 0;
		}

		public void SetEnabled(string name, bool enabled)
		{
			Control c;
			if (inputs.TryGetValue(name, out c))
				c.Enabled = enabled;
		}

		public void SetFieldFocus(string name)
		{
			Control c;
			if (inputs.TryGetValue(name, out c))
				c.Select();
		}
		#endregion

		/// <summary>
		/// Enter in a single-line field: with FinishOnEnter (and Enter not used as Tab) it finishes
		/// and the form still handles the key; otherwise it moves to the next field, and in the
		/// last field it finishes.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (keyData == Keys.Enter)
			{
				Control current = null;
				foreach (Control c in inputs.Values)
					if (c.ContainsFocus)
						current = c;
				if (current != null && !(current is Button) && !(current is TextBox && ((TextBox)current).Multiline))
				{
					if (FinishOnEnter && !App.Current.EnterAsTab)
					{
						OnEditPanelFinished();
						return base.ProcessCmdKey(ref msg, keyData);
					}
					if (!SelectNextControl(current, true, true, true, false))
						OnEditPanelFinished();
					return true;
				}
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		protected void OnEditPanelFinished()
		{
			if (EditPanelFinished != null)
				EditPanelFinished(this, EventArgs.Empty);
		}
	}
}
