using System;
using System.Collections.Generic;
using System.Windows.Forms;

using CommonTypes.Entities;
using MelriNor.Xml;

using Renterel.Controls;

namespace Renterel.Forms.UtilForms
{
	/// <summary>
	/// Chooses the columns of a list. The sets that can be chosen are the Forms.xml elements
	/// forms/form/custom[@name] (grid = the grid whose columns are the default, title); the
	/// columns offered are the form's fields. The choice is kept in an administration setting,
	/// which RenterelForm.GetGridDef(form, grid, true, customKey) applies.
	/// </summary>
	public class frmCustomColumns : RenterelForm
	{
		/// <summary>
		/// One column in the two lists; ID is its place in the form's fields.
		/// </summary>
		private class ColumnItem : BaseEntity
		{
			public string Name;
			public string Title;

			public override object this[string entityName]
			{
				get { return entityName == "title" ? Title : base[entityName]; }
			}
		}

		private LeftRight leftRight = new LeftRight();
		private ComboBox cboSet = new ComboBox();
		private Document forms;
		private string form;
		private string customKey;
		private List<string> fieldNames = new List<string>();

		public frmCustomColumns()
		{
			Text = "Kolommen kiezen";
			Name = "frmCustomColumns";
			ClientSize = new System.Drawing.Size(620, 400);
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			cboSet.Dock = DockStyle.Top;
			cboSet.DropDownStyle = ComboBoxStyle.DropDownList;
			cboSet.Visible = false;
			cboSet.SelectedIndexChanged += delegate
			{
				// Another set: the choice made for the current one is kept first.
				SaveSet();
				string[] key = ((ComboBoxItem)cboSet.SelectedItem).Value.Split('|');
				LoadSet(key[0], key[1]);
			};
			leftRight.Dock = DockStyle.Fill;
			leftRight.lblLeft.Text = "Getoonde kolommen";
			leftRight.lblRight.Text = "Overige kolommen";
			Button cmdOK = new Button();
			cmdOK.Text = "OK";
			cmdOK.Click += delegate
			{
				SaveSet();
				DialogResult = DialogResult.OK;
				Close();
			};
			Button cmdCancel = new Button();
			cmdCancel.Text = "Annuleren";
			cmdCancel.DialogResult = DialogResult.Cancel;
			FlowLayoutPanel bottom = new FlowLayoutPanel();
			bottom.Dock = DockStyle.Bottom;
			bottom.Height = 32;
			bottom.FlowDirection = FlowDirection.RightToLeft;
			bottom.Controls.Add(cmdCancel);
			bottom.Controls.Add(cmdOK);
			Controls.Add(leftRight);
			Controls.Add(cboSet);
			Controls.Add(bottom);
			CancelButton = cmdCancel;
			if (!DesignMode)
			{
				LoadState(Name);
				ApplyFormState();
			}
		}

		/// <summary>
		/// Lets the user pick any of the column sets.
		/// </summary>
		public override void Init()
		{
			forms = App.Current.LoadSystemFormsXml();
			foreach (Node c in forms.SelectNodes("forms/form/custom"))
				cboSet.Items.Add(new ComboBoxItem(c.GetAttribute("title"), c.ParentNode.GetAttribute("name") + "|" + c.GetAttribute("name")));
			cboSet.Visible = true;
			if (cboSet.Items.Count > 0)
				cboSet.SelectedIndex = 0;
		}

		/// <summary>
		/// The columns of one set: form, custom key.
		/// </summary>
		public void Init(string form, string customKey)
		{
			forms = App.Current.LoadSystemFormsXml();
			LoadSet(form, customKey);
		}

		private void LoadSet(string form, string customKey)
		{
			this.form = form;
			this.customKey = customKey;
			Node f = forms.SelectSingleNode("forms/form[@name='" + form + "']");
			string grid = f.GetText("custom[@name='" + customKey + "']/@grid", customKey);

			List<string> chosen = new List<string>();
			string setting = App.Current.Administratie.Settings.GetSetting(CustomColumnsSetting(form, customKey));
			if (setting.Length > 0)
				chosen.AddRange(setting.Split(','));
			else
				foreach (Node n in f.SelectNodes("grid[@name='" + grid + "']/fields//field"))
					chosen.Add(n.GetAttribute("name"));

			// The chosen columns come first, in their order; the rest follow in the form's order.
			fieldNames.Clear();
			fieldNames.AddRange(chosen);
			foreach (Node n in f.SelectNodes("fields/field"))
				if (!fieldNames.Contains(n.GetAttribute("name")))
					fieldNames.Add(n.GetAttribute("name"));

			VirtualListItem root = new VirtualListItem();
			root.Expanded = true;
			for (int i = 0; i < fieldNames.Count; i++)
			{
				ColumnItem ci = new ColumnItem();
				ci.ID = i;
				ci.Name = fieldNames[i];
				ci.Title = f.GetText("fields/field[@name='" + ci.Name + "']/@title", ci.Name);
				VirtualListItem vli = new VirtualListItem();
				vli.Data = ci;
				vli.Checked = chosen.Contains(ci.Name);
				root.Add(vli);
			}
			leftRight.root = root;
			leftRight.GridDef = new Document("<grid><fields><field name=\"title\" title=\"Kolom\" width=\"200\" autogrow=\"true\"/></fields></grid>").SelectSingleNode("grid");
			leftRight.Init();
		}

		private void SaveSet()
		{
			if (form == null)
				return;
			List<string> names = new List<string>();
			foreach (int id in leftRight.SelectedIDs)
				names.Add(fieldNames[id]);
			App.Current.Administratie.Settings.SetSetting(CustomColumnsSetting(form, customKey), string.Join(",", names.ToArray()));
		}
	}
}
