using System.Globalization;
using System.Windows.Forms;
using RenterelForm = Renterel.Controls.RenterelForm;
using Renterel.Controls;
using static Renterel.Controls.EditPanel;
using Renterel.BusinessLayer;
using Renterel.BusinessLayer.RenterelObjects;
using static Renterel.BusinessLayer.RenterelObjects.Factuur;
using Renterel.Forms;
using MelriNor;
using CommonTypes.Entities;
namespace Renterel.Forms.Factuur
{
	/// <summary>
	/// Scherm voor het invoeren van een order.
	/// </summary>
	public class frmOrder : Renterel.Forms.Factuur.frmFactuurBase
	{
		/// <summary>
		/// FactuurType, Name and TemplateName are set before LoadState, because the saved form
		/// state is looked up under this.Name; LoadState runs before ApplyFormState so that the
		/// applied state is the one just loaded.
		/// </summary>
		public frmOrder()
		{
			FactuurType = 2;
			this.Name =  "frmOrder";
			this.TemplateName = "order";

			if( !this.DesignMode)
			{
                MdiParent = (Form) App.Current.MainForm;
                LoadState(this.Name);
                ApplyFormState();
			}
		}

		#region  Public Functions

		/// <summary>
		/// Gegevens ophalen van factuur .
		/// </summary>
		/// <returns>True als het goed is gegaan.</returns>
		public override bool Init2()
		{
			if( !base.Init2())
				return(false);

            // The handler is attached only after the base initialisation succeeds, and each
            // successful Init2 call adds one more subscription.
            dgFactuurLines.ColumnWidthChanged += new ColumnWidthChangedEventHandler(dataGrid1_ColumnWidthChanged);

            Text = "Order";
			return( true);
		}

		#endregion

		
		#region  protected Functions


		protected override void  SetNummer()
		{
			// A number of 0 means the order has no number yet, so the next order sequence number
			// for the active fiscal year is fetched and shown in the header; an order that already
			// has a number keeps it.
			if( WerkFactuur.Nummer == 0)
			{
				WerkFactuur.Nummer = App.Current.Administratie.Facturen.GetOrderVolgNr(App.Current.Administratie.Boekjaar.ActiefBoekjaar.Jaar);
				epFactuurHdr.SetFieldValue( "nummer", WerkFactuur.Nummer);
			}
		}


		protected override void  WijzigFactuurNummer()
		{
			// Eerst laten zien wat het huidige nummer is, zodat de gebruiker kan
			// besluiten om te muteren, of te annuleren.
			dlgFactuurNummer dlg = new dlgFactuurNummer();
			// The dialog opens with the number currently in the header, so cancelling leaves
			// everything as it was.
			dlg.txtFactuurNummer.Text = epFactuurHdr.GetFieldValue("nummer");
			if( dlg.ShowDialog(this) == DialogResult.OK)
			{
				// Factuurnummer muteren

				int nieuwNummer = dlg.txtFactuurNummer.Text.StringToInt();
				// Only a positive number is applied, to the header field, the order sequence of
				// the order's own fiscal year (WerkFactuur.Boekjaar) and the order object; zero or
				// a negative value changes nothing.
				if( nieuwNummer > 0)
				{
					epFactuurHdr.SetFieldValue("nummer", nieuwNummer.ToString(CultureInfo.InvariantCulture));
					App.Current.Administratie.Facturen.SetOrderVolgNr(WerkFactuur.Boekjaar, nieuwNummer);
					WerkFactuur.Nummer = nieuwNummer;
				}
			}
			// The dialog is disposed whatever the user chose.
			dlg.Dispose();
		}


		/// <summary>
		/// With final set, the definitive sequence number is requested; otherwise the number is
		/// only checked. If the returned number differs, for example 16 for order 15, the user sees
		/// "Ordernummer 15 bestaat al. Gewijzigd naar 16." and both the object and the header take
		/// 16. Every path returns true.
		/// </summary>
		protected override bool CheckFactuurNummer(FactuurNummerMode fnm, bool final)
		{
			int	 controlNr = 0;
			if( final)
				controlNr = App.Current.Administratie.Facturen.GetDefinitiefOrderVolgNr(this.WerkFactuur, fnm);
			else
				controlNr = App.Current.Administratie.Facturen.CheckOrderNr(this.WerkFactuur, fnm, false);
    
			if (controlNr != WerkFactuur.Nummer)
			{
				App.Current.ShowMessage("Ordernummer " + WerkFactuur.Nummer + " bestaat al. Gewijzigd naar " + controlNr + ".", "Doorboeken", MessageBoxButtons.OK, MessageBoxIcon.Information, this);
				this.WerkFactuur.Nummer = controlNr;
				epFactuurHdr.SetFieldValue("nummer", controlNr);
			}

			return(true);
		}


		protected override void  ClosingAction( FormClosingEventArgs e)
		{
            // The prompt appears whenever the order is Dirty. Answering No cancels the close and
            // returns before the form is removed from the FormManager, so it stays registered as
            // open.
            if (WerkFactuur != null)
            {
                if ((WerkFactuur.ID == 0 && Dirty) || Dirty)
                {
                    if (App.Current.ShowMessage("Order is nog niet opgeslagen. Scherm sluiten?", "Order", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2, this) == DialogResult.No)
                    {
                        e.Cancel = true;
                        return;
                    }

                }
            }

			// Uit lijst met open forms verwijderen
			FormKey key = new FormKey(FormKeys.Order);
			// A saved order is removed under the Order key with its ID as subkey, for example "42"
			// for FactuurID 42; a new order with ID 0 is removed under the bare Order key.
			if( FactuurID > 0)
				key.SubKey = FactuurID.ToString(CultureInfo.InvariantCulture);
			App.Current.MainForm.FormManager.Remove( key);
        }


		protected override void  HandleStatusButton( EditPanelEventArgs e)
		{
			// The two Doorboek variants convert the order, to an invoice or to a cash receipt,
			// while cmdDoorboek only saves it through SaveOrder; any other button goes to the base
			// form.
			switch( e.Name)
			{
				case "cmdDoorboekFactuur":
					Doorboeken(false);
					break;

				case "cmdDoorboekContant":
					Doorboeken(true);
					break;

				case "cmdDoorboek":
					SaveOrder();
					break;

				default:
					base.HandleStatusButton(e);
					break;
			}
		}


		/// <summary>
		/// Order naar database wegschrijven
		/// </summary>
		protected void  SaveOrder()
		{
			// Saving only starts when the dialog returns Yes. Printing happens only if SaveData
			// succeeded and chkPrint is checked, with chkStandard passed on as useDefaults.
			dlgOrder dlg = new dlgOrder();
			dlg.Init();
			if( dlg.ShowDialog() == DialogResult.Yes)
			{
				Cursor oldCursor = App.Current.SetCursor( Cursors.WaitCursor);
				if( SaveData())
				{
					// Check of factuur afgedrukt moet worden en doe dat ook
					if( dlg.chkPrint.Checked)
						PrintFactuur((bool)dlg.chkStandard.Checked);

					// Gegevens onverteerd op het scherm houden, maar velden Read Only maken.
					FillFields(true);

					epFactuurHdr.SetFieldFocus("debiteur.code");
				}
				// The cursor is restored after a failed save as well, since this line is outside
				// the SaveData check.
				App.Current.SetCursor(oldCursor);
			}
			dlg.Dispose();
		}


		protected override void EnableDoorboekButton(bool enable)
		{
			// The two sub buttons always follow the enable state given to the main Doorboek
			// button.
			base.EnableDoorboekButton(enable);
            // Enable ook de subknoppen met de status van Doorboek.
			dpFactuurStatus.SetEnabled("cmdDoorboekFactuur", enable);
			dpFactuurStatus.SetEnabled("cmdDoorboekContant", enable);
		}


		protected override void Doorboeken()
		{
			// The parameterless conversion always creates an invoice, not a cash receipt.
			Doorboeken(false);
		}


		protected void Doorboeken(bool MaakContantbonIpvFactuur)
		{
			// Eerst wegschrijven naar database.
			if( Dirty)
			{
				// The cursor is restored before the saved result is checked, so an early return
				// still leaves the normal cursor.
				Cursor oldCursor = App.Current.SetCursor( Cursors.WaitCursor);
				// Unsaved changes are stored before converting, so the conversion works on what is
				// on screen. If saving fails, the conversion does not run.
				bool saved = SaveData();
				App.Current.SetCursor(oldCursor);
				if( !saved)
					return;
			}

            // Only an order with at least one line is offered for conversion; an empty order gets
            // an error message and stays open.
            if (WerkFactuur.Regels.Count > 0)
			{
				DialogResult dlgResult;
				if( MaakContantbonIpvFactuur)
					dlgResult = App.Current.ShowMessage("Wilt u deze order naar een contantbon omzetten", "Order omzetten", MessageBoxButtons.YesNo, MessageBoxIcon.Question, this);
				else
					dlgResult = App.Current.ShowMessage("Wilt u deze order naar een factuur omzetten", "Order omzetten", MessageBoxButtons.YesNo, MessageBoxIcon.Question, this);
				if( dlgResult == DialogResult.Yes)
				{
					Cursor oldCursor = App.Current.SetCursor( Cursors.WaitCursor);

					// De gebruiker heeft de order akkoord bevonden dus transactie naar factuur aanmaken
                    int factuurID = App.Current.Administratie.Facturen.OrderNaarFactuur(WerkFactuur, App.Current.Administratie.Boekjaar.ActiefBoekjaar.Jaar, App.Current.BusinessLayer.GetProgramDate(), MaakContantbonIpvFactuur);

					// En nu het formulier afsluiten en gekoppelde factuur weer oproepen
					if( MaakContantbonIpvFactuur)
					{
						// The new cash receipt is read without its lines and opened in the same
						// MDI parent, with FactuurID assigned before Init and Show.
						CommonTypes.Entities.Factuur factuur = App.Current.Administratie.Facturen.SelectWithoutLines(factuurID);
						frmContantbon frm = new frmContantbon();
						if( MdiParent != null)
							frm.MdiParent = this.MdiParent;
						frm.FactuurID = factuur.ID;
						frm.Init();
						frm.Show();
						App.Current.SetCursor(oldCursor);
					}
					else
					{
						// Same steps as the cash receipt branch, but opening the invoice form for
						// the new document.
						CommonTypes.Entities.Factuur factuur = App.Current.Administratie.Facturen.SelectWithoutLines(factuurID);
						frmFactuur frm = new frmFactuur();
						if( MdiParent != null)
							frm.MdiParent = this.MdiParent;
						frm.FactuurID = factuur.ID;
						frm.Init();
						frm.Show();
						App.Current.SetCursor(oldCursor);
					}
					
					App.Current.SetCursor(oldCursor);
					// The order form closes only after the new document's form has been shown.
					Close();
				}
			}
			else
				// Ga er vanuit dat een lege factuur niet verwerkt hoeft te worden.
                App.Current.ShowMessage("Order heeft geen regels.", "Omzetten", MessageBoxButtons.OK, MessageBoxIcon.Error, this);
		}


		protected override bool MailFactuur(bool useDefaults)
		{
			// PrepareFormForPrint gates the mail; PrepareForPrinting runs first, and the order is
			// wrapped in a one-item collection with the "order" template. The method returns false
			// whether or not a mail is created.
			if( PrepareFormForPrint())
			{
				App.Current.Administratie.Facturen.PrepareForPrinting(WerkFactuur);
				FactuurCollection factuurs = new FactuurCollection(WerkFactuur);
                CreateAndSendEmail("factuur", factuurs, "order", useDefaults, false);
			}
			return(false);
		}


		protected override bool PrintFactuur(bool useDefaults)
		{
            if (PrepareFormForPrint())
			{
				// The number of copies comes from the "ordprint" setting; a value of 0 prints one
				// copy, and a value of 3 prints three.
				int num = App.Current.Administratie.Settings.GetSetting("ordprint").StringToInt();
				if( num == 0)
					num = 1;

				App.Current.Administratie.Facturen.PrepareForPrinting(WerkFactuur);
				return Print(RenterelForm.PrinterSelection.Printer, "factuur", new FactuurCollection(WerkFactuur), "order", num, useDefaults, false, this.getPreferredTemplate());
			}
			return(false);
		}


		protected override void GeneratePdf()
		{
            if (PrepareFormForPrint())
			{
				// Same copy count as printing, but output goes to PDF and defaults are never used.
				int num = App.Current.Administratie.Settings.GetSetting("ordprint").StringToInt();
				if( num == 0)
					num = 1;

				App.Current.Administratie.Facturen.PrepareForPrinting(WerkFactuur);
				Print(RenterelForm.PrinterSelection.Pdf, "factuur", new FactuurCollection(WerkFactuur), "order", num, false, false, this.getPreferredTemplate());
			}
		}


		protected override void GenerateEmail()
		{
			if( PrepareFormForPrint())
			{
				App.Current.Administratie.Facturen.PrepareForPrinting(WerkFactuur);
				FactuurCollection factuurs = new FactuurCollection(WerkFactuur);
                // Unlike MailFactuur, this always passes false for useDefaults.
                CreateAndSendEmail("factuur", factuurs, "order", false, false);
			}
		}


		protected override void  PreviewFactuur(bool devMode)
		{
            if (PrepareFormForPrint())
			{
				App.Current.Administratie.Facturen.PrepareForPrinting(WerkFactuur);
				
				// A preview always shows one copy; devMode selects the developer preview target.
				if( devMode)
                    Print(RenterelForm.PrinterSelection.PreviewDev, "factuur", new FactuurCollection(WerkFactuur), "order", 1, false, false, this.getPreferredTemplate());
				else
                    Print(RenterelForm.PrinterSelection.Preview, "factuur", new FactuurCollection(WerkFactuur), "order", 1, false, false, this.getPreferredTemplate());
			}
		}


		/// <summary>
		/// An unsaved order (ID 0) receives its definitive number here, so the number shown earlier
		/// by SetNummer can change on the first save; an order that already has an ID keeps its
		/// number.
		/// </summary>
		protected override bool SaveData()
		{
			// Eerst volgnummer ordernummer
			if( WerkFactuur.ID == 0)
			{
			    // Omdat het om een order gaat moeten we kijken of het nummer vrij is en zo niet, dan moet het opnieuw
				// een nieuw nummer geven. Dus wordt er bij opslag eerst het nummer opgehaald.
		        WerkFactuur.Nummer = App.Current.Administratie.Facturen.GetDefinitiefOrderVolgNr(WerkFactuur, FactuurNummerMode.NummerJaar);
			}

			return base.SaveData();
		}


		protected override void  GenerateCsv()
		{
            if (PrepareFormForPrint())
			{
				App.Current.Administratie.Facturen.PrepareForPrinting(WerkFactuur);
				// CSV, Excel and text output each write one copy and pass no preferred template,
				// unlike print, PDF and preview.
				Print(RenterelForm.PrinterSelection.Csv, "factuur", new FactuurCollection(WerkFactuur), "order", 1, false, false);
			}
		}


		protected override void  GenerateExcel()
		{
            if (PrepareFormForPrint())
			{
				App.Current.Administratie.Facturen.PrepareForPrinting(WerkFactuur);
				Print(RenterelForm.PrinterSelection.Excel, "factuur", new FactuurCollection(WerkFactuur), "order", 1, false, false);
			}
		}


		protected override void  SaveText()
		{
			if( PrepareFormForPrint())
			{
				App.Current.Administratie.Facturen.PrepareForPrinting(WerkFactuur);
				Print(RenterelForm.PrinterSelection.Text, "factuur", new FactuurCollection(WerkFactuur), "order", 1, false, false);
			}
		}


		protected override string AutoFileNamePath
		{
			// The directory used for automatic file names comes from the "autonameorddir" setting.
			get{ return App.Current.Administratie.Settings.GetSetting("autonameorddir");}
		}


		protected override string AutoFileNameCode
		{
			// The code used in automatic file names comes from the "autonameordcode" setting.
			get{ return App.Current.Administratie.Settings.GetSetting("autonameordcode");}
		}

		#endregion
	}
}
