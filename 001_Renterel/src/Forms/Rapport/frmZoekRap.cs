/*
 * Searches Rapport records: the "code" and "desc" inputs become query clauses, matches load
 * ordered by code, and a selected row is handed on as a clone. The sort stack is static, so every
 * instance shares it and sort choices persist between openings. Init seeds that stack with
 * ascending code before base initialisation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using CommonTypes.Clauses;
using CommonTypes.Entities;

using Renterel.Forms;
using Renterel.Utils;

namespace Renterel.Forms.Rapport
{
    public class frmZoekRap : frmSearchBase
	{
	    protected static SortStack mySorts = new SortStack();
        private CommonTypes.Entities.Rapport rapport = new CommonTypes.Entities.Rapport();
        private System.ComponentModel.IContainer components;

	    public frmZoekRap()
		{
			InitializeComponent();
            this.Text = "Zoek Rapport";
		}

		public override void Init(bool includeEvents)
		{
		    // Point the form at the shared stack so sort changes made here are kept for later
		    // instances.
		    Sorts = mySorts;

		    if (null == Sorts)
		        Sorts = new SortStack();

		    // Add the default code sort only when nothing is on the stack yet, so an existing user
		    // sort is kept.
		    if (0 == Sorts.Count)
		        Sorts.Push(new SortStack.SortStackEntry(new OrderBy(ClauseEntity.Code, Direction.Ascending),"code"));

		    base.Init(includeEvents);

			// Attach the handler only when asked, so calling Init again with false adds no
			// duplicate subscription.
			if (includeEvents)
				hgResults.ColumnWidthChanged += new ColumnWidthChangedEventHandler(dataGrid1_ColumnWidthChanged);

            hgResults.SetColumnWidths(ColumnWidths);
		}
        protected override string FormName { get { return "rapportedit"; } }
		protected override Query ProcessSearchInputs()
		{
		    Query q = base.ProcessSearchInputs();
			foreach (KeyValuePair<string, object> pair in epInputs.GetFormValues())
			{
				if (pair.Value == null)
					continue;

				switch (pair.Key)
				{
					case "code" :
                        B36 B36 = new B36(pair.Value.ToString());
                        // A parsed code of zero or less adds no clause, so that input does not
                        // filter.
                        if (0 < B36.Value)
                            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Code, B36.Value, ClauseMatchType.Equals));
						break;

					case "desc" :
						// An empty description adds no clause; otherwise rows whose description
						// starts with the text match.
						if (pair.Value.ToString().Length > 0)
						    q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Description, pair.Value.ToString(), ClauseMatchType.StartsWith));
						break;
				}
			}
			return q;
		}

	    protected override BaseEntityCollection LoadData(Query q)
	    {
			// Code ordering is appended after any ordering the query already holds.
			q.OrderBy.Add(new OrderBy(ClauseEntity.Code));

            return App.Current.Administratie.Rapport.Select(q);
	        }

	    protected override BaseEntity GetItemData(BaseEntity item)
	    {
            // Hands on a clone rather than the row held in the result collection.
            return ((CommonTypes.Entities.Rapport)item).Clone();
	    }

		protected override void ShownAction(object sender, EventArgs e)
		{
			base.ShownAction (sender, e);

		    epInputs.SetFieldFocus("code");

            hgResults.SetColumnWidths(ColumnWidths);
			hgResults.Refresh();
		}

        protected override ClauseEntity GetClauseEntity(string name)
        {
            // Maps an input field name to its clause entity through a private Rapport instance.
            return rapport.GetClauseEntity(name);
        }

        protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

        private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text = "frmZoekRap";
		}
	}
}
