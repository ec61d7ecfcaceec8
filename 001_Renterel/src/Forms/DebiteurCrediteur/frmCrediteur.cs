/*
 * Manages the creditor list window: it fills a grid with creditor records from the DebCred
 * administration and overrides frmDebCredBase members for grid definition, column layout, printing
 * and advanced search. The only state kept here is seek, which carries the last advanced-search
 * condition from one search to the next. Printing turns the print dialog's choices into a Query
 * and stores the expanded result in ToPrint. Changing columns rebuilds the grid through
 * Init(false), so event handlers are not attached twice.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Renterel.Controls;
using Renterel.Forms.UtilForms;
using Renterel.Utils;
using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Entities;
using MelriNor;
using MelriNor.Data;
using MelriNor.Xml;
using Renterel.BusinessLayer.RenterelObjects;

using DebCred = CommonTypes.Entities.DebCred;

namespace Renterel.Forms.DebiteurCrediteur
    {
    /// <summary>Form om de lijst van Crediteuren te beheren.</summary>
    public class frmCrediteur:frmDebCredBase
        {
        /// <summary>
        /// Holds the last condition accepted in the advanced-search dialog. It is passed back into
        /// dialog.Init on the next search and stays empty until a condition is entered.
        /// </summary>
        private string seek = "";

        /// <summary>De constructor</summary>
        public frmCrediteur()
            {
            Text = "Crediteurenlijst";
            Name = "frmCrediteur";

            // The MDI parent and the saved layout are only applied at run time, not while the
            // designer hosts the form.
            if (!DesignMode)
                {
                MdiParent = (Form)App.Current.MainForm;

                // Name is assigned above, so the state is loaded under the key "frmCrediteur".
                // ApplyFormState runs afterwards so it can apply what was just loaded.
                LoadState(Name);
                ApplyFormState();
                }
            }

        /// <summary>De gebruikte inittializefunctie</summary>
        public override void Init()
            {
            // The default initialisation attaches event handlers. ChangeCols uses Init(false)
            // instead when it rebuilds the grid.
            Init(true);
            }

       
        /// <summary>Zorgt voor het laden van het form.</summary>
        /// <param name="includeEvents">Als de eventhandlers moeten worden opgenomen</param>
        protected override void Init(bool includeEvents)
            {
            base.Init(includeEvents);
            // The width handler is only subscribed on the first initialisation. Subscribing again
            // on every rebuild would run the handler several times per change.
            if (includeEvents)
                {
                dataGrid1.ColumnWidthChanged += dataGrid1_ColumnWidthChanged;
                }
            // Widths are set after base.Init has built the grid, so the stored ColumnWidths land
            // on the freshly created columns.
            dataGrid1.SetColumnWidths(ColumnWidths);
            }


        /// <summary>Laadt de XML-Definitie gebruikt voor het tonen van het grid</summary>
        /// <returns>Node zelf</returns>
        protected override Node GetGridDef()
            {
            return GetGridDef("debcred", "default");
            }



        /// <summary>Laadt alle ID's van Crediteuren uit de database in dit object. Hiermee wordt het grid geladen</summary>
        /// <param name="applyFilter">Of de filtering die is ingegeven ook moet worden toegepast.</param>
        /// <returns>true als het inladen is gelukt.</returns>
        protected override HierarchicalBaseEntityCollection LoadAllID(bool applyFilter)
            {
            // Without filtering, null is passed instead of the search box text, so typed text is
            // ignored. CreateSortList supplies the order in both cases.
            if (applyFilter)
                return App.Current.Administratie.DebCred.LoadCrediteurID(CreateSortList(), txtSearch.Text);
            else
                return App.Current.Administratie.DebCred.LoadCrediteurID(CreateSortList(), null);
            }



        /// <summary>Geeft het feedback name waarmee de collectie in het object wordt gehouden.</summary>
        protected override string FeedbackType
            {
            get { return "Crediteur"; }
            }

        /// <summary>Functie wordt aangeroepen als het form is getoond, om alles te ordenen en te sorteren</summary>
        protected override void ShownAction()
            {
            //Het ordenen van het grid
            dataGrid1.SetColumnWidths(ColumnWidths);
            // Repeats the width step from Init once the form is visible, then repaints the grid.
            dataGrid1.Refresh();
            }

        /// <summary>Laadt de modus waarin het form geopenend is.</summary>
        /// <returns></returns>
        protected override DebCredType GetEditMode()
            {
            return DebCredType.Crediteur;
            }


        /// <summary>Verwijdert het form uit de formManager als het form wordt gesloten.</summary>
        /// <param name="sender">Het verzendende object.</param>
        /// <param name="e">De closing argumenten</param>
        protected override void ClosedHandler(object sender, FormClosedEventArgs e)
            {
            // Removes the FormKeys.Crediteuren entry when the form closes, so the form manager no
            // longer holds this closed instance.
            App.Current.MainForm.FormManager.Remove(new FormKey(FormKeys.Crediteuren));
            }



        /// <summary>Maakt het dialoog voor het afdrukken en stelt het afdruk-object in.</summary>
        /// <returns>of het afdruken is gedaan</returns>
        protected override bool FillToPrint()
            {
            dlgPrintSelection dialog = new dlgPrintSelection();
            IntCollection selectedId = new IntCollection();
            // Grid items carry either a plain int ID or a BaseEntity. Both cases are reduced to an
            // int ID.
            foreach (VirtualListItem item in dataGrid1.SelectedItems)
                {
                if (item.Data is int)
                    selectedId.Add((int)item.Data);
                else
                    selectedId.Add(((BaseEntity)item.Data).ID);
                }

            // SelectedIds is only set on the dialog when at least one row is selected.
            if (selectedId.Count > 0)
                dialog.SelectedIds = selectedId;
            dialog.ShowPrintSettings = true;
            dialog.Init();
            // Defaults are no leading blank entries and one copy per record. They are kept when
            // the print settings are not shown.
            int skip = 0;
            int perRecord = 1;
            if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                if (dialog.ShowPrintSettings)
                    {
                    skip = Conversions.StringToInt(dialog.txtSkip.Text);
                    perRecord = Conversions.StringToInt(dialog.txtPerRecord.Text);
                    }
                Query q = new Query();
                ClauseCollection cl = new ClauseCollection();
                // "Selected" restricts the output to the collected IDs through a list match. The
                // range option adds an Or group that is built below. Both go into cl.
                if (dialog.rbSelected.Checked)
                    cl.InnerClause.Add(new Clause(ClauseEntity.ID, selectedId, ClauseMatchType.ListMatch));
                if (dialog.rbRange.Checked)
                    {
                    ClauseCollection clc = new ClauseCollection();
                    clc.ClauseType = ClauseCombinationType.Or;
                    // Each comma-separated entry is a single number ("A1") or a range ("A1-B2").
                    // An open-ended range ("A1-") runs up to B36.MaxValue. Empty entries,
                    // such as those from a trailing comma, are ignored.
                    foreach (string s in dialog.txtNummers.Text.Split(",".ToCharArray()))
                        {
                        if (s.Length > 0)
                            {
                            B36 b36min = null;
                            B36 b36max = null;
                            string[] parts = s.Split("-".ToCharArray());
                            if (parts.Length == 1)
                                {
                                // A single value makes min and max the same object.
                                b36min = b36max = new B36(parts[0]);
                                }
                            else if (parts.Length > 1)
                                {
                                // Only the first two parts are read, so anything after a second
                                // dash is ignored.
                                b36min = new B36(parts[0]);
                                if (parts[1].Length == 0)
                                    b36max = B36.MaxValue;
                                else
                                    b36max = new B36(parts[1]);
                                }
                            if (b36min != null && b36max != null)
                                {
                                // Equal bounds become one Equals clause. Otherwise an And pair of
                                // >= min and <= max is added; for example, "A1-B2" gives Code >=
                                // A1 And Code <= B2.
                                if (b36min.Value == b36max.Value)
                                    clc.InnerClause.Add(new Clause(ClauseEntity.Code, b36min.Value, ClauseMatchType.Equals));
                                else
                                    {
                                    ClauseCollection x = new ClauseCollection();
                                    x.ClauseType = ClauseCombinationType.And;
                                    x.InnerClause.Add(new Clause(ClauseEntity.Code, b36min.Value, ClauseMatchType.GreaterThanOrEqual));
                                    x.InnerClause.Add(new Clause(ClauseEntity.Code, b36max.Value, ClauseMatchType.LessThanOrEqual));
                                    clc.InnerClauses.Add(x);
                                    }
                                }
                            }
                        }
                    // The Or group is added even when no entry produced a clause.
                    cl.InnerClauses.Add(clc);
                    }
                q.Clauses.InnerClauses.Add(cl);
                // Besides the choice in cl, only records with ParentID 0 and of creditor type are
                // selected.
                q.Clauses.InnerClause.Add(new Clause(ClauseEntity.ParentID, 0, ClauseMatchType.Equals));
                q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Type, (int)DebCredType.Crediteur, ClauseMatchType.Equals));
                // The output follows the grid's current sort. When CreateSortList returns null, no
                // ordering is added.
                List<OrderBy> orderBy = CreateSortList();
                if (orderBy != null)
                    {
                    foreach (OrderBy o in orderBy)
                        q.OrderBy.Add(o);
                    }
                DebCredCollection tmp = App.Current.Administratie.DebCred.Select(q);
                // A null or empty result shows a message and returns false, and nothing is
                // assigned to ToPrint.
                if (tmp == null || tmp.Count == 0)
                    {
                    App.Current.ShowMessage("De invoer heeft niet tot een afdrukbare selectie geleid", "Afdrukken", MessageBoxButtons.OK, MessageBoxIcon.Information, this);
                    return false;
                    }
                else
                    {
                    // A perRecord of 0 is raised to 1 and a negative skip becomes 0 before
                    // expansion.
                    if (perRecord == 0)
                        perRecord = 1;
                    if (skip < 0)
                        skip = 0;
                    // ToPrint first receives skip empty DebCred entries, then each record
                    // perRecord times in order. For example, skip 2 and perRecord 3 with two
                    // records gives 2 + 6 = 8 entries.
                    this.ToPrint = new DebCredCollection();
                    for (int i = 0; i < skip; i++)
                        this.ToPrint.Add(new DebCred());
                    foreach (DebCred a in tmp)
                        {
                        for (int i = 0; i < perRecord; i++)
                            this.ToPrint.Add(a);
                        }
                    dialog.Dispose();
                    return true;
                    }
                }
            else
                {
                // On cancel the method returns false and ToPrint is left unchanged.
                dialog.Dispose();
                return false;
                }
            }

        /// <summary>Laadt het grid met kolommen uit de database</summary>
        /// <param name="form">De formnaam</param>
        /// <param name="grid">De gridnaam</param>
        /// <param name="useCustom">Of de custom moet worden gebruikt</param>
        /// <param name="customGridKey">De key van de custom grid</param>
        /// <returns>Nodeobject</returns>
        protected override Node GetGridDef(string form, string grid, bool useCustom, string customGridKey)
            {
            // Whatever key the caller passes, customGridKey is replaced by "crediteur", while
            // useCustom is passed through unchanged.
            return base.GetGridDef(form, grid, useCustom, "crediteur");
            }

        /// <summary>Opent het aanpassen kolommen dialoog</summary>
        protected override void ChangeCols()
            {
            base.ChangeCols();
            frmCustomColumns dialog = new frmCustomColumns();
            // Uses the same form name and custom key that GetGridDef reads.
            dialog.Init("debcred", "crediteur");
            if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                // After OK the grid is cleared and rebuilt with Init(false), which reapplies the
                // widths without adding another width handler.
                dataGrid1.Clear();
                Init(false);
                }
            dialog.Dispose();
            }
        /// <summary>Opent het dialoog voor het geavanceerde zoeken</summary>
        protected override void AdvancedSearch()
            {
            dlgAdvancedSelect dialog = new dlgAdvancedSelect();
            // Opens the dialog for "crediteuren" on "debcred", with the previous condition passed
            // in.
            dialog.Init("crediteuren", "debcred", seek);
            if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                this.seek = dialog.txtCondition.Text;
                // An empty condition leaves the selection and row order untouched.
                if (seek.Length > 0)
                    {
                    List<OrderBy> orderby = new List<OrderBy>();
                    // Search results are ordered by the grid's current sort stack.
                    foreach (Renterel.Utils.SortStack.SortStackEntry e in Sorts)
                        orderby.Add(e.OrderBy);
                    IntCollection ids = App.Current.Administratie.DebCred.SearchCodesCred(seek, orderby);
                    // A message is shown when nothing matches, but the loop below still runs and
                    // deselects every selected row, because no ID matches.
                    if (ids.Count == 0)
                        {
                        App.Current.ShowMessage("Geen items gevonden die voldoen aan de criteria", "Geavanceerde selectie", MessageBoxButtons.OK, MessageBoxIcon.Information, this);
                        }
                    // Brings the selection in line with the result: selected rows missing from ids
                    // are deselected, and rows in ids are selected.
                    foreach (VirtualListItem item in dataGrid1.ListItems)
                        {
                        if (item.Selected && !ids.Contains(item.ID))
                            {
                            item.Selected = false;
                            }
                        else if (ids.Contains(item.ID))
                            {
                            item.Selected = true;
                            }
                        }
                    // Walking ids backwards and moving each found row to the top leaves the
                    // matches at the top in search order. With ids [5, 9], row 9 moves up first
                    // and row 5 then goes above it, giving 5, 9. MoveUp is repeated until it
                    // returns false.
                    for (int i = ids.Count - 1; i >= 0; i--)
                        {
                        int id = ids[i];
                        VirtualListItem item = dataGrid1.FindID(id);
                        if (item != null)
                            {
                            while (item.MoveUp()) ;
                            dataGrid1.EnsureVisible(item);
                            }
                        }
                    // Repaints the grid and its child controls after the rows have moved.
                    dataGrid1.Invalidate(true);
                    }
                }
            dialog.Dispose();
            }

        }
    }
