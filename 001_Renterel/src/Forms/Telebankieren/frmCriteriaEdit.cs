/*
 * Edits one bank-mutation rule, which has criteria to match and values to apply, both kept as XML
 * documents on the entity. Init builds the edit panel from the "criteria" edit definition and
 * first lets ModifyEditDef drop or retitle the extra mutation field per the "mutshowextra"
 * setting. It then picks or creates the entity and FillFields copies it into the fields. OK runs
 * SaveItem, which rebuilds both documents from the fields and inserts or updates the rule. Closing
 * removes the form's key from the form manager.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Globalization;

using MelriNor;
using MelriNor.Xml;

using CommonTypes;
using CommonTypes.Entities;

using Renterel.BusinessLayer.RenterelObjects;
using Renterel.Controls;

namespace Renterel.Forms.Telebankieren
{
	//***********************************************************************
	public partial class frmCriteriaEdit : RenterelForm
	//***********************************************************************
	{
		/// <summary>
		/// Entity being edited. A caller may set it before Init; a bank mutation passed to Init
		/// replaces it with that mutation's rule.
		/// </summary>
		public CommonTypes.Entities.Criteria CTE = null;
		/// <summary>
		/// ID recorded in Init, used as the form-key subkey when closing; it stays 0 for a rule
		/// that had no ID yet.
		/// </summary>
		private int tempId = 0;

		/// <summary>
		/// Type saved by the last SaveItem; when not empty, FillFields shows it instead of the
		/// rule's own type.
		/// </summary>
		public string LaatsteMutType = "";

		public frmCriteriaEdit()
		//----------------------------------------------------------------------
		{
			InitializeComponent();
		}

		public override void Init()
		//----------------------------------------------------------------------
		{
			this.Init(null);
		}

		public void Init(BankMutatie bm)
		//----------------------------------------------------------------------
		{
			Node n = GetEditDef("criteria");
			ModifyEditDef(n);

			editPanel1.PanelDef = n;
			editPanel1.DrawPanel(this);

			editPanel1.AutoScroll = true;

			// With a bank mutation, its rule wins even over a preset CTE; if that rule is null, a
			// new item is created from the mutation below.
			if (bm != null)
			{
				CTE = bm.Regel;
			}

			if (CTE == null)
			{
				if (bm == null)
				{
					CTE = App.Current.Administratie.Criteria.CreateEmptyItem();
				}
				else
				{
					CTE = App.Current.Administratie.Criteria.CreateEmptyItem(bm);
				}
			}

			// Only positive IDs are kept, so new rules close under the bare form key.
			if (CTE.ID > 0) 
			{
				tempId = CTE.ID;
			}

			FillFields();
		}

		private void FillFields()
		//----------------------------------------------------------------------
		{
			if (CTE == null)
			{
				return;
			}
			
			editPanel1.SetFieldValue("txtName", CTE.Name);
			// Volgnr is stored zero-based but shown one-based: stored 0 shows "1". SaveItem
			// reverses this.
			editPanel1.SetFieldValue("txtVolgNr", (CTE.Volgnr+1).ToString(CultureInfo.InvariantCulture));
			editPanel1.SetFieldValue("txtBGMDC", CTE.Criteria.Root.GetText("dc"));
			editPanel1.SetFieldValue("txtBGMDesc", CTE.Criteria.Root.GetText("description"));
			editPanel1.SetFieldValue("txtBGMExtra", CTE.Criteria.Root.GetText("extra"));
			editPanel1.SetFieldValue("txtBGMMutCode", CTE.Criteria.Root.GetText("typecode"));
			editPanel1.SetFieldValue("txtBGMTgr", CTE.Criteria.Root.GetText("tgr"));
			editPanel1.SetFieldValue("txtBGMTgrNaam", CTE.Criteria.Root.GetText("tgrnaam"));
			editPanel1.SetFieldValue("txtBGMValuta", CTE.Criteria.Root.GetText("valuta"));

			editPanel1.SetFieldValue("txtMutBoekNr", CTE.Values.Root.GetText("boeknr"));
			editPanel1.SetFieldValue("txtMutDesc", CTE.Values.Root.GetText("description"));
			editPanel1.SetFieldValue("txtMutRek", CTE.Values.Root.GetText("rek"));
			editPanel1.SetFieldValue("txtMutTgr", CTE.Values.Root.GetText("tgr"));
			editPanel1.SetFieldValue("txtMutExtra", CTE.Values.Root.GetText("mutextra"));
			
			if (LaatsteMutType.Length > 0)
			{
				editPanel1.SetFieldValue("txtMutType", this.LaatsteMutType);
			}
			else
			{
				editPanel1.SetFieldValue("txtMutType", CTE.Values.Root.GetText("type"));
			}

			editPanel1.SetFieldValue("chkMatchBedrag", CTE.Values.Root.GetText("matchbedrag"));
			editPanel1.SetFieldValue("chkMatchDesc", CTE.Values.Root.GetText("matchdesc"));

			// New rules (ID 0) get default template texts for booking number and description,
			// overriding what Values held.
			if (CTE.ID == 0) 
			{
				editPanel1.SetFieldValue("txtMutBoekNr", "[volgnummer]");
				editPanel1.SetFieldValue("txtMutDesc", "[tgrnaam] [description]");
			}
		}
		private void cmdCancel_Click(object sender, EventArgs e)
		//----------------------------------------------------------------------
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void cmdOK_Click(object sender, EventArgs e)
		//----------------------------------------------------------------------
		{
			SaveItem();
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void SaveItem()
		//----------------------------------------------------------------------
		{
            // mutextra is written only when the extra field is enabled, matching ModifyEditDef,
            // which removes the field otherwise.
            bool MutTypeExtraVeld = Conversions.StringToBool(App.Current.Administratie.Settings.GetSetting("mutshowextra"));

			// Criteria is replaced, not edited, so any key not set below is dropped.
			CTE.Criteria = new Document("<criteria/>");

			CTE.Name = editPanel1.GetFieldValue("txtName");
			// Reverses FillFields: "1" becomes 0. An entry of 0 or less would go negative and is
			// clamped to 0.
			int nr = Conversions.StringToInt(editPanel1.GetFieldValue("txtVolgNr"));
			nr--;
			if (nr < 0)
			{
				nr = 0;
			}
			CTE.Volgnr = nr;

			CTE.Criteria.Root.SetText("tgr", editPanel1.GetFieldValue("txtBGMTgr"));
			CTE.Criteria.Root.SetText("tgrnaam", editPanel1.GetFieldValue("txtBGMTgrNaam"));
			CTE.Criteria.Root.SetText("dc", editPanel1.GetFieldValue("txtBGMDC"));
			CTE.Criteria.Root.SetText("valuta", editPanel1.GetFieldValue("txtBGMValuta"));
			CTE.Criteria.Root.SetText("typecode", editPanel1.GetFieldValue("txtBGMMutCode"));
			CTE.Criteria.Root.SetText("description", editPanel1.GetFieldValue("txtBGMDesc"));
			CTE.Criteria.Root.SetText("extra", editPanel1.GetFieldValue("txtBGMExtra"));

			// Values is rebuilt too; with the extra field off, an earlier mutextra value is lost.
			CTE.Values = new Document("<values/>");

			string sBoekNr = editPanel1.GetFieldValue("txtMutBoekNr").Trim();
			string sMutDesc = editPanel1.GetFieldValue("txtMutDesc").Trim();
			CTE.Values.Root.SetText("boeknr", sBoekNr);
			CTE.Values.Root.SetText("description", sMutDesc);
			CTE.Values.Root.SetText("tgr", editPanel1.GetFieldValue("txtMutTgr"));
			CTE.Values.Root.SetText("type", editPanel1.GetFieldValue("txtMutType"));
			CTE.Values.Root.SetText("matchbedrag", editPanel1.GetFieldValue("chkMatchBedrag"));
            CTE.Values.Root.SetText("matchdesc", editPanel1.GetFieldValue("chkMatchDesc"));

            if (MutTypeExtraVeld)
            {
                CTE.Values.Root.SetText("mutextra", editPanel1.GetFieldValue("txtMutExtra"));
            }

			// Kept on the form so a later FillFields can prefill the type.
			LaatsteMutType = editPanel1.GetFieldValue("txtMutType");

			// ID 0 marks a rule not yet stored.
			if (CTE.ID == 0) 
			{
				App.Current.Administratie.Criteria.Insert(CTE);
			}
			else 
			{
				App.Current.Administratie.Criteria.Update(CTE);
			}
			
		}

		private void frmCriteriaEdit_FormClosing(Object sender, FormClosingEventArgs e)
		//----------------------------------------------------------------------
		{
			// The key must match the one the form was registered under: TBCriteriaEdit, plus the
			// rule ID as subkey for existing rules.
			FormKey fk = new FormKey(FormKeys.TBCriteriaEdit);
			if (this.tempId > 0) 
			{
				fk.SubKey = this.tempId.ToString(CultureInfo.InvariantCulture);
			}
			App.Current.MainForm.FormManager.Remove(fk);
		}

		private void cmdCodes_Click(object sender, EventArgs e)
		//----------------------------------------------------------------------
		{
			// Opens the TemplateHelp form with "bankmutatie", beside this dialog.
			App.Current.MainForm.FormManager.OpenForm(new FormKey(FormKeys.TemplateHelp), "bankmutatie", true);
		}

		//----------------------------------------------------------------------
		protected void ModifyEditDef(MelriNor.Xml.Node def)
		//----------------------------------------------------------------------
		{
			// With the setting off, the field definition is removed, and for the template title
			// and input the parent element holding each is removed, not just the node.
			if (!Conversions.StringToBool(App.Current.Administratie.Settings.GetSetting("mutshowextra")))
			{
				def.RemoveNode("fields//field[@name='txtMutExtra']");

				Node n = null;
				
				n = def.SelectSingleNode("template//fieldtitle[@name='txtMutExtra']");
				if (n != null)
				{
					n.ParentNode.Remove();
				}
				n = def.SelectSingleNode("template//fieldinput[@name='txtMutExtra']");
				if (n != null)
				{
					n.ParentNode.Remove();
				}
			}
			else
			{				
				// An empty setting falls back to the default title.
				string sMTitel = App.Current.Administratie.Settings.GetSetting("mutextratitle");
				if (sMTitel.Length ==0)
				{
					sMTitel = "Extra veld mutatie";
				}

				Node n = null;
				
				n = def.SelectSingleNode("fields//field[@name='txtMutExtra']");
				if (n != null)
				{
					n.SetAttribute("title", sMTitel);
					// When a field definition exists only it gets the title; the template's
					// fieldtitle is then left unchanged.
					return;
				}

				n = def.SelectSingleNode("template//fieldtitle[@name='txtMutExtra']");
				if (n != null)
				{
					n.SetAttribute("title", sMTitel);
				}
			}
		}
	}
}
