using System;

namespace MelriNor.Data
{
    /// <summary>
    /// Each string is kept only once (case-sensitive): the Add overrides skip any value that is
    /// already in the collection.
    /// </summary>
    [Serializable]
    public class UniqueStringCollection : StringCollection
    {
        public UniqueStringCollection()
        {
        }

        public override void Add(string item)
        {
            if (!Contains(item))
            {
                base.Add(item);
            }
        }
        public override void Add(StringCollection list)
        {
            if (list == null)
                return;
            foreach (string item in list)
            {
                Add(item);
            }
        }
    }
}
