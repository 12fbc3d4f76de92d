/*
 * Holds one search definition (target entity, column set, criteria, joins, sort list, parameters,
 * row limit, and distinct and search modes) and converts it to XML and back. Callers fill the
 * members, then call Prepare. Prepare runs Validate against the schema, then lets CQueryAnalyser
 * check distinct-OID generation, assign ids and set condition field types. Prepare and Deserialize
 * share the prepared flag: Prepare does its work at most once per state, and restoring from XML
 * clears the flag, so a restored search must be prepared again.
 */
using System;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Xml;
using dmsHelper;
using renvevex;

namespace renvevex
{
    // This class inherits the interface IXMLSerializer that is used for serializing/deserializing XML files that are
    //  stored in the AEs, these in term represent the object stream data for all objects.
    public class CQuery : IQuery, IXMLSerializer
    {
        /// <summary>
        /// Column list used when ColumnSet is csCustom. It is created once and only refilled, never
        /// replaced, so a reference taken from Columns stays valid.
        /// </summary>
        private readonly CViewColumns moColumns;
        private ColumnSetEnum meColumnSet;
        /// <summary>
        /// Root filter. It is null when the search has no criteria, and Serialize then writes an
        /// empty criteria element.
        /// </summary>
        private ConditionExpression moCriteria;

        private COrderExpressionList mcolOrderBy;
        private string msEntityName = string.Empty;
        private SearchModeEnum meSearchMode;
        private int miMaxRows;
        private DistinctEnum meDistinct = DistinctEnum.DistinctRows;
        private int miEntityTypeCode;
        private int miPageSize;
        private int miPageNumber;
        private CJoinExpressions mcolJoin;
        private CParameters mcolParameters;

        // Is the query ready?
        private bool mbPrepared;

        /// <summary>
        /// Defaults are all columns, published records, DistinctRows from the field initializer,
        /// and a row limit of -1 written straight into the field without passing through the
        /// MaxRows setter.
        /// </summary>
        public CQuery()
        {
            meColumnSet = ColumnSetEnum.csAll;
            meSearchMode = SearchModeEnum.sPublished;

            moColumns = new CViewColumns();
            mcolOrderBy = new COrderExpressionList();
            mcolJoin = new CJoinExpressions();
            mcolParameters = new CParameters();

            miMaxRows = -1;
        }

        public SearchModeEnum SearchMode
        {
            get { return meSearchMode; }
            set { meSearchMode = value; }
        }

        public ColumnSetEnum ColumnSet
        {
            get { return meColumnSet; }
            set { meColumnSet = value; }
        }

        public CViewColumns Columns
        {
            get { return (moColumns); }
        }

        public ConditionExpression Criteria
        {
            get { return moCriteria; }
            set { moCriteria = value; }
        }

        public CJoinExpressions Joins
        {
            get { return mcolJoin; }
        }

        public COrderExpressionList OrderBy
        {
            get { return (mcolOrderBy); }
        }

        public DistinctEnum Distinct
        {
            get { return meDistinct; }
            set { meDistinct = value; }
        }

        /// <summary>
        ///  Maximum number of rows expected
        /// </summary>
        public int MaxRows
        {
            get { return miMaxRows; }
            // Setting 0 stores 500, so 0 can never be read back. Negative values, including the -1
            // default, pass through unchanged.
            set
            {
                miMaxRows = value;
                // set default limit to 500
                if (miMaxRows == 0)
                {
                    miMaxRows = 500;
                }
            }
        }

        /// <summary>
        ///  Page size of search result
        /// </summary>
        public int PageSize
        {
            get { return miPageSize; }
            set { miPageSize = value; }
        }

        /// <summary>
        ///  Page Number of search result
        /// </summary>
        public int PageNumber
        {
            get { return miPageNumber; }
            set { miPageNumber = value; }
        }

        /// <summary>
        ///  Name of Entity to search on
        /// </summary>
        public string EntityName
        {
            get { return msEntityName; }
            set { msEntityName = value; }
        }

        /// <summary>
        ///  Get Parameters collection
        /// </summary>
        public CParameters Parameters
        {
            get { return mcolParameters; }
        }

        /// <summary>
        /// Validate this query before it's scooped out. Does basic checks: the entity referenced exists,
        /// the attributes exist. Validate also checks for Large Text in a OrderBy, which is not allowed
        /// </summary>
        /// <param name="poDB"></param>
        /// <returns></returns>
        /// 
        public bool Validate(IDB poDB)
        {
            var oDM = poDB.Schema.Entities;
            CFieldList oDR = oDM.GetEntityBySchemaName(msEntityName).Attributes;

            // Looks up the entity by schema name and checks each sort attribute against that
            // entity's fields. The first unknown attribute raises error 8468 with the attribute
            // and entity names. The first large-text attribute raises 8459. Either case returns
            // false without checking the remaining attributes.
            if (mcolOrderBy.Count > 0)
            {
                foreach (COrderExpression oExpr in mcolOrderBy)
                {
                    IField oField = oDR.GetAttributeBySchemaName(oExpr.AttributeName);
                    if (oField == null)
                    {
                        modErrorHandling.RaiseError(modErrorNumbers.ERR_FIELD_DOES_NOT_EXIST, "CQuery:Validate ",
                            new [] { oExpr.AttributeName, msEntityName });
                        return false;
                    }

                    // Error! You cannot order by a Large Text!
                    if (oField.FieldType == DBFieldTypeEnum.ftLargeText)
                    {
                        modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_SORT_ON_LARGETEXT_FIELD, "CQuery:Validate ",
                            Array.Empty<string>());
                        return false;
                    }
                }
            }

            // Custom columns are checked in throw mode and the result is not read, so a bad column
            // stops Validate with an exception rather than a false return.
            if (meColumnSet == ColumnSetEnum.csCustom)
            {
                var oQA = new CQueryAnalyser();
                oQA.HasValidColumns(poDB, this, ErrorModeEnum.ThrowException);
            }

            return true;
        }

        /// <summary>
        /// Prepare this query before it's scooped out.
        /// </summary>
        /// <param name="poDB"></param>
        /// <returns></returns>
        /// 
        public bool Prepare(IDB poDB)
        {
            // After a successful Prepare, further calls return true and do nothing. Only
            // Deserialize resets the flag.
            if (mbPrepared == true) return true;

            if (Validate(poDB) == false)
            {
                return false;
            }

            var moQueryAnalyser = new CQueryAnalyser();

            // Check if recursive queries are applicable
            if (moQueryAnalyser.CanGenerateDistinctOIDs(poDB, this) == false)
            {
                // Error 8469 has no arguments. The flag stays false, so Prepare can be called
                // again.
                modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_GENERATE_DISTINCT_OID, "CQuery:Prepare",
                    Array.Empty<string>());
                return false;
            }

            // The analyser steps run in this order: ids are assigned first, then condition field
            // types are set. The flag is true only when both steps succeed.
            mbPrepared = moQueryAnalyser.AssignIdsToQuery(poDB, this);

            // Set condition's attribute FIELD TYPE
            mbPrepared = mbPrepared && moQueryAnalyser.SetConditionAttributeType(poDB, this);

            return (mbPrepared);
        }

        // Returns the identifier assigned to the entity this query wants to retrieve
        int IQuery.EntityTypeCode
        {
            get { return miEntityTypeCode; }
        }

        // Returns the maximum number of rows expected
        int IQuery.MaxRows
        {
            // Reads the field directly, so it reports -1 until MaxRows or Deserialize sets a
            // value.
            get { return miMaxRows; }
        }

        int IQuery.SearchMode
        {
            // Exposes the search mode as its integer value, the same number Serialize writes as
            // searchmode.
            get { return (int)meSearchMode; }
        }

        #region IXMLSerializer base implementation

        void IXMLSerializer.Deserialize(string psXML)
        {
            // Only a non-empty, whitespace-only string returns silently and leaves the object
            // unchanged. Null or empty input reaches LoadXml, fails there and is reported as error
            // 8483.
            if (string.IsNullOrEmpty(psXML) == false && psXML.Trim().Length == 0)
            {
                return;
            }

            string sError = string.Empty;
            var oDoc = new XmlDocument();
            bool isValidXML;
            try
            {
                oDoc.LoadXml(psXML);
                isValidXML = true;
            }
            catch (Exception ex)
            {
                isValidXML = false;
                sError = ex.Message;
            }

            if (isValidXML == false)
            {
                // The parser's message is passed as the error's only argument, and no state has
                // been changed at this point.
                modErrorHandling.RaiseError(modErrorNumbers.ERR_QUERY_XML_PARSE,
                    "CQuery:IXMLSerializer_Deserialize",
                    new [] { sError });
                return;
            }

            // Set the top element
            XmlNode xmlNode = oDoc.SelectSingleNode("/query");

            // The entity, maxrows and columnset attributes are read without null checks, so each
            // must be present on the root element. maxrows goes straight into the field, skipping
            // the setter's 0-to-500 rule.
            msEntityName = (xmlNode.Attributes.GetNamedItem("entity")).InnerText;
            miMaxRows = Convert.ToInt32((xmlNode.Attributes.GetNamedItem("maxrows")).InnerText);

            XmlNode attrib = xmlNode.Attributes.GetNamedItem("distinctmode");

            // A missing distinctmode gives DistinctOIDs, not the DistinctRows default of a new
            // CQuery, so XML without this attribute restores to a different mode than a fresh
            // object has.
            if (attrib == null)
            {
                meDistinct = DistinctEnum.DistinctOIDs;
            }
            else
            {
                meDistinct = (DistinctEnum) Convert.ToInt32(attrib.InnerText);
            }

            meColumnSet = (ColumnSetEnum) Convert.ToInt32((xmlNode.Attributes.GetNamedItem("columnset")).InnerText);

            attrib = xmlNode.Attributes.GetNamedItem("searchmode");
            if (attrib == null)
            {
                meSearchMode = SearchModeEnum.sPublished;
            }
            else
            {
                meSearchMode = (SearchModeEnum) Convert.ToInt32(attrib.InnerText);
            }

            // Each child section is optional. When a section is absent, the matching collection
            // keeps whatever it held before rather than being cleared.
            xmlNode = oDoc.SelectSingleNode("/query/columnset");
            if (xmlNode != null)
            {
                ((IXMLSerializer) moColumns).Deserialize(xmlNode.OuterXml);
            }

            xmlNode = oDoc.SelectSingleNode("/query/criteria");
            if (xmlNode != null)
            {
                // Three cases: a criteria element with children rebuilds the filter from its
                // conditionexpression child; an empty criteria element sets the filter to null; no
                // criteria element leaves the current filter in place.
                if (xmlNode.ChildNodes.Count > 0)
                {
                    xmlNode = oDoc.SelectSingleNode("/query/criteria/conditionexpression");
                    moCriteria = new ConditionExpression();
                    ((IXMLSerializer) moCriteria).Deserialize(xmlNode.OuterXml);
                }
                else
                {
                    moCriteria = null;
                }
            }

            xmlNode = oDoc.SelectSingleNode("/query/joins");
            if (xmlNode != null)
            {
                ((IXMLSerializer) mcolJoin).Deserialize(xmlNode.OuterXml);
            }

            xmlNode = oDoc.SelectSingleNode("/query/orderby");
            if (xmlNode != null)
            {
                ((IXMLSerializer) mcolOrderBy).Deserialize(xmlNode.OuterXml);
            }

            xmlNode = oDoc.SelectSingleNode("/query/parameters");
            if (xmlNode != null)
            {
                ((IXMLSerializer) mcolParameters).Deserialize(xmlNode.OuterXml);
            }

            mbPrepared = false;
        }

        string IXMLSerializer.Serialize()
        {
            var esReturn = string.Empty;
            // Root attributes are written in the order entity, maxrows, distinctmode, columnset,
            // searchmode, with enums as integers. For example, a MaxRows set to 0 is stored as 500
            // and written as maxrows="500".
            esReturn = "<query entity=\"" + System.Security.SecurityElement.Escape(msEntityName) + "\" maxrows=\"" + miMaxRows.ToString() + "\" distinctmode=\"" +
                       ((int) meDistinct).ToString() + "\" columnset=\"" +
                       ((int) meColumnSet).ToString() + "\" searchmode=\"" + ((int) meSearchMode).ToString() + "\">";
            var oXMLSerializer = (IXMLSerializer) moColumns;
            esReturn += oXMLSerializer.Serialize();

            // Null criteria and criteria that serialize to an empty string both become an empty
            // criteria element, which Deserialize reads back as null.
            if (moCriteria == null)
            {
                esReturn += "<criteria />";
            }
            else
            {
                oXMLSerializer = moCriteria;
                var assignCriteria = oXMLSerializer.Serialize();

                if (string.IsNullOrEmpty(assignCriteria) == true)
                {
                    esReturn += "<criteria />";
                }
                else
                {
                    esReturn += "<criteria>";
                    esReturn += assignCriteria;
                    esReturn += "</criteria>";
                }
            }

            // Joins, sort list and parameters each write their own markup. Deserialize looks them
            // up again as joins, orderby and parameters children of query.
            oXMLSerializer = mcolJoin;
            esReturn += oXMLSerializer.Serialize();

            oXMLSerializer = mcolOrderBy;
            esReturn += oXMLSerializer.Serialize();

            // Paramenters
            oXMLSerializer = mcolParameters;
            esReturn += oXMLSerializer.Serialize();

            esReturn += "</query>";
            return (esReturn);
        }

        #endregion
    }
}
