using System;
using System.Collections.Generic;
using System.Text;
using System.Collections.Specialized;
using System.Data;
using System.Xml.XPath;
using System.Xml;
using System.Reflection;
using System.Runtime.InteropServices;

using dmsHelper;

namespace renvevex
{
public class CAttributeChange : dmsHelper.ILeaf, IXMLSerializer
{
    /// <summary>
    /// CAttributeChange encaspulates a modification to a database attribute. 
    /// 
    /// It stores the name of the attribute, the before and after values of 
    /// the attribute and finally the datatype of the attribute. Because 
    /// CMylibDynamicRecord works with variants, field types, such as a LONG
    /// are stored in the CAttributeChange as INTEGER this causes false alerts
    /// to be generated when callout filters use attribute change expressions.
    /// 
    /// The solution is to store here, in CAttributeChange, the datatypes of
    /// attributes in order to do safe type conversions within this class,
    /// thus avoiding tracking attributes with INTEGER (but really long) values.
    /// </summary>

    //the name of the attribute
    private string msAttributeName = String.Empty;

    //the values
    private object mvFromValue;
    private object mvToValue;

    //the datatype of the values
    private DBFieldTypeEnum meAttributeType;

    //flags to hold the nullity of the values.
    private bool mbFromIsNull;
    private bool mbToIsNull;


    public CAttributeChange()
    {
        //when we create a new attribute
        //we set the values to null
        //and we set the data type to unknown.

        meAttributeType = DBFieldTypeEnum.ftUnknown;

        mbFromIsNull = true;
        mbToIsNull = true;

        mvToValue = null;
        mvFromValue = null;
    }


    public string AttributeName
    {
        get
        {

            return msAttributeName;
        }

        set
        {
            msAttributeName = value;
        }
    }


    public object ToValue
    {
        get
        {
            return mvToValue;
        }

        set
        {
            if (value == null)
            {
                mbToIsNull = true;
                mvToValue = null;
            }
            else
            {
                mvToValue = SetValue(value);
                mbToIsNull = false;
            }
        }
    }


    //indicates if the attribute is bound to a result, or not
    public bool IsToValueNull
    {

        get
        {
            return mbToIsNull;
        }

    }


    public object FromValue
    {
        get
        {
            return mvFromValue;
        }

        set
        {
            if (object.Equals(value, null))
            {
                mbFromIsNull = true;
                mvFromValue = null;
            }
            else
            {
                mvFromValue = SetValue(value);
                mbFromIsNull = false;
            }
        }
    }


    //indicates if the attribute is bound to a result, or not
    public bool IsFromValueNull
    {
        get
        {
            return mbFromIsNull;
        }

    }


    public DBFieldTypeEnum AttributeType
    {
        get
        {

            return meAttributeType;

        }
        set
        {

            if (meAttributeType == DBFieldTypeEnum.ftUnknown & value != DBFieldTypeEnum.ftUnknown)
            {
                meAttributeType = value;
                //if the client configuration data is not up-to-date
                //it may happen that a data type for an attribute
                //is set to unknown which later is corrected. In that
                //case we need to re-evaluate the see whether conversion also should take
                //place

                if (!mbToIsNull)
                {
                    mvToValue = SetValue(mvToValue);
                }

                if (!mbFromIsNull)
                {
                    mvFromValue = SetValue(mvFromValue);
                }
            }
            meAttributeType = value;
        }
    }


    //performs a safe conversion of variant values depending on the current data type
    //for the attribute

    private object SetValue(object pvValue)
    {

        object vValue = null;

        //attempt a save conversion of the value according
        //to the data type of the attribute. Conversions are difficult between
        //numeric data types - one value occupies much more memory than the other.
        //e.g. a long cannot be stored in a short.

        //conversion between different flavours of numeric types failed as well.


        switch (meAttributeType)
        {

            case DBFieldTypeEnum.ftUnknown:

                //just return the pure original value
                vValue = pvValue;
                break;

            case DBFieldTypeEnum.ftInteger:
            case DBFieldTypeEnum.ftLookup:
            case DBFieldTypeEnum.ftIdentity:
            case DBFieldTypeEnum.ftOwner:
            case DBFieldTypeEnum.ftCreator:
            case DBFieldTypeEnum.ftEditor:
            case DBFieldTypeEnum.ftEnumerator:
            case DBFieldTypeEnum.ftBitMask:


                //is anything other than a string.             
                vValue = Convert.ToInt32(pvValue);
                break;


            case DBFieldTypeEnum.ftDouble:
                vValue = Convert.ToDouble(pvValue);
                break;



            case DBFieldTypeEnum.ftDate:
            case DBFieldTypeEnum.ftTime:
            case DBFieldTypeEnum.ftDateTime:
                vValue = Convert.ToDateTime(pvValue);
                break;



            case DBFieldTypeEnum.ftYesNo:
                vValue = Convert.ToBoolean(pvValue);
                break;



            case DBFieldTypeEnum.ftCurrency:
                vValue = Convert.ToDecimal(pvValue);
                break;



            case DBFieldTypeEnum.ftPicklist:
            case DBFieldTypeEnum.ftString:
            case DBFieldTypeEnum.ftText:
                //textual datatypes we convert to a string.
                vValue = Convert.ToString(pvValue);
                break;



            default:
                //nothing
                break;

        }

        return vValue;

    }


    //core implemenation of Visitor Acceptance
    public bool Accept(dmsHelper.IVisitor poVisitor)
    {
        return poVisitor.Visit(this);
    }

    //IXMLSerializer methods - very much like the ISerializable methods except they
    //serialize and deserialize to an XML String and not a Stream
    public void Deserialize(string psXML)
    {
        if (!String.IsNullOrWhiteSpace(psXML))
        {
            // delegate the deserialization of the XML to an XMLDocument
            XmlDocument odoc = new XmlDocument();
            odoc.LoadXml(psXML);

            // select the main node
            XmlNode onode = odoc.SelectSingleNode("/attributechange");

            msAttributeName = onode.Attributes.GetNamedItem("attributename").InnerText;
            meAttributeType = (DBFieldTypeEnum)Convert.ToInt32(onode.Attributes.GetNamedItem("attributetype").InnerText);
            mbFromIsNull = Convert.ToInt32(onode.Attributes.GetNamedItem("fromanyvalue").InnerText) != 0;
            mbToIsNull = Convert.ToInt32(onode.Attributes.GetNamedItem("toanyvalue").InnerText) != 0;
            mvFromValue = mbFromIsNull ? null : this.DecodeValue(meAttributeType, onode.Attributes.GetNamedItem("fromvalue").InnerText);
            mvToValue = mbToIsNull ? null : this.DecodeValue(meAttributeType, onode.Attributes.GetNamedItem("tovalue").InnerText);
        }
    }

    public string Serialize()
    {
        // serialize the attribute change to an XML string
        return "<attributechange attributename=\"" + msAttributeName
            + "\" attributetype= \"" + Convert.ToInt32(meAttributeType).ToString() + "\" fromanyvalue = \""
            + Convert.ToInt32(mbFromIsNull).ToString() + "\" fromvalue = \"" + EncodeValue(mvFromValue)
            + "\" toanyvalue = \"" + Convert.ToInt32(mbToIsNull).ToString() + "\" tovalue = \"" + EncodeValue(mvToValue) + "\"/>";
    }


    private object DecodeValue(DBFieldTypeEnum peAttributeDataType, string psEncodedValue)
    {
        object vValue = null;
        string sValue = string.Empty;
        DbGenericDecoder odecoder = new DbGenericDecoder();

        switch (peAttributeDataType)
        {
            case DBFieldTypeEnum.ftPicklist:
            case DBFieldTypeEnum.ftString:
            case DBFieldTypeEnum.ftText:

                if (string.IsNullOrEmpty(psEncodedValue))
                {
                    vValue = "";
                    break;
                }
                sValue = psEncodedValue;
                sValue = odecoder.DecodeString(sValue, "&gt;", ">");
                sValue = odecoder.DecodeString(sValue, "&lt;", "<");
                sValue = odecoder.DecodeString(sValue, "&quot;", "\"");
                sValue = odecoder.DecodeString(sValue, "&amp;", "&");
                sValue = odecoder.DecodeString(sValue, "%%CRLF%%", Environment.NewLine);

                //reverse the escape sequences for line feeds and carriage
                //returns so that the original value can be restored.
                sValue = odecoder.DecodeString(sValue, "\\n", "\r");
                sValue = odecoder.DecodeString(sValue, "\\t", "\t");
                sValue = odecoder.DecodeString(sValue, "\\\\", "\\");

                vValue = sValue;
                break;

            case DBFieldTypeEnum.ftInteger:
            case DBFieldTypeEnum.ftLookup:
            case DBFieldTypeEnum.ftIdentity:
            case DBFieldTypeEnum.ftOwner:
            case DBFieldTypeEnum.ftCreator:
            case DBFieldTypeEnum.ftEditor:
            case DBFieldTypeEnum.ftEnumerator:
            case DBFieldTypeEnum.ftBitMask:

                //no conversion needed by the decoder - code stands alone.
                vValue = Convert.ToInt32(psEncodedValue);
                break;


            case DBFieldTypeEnum.ftYesNo:
                vValue = odecoder.DecodeBoolean(psEncodedValue);
                break;



            case DBFieldTypeEnum.ftDate:
            case DBFieldTypeEnum.ftTime:
            case DBFieldTypeEnum.ftDateTime:
                vValue = odecoder.DecodeDate(psEncodedValue);
                break;



            case DBFieldTypeEnum.ftDouble:
                vValue = odecoder.DecodeDecimal(psEncodedValue);
                break;



            case DBFieldTypeEnum.ftCurrency:
                vValue = odecoder.DecodeCurrency(psEncodedValue);
                break;



        }

        return vValue;
    }


    private string EncodeValue(object pvValue)
    {
        string sValue = String.Empty;
        DbGenericEncoder odecoder = new DbGenericEncoder();

        if (pvValue is Int16 | pvValue is Int32)
        {
            sValue = Convert.ToString(pvValue);
        }
        else if (pvValue is String)
        {
            sValue = odecoder.XmlEncodeString(Convert.ToString(pvValue));
        }
        else if (pvValue is Boolean)
        {
            sValue = odecoder.EncodeBoolean(Convert.ToBoolean(pvValue));
        }
        else if (pvValue is System.DateTime)
        {
            sValue = odecoder.EncodeDate(Convert.ToDateTime(pvValue));
        }
        else if (pvValue is Decimal)
        {
            sValue = odecoder.EncodeDecimal(Convert.ToDecimal(pvValue));
        }
        else if (pvValue is Double)
        {
            sValue = odecoder.EncodeDouble(Convert.ToDouble(pvValue));
        }
        else if (pvValue is Single)
        {
            sValue = odecoder.EncodeSingle((Single)Convert.ToDecimal(pvValue));
        }

        return sValue;
    }


}


public class CAttributeChangeExpression : ICalloutEventFilter, IXMLSerializer, dmsHelper.IComposite
{

    //the list of attributes to monitor for changes
    private CAttributeChangeList mcolAttributeChangeList;
    private CAttributeChangeExpressions mcolAttributeChangeExps;


    private LogicalOperatorEnum meLogicalOperator;


    public CAttributeChangeList Attributes
    {
        get
        {
            return mcolAttributeChangeList;
        }
    }


    public CAttributeChangeExpressions AttributeChangeExpressions
    {
        get
        {
            return mcolAttributeChangeExps;
        }
    }


    public LogicalOperatorEnum LogicalOperator
    {
        get
        {

            return meLogicalOperator;
        }
        set
        {
            meLogicalOperator = value;
        }
    }


    string ICalloutEventFilter.MetadataXML
    {
        get
        {
            return GetXML();
        }
    }

    public CAttributeChangeExpression()
    {
        mcolAttributeChangeList = new CAttributeChangeList();
        mcolAttributeChangeExps = new CAttributeChangeExpressions();

        meLogicalOperator = LogicalOperatorEnum.dloAnd;
    }

    private string GetXML()
    {

        if (mcolAttributeChangeList.Count > 0 | mcolAttributeChangeExps.Count > 0)
        {
            return "<attributechangeexpression" + " logicaloperator=\"" + Convert.ToInt32(meLogicalOperator).ToString() + "\">"
                + ((IXMLSerializer)mcolAttributeChangeExps).Serialize()
                + ((IXMLSerializer)mcolAttributeChangeList).Serialize()
                + "</attributechangeexpression>";
        }
        else
        {
            return string.Empty;
        }
    }


    public void Deserialize(string psXML)
    {

        if (!String.IsNullOrWhiteSpace(psXML))
        {
            // delegate the deserialization of the XML to an XMLDocument
            XmlDocument odoc = new XmlDocument();
            odoc.LoadXml(psXML);

            // select the main node
            XmlNode onode = odoc.SelectSingleNode("/attributechangeexpression");

            meLogicalOperator = (LogicalOperatorEnum)Convert.ToInt32(onode.Attributes.GetNamedItem("logicaloperator").InnerText);

            //delegate the deserialization to the child objects
            onode = onode.SelectSingleNode("/attributechangeexpression/attributechangeexpressions");
            ((IXMLSerializer)mcolAttributeChangeExps).Deserialize(onode.OuterXml);

            onode = onode.SelectSingleNode("/attributechangeexpression/attributechangelist");
            ((IXMLSerializer)mcolAttributeChangeList).Deserialize(onode.OuterXml);
        }
    }

    public string Serialize()
    {
        // serialize the attribute change expression to an XML string
        return GetXML();
    }

    //core implemenation of Visitor Acceptance
    public bool Accept(IVisitor poVisitor)
    {
        bool bSuccess = false;

        if (poVisitor.VisitEnter(this))
        {
            bSuccess = poVisitor.VisitLeave(this);
        }

        return bSuccess;
    }



}


/// <summary>
/// A collection of attribute change expressions.
/// </summary>
[DefaultMember("Item")]
public class CAttributeChangeExpressions : IXMLSerializer, System.Collections.IEnumerable
{
    private OrderedDictionary mcolAttributeChangeExpression;
    private int miCounter;


    //Add
    public void Add(CAttributeChangeExpression poAttributeChangeExp)
    {
        miCounter++;
        mcolAttributeChangeExpression.Add(miCounter.ToString().ToLower(), poAttributeChangeExp);
    }


    //Exist Numeric Key
    public bool Exist(int piIndexKey)
    {


        try
        {
            var _ = mcolAttributeChangeExpression[piIndexKey];
        }
        catch
        {
            return false;
        }

        return true;
    }


    //Exist String Key
    public bool Exist(string psIndexKey)
    {

        return mcolAttributeChangeExpression.Contains(psIndexKey);

    }


    //Remove Numeric Key
    public void Remove(int piIndexKey)
    {
        mcolAttributeChangeExpression.RemoveAt(piIndexKey);
    }


    //Remove String Key
    public void Remove(string psIndexKey)
    {
        mcolAttributeChangeExpression.Remove(psIndexKey.ToLower());
    }


    //Item Numeric Key
    public CAttributeChangeExpression Item(int piIndexKey)
    {
        return (CAttributeChangeExpression)mcolAttributeChangeExpression[piIndexKey];
    }

    //Item String Key
    public CAttributeChangeExpression Item(string psIndexKey)
    {
        return (CAttributeChangeExpression)mcolAttributeChangeExpression[psIndexKey];
    }


    public int Count
    {

        get
        {
            return mcolAttributeChangeExpression.Count;
        }
    }


    public System.Collections.IEnumerator GetEnumerator()
    {
        return this.mcolAttributeChangeExpression.Values.GetEnumerator();
    }


    //Constructor
    public CAttributeChangeExpressions()
    {
        mcolAttributeChangeExpression = new OrderedDictionary();
    }



    //Interface methods
    void IXMLSerializer.Deserialize(string psXML)
    {
        if (!String.IsNullOrWhiteSpace(psXML))
        {
            // delegate the deserialization of the XML to an XMLDocument
            XmlDocument odoc = new XmlDocument();
            odoc.LoadXml(psXML);


            // select the many attribute change expressions
            XmlNodeList onodes = odoc.SelectSingleNode("/attributechangeexpressions").ChildNodes;

            // loop through each node, create a new attribute change expression
            // and call deserialize

            foreach (XmlNode onode in onodes)
            {
                IXMLSerializer o = new CAttributeChangeExpression();
                o.Deserialize(onode.OuterXml);
                this.Add((CAttributeChangeExpression)o);
            }
        }
    }

    string IXMLSerializer.Serialize()
    {
        StringBuilder string_bldr = new StringBuilder();
        if ((this.mcolAttributeChangeExpression.Count == 0))
        {
            string_bldr = new StringBuilder("<attributechangeexpressions/>");
        }
        else
        {
            string_bldr.Append("<attributechangeexpressions>");
            foreach (IXMLSerializer xml_serializer in this.mcolAttributeChangeExpression.Values)
            {
                // append the serialized representation of the filter instance
                string_bldr.Append(xml_serializer.Serialize());
            }
            string_bldr.Append("</attributechangeexpressions>");
        }
        return string_bldr.ToString();
    }
}


/// <summary>
/// CAttributeChangeList class - a strongly typed collection of CAttributeChange instances.
/// 
/// This is used by the callout's event filter to record the attributes of interest on
/// each record. Changes to these attributes will determine whether the callout fires or not.
/// 
/// </summary>

[DefaultMember("Item")]
public class CAttributeChangeList : IXMLSerializer, System.Collections.IEnumerable
{
    //the ordered attribute change dictionary
    OrderedDictionary mcolAttributeChange;
    int mlCounter;

    //log Change
    public void LogChange(string psAttributeSchemaName, DBFieldTypeEnum peAttributeType, object pvFromValue, object pvToValue)
    {
        //if there is no change log lets not log
        if (object.Equals(pvFromValue, pvToValue)) return;

        bool bFirstChange = false;
        CAttributeChange oAttributeChange = null;

        if (!Exist(psAttributeSchemaName))
        {
            oAttributeChange = new CAttributeChange();
            oAttributeChange.AttributeName = psAttributeSchemaName;
            oAttributeChange.AttributeType = peAttributeType;
            oAttributeChange.FromValue = pvFromValue;
            bFirstChange = true;
        }
        else
        {
            //get it out of the collection

            oAttributeChange = (CAttributeChange)mcolAttributeChange[psAttributeSchemaName.ToLower()];

            //make sure we have a change.
            if (object.Equals(oAttributeChange.FromValue, pvToValue))
            {
                Remove(psAttributeSchemaName);
                return;
            }

        }

        //finally set the new value

        //'Store the new values
        oAttributeChange.ToValue = pvToValue;


        if (bFirstChange)
        {
            Add(oAttributeChange, oAttributeChange.AttributeName);
        }


    }

    //Add
    public void Add(CAttributeChange poAttributeChange, string psKey)
    {
        mlCounter = mlCounter + 1;

        if (string.IsNullOrEmpty(psKey))
        {
            mcolAttributeChange.Add(mlCounter.ToString().ToLower(), poAttributeChange);
        }
        else if (!Exist(psKey))
        {
            mcolAttributeChange.Add(psKey.ToLower(), poAttributeChange);
        }
        else
        {
            //update instead of add
            CAttributeChange oUpdate = (CAttributeChange)mcolAttributeChange[psKey.ToLower()];
            oUpdate.AttributeName = poAttributeChange.AttributeName;
            oUpdate.AttributeType = poAttributeChange.AttributeType;
            oUpdate.FromValue = poAttributeChange.FromValue;
            oUpdate.ToValue = poAttributeChange.ToValue;
        }

    }



    //Exist Numeric Key
    public bool Exist(int piIndexKey)
    {


        try
        {
            var _ = mcolAttributeChange[piIndexKey];
        }
        catch
        {
            return false;
        }

        return true;
    }

    public bool Exist(string pvIndexKey)
    {
        return mcolAttributeChange.Contains(pvIndexKey.ToLower());
    }


    //Remove
    public void Remove(int piIndexKey)
    {
        mcolAttributeChange.RemoveAt(piIndexKey);
    }

    public void Remove(string psIndexKey)
    {
        mcolAttributeChange.Remove(psIndexKey.ToLower());
    }


    //Clear
    public void Clear()
    {
        if (mcolAttributeChange != null)
        {
            mcolAttributeChange.Clear();
        }
        else
        {
            mcolAttributeChange = new OrderedDictionary();
        }
    }


    //Item Numeric Key
    public CAttributeChange Item(int piIndexKey)
    {
        return (CAttributeChange)mcolAttributeChange[piIndexKey];
    }

    //Item String Key
    public CAttributeChange Item(string pvIndexKey)
    {
        return (CAttributeChange)mcolAttributeChange[pvIndexKey.ToLower()];
    }

    //Count
    public int Count
    {

        get
        {
            return mcolAttributeChange.Count;
        }
    }

    public System.Collections.IEnumerator GetEnumerator()
    {
        return this.mcolAttributeChange.Values.GetEnumerator();
    }


    //Constructor
    public CAttributeChangeList()
    {
        mcolAttributeChange = new OrderedDictionary();
    }



    //Interface methods
    public void Deserialize(string psXML)
    {
        if (!String.IsNullOrWhiteSpace(psXML))
        {
            // delegate the deserialization of the XML to an XMLDocument
            XmlDocument odoc = new XmlDocument();
            odoc.LoadXml(psXML);


            // select the many attribute changes
            XmlNodeList onodes = odoc.SelectSingleNode("/attributechangelist").ChildNodes;

            // loop through each node, create a new attribute change
            // and call deserialize

            foreach (XmlNode onode in onodes)
            {
                IXMLSerializer o = new CAttributeChange();
                o.Deserialize(onode.OuterXml);
                this.Add((CAttributeChange)o, "");
            }
        }
    }

    public string Serialize()
    {
        StringBuilder string_bldr = new StringBuilder();
        if ((this.mcolAttributeChange.Count == 0))
        {
            string_bldr = new StringBuilder("<attributechangelist/>");
        }
        else
        {
            string_bldr.Append("<attributechangelist>");
            foreach (IXMLSerializer xml_serializer in this.mcolAttributeChange.Values)
            {
                // append the serialized representation of the filter instance
                string_bldr.Append(xml_serializer.Serialize());
            }
            string_bldr.Append("</attributechangelist>");
        }
        return string_bldr.ToString();
    }
}




    /// <summary>
    /// Audit Manager Class added to handle security checks on
    /// Audit Trail / Event manipulation methods.
    /// </summary>
public class CAuditManager
{


    private IDB moDB;

    public IDB DB
    {
        get
        {
            return moDB;

        }
        set
        {
            moDB = value;
        }

    }

    /// <summary>
    /// Checks for the User's permission to delete audit records 
    /// before deleting the record passed
    /// </summary>
    public bool DeleteAuditRecord(IEntity poAuditRecord, string psReason)
    {

        bool DeleteAuditRecord = false;
        IPersistData oPersist = null;

        CAuthorizationManager oAuthorizationManager = new CAuthorizationManager();

        //Check for permissions
        if (oAuthorizationManager.AllowAccess(moDB.Session.WhoAmI, PrivilegeGroupEnum.pPurgeAuditTrail) == 0)
        {

            if (moDB is CMasterDB)
            {
                modAuditTrail.AuditEvent(moDB, 4002.ToString(), EventGroupEnum.egDelete, 0, 0, EventResultEnum.erPermissionDenied);
            }
            else
            {
                modAuditTrail.AuditEvent(moDB, 5048.ToString(), EventGroupEnum.egDelete, 0, 0, EventResultEnum.erPermissionDenied);
            }

            //We do not have permission to delete AuditTrail records
            modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_DELETE_AUDIT_TRAIL, "CAuditManager:DeleteAuditRecord");
            return DeleteAuditRecord;

        }

        if (poAuditRecord.EntityTypeCode != 12)
        {   //invalid param
            throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
        }

        if (poAuditRecord is CEntityProxy) oPersist = (IPersistData)((CEntityProxy)poAuditRecord).GetEntity(moDB);
        else if (poAuditRecord is CAuditRecord) oPersist = (IPersistData)poAuditRecord;
        else throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));

        oPersist.PersistContext = (IPersistContext)moDB;
        oPersist.Delete();

        if (oPersist.Status == ObjectStatus.osDeleted)
        {
            if (moDB is CMasterDB)
            {
                modAuditTrail.AuditEvent(moDB, 4002.ToString(), EventGroupEnum.egDelete, 0, 0, EventResultEnum.erSuccess, psReason);
            }
            else
            {
                modAuditTrail.AuditEvent(moDB, 5048.ToString(), EventGroupEnum.egDelete, 0, 0, EventResultEnum.erSuccess, psReason);
            }
            DeleteAuditRecord = true;
        }
        return DeleteAuditRecord;

    }



    /// <summary>
    /// Bulk retrieval of Audit Trail records. Only users with the 'Audit WorkArea'
    /// privilege can bulk retrieve Audit Trail records
    /// </summary>
    /// <param name="poQuery">Valid CQuery object that contains a query filter.</param>
    /// <returns>Instance of CAuditTrail</returns>
    public CAuditTrail BulkRetriveAuditRecords(CQuery poQuery)
    {

        CAuditTrail oRecords = null;
        CAuthorizationManager oAuthorizationManager = new CAuthorizationManager();

        //Check for permissions
        if (oAuthorizationManager.AllowAccess(moDB.Session.WhoAmI, PrivilegeGroupEnum.pViewAuditTrail) == 0)
        {
            //'We do not have permission to bulk view AuditTrail records
            modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_VIEW_AUDIT_TRAIL, "CAuditManager:BulkRetriveAuditRecords");
            return oRecords;
        }

        oRecords = new CAuditTrail();
        ((IObjectRepository)oRecords).Init((IPersistContext)moDB);
        ((IObjectRepository)oRecords).Filter = poQuery;
        return oRecords;

    }

    /// <summary>
    /// Retrieves a collection of configured Audit events fom tblAuditEvent
    /// </summary>
    public CAuditEventList BulkRetriveAuditEvent(CQuery poQuery)
    {

        var oAuditEvents = new CAuditEventList();

        ((IObjectRepository)oAuditEvents).Init((IPersistContext)moDB);
        ((IObjectRepository)oAuditEvents).Filter = poQuery;

        return oAuditEvents;

    }

    /// <summary>
    /// Persists the AuditRecord into the database. If the Audit record
    /// does not exist a new AuditRecord will be created else the 
    /// existing record would be updated
    /// </summary>
    /// <returns>ID of the saved audit record</returns>
    public int SaveAuditRecord(CAuditRecord poAuditRecord)
    {

        if (poAuditRecord.AppType.Value == 6)
        {
            //DMS 6 events that are not saved
            if (poAuditRecord.EventCode.Value == 1001 ||
                poAuditRecord.EventCode.Value == 1002 ||
                poAuditRecord.EventCode.Value == 1004 ||
                poAuditRecord.EventCode.Value == 1005)
            {
                return 0;
            }
        }

        IPersistData oPersist = poAuditRecord;


        // verify whether the audit record to save is a new or an existing one.
        if (oPersist.Status == ObjectStatus.osNew)
        {
            // if it is new, call insert
            oPersist.PersistContext = (IPersistContext)moDB;
            oPersist.Insert();
        }
        else
        {
            // call update
            oPersist.Update();
        }

        // get the identifier of the historical record
        return Convert.ToInt32(oPersist.ID);

    }

    public int SaveAuditEvent(CAuditEvent poAuditEvent)
    {
        int SaveAuditEvent = 0;

        IPersistData oPersist = poAuditEvent;

        if (oPersist.Status == ObjectStatus.osNew)
        {
            oPersist.PersistContext = (IPersistContext)moDB;
            oPersist.Insert();
        }
        else
        {

            // call update
            CAuthorizationManager oAuthorizationManager = new CAuthorizationManager();

            //Check for permissions
            if (oAuthorizationManager.AllowAccess(moDB.Session.WhoAmI, PrivilegeGroupEnum.pManageAuditEvents) == 0)
            {

                // user does not have permissions to alter audit events, report previously recorded event code.

                modAuditTrail.AuditEvent(moDB, 5040.ToString(), EventGroupEnum.egOthers, Convert.ToInt32(oPersist.ID), 47, EventResultEnum.erPermissionDenied);
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_MODIFY_AUDITEVENT, "CAuditManager:SaveAuditEvent");
                return SaveAuditEvent;
            }

            // no, update the audit event
            oPersist.Update();
        }

        SaveAuditEvent = Convert.ToInt32(oPersist.ID);

        //refresh the audit events cache.
        moddmsHelper.GetDBCache(moDB).Remove("AUDITED_EVENTS");

        return SaveAuditEvent;

    }

    /// <summary>
    /// Deletes the audit event.
    /// </summary>
    /// <returns>True if successful</returns>
    public bool DeleteAuditEvent(IEntity poAuditEvent, string psReason)
    {
        bool DeleteAuditEvent;

        IPersistData oPersist = null;

        CAuthorizationManager oAuthorizationManager = new CAuthorizationManager();

        //Check for permissions
        if (oAuthorizationManager.AllowAccess(moDB.Session.WhoAmI, PrivilegeGroupEnum.pManageAuditEvents) == 0)
        {
            // user does not have permissions to alter audit events, report previously recorded event code.
            modAuditTrail.AuditEvent(moDB, 5040.ToString(), EventGroupEnum.egOthers, 47, poAuditEvent.EntityID, EventResultEnum.erPermissionDenied);
            modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_MODIFY_AUDITEVENT, "CAuditManager:DeleteAuditEvent");
            return false;
        }

        if (poAuditEvent.EntityTypeCode != 47)
        {   //invalid param
            throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
        }

        if (poAuditEvent is CEntityProxy) oPersist = (IPersistData)((CEntityProxy)poAuditEvent).GetEntity(moDB);
        else if (poAuditEvent is CAuditEvent) oPersist = (IPersistData)poAuditEvent;
        else throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));

        oPersist.PersistContext = (IPersistContext)moDB;
        oPersist.Delete();
        DeleteAuditEvent = oPersist.Status == ObjectStatus.osDeleted;

        //refresh the audit events cache.
        moddmsHelper.GetDBCache(moDB).Remove("AUDITED_EVENTS");

        return DeleteAuditEvent;

    }



    /// <summary>
    /// Retreives an audit event from the database based on the event ID passed
    /// </summary>
    /// <param name="plEventID">Event ID</param>
    /// <returns>Instance of CAuditEvent</returns>
    public CAuditEvent RetriveAuditEvent(int plEventID)
    {
        CAuditEventList oCAuditEventList = null;
        CAuditEvent oAuditEvent = null;

        oCAuditEventList = new CAuditEventList();
        ((IObjectRepository)oCAuditEventList).Init((IPersistContext)moDB);
        ((IObjectRepository)oCAuditEventList).Filter = moddmsHelper.QueryByIDEx(moDB, plEventID.ToString(), "tblAuditEvent", "EventID");

        if (oCAuditEventList.Exist(0)) oAuditEvent = oCAuditEventList.Item(0);

        return oAuditEvent;
    }

    /// <summary>
    /// Retreives an audit record from the database based on the record ID passed
    /// </summary>
    /// <param name="plAuditRecordID">Audit Record ID</param>
    /// <returns>Instance of CAuditRecord</returns>
    public CAuditRecord RetriveAuditRecord(int plAuditRecordID)
    {
        CAuditTrail oCAuditRecordList = null;
        CAuditRecord oAuditRecord = null;

        oCAuditRecordList = new CAuditTrail();

        ((IObjectRepository)oCAuditRecordList).Init((IPersistContext)moDB);
        ((IObjectRepository)oCAuditRecordList).Filter = moddmsHelper.QueryByIDEx(moDB, plAuditRecordID.ToString(), "tblAuditTrail", "AuditTrailID");

        if (oCAuditRecordList.Exist(0)) oAuditRecord = oCAuditRecordList.Item(0);

        return oAuditRecord;


    }

}

}
