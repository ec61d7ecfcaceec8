/*
 * An integer collection that refuses duplicates: both Add overrides check Find before passing a
 * value on to the IntCollection base. Every constructor fills the collection through these
 * overrides, so duplicates in the input are dropped. For example, the text "1,2,1" gives 1 and 2.
 */
using System;

namespace MelriNor.Data
{
    [Serializable]
    public class UniqueIntCollection : IntCollection
    {
        #region Constructors
        public UniqueIntCollection()
        {
        }
        public UniqueIntCollection(IntCollection list)
        {
            Add(list);
        }
        public UniqueIntCollection(int value1, params int[] args)
        {
            Add(value1);
            foreach (int arg in args)
                Add(arg);
        }
        public UniqueIntCollection(string list)
            : this(list, ',')
        {
        }
        public UniqueIntCollection(int item)
            : this()
        {
            Add(item);
        }
        public UniqueIntCollection(string list, char separator)
        {
            if (list.Length == 0)
                return;
            string[] lists = list.Split(separator.ToString().ToCharArray());
            int value;
            bool b;
            foreach (string s in lists)
            {
                // Entries that do not parse as int are skipped.
                b = int.TryParse(s, out value);
                if (b)
                    Add(value);
            }
        }
        #endregion

        #region Methods

        public override void Add(int item)
        {
            // The check is a linear scan, so each insert costs time proportional to the current
            // size.
            if (Find(item) < 0)
            {
                base.Add(item);
            }
        }
        public override void Add(IntCollection list)
        {
            foreach (int item in list)
            {
                // Goes through the single-item override so that each value is checked for
                // duplicates.
                Add(item);
            }
        }
        
        #endregion
    }
}
