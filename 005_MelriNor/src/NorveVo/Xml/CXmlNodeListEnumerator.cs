/*
 * Walks an XmlNodeList by index, wrapping each node in a new CXmlNode; the cursor starts at -1 so
 * the first MoveNext lands on 0. Both Current getters share the same bounds check and throw
 * PositionException before the first MoveNext or once the end is passed, and Reset returns to -1.
 */
using System.Collections;
using System.Xml;
using NorveVo.CXMLExceptions;

namespace NorveVo.Xml
{
    class CXmlNodeListEnumerator : IEnumerator
    {
        private XmlNodeList _nodelist;

        private int _location = -1;

        public CXmlNodeListEnumerator(XmlNodeList nodelist)
        {
            this._nodelist = nodelist;
        }

        #region IEnumerator Members

        /// <summary>
        /// The cursor is incremented even past the end, so later calls keep returning false and
        /// Current keeps throwing until Reset.
        /// </summary>
        public bool MoveNext()
        {
            _location++;
            if (_location < _nodelist.Count)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        object IEnumerator.Current
        {
            get
            {
                if (_location < 0 || _location >= _nodelist.Count)
                {
                    throw new PositionException("The CXmlNodeList enumerator is either before the first or after the last element");
                }
                else
                {
                    return new CXmlNode(_nodelist.Item(_location));
                }
            }
        }

        public CXmlNode Current
        {
            get
            {

                if (_location < 0 || _location >= _nodelist.Count)
                {
                    throw new PositionException("The CXmlNodeList enumerator is either before the first or after the last element");
                }
                else
                {
                    return new CXmlNode(_nodelist.Item(_location));
                }
            }
        }

        public void Reset()
        {
            _location = -1;
        }

        #endregion
    }
}
