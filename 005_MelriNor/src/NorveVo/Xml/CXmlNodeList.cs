/*
 * Wraps an XmlNodeList so callers see CXmlNode items: Count forwards to the list, and both the
 * indexer and the enumerator build a new CXmlNode each time, so wrappers aren't cached and
 * repeated reads give distinct objects.
 */
using System.Collections;
using System.Xml;

namespace NorveVo.Xml
{

    public class CXmlNodeList : IEnumerable
    {

        protected XmlNodeList _nodelist;

        public int Count
        {
            get
            {
                return this._nodelist.Count;
            }
        }

        public CXmlNodeList(XmlNodeList nodelist)
        {
            this._nodelist = nodelist;
        }

        #region IEnumerable Members

        public IEnumerator GetEnumerator()
        {
            return new CXmlNodeListEnumerator(this._nodelist);
        }

        #endregion

        public CXmlNode this[int index]
        {
            get
            {
                return new CXmlNode(_nodelist[index]);
            }
        }
    }
}
