/*
 * Runs the debtor list as an MDI child window on top of the shared debtor/creditor list form. It
 * supplies the "debcred"/"debiteur" grid definition and loads debtor IDs, filtered or not by the
 * search box. It also turns the print dialog's choices into a query and a padded print list, and
 * runs an advanced search that selects matching rows and moves them up. The constructor attaches
 * the form to the main window and restores its saved state. Init wires column-width tracking only
 * when asked, and seek keeps the last advanced-search condition between dialog openings.
 */
namespace Renterel.Forms.DebiteurCrediteur
{
    public class frmDebiteur : frmDebCredBase
    {
        /// <summary>
        /// Last condition confirmed in the advanced-search dialog, passed back into it on the next
        /// open so the user can edit it; empty until the first confirmed search.
        /// </summary>
        string seek = "";
        /// <summary>
        /// Initializes a new instance of the <see cref="frmDebiteur"/> class.
        /// </summary>
        public frmDebiteur()
        {
            this.Text = "Debiteurenlijst";
			// Name must be set before LoadState below, because the saved state is looked up under
			// it.
			Name = "frmDebiteur";

			// The MDI parent and the saved state are only applied outside design mode.
			if (!DesignMode)
			{
                MdiParent = (System.Windows.Forms.Form)App.Current.MainForm;
				// State must be loaded before ApplyFormState can apply it to the window.
				LoadState(Name);
				ApplyFormState();
			}
        }

        public override void Init()
        {
            // The public entry point always initialises with event wiring.
            Init(true);
        }

        protected override void Init(bool includeEvents)
        {
            base.Init(includeEvents);

            // The width handler is only subscribed on a full init; ChangeCols re-runs Init(false)
            // after rebuilding the grid, so the handler is not added a second time.
            if (includeEvents)
            {
                dataGrid1.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(dataGrid1_ColumnWidthChanged);
            }
            // Widths are reapplied on every init, after the base class has rebuilt the grid
            // columns.
            dataGrid1.SetColumnWidths(ColumnWidths);
        }

        protected override void ShownAction()
        {
            // Widths are set again once the form is shown, then the grid is redrawn.
            dataGrid1.SetColumnWidths(ColumnWidths);
            dataGrid1.Refresh();
        }

        protected override MelriNor.Xml.Node GetGridDef()
        {
            return GetGridDef("debcred", "default");
        }

        protected override CommonTypes.Entities.HierarchicalBaseEntityCollection LoadAllID(bool applyFilter)
        {
            // With the filter on, the search box text restricts the IDs; otherwise null is passed
            // and the IDs load unfiltered, in the current sort order either way.
            if (applyFilter)
            {
                return App.Current.Administratie.DebCred.LoadDebiteurID(CreateSortList(), txtSearch.Text);
            }
            else
            {
                return App.Current.Administratie.DebCred.LoadDebiteurID(CreateSortList(), null);
            }
        }

        protected override string FeedbackType { get { return "Debiteur"; } }

        protected override CommonTypes.DebCredType GetEditMode()
        {
            return CommonTypes.DebCredType.Debiteur;
        }

        protected override void ClosedHandler(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            // Closing removes the Debiteuren entry from the main form's form manager.
            App.Current.MainForm.FormManager.Remove(new FormKey(FormKeys.Debiteuren));
        }

        /// <summary>
        /// Fills ToPrint and returns true only when the dialog is confirmed and the query finds at
        /// least one record; returns false on cancel or an empty result.
        /// </summary>
        protected override bool FillToPrint()
        {
            UtilForms.dlgPrintSelection dlg2 = new UtilForms.dlgPrintSelection();
            MelriNor.Data.IntCollection ic = new MelriNor.Data.IntCollection();
            // A selected row carries either a bare int ID or a BaseEntity, and both are reduced to
            // the ID.
            foreach (Controls.VirtualListItem cb in dataGrid1.SelectedItems)
            {
                if (cb.Data is int)
                {
                    ic.Add((int)cb.Data);
                }
                else
                {
                    ic.Add(((CommonTypes.Entities.BaseEntity)cb.Data).ID);
                }
            }
            // The dialog only receives the selected IDs when at least one row is selected.
            if (ic.Count > 0)
            {
                dlg2.SelectedIds = ic;
            }
            dlg2.ShowPrintSettings = true;
            dlg2.Init();
            // Defaults of no leading blanks and one copy per record are kept unless the print
            // settings are shown.
            int skip = 0;
            int perRecord = 1;

            if (dlg2.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
            {
                if (dlg2.ShowPrintSettings)
                {
                    skip = MelriNor.Conversions.StringToInt(dlg2.txtSkip.Text);
                    perRecord = MelriNor.Conversions.StringToInt(dlg2.txtPerRecord.Text);
                }
                CommonTypes.Clauses.Query q = new CommonTypes.Clauses.Query();
                CommonTypes.Clauses.ClauseCollection cc = new CommonTypes.Clauses.ClauseCollection();
                // The "selected" option limits the query to the collected IDs with a list match.
                if (dlg2.rbSelected.Checked)
                {
                    cc.InnerClause.Add(new CommonTypes.Clauses.Clause(CommonTypes.Clauses.ClauseEntity.ID, ic, CommonTypes.Clauses.ClauseMatchType.ListMatch));

                }
                if (dlg2.rbRange.Checked)
                {
                    CommonTypes.Clauses.ClauseCollection cc2 = new CommonTypes.Clauses.ClauseCollection();
                    cc2.ClauseType = CommonTypes.Clauses.ClauseCombinationType.Or;
                    // The number text is split on commas, and empty parts such as a trailing comma
                    // are skipped. For example, "A1,B0-B9,C-" gives Code equal to A1, Code from B0
                    // to B9, and Code from C up to B36.MaxValue, all joined with Or in cc2.
                    foreach (string range in dlg2.txtNummers.Text.Split(",".ToCharArray()))
                    {
                        if (range.Length > 0)
                        {
                            CommonTypes.Entities.B36 startId = null;
                            CommonTypes.Entities.B36 endId = null;
                            // Without a dash the single code is both start and end. With a dash
                            // only the first two pieces are used.
                            string[] id = range.Split("-".ToCharArray());
                            if (id.Length == 1)
                            {
                                startId = endId = new CommonTypes.Entities.B36(id[0]);
                            }
                            else
                            {
                                if (id.Length > 1)
                                {
                                    startId = new CommonTypes.Entities.B36(id[0]);
                                    if (id[1].Length == 0)
                                    {
                                        // An empty text after the dash means "no upper bound", so
                                        // the end is B36.MaxValue.
                                        endId = CommonTypes.Entities.B36.MaxValue;
                                    }
                                    else
                                    {
                                        endId = new CommonTypes.Entities.B36(id[1]);
                                    }
                                }
                            }
                            if (startId != null && endId != null)
                            {
                                // Equal bounds become a single Equals clause. Otherwise cc3 ANDs a
                                // greater-or-equal on the start with a less-or-equal on the end.
                                if (startId.Value == endId.Value)
                                {
                                    cc2.InnerClause.Add(new CommonTypes.Clauses.Clause(CommonTypes.Clauses.ClauseEntity.Code, startId.Value, CommonTypes.Clauses.ClauseMatchType.Equals));
                                }
                                else
                                {
                                    CommonTypes.Clauses.ClauseCollection cc3 = new CommonTypes.Clauses.ClauseCollection();
                                    cc3.ClauseType = CommonTypes.Clauses.ClauseCombinationType.And;
                                    cc3.InnerClause.Add(new CommonTypes.Clauses.Clause(CommonTypes.Clauses.ClauseEntity.Code, startId.Value, CommonTypes.Clauses.ClauseMatchType.GreaterThanOrEqual));
                                    cc3.InnerClause.Add(new CommonTypes.Clauses.Clause(CommonTypes.Clauses.ClauseEntity.Code, endId.Value, CommonTypes.Clauses.ClauseMatchType.LessThanOrEqual));
                                    cc2.InnerClauses.Add(cc3);
                                }
                            }
                        }
                    }
                    cc.InnerClauses.Add(cc2);
                }
                // The selection group is added next to fixed clauses requiring ParentID 0 and Type
                // 1.
                q.Clauses.InnerClauses.Add(cc);
                q.Clauses.InnerClause.Add(new CommonTypes.Clauses.Clause(CommonTypes.Clauses.ClauseEntity.ParentID, 0, CommonTypes.Clauses.ClauseMatchType.Equals));
                q.Clauses.InnerClause.Add(new CommonTypes.Clauses.Clause(CommonTypes.Clauses.ClauseEntity.Type, 1, CommonTypes.Clauses.ClauseMatchType.Equals));

                // The print query uses the grid's current sort order, so the output follows what
                // is shown.
                System.Collections.Generic.List<CommonTypes.Clauses.OrderBy> sl = CreateSortList();
                if (sl != null)
                {
                    foreach (CommonTypes.Clauses.OrderBy ordBy in sl)
                    {
                        q.OrderBy.Add(ordBy);
                    }
                }

                CommonTypes.Entities.DebCredCollection toPrint = App.Current.Administratie.DebCred.Select(q);
                if (toPrint == null || toPrint.Count == 0)
                {
                    App.Current.ShowMessage("De invoer heeft niet tot een afdrukbare selectie geleid", "Afdrukken", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, this);
                    return false;
                }
                // A per-record count of zero is raised to one, and a negative skip is clamped to
                // zero.
                if (perRecord == 0)
                {
                    perRecord = 1;
                }
                if (skip < 0)
                {
                    skip = 0;
                }

                // Layout: skip blank DebCred entries first, then each record repeated perRecord
                // times. For example, skip 2, perRecord 3 and 2 records give 2 + 6 = 8 entries.
                ToPrint = new CommonTypes.Entities.DebCredCollection();
                for (int i = 0; i < skip; i++)
                {
                    ToPrint.Add(new CommonTypes.Entities.DebCred[] { new CommonTypes.Entities.DebCred() });
                }
                foreach (CommonTypes.Entities.DebCred tprint in toPrint)
                {
                    for (int j = 0; j < perRecord; j++)
                    {
                        ToPrint.Add(new CommonTypes.Entities.DebCred[] { tprint });
                    }
                }
                dlg2.Dispose();
                return true;
            }
            dlg2.Dispose();
            return false;
        }

        protected override MelriNor.Xml.Node GetGridDef(string form, string grid, bool useCustom, string customGridKey)
        {
            // The passed custom grid key is ignored, and "debiteur" is always used.
            return base.GetGridDef(form, grid, useCustom, "debiteur");
        }

        protected override void ChangeCols()
        {
            base.ChangeCols();

            UtilForms.frmCustomColumns dlg = new UtilForms.frmCustomColumns();
            // Opens the column chooser for the same "debcred"/"debiteur" key used by GetGridDef.
            dlg.Init("debcred", "debiteur");
            if (dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
            {
                // On OK the grid is cleared and rebuilt through Init(false), which picks up the
                // new columns without re-subscribing events.
                dataGrid1.Clear();
                Init(false);
            }
            dlg.Dispose();
        }

        protected override void AdvancedSearch()
        {
            dlgAdvancedSelect dlg = new dlgAdvancedSelect();
            dlg.Init("debiteuren", "debcred", seek);
            if (dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
            {
                seek = dlg.txtCondition.Text;
                if (seek.Length > 0)
                {
                    // The search gets the grid's sort stack, so found IDs come back in the
                    // displayed order.
                    System.Collections.Generic.List<CommonTypes.Clauses.OrderBy> sl =new System.Collections.Generic.List<CommonTypes.Clauses.OrderBy>();
                    foreach(Renterel.Utils.SortStack.SortStackEntry sorting in Sorts)
                    {
                        sl.Add(sorting.OrderBy);
                    }
                    MelriNor.Data.IntCollection foundItems = App.Current.Administratie.DebCred.SearchCodesDeb(seek, sl);
                    // When nothing is found the message is shown, but the loop below still runs
                    // and deselects every row.
                    if (foundItems.Count == 0)
                    {
                        App.Current.ShowMessage("Geen items gevonden die voldoen aan de criteria", "Geavanceerde selectie", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information, this);
                    }
                    // Makes the selection match the found set exactly: found rows end selected,
                    // all others deselected, and rows already in the right state are left alone.
                    foreach (Controls.VirtualListItem li in dataGrid1.ListItems)
                    {
                        if (li.Selected && foundItems.Contains(li.ID))
                        {
                            continue;
                        }
                        else
                        {
                            if (foundItems.Contains(li.ID))
                            {
                                li.Selected = true;
                            }
                            else
                            {
                                li.Selected = false;
                            }
                        }
                    }
                    // Found IDs are walked from last to first, and each row is moved up until
                    // MoveUp returns false. The first found ID is therefore handled last and ends
                    // highest, so for found [5, 9], row 9 moves first and row 5 then lands above
                    // it.
                    for (int i = foundItems.Count - 1; i >= 0; i--)
                    {
                        int id = foundItems[i];
                        Controls.VirtualListItem li = dataGrid1.FindID(id);
                        // IDs not present in the grid are skipped.
                        if (li != null)
                        {
                            while (li.MoveUp()) ;
                            dataGrid1.EnsureVisible(li);
                        }
                    }
                    // Repaints the grid and its child controls with the new selection and order.
                    dataGrid1.Invalidate(true);
                }
            }
            dlg.Dispose();
        }
    }
}
