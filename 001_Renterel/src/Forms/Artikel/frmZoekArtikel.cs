/*
 * Article search form on the shared search base. It seeds a default sort by article number and
 * turns the nummer and omschrijving inputs into contains clauses. It loads articles whose Deleted
 * field is 0, ordered by number, and returns a clone of the chosen one. Sorts live in a static
 * stack shared by all instances of the form. Titles of the extra fields come from administration
 * settings, and the column dialog rebuilds the grid.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Entities;
using MelriNor;
using MelriNor.Data;
using MelriNor.Xml;

using Renterel.Controls;
using Renterel.Utils;

namespace Renterel.Forms.Artikel
{
	public class frmZoekArtikel : frmSearchBase
	{		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		protected static SortStack mySorts = new SortStack();

		private CommonTypes.Entities.Artikel artikel = new CommonTypes.Entities.Artikel();
		
		public frmZoekArtikel() 
		{
			InitializeComponent();
			
			Text = "Zoek Artikel";
			if (!DesignMode) 
			{
				LoadState(Name);
				ApplyFormState();

			}
		}

		public override void Init(bool includeEvents) 
		{
			// Taking the static stack carries the last sort order over between openings of the
			// form.
			this.Sorts = frmZoekArtikel.mySorts;
			if (this.Sorts == null)
				this.Sorts = new SortStack();
			// An empty stack gets an ascending sort on article number under the nummer column.
			if (Sorts.Count == 0)
				Sorts.Push(new SortStack.SortStackEntry(new CommonTypes.Clauses.OrderBy(ClauseEntity.ArtikelNummer, CommonTypes.Clauses.Direction.Ascending), "nummer"));

			base.Init(includeEvents);
			// DoColChange calls Init(false), which skips attaching the width handler another time.
			if (includeEvents)
				hgResults.ColumnWidthChanged += new ColumnWidthChangedEventHandler(this.dataGrid1_ColumnWidthChanged);
			// Saved column widths are applied here and again in ShownAction once the form is
			// visible.
			hgResults.SetColumnWidths(this.ColumnWidths);
		}

		protected override string FormName { get { return "artikel"; } }

		protected override Query ProcessSearchInputs() 
		{
			CommonTypes.Clauses.Query q = base.ProcessSearchInputs();
							
			foreach(System.Collections.Generic.KeyValuePair<string, object> _kvp in this.epInputs.GetFormValues())
			{
				if(_kvp.Value != null)
				{
                    switch(_kvp.Key)
					{
                        case "nummer":
                            // Empty inputs add no clause, and any key besides nummer and
                            // omschrijving is ignored.
                            if (  _kvp.Value.ToString().Length > 0 )
								q.Clauses.InnerClause.Add(new CommonTypes.Clauses.Clause(ClauseEntity.ArtikelNummer, _kvp.Value.ToString(), CommonTypes.Clauses.ClauseMatchType.Contains));
							break;
                        case "omschrijving":
                            if (  _kvp.Value.ToString().Length > 0 )
								q.Clauses.InnerClause.Add(new CommonTypes.Clauses.Clause(ClauseEntity.Omschrijving, _kvp.Value.ToString(), CommonTypes.Clauses.ClauseMatchType.Contains));
							break;
						default:
							break;
					}	

				}
			}	

			return q;
		}

		protected override BaseEntityCollection LoadData(Query q) 
		{
			// The number ordering and the Deleted = 0 clause are added to every query before
			// selecting.
			q.OrderBy.Add(new OrderBy(ClauseEntity.ArtikelNummer));
			// Deleted articles stay out of the search, as in frmZoekDeb.
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));

			return App.Current.Administratie.Artikelen.Select(q);
		}

		protected override CommonTypes.Entities.BaseEntity GetItemData(CommonTypes.Entities.BaseEntity item) 
		{
			return ((CommonTypes.Entities.Artikel)item).Clone();
		}

		protected override void ShownAction(object sender, EventArgs e) 
		{
			base.ShownAction (sender, e);

			this.epInputs.SetFieldFocus("nummer");
			this.hgResults.SetColumnWidths(this.ColumnWidths);
			this.hgResults.Refresh();
		}

		protected override Node ProcessGridDef(Node n) 
		{
			// Fields extra1 through extra10 are checked; a non-empty artextraN setting becomes
			// that field's title, so a value for artextra3 retitles extra3.
			for (int i = 1; i < 11; i++) 
			{
				string key = "extra" + i.ToString();
				Node field = n.SelectSingleNode("fields//field[@name='" + key + "']");
				if (field != null) 
				{
					string s = App.Current.Administratie.Settings.GetSetting("artextra" + i.ToString());
					if (s.Length > 0) 
					{
						field.SetAttribute("title", s);
					}
				}
			}
			return n;
		}

		protected override bool AllowColChange { get { return true;	} }

		protected override void DoColChange() 
		{
			Renterel.Forms.UtilForms.frmCustomColumns f = new Renterel.Forms.UtilForms.frmCustomColumns();
			f.Init("artikel", "search");
            // On OK the grid is cleared and rebuilt by Init(false) with the new columns, then
            // redrawn.
            if (f.ShowDialog(this) == DialogResult.OK) 
			{
				this.hgResults.Clear();
				this.Init(false);
				this.hgResults.Invalidate(true);
			}
			f.Dispose();
		}

        /// <summary>
        /// Maps a column name to a clause entity through an Artikel instance held by the form.
        /// </summary>
        protected override ClauseEntity GetClauseEntity(string name)
        {
            return artikel.GetClauseEntity(name);
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if(components != null)
                {
                    components.Dispose();
                }
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// frmZoekArtikel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(572, 418);
			this.Name = "frmZoekArtikel";
			this.Text = "Zoek Artikel";
			this.ResumeLayout(false);

		}
	}
}
