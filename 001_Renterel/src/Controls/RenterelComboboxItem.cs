using System;


namespace Renterel.Controls
{
    /// <summary>
    /// One choice in an RenterelCombobox: Value is the bound SelectedValue, Text the label, also
    /// returned by ToString.
    /// </summary>
    [Serializable]
    public class RenterelComboboxItem : IRenterelComboboxBaseItem
    {
        protected int value;
        protected string text;

        public int Value
        {
            get { return value; }
            set { this.value = value; }
        }

        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        public RenterelComboboxItem(int value, string text)
        {
            this.value = value;
            this.text = text;
        }

        public override string ToString()
        {
            return text;
        }
    }
}
