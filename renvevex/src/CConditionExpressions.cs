/*
 * Keeps condition expressions in insertion order under generated string keys, and converts the
 * whole set to and from a conditionexpressions XML element. Add numbers each item from a running
 * counter, so keys are "1", "2" and so on. The counter never goes down, so keys stay unique after
 * removals while positions shift. Serialize wraps each item's own XML, and Deserialize hands each
 * child element to a new ConditionExpression and stores it through Add.
 */
using System;
using System.Collections.Specialized;
using System.Reflection;
using System.Xml;
using System.Text;

namespace renvevex
{
    /// <summary>
    /// ConditionExpressions class defines a collection of CConditionExpression objects.
    /// </summary>
    [DefaultMemberAttribute("Item")]
    public class CConditionExpressions : IXMLSerializer, System.Collections.IEnumerable
    {
        private OrderedDictionary mcolConditionExpression;
        /// <summary>
        /// The last key handed out. It is never reset, not even by Deserialize, so loading into a
        /// filled collection continues numbering after the existing items.
        /// </summary>
        private int mlCounter;

        #region Collection Methods
        /// <summary>
        /// Add a ConditionExpression to the collection
        /// </summary>
        /// <param name="poConditionExp">ConditionExpression object to be added to the collection</param>
        public void Add(ConditionExpression poConditionExp)
        {
            mlCounter++;
            // Lower-casing leaves these numeric keys unchanged, and keeps them in the same form as
            // the lower-cased lookups in Exist, Remove and Item.
            mcolConditionExpression.Add(mlCounter.ToString().ToLower(), poConditionExp);
        }

        /// <summary>
        /// Checks whether a ConditionExpression exists with the given index key.
        /// </summary>
        /// <param name="piIndexKey">Index of the ConditionExpression that is to be checked for existance.</param>
        /// <returns>True if a ConditionExpression exists with the given key</returns>
        public bool Exist(int piIndexKey)
        {

            return piIndexKey < mcolConditionExpression.Count;
        }

        /// <summary>
        /// Checks whether a ConditionExpression exists with the given key.
        /// </summary>
        /// <param name="psIndexKey">Key of the ConditionExpression that is to be checked for existance.</param>
        /// <returns>True if a ConditionExpression exists with the given key</returns>
        public bool Exist(string psIndexKey)
        {
            return mcolConditionExpression.Contains(psIndexKey.ToLower());
        }

        /// <summary>
        /// Remove a ConditionExpression based on the index.
        /// </summary>
        /// <param name="piIndexKey">Index of the ConditionExpression to be removed from the collection</param>
        public void Remove(int piIndexKey)
        {
            // Positions and keys drift apart after a removal. With keys "1", "2" and "3",
            // Remove(0) leaves Item(0) as the item keyed "2", and Item("1") no longer finds
            // anything.
            if (piIndexKey < mcolConditionExpression.Count)
            {
                mcolConditionExpression.RemoveAt(piIndexKey);
            }
        }

        /// <summary>
        /// Remove a ConditionExpression having the key that is specified.
        /// </summary>
        /// <param name="psIndexKey">Key of the ConditionExpression to be removed from the collection</param>
        public void Remove(string psIndexKey)
        {
            if (mcolConditionExpression.Contains(psIndexKey.ToLower()))
            {
                mcolConditionExpression.Remove(psIndexKey.ToLower());
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Retrieves the ConditionExpression based on a key
        /// </summary>
        /// <param name="psIndexKey">Key of the ConditionExpression to be retrieved.</param>
        /// <returns>ConditionExpression</returns>
        public ConditionExpression Item(string psIndexKey)
        {
            // OrderedDictionary returns null for a missing key, so an unknown key gives null
            // rather than an exception.
            return (ConditionExpression)mcolConditionExpression[psIndexKey.ToLower()];
        }

        /// <summary>
        /// Retrieves the ConditionExpression based on a index
        /// </summary>
        /// <param name="piIndexKey">Index of the ConditionExpression to be retrieved.</param>
        /// <returns>ConditionExpression</returns>
        public ConditionExpression Item(int piIndexKey)
        {
            // An index outside the collection makes the OrderedDictionary throw
            // ArgumentOutOfRangeException.
            return (ConditionExpression)mcolConditionExpression[piIndexKey];
        }

        /// <summary>
        /// Gets the count of the ConditionExpressions in the collection.
        /// </summary>
        /// <returns>Count of ConditionExpressions in the collection</returns>
        public int Count
        {
            get { return mcolConditionExpression.Count; }
        }

        /// <summary>
        /// Retrieves the enumerator of this collection.
        /// </summary>
        /// <returns>An enumerator for the ConditionExpressions collection</returns>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return mcolConditionExpression.Values.GetEnumerator();
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the CConditionExpressions class.
        /// </summary>
        public CConditionExpressions()
        {
            mcolConditionExpression = new OrderedDictionary();
        }

        /// <summary>
        /// Reconstitutes the collection of ConditionExpressions object from its serialized format.
        /// </summary>
        /// <param name="psXML">The serialized representation of the ConditionExpressions collection.</param>
        public void Deserialize(string psXML)
        {
            // Null, empty or all-blank input leaves the collection unchanged. Other input is added
            // to what is already held rather than replacing it.
            if (String.IsNullOrEmpty(psXML) || psXML.Trim().Length == 0)
            {
                return;
            }

            IXMLSerializer loXMLSerializer = null;
            XmlDocument loXmlDom = new XmlDocument();
            loXmlDom.LoadXml(psXML);

            // The root element must be conditionexpressions. Otherwise SelectSingleNode returns
            // null and the loop throws a NullReferenceException.
            foreach (XmlNode loNode in loXmlDom.SelectSingleNode("/conditionexpressions").ChildNodes)
            {
                loXMLSerializer = new ConditionExpression();
                loXMLSerializer.Deserialize(loNode.OuterXml);
                Add(loXMLSerializer as ConditionExpression);
            }
        }

        /// <summary>
        /// Serializes the ConditionExpressions collection.
        /// </summary>
        /// <returns>The serialized representation of the ConditionExpressions collection.</returns>
        public string Serialize()
        {
            StringBuilder loSB = new StringBuilder();
            // An empty collection writes the self-closed element, which Deserialize reads back as
            // no items.
            if (mcolConditionExpression.Count == 0)
            {
                loSB = new StringBuilder("<conditionexpressions/>");
            }
            else
            {
                loSB.Append("<conditionexpressions>");
                foreach (IXMLSerializer loConditionExp in mcolConditionExpression.Values)
                {
                    loSB.Append(loConditionExp.Serialize());
                }
                loSB.Append("</conditionexpressions>");
            }
            return loSB.ToString();
        }
    }
}
