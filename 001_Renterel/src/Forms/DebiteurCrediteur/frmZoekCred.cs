/*
 * Searches the DEBCRED entities for records whose Type is 2 and that are not deleted, using
 * frmSearchBase as the base form. The base form calls the overrides in turn: ProcessGridDef
 * relabels the extra columns, ProcessSearchInputs turns the input panel's values into a Query,
 * LoadData appends a code order and runs the select, and GetItemData returns the chosen row. The
 * sort stack is a static field shared by all instances of this form, and Init must run before a
 * search so that Sorts points at it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using Renterel.BusinessLayer.RenterelObjects;
using CommonTypes.Entities;
using CommonTypes.Clauses;
using Renterel.Utils;

using DebCred = CommonTypes.Entities.DebCred;

namespace Renterel.Forms.DebiteurCrediteur
{
	/// <summary>
	/// FRM_ZOEKCRED Zoek DebCred voor Crediteur van tabel DEBCRED
	/// </summary>
	public class frmZoekCred :  frmSearchBase
	{
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Used only to map a field name to its ClauseEntity in GetClauseEntity.
		/// </summary>
		private DebCred dc = new DebCred();

		public frmZoekCred()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.Text = "Zoek Crediteur";
			
			if (!this.DesignMode)
			{
				LoadState(this.Name);
				ApplyFormState();
			}
		}

		/// <summary>
		/// Static and declared with new, so it hides the base member and keeps one sort stack per
		/// process for this form, surviving when a window is closed and reopened.
		/// </summary>
		protected new static SortStack mySorts = new SortStack();
		#region Init
		public override void Init(bool includeEvents)
		{
			this.Sorts = mySorts;
			if (this.Sorts == null)
				this.Sorts = new SortStack();

			// On first use the stack is empty and gets a descending sort on code; later calls keep
			// whatever sorts are already stacked.
			if (this.Sorts.Count == 0)
				this.Sorts.Push(new SortStack.SortStackEntry(new OrderBy(ClauseEntity.Code, Direction.Descending), "code"));

			base.Init(includeEvents);
			// The width handler is subscribed only when events are requested; DoColChange calls
			// Init(false) so the grid can be rebuilt without the same handler being attached
			// twice.
			if (includeEvents)
			{
				hgResults.ColumnWidthChanged +=new ColumnWidthChangedEventHandler(dataGrid1_ColumnWidthChanged);
			}
			hgResults.SetColumnWidths(this.ColumnWidths);
		}

		#endregion
		#region Async Members

		protected override string FormName
		{
			get {return "debcred";}
		}
		#endregion
		#region Override members

		/// <summary>
		/// For each of extra1 to extra10 found in the grid definition, this replaces the field's
		/// title with the setting debextraN when that setting is non-empty. For example, a
		/// debextra3 setting of "Regio" makes "Regio" the extra3 header. Fields that are missing,
		/// or whose setting is empty, keep their defined title.
		/// </summary>
		protected override MelriNor.Xml.Node ProcessGridDef(MelriNor.Xml.Node n)
		{
			// kolomheaders aanpassen aan de hand van custom instellingen
			for (int i=1; i<= 10; i++)
			{
				string nodename = "extra" + i.ToString();
				MelriNor.Xml.Node nod = n.SelectSingleNode("fields//field[@name='" + nodename + "']");

				if (nod != null)
				{
					string setting = App.Current.Administratie.Settings.GetSetting("debextra" + i.ToString());
					if (setting.Length > 0)
					{
						nod.SetAttribute("title",setting);
					}
				}
			}

			return n;
		}

		/// <summary>
		/// Starts from the base query and adds clauses for filled inputs; null values and
		/// unrecognised keys add nothing.
		/// </summary>
		protected override Query ProcessSearchInputs()
		{
			Query q = base.ProcessSearchInputs();
			
			IDictionary<string, object> formvalues = this.epInputs.GetFormValues();
			foreach (KeyValuePair<string, object> kvp in formvalues)
			{
				if (kvp.Value != null)
				{
				switch (kvp.Key)
				{
					// One box is searched against many fields; its clauses are collected in an OR
					// group so that a match on any one of them qualifies.
					case "smart":
						ClauseCollection smartcc = new ClauseCollection();
						smartcc.ClauseType = ClauseCombinationType.Or;
						
						// An exact code clause is added only when the B36 value of the text is
						// positive.
						B36 b36 = new B36(kvp.Value.ToString());
						if (b36.Value > 0)
						{
							smartcc.InnerClause.Add(new Clause(ClauseEntity.Code, b36.Value, ClauseMatchType.Equals));
						}
						
						// Typing "Utrecht" adds Contains clauses on search code, name, place,
						// postcode, address and extra1 to extra10.
						if (kvp.Value.ToString().Length > 0)
						{
							smartcc.InnerClause.Add(new Clause(ClauseEntity.ZoekCode,kvp.Value.ToString() , ClauseMatchType.Contains));
							smartcc.InnerClause.Add(new Clause(ClauseEntity.Naam,kvp.Value.ToString() , ClauseMatchType.Contains));
							smartcc.InnerClause.Add(new Clause(ClauseEntity.AdresVestigingPlaats,kvp.Value.ToString() , ClauseMatchType.Contains));
							smartcc.InnerClause.Add(new Clause(ClauseEntity.AdresVestigingPostcode,kvp.Value.ToString() , ClauseMatchType.Contains));
							smartcc.InnerClause.Add(new Clause(ClauseEntity.AdresVestigingAdres,kvp.Value.ToString() , ClauseMatchType.Contains));
							smartcc.InnerClause.Add(new Clause(ClauseEntity.ZoekCode,kvp.Value.ToString() , ClauseMatchType.Contains));
							smartcc.InnerClause.Add(new Clause(ClauseEntity.Extra1,kvp.Value.ToString() , ClauseMatchType.Contains));
							smartcc.InnerClause.Add(new Clause(ClauseEntity.Extra2,kvp.Value.ToString() , ClauseMatchType.Contains));
							smartcc.InnerClause.Add(new Clause(ClauseEntity.Extra3,kvp.Value.ToString() , ClauseMatchType.Contains));
							smartcc.InnerClause.Add(new Clause(ClauseEntity.Extra4,kvp.Value.ToString() , ClauseMatchType.Contains));
							smartcc.InnerClause.Add(new Clause(ClauseEntity.Extra5,kvp.Value.ToString() , ClauseMatchType.Contains));
							smartcc.InnerClause.Add(new Clause(ClauseEntity.Extra6,kvp.Value.ToString() , ClauseMatchType.Contains));
							smartcc.InnerClause.Add(new Clause(ClauseEntity.Extra7,kvp.Value.ToString() , ClauseMatchType.Contains));
							smartcc.InnerClause.Add(new Clause(ClauseEntity.Extra8,kvp.Value.ToString() , ClauseMatchType.Contains));
							smartcc.InnerClause.Add(new Clause(ClauseEntity.Extra9,kvp.Value.ToString() , ClauseMatchType.Contains));
							smartcc.InnerClause.Add(new Clause(ClauseEntity.Extra10,kvp.Value.ToString() , ClauseMatchType.Contains));
						}

						// The group is added to InnerClauses as one nested collection, while the
						// other inputs add single clauses to InnerClause. An empty text with no
						// positive code leaves the group empty, so it is not added.
						if (!smartcc.IsEmpty())
							q.Clauses.InnerClauses.Add(smartcc);

						break;
					// Uses the same B36 conversion as the smart box; a value of zero or below adds
					// no clause.
					case "nummer":
						B36 nrb36 = new B36(kvp.Value.ToString());
						if (nrb36.Value > 0)
						{
							q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Code, nrb36.Value, ClauseMatchType.Equals));
						}
						break;
					case "naam":
						if (kvp.Value.ToString().Length > 0)
						{
							q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Naam,kvp.Value.ToString() , ClauseMatchType.Contains));
						}
						break;
					case "plaats":
						if (kvp.Value.ToString().Length > 0)
						{
							q.Clauses.InnerClause.Add(new Clause(ClauseEntity.AdresVestigingPlaats,kvp.Value.ToString() , ClauseMatchType.Contains));
						}
						break;
					case "postcode":
						if (kvp.Value.ToString().Length > 0)
						{
							q.Clauses.InnerClause.Add(new Clause(ClauseEntity.AdresVestigingPostcode,kvp.Value.ToString() , ClauseMatchType.Contains));
						}
						break;
					case "adres":
						if (kvp.Value.ToString().Length > 0)
						{
							q.Clauses.InnerClause.Add(new Clause(ClauseEntity.AdresVestigingAdres,kvp.Value.ToString() , ClauseMatchType.Contains));
						}
						break;
					case "zoekcode":
						if (kvp.Value.ToString().Length > 0)
						{
							q.Clauses.InnerClause.Add(new Clause(ClauseEntity.ZoekCode,kvp.Value.ToString() , ClauseMatchType.Contains));
						}
						break;
					default:
						break;
				}}
			}

			// This form admits only Type 2; the debtor search form filters on 1 instead.
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Type, 2, ClauseMatchType.Equals));
			
			// verplicht te filteren op datum_uit. 0 = nog in omloop
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
			
			if (this.Sorts != null)
			{
				if (Sorts.Count > 0)
				{
					foreach (SortStack.SortStackEntry sse in Sorts)
					{
						q.OrderBy.Add(sse.OrderBy);
					}
				}
			}

			return q;
		}

		/// <summary>
		/// The code order is appended after the sorts already placed on the query by
		/// ProcessSearchInputs.
		/// </summary>
		protected override BaseEntityCollection LoadData(CommonTypes.Clauses.Query q)
		{
			q.OrderBy.Add(new OrderBy(ClauseEntity.Code));
			return App.Current.Administratie.DebCred.Select(q);
		}

		/// <summary>
		/// The cast throws InvalidCastException if the item is not a DebCred.
		/// </summary>
		protected override BaseEntity GetItemData(BaseEntity item)
		{
		
			return ((DebCred)item).Clone();
		}

		/// <summary>
		/// Once the base handling is done, this focuses the smart box and reapplies the stored
		/// column widths before redrawing.
		/// </summary>
		protected override void ShownAction(object sender, EventArgs e)
		{
			base.ShownAction (sender, e);
			this.epInputs.SetFieldFocus("smart");
			hgResults.SetColumnWidths(this.ColumnWidths);
			hgResults.Refresh();
		}

		#endregion
		#region Columm Settings
		protected override bool AllowColChange
		{
			get {return true;}
		}

		/// <summary>
		/// The grid is cleared and rebuilt through Init(false) only when the dialog returns OK; the
		/// dialog is disposed in either case.
		/// </summary>
		protected override void DoColChange()
		{
			UtilForms.frmCustomColumns fcu = new Renterel.Forms.UtilForms.frmCustomColumns();
			fcu.Init("debcred", "search");
			if (fcu.ShowDialog(this) == DialogResult.OK)
			{
				hgResults.Clear();
				Init(false);
				hgResults.Invalidate(true);
			}

			fcu.Dispose();
		}
		#endregion

		#region Detail Items

			protected override ClauseEntity GetClauseEntity(string name)
		{
			return dc.GetClauseEntity(name);
		}
		#endregion

		#region Dispose

						/// <summary> 
						/// Clean up any resources being used.
						/// </summary>
						protected override void Dispose( bool disposing )
						{
										// Designer components are released only on an explicit
										// dispose, while the base form is disposed in both cases.
										if( disposing )
										{
														if(components != null)
														{
																		components.Dispose();
														}
										}
										base.Dispose( disposing );
						}
						#endregion Dispose
		#region Windows Form Designer generated code
				/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmZoekCred));
			this.SuspendLayout();
			// 
			// frmZoekCred
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(572, 418);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmZoekCred";
			this.Text = "Zoek Crediteur";
			this.ResumeLayout(false);

		}
		#endregion // InitializeComponent
	}
}
