/*
 * Search dialog for account cards. It can be limited to debtor or creditor cards through Mode, and
 * its number and name inputs are turned into query clauses. Init sets the title and a default
 * sort, ProcessSearchInputs builds the clauses, and LoadData adds the type filter and queries the
 * account schema. The selected item is returned as a copy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using CommonTypes;
using CommonTypes.Entities;
using CommonTypes.Clauses;
using Renterel.Utils;
using MelriNor.Data;

namespace Renterel.Forms.Rekeningschema {
	public class frmZoekKaart : frmSearchBase {
		public enum ZoekKaartMode { Alles, Debiteur, Crediteur }
		/// <summary>
		/// Mode is read in Init and LoadData, so set it before Init is called.
		/// </summary>
		public ZoekKaartMode Mode;

		private Rekeningkaart kaart = new Rekeningkaart();

		public frmZoekKaart() {
			InitializeComponent();
			if (!DesignMode) {
				LoadState(Name);
				ApplyFormState();
			}
		}

		public override void Init(bool includeEvents) {
			switch (Mode) {
				case ZoekKaartMode.Debiteur: Text = "Zoek Debiteur kaart"; break;
				case ZoekKaartMode.Crediteur: Text = "Zoek Crediteur kaart"; break;
				default: Text = "Zoek Rekeningkaart"; break;
			}
			// mySorts is static, so the sort choice carries over to every instance of this dialog.
			// When the stack is empty it is seeded with code ascending.
			Sorts = mySorts;
			if (Sorts == null)
				Sorts = new SortStack();
			if (Sorts.Count == 0)
				Sorts.Push(new SortStack.SortStackEntry(new OrderBy(ClauseEntity.Code, Direction.Ascending), "code"));
			base.Init(includeEvents);
			// The width-change handler is attached only when includeEvents is true, so a call with
			// false adds no extra subscription.
			if (includeEvents) {
				hgResults.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(this.dataGrid1_ColumnWidthChanged);
			}
			hgResults.SetColumnWidths(ColumnWidths);
		}

		protected override string FormName {
			get { return "rekeningschema"; }
		}

		protected override Query ProcessSearchInputs() {
			Query q = base.ProcessSearchInputs();

			foreach (KeyValuePair<string, object> kvp in epInputs.GetFormValues()) {
				if (kvp.Value == null) continue;
				switch (kvp.Key) {
					case "nummer":
						// The number field is parsed as a B36 code; a value of zero or less
						// adds no clause, so an empty or invalid code matches all cards.
						B36 code = new B36(kvp.Value.ToString());
						if (code.Value <= 0) continue;
						q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Code, code.Value, ClauseMatchType.Equals));
						break;
					// An empty name adds no clause. Any other text matches descriptions that
					// contain it.
					case "naam":
						if (kvp.Value.ToString().Length > 0)
							q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Description, kvp.Value.ToString(), ClauseMatchType.Contains));
						break;
				}
			}
			return q;
		}

		/// <summary>
		/// Code order is always added. Alles adds no type clause, so cards of every type are
		/// returned.
		/// </summary>
		protected override BaseEntityCollection LoadData(Query q) {
			q.OrderBy.Add(new OrderBy(ClauseEntity.Code));
			if (Mode == ZoekKaartMode.Crediteur) {
				q.Clauses.InnerClause.Add(new Clause(ClauseEntity.RekType, (int)RekeningkaartType.Crediteur, ClauseMatchType.Equals));
			}
			else if (Mode == ZoekKaartMode.Debiteur) {
				q.Clauses.InnerClause.Add(new Clause(ClauseEntity.RekType, (int)RekeningkaartType.Debiteur, ClauseMatchType.Equals));
			}
			return App.Current.Administratie.Rekeningschema.Select(q);
		}

		/// <summary>
		/// The caller gets a clone rather than the listed instance.
		/// </summary>
		protected override BaseEntity GetItemData(BaseEntity item) {
			return ((Rekeningkaart)item).Clone();
		}

		/// <summary>
		/// Widths are applied again once the form is shown, and focus goes to the number field.
		/// </summary>
		protected override void ShownAction(object sender, EventArgs e) {
			base.ShownAction(sender, e);
			epInputs.SetFieldFocus("nummer");
			hgResults.SetColumnWidths(ColumnWidths);
			hgResults.Refresh();
		}

		protected static SortStack mySorts = new SortStack();

		/// <summary>
		/// kaart is kept only to map column names to clause entities.
		/// </summary>
		protected override ClauseEntity GetClauseEntity(string name) {
			return kaart.GetClauseEntity(name);
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.SuspendLayout();
			// 
			// frmZoekKaart
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(572, 418);
			this.Name = "frmZoekKaart";
			this.Text = "Rekeningkaart zoeken";
			this.ResumeLayout(false);

		}
		private IContainer components;
	}
}
