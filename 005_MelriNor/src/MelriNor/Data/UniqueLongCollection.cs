/*
 * Keeps each long at most once: Add skips any value for which Find gives an index of zero or more,
 * and the list overload sends every item through that check.
 */
using System;

namespace MelriNor.Data
{
    [Serializable]
    public class UniqueLongCollection : LongCollection
    {
        public UniqueLongCollection()
        {
        }

        public override void Add(long item)
        {
            if (Find(item) < 0)
            {
                base.Add(item);
            }
        }
        public override void Add(LongCollection list)
        {
            if (list == null)
                return;
            foreach (long item in list)
            {
                Add(item);
            }
        }
    }
}
