using System;
using System.Windows.Forms;

using MelriNor.Xml;

using Renterel.Controls;

namespace Renterel.Forms
{
	/// <summary>
	/// Asks for a selection condition (ConditionParser2 syntax, fields as [name]) over the
	/// fields of a Forms.xml form; a double click on a field puts it in the condition.
	/// </summary>
	public class dlgAdvancedSelect : RenterelForm
	{
		public TextBox txtCondition = new TextBox();
		private ListBox lstFields = new ListBox();

		public dlgAdvancedSelect()
		{
			Name = "dlgAdvancedSelect";
			ClientSize = new System.Drawing.Size(520, 300);
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			Label lbl = new Label();
			lbl.Dock = DockStyle.Top;
			lbl.Height = 36;
			lbl.Text = "Voorwaarde, bijvoorbeeld: [plaats] = 'Utrecht' and [extra1] <> ''\r\nOperatoren: = <> < > <= >= and or; dubbelklik op een veld om het in te voegen.";
			txtCondition.Multiline = true;
			txtCondition.ScrollBars = ScrollBars.Vertical;
			txtCondition.Dock = DockStyle.Fill;
			lstFields.Dock = DockStyle.Right;
			lstFields.Width = 170;
			lstFields.DoubleClick += delegate
			{
				ComboBoxItem item = lstFields.SelectedItem as ComboBoxItem;
				if (item != null)
				{
					txtCondition.SelectedText = "[" + item.Value + "]";
					txtCondition.Focus();
				}
			};
			Button cmdOK = new Button();
			cmdOK.Text = "OK";
			cmdOK.DialogResult = DialogResult.OK;
			Button cmdCancel = new Button();
			cmdCancel.Text = "Annuleren";
			cmdCancel.DialogResult = DialogResult.Cancel;
			FlowLayoutPanel bottom = new FlowLayoutPanel();
			bottom.Dock = DockStyle.Bottom;
			bottom.Height = 32;
			bottom.FlowDirection = FlowDirection.RightToLeft;
			bottom.Controls.Add(cmdCancel);
			bottom.Controls.Add(cmdOK);
			Controls.Add(txtCondition);
			Controls.Add(lstFields);
			Controls.Add(lbl);
			Controls.Add(bottom);
			AcceptButton = cmdOK;
			CancelButton = cmdCancel;
			if (!DesignMode)
			{
				LoadState(Name);
				ApplyFormState();
			}
		}

		/// <summary>
		/// what names the records in the title, form is the Forms.xml form whose fields are
		/// offered, condition the condition to start with.
		/// </summary>
		public void Init(string what, string form, string condition)
		{
			Text = "Geavanceerde selectie " + what;
			txtCondition.Text = condition;
			foreach (Node n in App.Current.LoadSystemFormsXml().SelectNodes("forms/form[@name='" + form + "']/fields/field"))
				lstFields.Items.Add(new ComboBoxItem(n.GetText("@title", n.GetAttribute("name")), n.GetAttribute("name")));
		}
	}
}
