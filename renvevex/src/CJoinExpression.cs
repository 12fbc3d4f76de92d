/*
 * Describes a tree of joins between a primary and a related entity, and converts that tree to and
 * from XML. Each node carries its own column set, an optional condition and nested joins.
 * Serialize writes a join element with its attributes, then the column set, the criteria and the
 * nested joins element. Deserialize reads the same layout back and hands each part to that part's
 * own serializer. CJoinExpressions holds child joins in insertion order, which fixes both the
 * order of the XML and the order in which Accept visits them.
 */
using dmsHelper;
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Collections;
using System.Reflection;

namespace renvevex
{

    /// <summary>
    /// A node in the join tree; as a composite, Accept visits its children before the node itself.
    /// </summary>
    public class CJoinExpression : IComposite, ILeaf, IXMLSerializer
    {


        private CViewColumns moColumns = null;
        private ConditionExpression mobjCriteria = null;
        private CJoinExpressions mcolJoin = null;
        private JoinTypeEnum meJoinType = JoinTypeEnum.jtIncludeMappedRows;
        private string msPrimaryAttributeName = string.Empty;
        private string msPrimaryIntermediateAttributeName = string.Empty;
        private string msPrimaryEntityName = string.Empty;
        private string msRelatedAttributeName = string.Empty;
        private string msRelatedEntityName = string.Empty;
        private string msJoinID = string.Empty;
        public CJoinExpression()
        {
            // Both collections start empty, so Serialize and Accept can run on a new node;
            // Criteria starts null and is written as an empty criteria element.
            mcolJoin = new CJoinExpressions();
            moColumns = new CViewColumns();
            meJoinType = renvevex.JoinTypeEnum.jtIncludeMappedRows;
        }
        public string JoinID
        {
            get
            {
                return msJoinID;
            }
            set
            {
                msJoinID = value;
            }
        }
        public ConditionExpression Criteria
        {
            get
            {
                return mobjCriteria;
            }
            set
            {
                mobjCriteria = value;
            }
        }
        public CJoinExpressions Joins
        {
            get
            {
                return mcolJoin;
            }
            set
            {
                mcolJoin = value;
            }
        }
        public JoinTypeEnum JoinType
        {
            get
            {
                return meJoinType;
            }
            set
            {
                meJoinType = value;
            }
        }
        public string PrimaryIntermediateAttributeName
        {
            get
            {
                return msPrimaryIntermediateAttributeName;
            }
            set
            {
                msPrimaryIntermediateAttributeName = value;
            }
        }
        public string PrimaryAttributeName
        {
            get
            {
                return msPrimaryAttributeName;
            }
            set
            {
                msPrimaryAttributeName = value;
            }
        }
        public string PrimaryEntityName
        {
            get
            {
                return msPrimaryEntityName;
            }
            set
            {
                msPrimaryEntityName = value;
            }
        }
        public string RelatedAttributeName
        {
            get
            {
                return msRelatedAttributeName;
            }
            set
            {
                msRelatedAttributeName = value;
            }
        }
        public string RelatedEntityName
        {
            get
            {
                return msRelatedEntityName;
            }
            set
            {
                msRelatedEntityName = value;
            }
        }
        /// <summary>
        /// Read-only reference, so callers change the column set in place rather than replacing it.
        /// </summary>
        public CViewColumns Columns
        {
            get
            {
                return moColumns;
            }
        }


        bool IComposite.Accept(IVisitor poVisitor)
        {
            //Begin enter event
            bool child_accept_result = false;
            bool should_visit_child = true;

            // The visit order is VisitEnter, each child's Accept in turn, Visit on this node, then
            // VisitLeave, and the result is VisitLeave's. A false from VisitEnter, from any child
            // or from Visit stops the walk and returns false, so with children A and B, a false
            // from A skips B, Visit and VisitLeave.
            if (poVisitor.VisitEnter(this))
            {
                foreach (CJoinExpression child_item in mcolJoin)
                {
                    should_visit_child = ((IComposite)child_item).Accept(poVisitor);
                    if (!should_visit_child)
                    {
                        break;
                    }
                }
                if (should_visit_child)
                {
                    should_visit_child = ((ILeaf)this).Accept(poVisitor);
                }

                if (should_visit_child)
                {
                    //End of child came back SUCCESSFUL then call leave event

                    child_accept_result = poVisitor.VisitLeave(this);
                }
            }
            return child_accept_result;
        }
        bool ILeaf.Accept(IVisitor poVisitor)
        {
            return poVisitor.Visit(this);
        }


        void IXMLSerializer.Deserialize(string psXML)
        {
            XmlDocument loXMLDoc = null;
            XmlNode loNode = null;
            XmlNode loXMLNode = null;

            // Null, empty or whitespace-only input leaves the node unchanged.
            if (string.IsNullOrEmpty(psXML) || psXML.Trim().Length == 0)
            {
                return;
            }

            loXMLDoc = new XmlDocument();
            loXMLDoc.LoadXml(psXML);

            // The root must be a join element carrying all four of these attributes; a missing one
            // gives a null node and the read throws. The related attribute is spelled
            // relateentityattribute, matching Serialize.
            loNode = loXMLDoc.SelectSingleNode("/join");
            msPrimaryEntityName = loNode.Attributes.GetNamedItem("primaryentity").InnerText;
            msPrimaryAttributeName = loNode.Attributes.GetNamedItem("primaryentityattribute").InnerText;
            msRelatedEntityName = loNode.Attributes.GetNamedItem("relatedentity").InnerText;
            msRelatedAttributeName = loNode.Attributes.GetNamedItem("relateentityattribute").InnerText;

            // Optional: when absent the name is empty, which is also what Serialize writes for an
            // empty name.
            loXMLNode = loNode.Attributes.GetNamedItem("primaryintermediateattribute");
            if (loXMLNode == null)
            {
                msPrimaryIntermediateAttributeName = "";
            }
            else
            {
                msPrimaryIntermediateAttributeName = loXMLNode.InnerText;
            }
            // Stored as the enum's integer value, the form Serialize writes; when absent,
            // jtIncludeMappedRows is used.
            loXMLNode = loNode.Attributes.GetNamedItem("jointype");
            if (loXMLNode == null)
            {
                meJoinType = JoinTypeEnum.jtIncludeMappedRows;
            }
            else
            {
                meJoinType = (JoinTypeEnum)(Convert.ToInt32(loXMLNode.InnerText));
            }

            loNode = loXMLDoc.SelectSingleNode("/join/criteria");
            // An empty criteria element, as Serialize writes when there is no condition, sets
            // Criteria to null; with no criteria element at all, the current Criteria is kept.
            if (loNode != null)
            {
                if (loNode.ChildNodes.Count > 0)
                {
                    // When criteria has children, a conditionexpression child is required, since
                    // its OuterXml is read without a null check.
                    loNode = loXMLDoc.SelectSingleNode("/join/criteria/conditionexpression");
                    mobjCriteria = new ConditionExpression();
                    ((IXMLSerializer)mobjCriteria).Deserialize(loNode.OuterXml);
                }
                else
                {
                    mobjCriteria = null;
                }
            }
            loNode = loXMLDoc.SelectSingleNode("/join/columnset");
            if (loNode != null)
            {
                ((IXMLSerializer)moColumns).Deserialize(loNode.OuterXml);
            }
            // Nested joins are added to the existing Joins collection, so deserializing into a
            // node that already has children keeps them.
            loNode = loXMLDoc.SelectSingleNode("/join/joins");
            if (loNode != null)
            {
                ((IXMLSerializer)mcolJoin).Deserialize(loNode.OuterXml);
            }
        }
        string IXMLSerializer.Serialize()
        {
            string lsXML;
            string lsTmp;

            // Attribute values are written with XML special characters escaped, and
            // primaryintermediateattribute is always present, even when empty.
            lsXML = "<join primaryentity=\"" + System.Security.SecurityElement.Escape(msPrimaryEntityName)
                  + "\" primaryentityattribute=\""
                  + System.Security.SecurityElement.Escape(msPrimaryAttributeName)
                  + "\" primaryintermediateattribute=\""
                  + System.Security.SecurityElement.Escape(msPrimaryIntermediateAttributeName)
                  + "\" relatedentity=\"" + System.Security.SecurityElement.Escape(msRelatedEntityName)
                  + "\" relateentityattribute=\""
                  + System.Security.SecurityElement.Escape(msRelatedAttributeName)
                  + "\" jointype=\"" + ((int)meJoinType).ToString() + "\" >";
            // The child order is fixed: column set, then criteria, then nested joins.
            lsXML = lsXML + ((IXMLSerializer)moColumns).Serialize();
            if (mobjCriteria == null)
            {
                lsXML = lsXML + "<criteria/>";
            }
            else
            {
                lsTmp = ((IXMLSerializer)mobjCriteria).Serialize();
                // A condition that serializes to nothing is written like a missing one, so it
                // reads back as a null Criteria.
                if (string.IsNullOrEmpty(lsTmp))
                {
                    lsXML = lsXML + "<criteria />";
                }
                else
                {
                    lsXML = lsXML + "<criteria>";
                    lsXML = lsXML + lsTmp;
                    lsXML = lsXML + "</criteria>";
                }
            }
            lsXML = lsXML + ((IXMLSerializer)mcolJoin).Serialize();
            lsXML = lsXML + "</join>";
            return lsXML;
        }

    }

    [DefaultMember("Item")]
    public class CJoinExpressions : IXMLSerializer, IEnumerable
    {

        /// <summary>
        /// Keys are generated lower-case GUID strings, so the same expression can be added twice
        /// under different keys, and entries keep insertion order.
        /// </summary>
        private System.Collections.Specialized.OrderedDictionary mcolJoinExpression = null;

        public CJoinExpressions()
        {
            mcolJoinExpression = new System.Collections.Specialized.OrderedDictionary();
        }
        public void Add(CJoinExpression poJoinExp)
        {
            mcolJoinExpression.Add(Guid.NewGuid().ToString().ToLower(), poJoinExp);
        }
        public bool Exist(int piIndexKey)
        {
            return piIndexKey < mcolJoinExpression.Count;
        }
        public bool Exist(string psIndexKey)
        {
            // Keys are stored lower-case, so this lookup lowers its argument; Item(string) does
            // not, so it finds an entry only when given the key in lower case.
            return mcolJoinExpression.Contains(psIndexKey.ToLower()) == true;
        }


        public CJoinExpression Item(int piIndexKey)
        {
            return (CJoinExpression)mcolJoinExpression[piIndexKey];
        }

        public CJoinExpression Item(string psIndexKey)
        {
            return (CJoinExpression)mcolJoinExpression[psIndexKey];
        }
        public int Count
        {
            get
            {
                return mcolJoinExpression.Count;
            }
        }


        /// <summary>
        /// Yields the stored CJoinExpression objects, not key/value pairs, in insertion order;
        /// Accept loops over this.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return mcolJoinExpression.Values.GetEnumerator();
        }

        public void Remove(int piIndexKey)
        {
            mcolJoinExpression.RemoveAt(piIndexKey);
        }


        public void Remove(string psIndexKey)
        {
            mcolJoinExpression.Remove(psIndexKey.ToLower());
        }



        void IXMLSerializer.Deserialize(string psXML)
        {
            XmlDocument loXMLDoc = null;
            IXMLSerializer loObject = null;

            if (string.IsNullOrEmpty(psXML) || psXML.Trim().Length == 0)
            {
                return;
            }

            loXMLDoc = new XmlDocument();
            loXMLDoc.LoadXml(psXML);
            // Each child element of the joins root is read as a full join and appended under a new
            // key, after any existing entries.
            foreach (XmlNode loXMLNode in loXMLDoc.SelectSingleNode("/joins").ChildNodes)
            {
                loObject = new CJoinExpression();
                loObject.Deserialize(loXMLNode.OuterXml);
                Add((CJoinExpression)loObject);
            }
        }
        string IXMLSerializer.Serialize()
        {
            StringBuilder lsbXml = new StringBuilder();

            // An empty collection is written as a self-closing joins element, which Deserialize
            // reads back as no children.
            if (mcolJoinExpression.Count == 0)
            {
                lsbXml = new StringBuilder("<joins/>");
            }
            else
            {
                lsbXml.Append("<joins>");
                foreach (IXMLSerializer loXMLSerializer in mcolJoinExpression.Values)
                {
                    lsbXml.Append(loXMLSerializer.Serialize());
                }
                lsbXml.Append("</joins>");
            }
            return lsbXml.ToString();
        }
    }


}
