/*
 * Stores named parameter rows attached to activities in tblActivityParamBag, building MySQL text
 * and running it through the IConnection set by Init. Add and Update read the same fifteen-slot
 * object array, quote text values, send empty text as NULL and print Min and Max with the
 * invariant culture. Add runs inside a session and draws its key from GetNextID; reads, updates
 * and deletes run without opening one. Delete picks its target by whether an activity ID is given,
 * so one call can clear a whole activity's bag.
 */
using System;
using WkfHelper;
using modGeneral = WkfHelper.modGeneral;

namespace wkfmysql;

public class CActivityParamBagDP : IParameterValueDP, IDataSource
{
    #region IParameterValueDP Members

    /// <summary>
    /// Assigned only by Init and used by every query method.
    /// </summary>
    private IConnection moConn;

    public void Init(IConnection poConn)
    {
        moConn = poConn;
    }

    /// <summary>
    /// A positive piActivityID takes priority and removes every parameter of that activity,
    /// ignoring piParameterID; otherwise only the row with piParameterID is removed. For example,
    /// Delete(5, 12) clears all rows of activity 12, while Delete(5, 0) removes parameter 5 alone.
    /// </summary>
    public bool Delete(int piParameterID, int piActivityID)
    {
        //deletes the Parameter entries for the entity specified from the Database
        string sXMLParms;
        Int32 iResult;
        sXMLParms = "NULL";

        if (piActivityID > 0)
        {
            sXMLParms = "DELETE FROM tblActivityParamBag WHERE FKActivityID = " + piActivityID;
        }
        else
        {
            sXMLParms = "DELETE FROM tblActivityParamBag WHERE ActivityParameterID = " + piParameterID;
        }
        // The affected-row count is not inspected, so the method reports true even when nothing
        // matched.
        iResult = moConn.ExecuteNonQuery(sXMLParms);
        return true;

    }

    /// <summary>
    /// Returns at most the single row whose ActivityParameterID equals the argument, with the same
    /// columns as the other readers.
    /// </summary>
    public IListIterator GetParameterByID(int piParameterID)
    {
        //returns a Database iterator for the Parameter entry with the ParameterID specified
        string sSQLString = "SELECT ActivityParameterID,FKActivityID,ParameterName,DisplayName,`Value`,DataType,Attributes," +
                            "`Min`,`Max`,ParameterType,ExtendedAttributes,CreatorType,Mapping,relevance,LookupTypeCode,ListAttribute " +
                            "FROM tblActivityParamBag ";
        // Prepare Filter XML to be send to the Engine
        sSQLString = sSQLString + " WHERE ActivityParameterID = " + piParameterID;

        // Carry out the Query and get the Results
        return moConn.Execute(sSQLString);
    }

    /// <summary>
    /// Lists every parameter whose FKActivityID equals piEntityID; an activity with no parameters
    /// yields an empty iterator.
    /// </summary>
    public IListIterator GetParameterForEntity(int piEntityID)
    {
        //returns a Database iterator for the Parameter entries for the ActivityID specified
        string sSQLString = "SELECT ActivityParameterID,FKActivityID,ParameterName,DisplayName,`Value`,DataType,Attributes," +
                            "`Min`,`Max`,ParameterType,ExtendedAttributes,CreatorType,Mapping,relevance,LookupTypeCode,ListAttribute " +
                            "FROM tblActivityParamBag ";

        // Prepare Filter XML to be send to the Engine
        sSQLString = sSQLString + " WHERE FKActivityID = " + piEntityID;

        // Carry out the Query and get the Results
        return moConn.Execute(sSQLString);
    }

    /// <summary>
    /// ParseFilter returns its input, so psQueryXML must be a ready SQL clause such as "WHERE
    /// FKActivityID = 4"; the default empty string selects the whole table.
    /// </summary>
    public IListIterator Load(string psQueryXML = "")
    {
        //returns a Database iterator for the Parameter entries in the Database
        string sSQLString = "SELECT ActivityParameterID,FKActivityID,ParameterName,DisplayName,`Value`,DataType,Attributes," +
                            "`Min`,`Max`,ParameterType,ExtendedAttributes,CreatorType,Mapping,relevance,LookupTypeCode,ListAttribute " +
                            "FROM tblActivityParamBag ";

        // Prepare Filter XML to be send to the Engine
        sSQLString = sSQLString + " " + ParseFilter(psQueryXML);

        // Carry out the Query and get the Results
        return moConn.Execute(sSQLString);
    }

    /// <summary>
    /// Slots: 0 activity ID, 1 name, 2 value, 3 data type, 4 attributes, 5-6 Min and Max as boxed
    /// doubles, 7 parameter type, 8 extended attributes, 9 mapping, 10 relevance, 11 lookup type
    /// code, 12 list attribute, 13 display name, 14 creator type. A boxed int in slot 5 or 6 throws
    /// InvalidCastException, so callers must pass 0.0 rather than 0.
    /// </summary>
    public bool Update(int piParameterID, params object[] poParams)
    {
        //updates the Parameter entries with the new values and returns true if sucess 
        int iActivityID = (int)poParams[0];
        // The name is always quoted, so an empty name is written as '' instead of NULL.
        string sParameterName = "'" + modGeneral.GetQuotedString((string)poParams[1]) + "'";

        // Each optional text slot from here on becomes NULL when empty and throws
        // NullReferenceException when null.
        string sValue = (string)poParams[2];
        if (sValue.Length > 0)
        {
            // Value and extended attributes go through the two-argument GetQuotedString with
            // false; the other text slots use the one-argument form.
            sValue = "'" + modGeneral.GetQuotedString(sValue, false) + "'";
        }
        else
        {
            sValue = "NULL";
        }

        int iDataType = (int)poParams[3];
        int iAttributes = (int)poParams[4];
        double dMin = (double)poParams[5];
        double dMax = (double)poParams[6];
        int iParameterType = (int)poParams[7];

        string sExtendedAttributes = (string)poParams[8];
        if (sExtendedAttributes.Length > 0)
        {
            sExtendedAttributes = "'" + modGeneral.GetQuotedString(sExtendedAttributes, false) + "'";
        }
        else
        {
            sExtendedAttributes = "NULL";
        }

        string sMapping = (string)poParams[9];
        if (sMapping.Length > 0)
        {
            sMapping = "'" + modGeneral.GetQuotedString(sMapping) + "'";
        }
        else
        {
            sMapping = "NULL";
        }

        string sRelevance = (string)poParams[10];
        if (sRelevance.Length > 0)
        {
            sRelevance = "'" + modGeneral.GetQuotedString(sRelevance) + "'";
        }
        else
        {
            sRelevance = "NULL";
        }

        string psLookUpTypeCode = (string)poParams[11];
        if (psLookUpTypeCode.Length > 0)
        {
            psLookUpTypeCode = "'" + modGeneral.GetQuotedString(psLookUpTypeCode) + "'";
        }
        else
        {
            psLookUpTypeCode = "NULL";
        }

        string psListAttribute = (string)poParams[12];
        if (psListAttribute.Length > 0)
        {
            psListAttribute = "'" + modGeneral.GetQuotedString(psListAttribute) + "'";
        }
        else
        {
            psListAttribute = "NULL";
        }

        string psDisplayName = (string)poParams[13];
        if (psDisplayName.Length > 0)
        {
            psDisplayName = "'" + modGeneral.GetQuotedString(psDisplayName) + "'";
        }
        else
        {
            psDisplayName = "NULL";
        }

        // Cast here, so slot 14 must hold a boxed int for Update to get past this point.
        int pCreatorType = (int)poParams[14];

        // InvariantCulture keeps a period as the decimal separator, so 2.5 is written as "2.5"
        // under any thread culture. A comma culture would give "2,5" and split the number into two
        // SQL list items.
        string sSQLString = "UPDATE tblActivityParamBag SET " +
                            " FKActivityID = " + iActivityID + "," +
                            "`ParameterName` = " + sParameterName + "," +
                            "`Value` = " + sValue + "," +
                            "`DataType` = " + iDataType + "," +
                            "`Attributes` = " + iAttributes + "," +
                            "`Min` = " + dMin.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," +
                            "`Max` = " + dMax.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," +
                            "`ParameterType` = " + iParameterType + "," +
                            "`ExtendedAttributes` = " + sExtendedAttributes + "," +
                            "Mapping = " + sMapping + "," +
                            "Relevance = " + sRelevance + "," +
                            "LookupTypeCode = " + psLookUpTypeCode + "," +
                            "ListAttribute = " + psListAttribute + "," +
                            "`DisplayName` = " + psDisplayName +
                            " WHERE ActivityParameterID = " + piParameterID;


        // True only when the WHERE on ActivityParameterID matched at least one row.
        return moConn.ExecuteNonQuery(sSQLString) > 0;
    }

    /// <summary>
    /// Same slot layout as Update, with slot 14 written to the CreatorType column.
    /// </summary>
    public int Add(params object[] poParams)
    {
        //adds a new Parameter entry and returns the newly created Parameter's ID when sucessful otherwise returns -1 when there is a failure 
        int iID = 0;

        // -1 is the failure result, kept if the insert affects no rows.
        iID = -1;
        int iActivityID = (int)poParams[0];
        string sParameterName = "'" + modGeneral.GetQuotedString((string)poParams[1]) + "'";

        string sValue = (string)poParams[2];
        if (sValue.Length > 0)
        {
            sValue = "'" + modGeneral.GetQuotedString(sValue, false) + "'";
        }
        else
        {
            sValue = "NULL";
        }

        int iDataType = (int)poParams[3];
        int iAttributes = (int)poParams[4];
        double dMin = (double)poParams[5];
        double dMax = (double)poParams[6];
        int iParameterType = (int)poParams[7];

        string sExtendedAttributes = (string)poParams[8];
        if (sExtendedAttributes.Length > 0)
        {
            sExtendedAttributes = "'" + modGeneral.GetQuotedString(sExtendedAttributes, false) + "'";
        }
        else
        {
            sExtendedAttributes = "NULL";
        }

        string psMapping = (string)poParams[9];
        if (psMapping.Length > 0)
        {
            psMapping = "'" + modGeneral.GetQuotedString(psMapping) + "'";
        }
        else
        {
            psMapping = "NULL";
        }

        string psRelevance = (string)poParams[10];
        if (psRelevance.Length > 0)
        {
            psRelevance = "'" + modGeneral.GetQuotedString(psRelevance) + "'";
        }
        else
        {
            psRelevance = "NULL";
        }

        string psLookUpTypeCode = (string)poParams[11];
        if (psLookUpTypeCode.Length > 0)
        {
            psLookUpTypeCode = "'" + modGeneral.GetQuotedString(psLookUpTypeCode) + "'";
        }
        else
        {
            psLookUpTypeCode = "NULL";
        }

        string psListAttribute = (string)poParams[12];
        if (psListAttribute.Length > 0)
        {
            psListAttribute = "'" + modGeneral.GetQuotedString(psListAttribute) + "'";
        }
        else
        {
            psListAttribute = "NULL";
        }

        string psDisplayName = (string)poParams[13];
        if (psDisplayName.Length > 0)
        {
            psDisplayName = "'" + modGeneral.GetQuotedString(psDisplayName) + "'";
        }
        else
        {
            psDisplayName = "NULL";
        }

        int intCreatorType = (int)poParams[14];

        this.moConn.StartSession();
        try
        {
        // Parses GetNextID's text as the new key; a FormatException here goes to the catch below.
        iID = int.Parse(modGeneral.GetNextID(this.moConn, -20));
        string sSQLString = "INSERT INTO tblActivityParamBag " +
                            " (ActivityParameterID,FKActivityID,`ParameterName`,`DisplayName`,`Value`, " +
                            "`DataType`,`Attributes`,`Min`,`Max`,`ParameterType`,`ExtendedAttributes`," +
                            "Mapping,Relevance,LookupTypeCode,ListAttribute,CreatorType) " +
                            " VALUES (" + iID + "," + iActivityID + "," + sParameterName + "," + psDisplayName + "," + sValue + "," + iDataType + "," + iAttributes + "," + dMin.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + dMax.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + iParameterType + "," + sExtendedAttributes + "," + psMapping + "," + psRelevance + "," + psLookUpTypeCode + "," + psListAttribute + "," + intCreatorType + ")";

        // Zero affected rows turns the result back to -1, while the session still ends with true.
        if (this.moConn.ExecuteNonQuery(sSQLString) == 0)
        {
            iID = -1;
        }
        }
        catch
        {
            // On any exception the session ends with false and the original exception is rethrown,
            // so no ID is returned.
            this.moConn.EndSession(false);
            throw;
        }
        // Reached only when the try body finished without throwing.
        this.moConn.EndSession(true);

        return iID;
    }

    /*Private helper functions*/
    #endregion

    private string ParseFilter(string psQueryXML)
    {
        // Pass-through used by Load; the clause is returned exactly as received.
        return psQueryXML;

    }
}
