/*
 * Keeps the columns of a view as an ordered set keyed by lowercased column name, so lookups ignore
 * case and insertion order is kept. Add keeps the first column under a given name. Deserialize
 * clears the set, parses the child nodes of a columnset root and turns each into a CColumn.
 * Serialize wraps each column's own XML in a columnset element in the same order, so a round trip
 * keeps both order and contents.
 */
using System;
using System.Collections.Specialized;
using System.Xml;
using System.Text;
using dmsHelper;


namespace renvevex
{
    /// <summary>
    /// This is a collections of 'columns' used in a view. The CViewColumns is assigned to mcolColumn
    /// property of CView.
    /// </summary>
    [System.Reflection.DefaultMember("Item")]
    public class CViewColumns : IXMLSerializer, System.Collections.IEnumerable
    {


        #region Constructors

        public CViewColumns()
        {
            mcolColumn = new OrderedDictionary();
        }

        #endregion



        #region Public Interface methods

        /// <summary>
        /// Add a CColumn objec to the collection
        /// </summary>
        public void Add(CColumn poColumn)
        {
            // "Name" and "NAME" share one key, so the existing column stays and the new one is
            // discarded without an error.
            if (mcolColumn.Contains(poColumn.ColumnName.ToLower()))
            {
                CColumn  loColumn = (CColumn)mcolColumn[poColumn.ColumnName.ToLower()];
                return;
            }

            mcolColumn.Add(poColumn.ColumnName.ToLower(), poColumn);
        }


        public bool Exist(string psIndexKey)
        {
            // Passing null as the key throws, because the key is lowercased before the lookup.
            return mcolColumn.Contains(psIndexKey.ToLower());
        }


        /// <summary>
        /// Access a CColumn based on index
        /// </summary>
        public CColumn Item(string psIndexKey)
        {
            // A missing key gives null, because the OrderedDictionary indexer returns null for
            // unknown keys.
            CColumn  loColumn = (CColumn)mcolColumn[psIndexKey.ToLower()];

            return loColumn;
        }


        public int Count
        {
            get
            {
                return mcolColumn.Count;
            }
        }




        #region IEnumerable implementation
        /// <summary>
        /// This function returns an implementation of IEnumerate 
        /// for enumerating, this class implements it
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            // Yields the columns in insertion order. Adding or removing during enumeration makes
            // the enumerator throw.
            return mcolColumn.Values.GetEnumerator();
        }
        #endregion


        /// <summary>
        /// Remove a CColumn from the collection
        /// </summary>
        /// <param name="psIndexKey"></param>
        public void Remove(string psIndexKey)
        {

            // Removing a name that is not present does nothing.
            if (mcolColumn.Contains(psIndexKey.ToLower()))
            {
                mcolColumn.Remove(psIndexKey.ToLower());
            }

        }


        /// <summary>
        /// Clear the collection
        /// </summary>
        public void Clear()
        {
            mcolColumn.Clear();
        }

        #endregion


        #region IXMLSerializable interface

        void IXMLSerializer.Deserialize(string psXML)
        {

            // Clearing first means that null, empty or whitespace input leaves an empty set.
            this.Clear();

            if (string.IsNullOrEmpty(psXML) || psXML.Trim().Length == 0)
            {
                return ;
            }

            XmlDocument  loDOM = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the XML are not fetched.
            loDOM.XmlResolver = null;


            loDOM.LoadXml(psXML);

            // The root must be named columnset; otherwise SelectSingleNode returns null and the
            // loop throws.
            foreach (XmlNode loNode in loDOM.SelectSingleNode("/columnset").ChildNodes)
            {
                IXMLSerializer loSerial = new CColumn();

                //maybe we can subsitute this code with CColumn.DeserializeByNode.
                //no need to parse again. This will free up some time when view is accessed
                loSerial.Deserialize(loNode.OuterXml);
                // Columns that repeat a name in the XML collapse to the first one.
                this.Add((CColumn)loSerial);
            }

        }

        string IXMLSerializer.Serialize()
        {

            StringBuilder sbXML= new StringBuilder();

            if (this.mcolColumn.Count == 0)
            {
                // An empty set is written as a self-closing element, which reads back as zero
                // columns.
                sbXML = new StringBuilder("<columnset/>");
            }
            else
            {
                sbXML.Append("<columnset>");
                // Each value is used as an IXMLSerializer, so every stored column must implement
                // it.
                foreach (IXMLSerializer loSerial in this.mcolColumn.Values)
                {
                    sbXML.Append(loSerial.Serialize());
                }
                sbXML.Append("</columnset>");
            }
            return sbXML.ToString();

        }

        #endregion


        #region "Private members"

        private OrderedDictionary mcolColumn;

        #endregion


    } //end of ViewColumns
}
