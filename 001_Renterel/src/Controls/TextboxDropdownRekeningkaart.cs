/*
 * Rekeningkaart dropdown textboxes: TextBoxDropdownRekeningkaart lists the whole Rekeningschema.
 * TextboxDropdownKBG, TextboxDropdownDeb and TextboxDropdownOmzet narrow that list by replacing
 * data in LoadData with KBG cards, Debiteur cards or GetAllVerkoop. The base constructor
 * subscribes to RekeningkaartChanged, whose handler sets ReloadData, and Dispose unsubscribes; the
 * subclasses inherit both. All four load the same rekeningschema gridpopup definition. F7, F8 and
 * F9 open frmZoekKaart in Alles, Debiteur and Crediteur mode, and the chosen card's Code becomes
 * the text.
 */
using System;

using Renterel.BusinessLayer.RenterelObjects;
using CommonTypes;
using CommonTypes.Data;
using CommonTypes.Entities;
using MelriNor.Xml;
using Renterel.Utils;
using Renterel.Forms.Rekeningschema;

using Action = CommonTypes.Data.Action;
using Rekeningkaart = CommonTypes.Entities.Rekeningkaart;

namespace Renterel.Controls
{
    public class TextboxDropdownKBG : TextBoxDropdownRekeningkaart
    {
        public override string Key { get { return "kbgkaartpopup"; } }

        public TextboxDropdownKBG()
        {}

        protected override void LoadData()
        {
            // Replaces data with the returned collection instead of refilling it as the base class
            // does.
            data = App.Current.Administratie.Rekeningschema.GetAllType(RekeningkaartType.KBG);
        }

        protected override void InitializeGrid()
        {
            Document forms = App.Current.LoadSystemFormsXml();
            grid.Init(forms.SelectSingleNode("forms/form[@name='rekeningschema']/gridpopup"));
        }
    }

    /// <summary>
    /// This class has no Key override, so it shares the base key rekeningkaartpopup.
    /// </summary>
    public class TextboxDropdownDeb : TextBoxDropdownRekeningkaart
    {
        public TextboxDropdownDeb() { }

        protected override void LoadData()
        {
            data = App.Current.Administratie.Rekeningschema.GetAllType(RekeningkaartType.Debiteur);
        }

        protected override void InitializeGrid()
        {
            Document forms = App.Current.LoadSystemFormsXml();
            grid.Init(forms.SelectSingleNode("forms/form[@name='rekeningschema']/gridpopup"));
        }
    }

    public class TextboxDropdownOmzet : TextBoxDropdownRekeningkaart
    {
        public override string Key { get { return "omzetkaartpopup"; } }

        public TextboxDropdownOmzet()
        { }

        protected override void LoadData()
        {
            data = App.Current.Administratie.Rekeningschema.GetAllVerkoop();
        }

        protected override void InitializeGrid()
        {
            Document forms = App.Current.LoadSystemFormsXml();
            grid.Init(forms.SelectSingleNode("forms/form[@name='rekeningschema']/gridpopup"));
        }
    }

    public class TextBoxDropdownRekeningkaart : TextBoxDropdownGrid
    {
        public override string Key { get { return "rekeningkaartpopup"; } }

        public TextBoxDropdownRekeningkaart()
        {
            // App.Current.Administratie must be non-null here; Dispose removes this handler again.
            App.Current.Administratie.Rekeningschema.RekeningkaartChanged +=
                new Renterel.BusinessLayer.RenterelObjects.RekeningkaartBase.RekeningkaartChangedHandler(Rekeningschema_RekeningkaartChanged);

            SearchButton = true;
        }

        protected override void InitializeGrid()
        {
            Document forms = App.Current.LoadSystemFormsXml();
            grid.Init(forms.SelectSingleNode("forms/form[@name='rekeningschema']/gridpopup"));
        }

        #region Events
        void Rekeningschema_RekeningkaartChanged(Action action, RekeningkaartCollection items)
        {
            OnChanged(action, items);
        }

        /// <summary>
        /// Virtual hook that subclasses can override to react differently; action and items are
        /// ignored here.
        /// </summary>
        protected virtual void OnChanged(Action action, RekeningkaartCollection items)
        {
            ReloadData = true; //Geef aan dat die lijst opnieuw moet worden gevuld.
        }

        protected override void LoadData()
        {
            // The first call creates the collection, and later calls reuse it, clearing it first
            // so a reload does not duplicate cards.
            if (data == null)
                data = new BaseEntityCollection();

            data.Clear();
            data.Add(App.Current.Administratie.Rekeningschema.Rekeningschema);
        }

        protected override string GetCode(BaseEntity b)
        {
            return ((Rekeningkaart)b).Code.ToString();
        }

        /// <summary>
        /// idx is not used; the card's Description is the only free-search text.
        /// </summary>
        protected override string GetFreeSearchText(BaseEntity b, int idx)
        {
            return ((Rekeningkaart)b).Description;
        }

        protected override void Dispose(bool disposing)
        {//Based on Dispose.Pattern
            if (disposing)
            {
                // Gebruikte disposable objects moeten ontgrendeld worden.
                if (App.Current.Administratie != null)
                {
                    App.Current.Administratie.Rekeningschema.RekeningkaartChanged -=
                        new Renterel.BusinessLayer.RenterelObjects.RekeningkaartBase.RekeningkaartChangedHandler(Rekeningschema_RekeningkaartChanged);
                }
            }

            base.Dispose(disposing);
        }

        public override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
        {
            // Each handled key is marked Handled and SuppressKeyPress so it reaches neither the
            // textbox nor the base; all other keys go to the base handler.
            switch (e.KeyCode)
            {
                case System.Windows.Forms.Keys.F7:
                    this.OpenSearchWindow(frmZoekKaart.ZoekKaartMode.Alles);
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                    break;
                case System.Windows.Forms.Keys.F8:
                    this.OpenSearchWindow(frmZoekKaart.ZoekKaartMode.Debiteur);
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                    break;
                case System.Windows.Forms.Keys.F9:
                    this.OpenSearchWindow(frmZoekKaart.ZoekKaartMode.Crediteur);
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                    break;
                default:
                    base.OnKeyDown(e);
                    break;
            }
        }

        protected override void OnSearchClick()
        {
            this.OpenSearchWindow(frmZoekKaart.ZoekKaartMode.Alles);
        }

        protected void OpenSearchWindow(frmZoekKaart.ZoekKaartMode mode)
        {
            // SuppressLeaveEvent stays true while the modal dialog is open and is reset before
            // focus returns.
            SuppressLeaveEvent = true;

            frmZoekKaart frm = new frmZoekKaart();
            frm.Mode = mode;
            frm.Init();
            if (frm.ShowDialog(this.FindForm()) == System.Windows.Forms.DialogResult.OK)
            {
                if (frm.SelectedItem != null)
                    this.Text = ((Rekeningkaart)frm.SelectedItem).Code.ToString();

                // SendKeys.Send does not wait, so the queued Tab runs after the Focus call below
                // and moves focus onward after a selection.
                System.Windows.Forms.SendKeys.Send("{TAB}");
            }

            SuppressLeaveEvent = false;

            //ensure focus
            this.Focus();
            frm.Dispose();
        }
        #endregion
    }
}
