/*
 * Keeps the user's chosen sort columns and directions in a stack capped at three levels, with each
 * entry pairing a name and an OrderBy. The lookups walk the stack and match entries by their
 * clause entity. SerializeToString writes each entry as name;orderby followed by a tab, and
 * UnserializeFromString clears the stack and rebuilds it from such text.
 */
using System.Collections;
using System.Collections.Generic;
using CommonTypes.Clauses;
using MelriNor.Data;

namespace Renterel.Utils
{
    /// <summary>
    /// array pour stocker la sequence de tri sélectionnée par l'utilisateur ordre de colonnes / direction
    /// </summary>
    public class SortStack : IEnumerable<SortStack.SortStackEntry>
    {
        /// <summary>Une Pile avec 3 niveaux</summary>
        protected LimitedStack<SortStackEntry> _queue = new LimitedStack<SortStackEntry>(3);

        /// <summary>
        /// check if one sort is already in list
        /// </summary>
        /// <param name="i">sort to check</param>
        public bool Contains(OrderBy i)
        {

            foreach (SortStackEntry sse in _queue)
            {
                // Entries match on the clause entity alone, so an entry counts as present whatever
                // its direction.
                if (sse.OrderBy.Entity == i.Entity)
                {
                    return true;
                }
            }
            return false;
        }

        public bool Contains(ClauseEntity ce)
        {

            foreach (SortStackEntry sse in _queue)
            {
                if (sse.OrderBy.Entity == ce)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first entry's OrderBy whose entity matches, or null when no entry uses that
        /// entity.
        /// </summary>
        public OrderBy Find(ClauseEntity ce)
        {
            foreach (SortStackEntry sse in _queue)
            {
                if (sse.OrderBy.Entity == ce)
                {
                    return sse.OrderBy;
                }
            }
            return null;
        }
    
        public int Count { get { return _queue.Count; } }

        public void Push(SortStackEntry sse)
        {
            _queue.Push(sse);
        }

        public SortStackEntry Pop()
        {
            return _queue.Pop();
        }

        /// <summary>
        /// return the top entry but doesn't remove it
        /// </summary>
        public SortStackEntry Peek()
        {
            return _queue.Peek();
        }

        public void Clear()
        {
            _queue.Clear();
        }

        public SortStackEntry[] ToArray()
        {
            return _queue.ToArray();
        }

        public string SerializeToString()
        {
            string res = "";
            foreach (SortStackEntry sse in _queue)
            {
                // Every entry, the last included, gets a trailing tab, so two entries give
                // "a;x\tb;y\t".
                res += sse.SerializeToString() + "\t";
            }
            return res;
        }

        public void UnserializeFromString(string s)
        {
            // An empty string returns before Clear, so the current entries stay as they were.
            if (s.Length == 0) return;
            string[] ss = s.Split("\t".ToCharArray());
            _queue.Clear();
            // Fields are pushed from last to first, so the first serialized entry is pushed last
            // and ends on top.
            for (int i = ss.Length - 1; i >= 0; i--)
            {
                // Skips empty fields, such as the one after the trailing tab.
                if (ss[i].Length > 0)
                {
                    // These placeholder values are kept only when the field has no ';'; otherwise
                    // UnserializeFromString replaces both.
                    SortStackEntry sort = new SortStackEntry(new OrderBy(), "");
                    sort.UnserializeFromString(ss[i]);
                    _queue.Push(sort);
                }
            }
        }

        public class SortStackEntry
        {
            public OrderBy OrderBy;
            public string Name;
      
            public SortStackEntry(OrderBy ob, string name)
            {
                OrderBy = ob;
                Name = name;
            }

            public string SerializeToString()
            {
                return Name + ";" + OrderBy.SerializeToString();
            }

            public void UnserializeFromString(string s)
            {
                string[] ss = s.Split(";".ToCharArray());
                // With "Price;x" the name becomes "Price" and the OrderBy is read from "x". Text
                // without ';' leaves the entry unchanged.
                if (ss.Length > 1)
                {
                    Name = ss[0];
                    OrderBy = new OrderBy(CommonTypes.Clauses.ClauseEntity.None);
                    OrderBy.UnserializeFromString(ss[1]);
                }
            }
        }

        public IEnumerator<SortStackEntry> GetEnumerator()
        {
            return _queue.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _queue.GetEnumerator();
        }
    }
}
