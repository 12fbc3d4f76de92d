/*
 * Keeps property rows attached to activities in tblActivityPropertyBag, running MySQL text over
 * the IConnection given to Init. Add and Update share one fifteen-slot object array. In it, name,
 * display name and description are always quoted, while the value and the later optional text
 * fields become NULL when empty. Add takes its key from GetNextID inside a session, ending it with
 * false and rethrowing on error; the other methods issue single statements outside any session.
 * The slot order differs from the parameter bag: data type comes before value, and there is no
 * parameter type.
 */
using System;
using WkfHelper;
using modGeneral = WkfHelper.modGeneral;

namespace wkfmysql;

public class CActivityPropertyBagDP : IPropertyValueDP, IDataSource
{
    #region IPropertyValueDP Members

    /// <summary>
    /// Assigned only by Init; every member that touches the database dereferences it.
    /// </summary>
    private IConnection moConn;

    public void Init(IConnection poConn)
    {
        moConn = poConn;
    }

    /// <summary>
    /// When piActivityID is positive, every property of that activity is removed and piPropertyID
    /// is ignored. Only a zero or negative activity ID falls back to deleting the single property
    /// row.
    /// </summary>
    public bool Delete(int piPropertyID, int piActivityID)
    {
        //deletes the Property entries for the entity specified from the Database
        string sSQLDel = string.Empty;
        Int32 iResult;

        if (piActivityID > 0)
        {
            sSQLDel = "DELETE FROM tblActivityPropertyBag WHERE FKActivityID = " + piActivityID;
        }
        else
        {
            sSQLDel = "DELETE FROM tblActivityPropertyBag WHERE ActivityPropertyID = " + piPropertyID;
        }

        // The row count is not checked; the result is true whenever the statement runs without
        // throwing.
        iResult = moConn.ExecuteNonQuery(sSQLDel);
        return true;

    }

    /// <summary>
    /// Lists all properties whose FKActivityID equals piEntityID; none found gives an empty
    /// iterator.
    /// </summary>
    public IListIterator GetPropertiesForEntity(int piEntityID)
    {
        //returns a Database iterator for the Property entries for the ActivityID specified
        string sSQLString = "SELECT ActivityPropertyID,FKActivityID,PropertyName,DisplayName,PropertyDescription,`Value`,DataType,Attributes," +
                            "`Min`,`Max`,ExtendedAttributes,CreatorType,Mapping,relevance,LookupTypeCode,ListAttribute " +
                            "FROM tblActivityPropertyBag ";

        // Prepare Filter XML to be send to the Engine
        sSQLString = sSQLString + " WHERE FKActivityID = " + piEntityID;

        // Carry out the Query and get the Results
        return moConn.Execute(sSQLString);
    }

    /// <summary>
    /// Uses the same columns as the other readers, built from a constant prefix with the ID
    /// appended.
    /// </summary>
    public IListIterator GetPropertyByID(int piPropertyID)
    {
        //returns a Database iterator for the Property entry with the PropertyID specified
        const string sSQLString = "SELECT ActivityPropertyID,FKActivityID,PropertyName,DisplayName,PropertyDescription,`Value`,DataType,Attributes," +
                                  "`Min`,`Max`,ExtendedAttributes,CreatorType,Mapping,relevance,LookupTypeCode,ListAttribute " +
                                  "FROM tblActivityPropertyBag ";
        // Prepare Filter XML to be send to the Engine
        
        // Carry out the Query and get the Results
        return moConn.Execute(sSQLString + " WHERE ActivityPropertyID = " + piPropertyID);
    }

    /// <summary>
    /// psQueryXML must already be a complete SQL clause, for example "WHERE DataType = 3"; the
    /// empty default lists all properties.
    /// </summary>
    public IListIterator Load(string psQueryXML = "")
    {
        //returns a Database iterator for the Property entries in the Database
        string sSQLString = "SELECT ActivityPropertyID,FKActivityID,PropertyName,DisplayName,PropertyDescription,`Value`,DataType,Attributes," +
                            "`Min`,`Max`,ExtendedAttributes,CreatorType,Mapping,relevance,LookupTypeCode,ListAttribute " +
                            "FROM tblActivityPropertyBag ";

        // Prepare Filter XML to be send to the Engine
        sSQLString = sSQLString + " " + ParseFilter(psQueryXML);

        // Carry out the Query and get the Results
        return moConn.Execute(sSQLString);
    }

    /// <summary>
    /// Slots: 0 activity ID, 1 name, 2 display name, 3 description, 4 data type, 5 value, 6
    /// attributes, 7-8 Min and Max as boxed doubles, 9 extended attributes, 10 mapping, 11
    /// relevance, 12 lookup type code, 13 list attribute, 14 creator type.
    /// </summary>
    public bool Update(int piPropertyID, params object[] poParams)
    {
        //updates the Property entries with the new values and returns true if sucess

        bool ret = false;
        int iActivityID = (int)poParams[0];
        string sPropertyName = "'" + modGeneral.GetQuotedString((string)poParams[1]) + "'";
        // Display name and description are quoted unconditionally, so an empty one is stored as ''
        // rather than NULL.
        string sDisplayName = "'" + modGeneral.GetQuotedString((string)poParams[2]) + "'";
        string sPropertyDescription = "'" + modGeneral.GetQuotedString((string)poParams[3]) + "'";

        int iDataType = (int)poParams[4];

        // Optional text from here on turns into NULL when empty; a null reference throws at
        // .Length.
        string sValue = (string)poParams[5];
        if (sValue.Length > 0)
        {
            sValue = "'" + modGeneral.GetQuotedString(sValue, false) + "'";
        }
        else
        {
            sValue = "NULL";
        }

        int iAttributes = (int)poParams[6];
        // Unboxing requires a double; an int such as 0 in slot 7 or 8 throws InvalidCastException.
        double dMin = (double)poParams[7];
        double dMax = (double)poParams[8];

        string sExtendedAttributes = (string)poParams[9];
        if (sExtendedAttributes.Length > 0)
        {
            sExtendedAttributes = "'" + modGeneral.GetQuotedString(sExtendedAttributes, false) + "'";
        }
        else
        {
            sExtendedAttributes = "NULL";
        }

        string psMapping = (string)poParams[10];
        if (psMapping.Length > 0)
        {
            psMapping = "'" + modGeneral.GetQuotedString(psMapping) + "'";
        }
        else
        {
            psMapping = "NULL";
        }

        string psRelevance = (string)poParams[11];
        if (psRelevance.Length > 0)
        {
            psRelevance = "'" + modGeneral.GetQuotedString(psRelevance) + "'";
        }
        else
        {
            psRelevance = "NULL";
        }

        string psLookUpTypeCode = (string)poParams[12];
        if (psLookUpTypeCode.Length > 0)
        {
            psLookUpTypeCode = "'" + modGeneral.GetQuotedString(psLookUpTypeCode) + "'";
        }
        else
        {
            psLookUpTypeCode = "NULL";
        }

        string psListAttribute = (string)poParams[13];
        if (psListAttribute.Length > 0)
        {
            psListAttribute = "'" + modGeneral.GetQuotedString(psListAttribute) + "'";
        }
        else
        {
            psListAttribute = "NULL";
        }

        // Update casts slot 14 to string, so it must hold a string here, while Add calls ToString
        // and accepts any non-null value.
        string pCreatorType = (string)poParams[14];
    

        // Min and Max use InvariantCulture, so 0.5 is written as 0.5 whatever the current culture.
        string sSQLString = "UPDATE tblActivityPropertyBag SET " +
                            " FKActivityID = " + iActivityID + "," +
                            "`PropertyName` = " + sPropertyName + "," +
                            "`DisplayName` = " + sDisplayName + "," +
                            "`PropertyDescription` = " + sPropertyDescription + "," +
                            "`Value` = " + sValue + "," +
                            "`DataType` = " + iDataType + "," +
                            "`Attributes` = " + iAttributes + "," +
                            "`Min` = " + dMin.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," +
                            "`Max` = " + dMax.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," +
                            "`ExtendedAttributes` = " + sExtendedAttributes + "," +
                            "`CreatorType` = '" + modGeneral.GetQuotedString(pCreatorType) + "'," +
                            "`Mapping` = " + psMapping + "," +
                            "`relevance` = " + psRelevance + "," +
                            "`LookupTypeCode` = " + psLookUpTypeCode + "," +
                            "`ListAttribute` = " + psListAttribute +
                            " WHERE ActivityPropertyID = " + piPropertyID;

        // True when the ActivityPropertyID matched a row, false otherwise.
        if (moConn.ExecuteNonQuery(sSQLString) > 0)
        {
            ret = true;
        }
        return ret;
    }

    public int Add(params object[] poParams)

    {
        //adds a new Property entry and returns the newly created Property's ID when sucessful otherwise returns -1 when there is a failure 
        int iID = 0;

        iID = -1;
        // Same slot layout as Update.
        int iActivityID = (int)poParams[0];
        string sPropertyName = "'" + modGeneral.GetQuotedString((string)poParams[1]) + "'";
        string sDisplayName = "'" + modGeneral.GetQuotedString((string)poParams[2]) + "'";
        string sPropertyDescription = "'" + modGeneral.GetQuotedString((string)poParams[3]) + "'";

        int iDataType = (int)poParams[4];

        string sValue = (string)poParams[5];
        if (sValue.Length > 0)
        {
            sValue = "'" + modGeneral.GetQuotedString(sValue, false) + "'";
        }
        else
        {
            sValue = "NULL";
        }

        int iAttributes = (int)poParams[6];
        double dMin = (double)poParams[7];
        double dMax = (double)poParams[8];

        string sExtendedAttributes = (string)poParams[9];
        if (sExtendedAttributes.Length > 0)
        {
            sExtendedAttributes = "'" + modGeneral.GetQuotedString(sExtendedAttributes, false) + "'";
        }
        else
        {
            sExtendedAttributes = "NULL";
        }

        string psMapping = (string)poParams[10];
        if (psMapping.Length > 0)
        {
            psMapping = "'" + modGeneral.GetQuotedString(psMapping) + "'";
        }
        else
        {
            psMapping = "NULL";
        }

        string psRelevance = (string)poParams[11];
        if (psRelevance.Length > 0)
        {
            psRelevance = "'" + modGeneral.GetQuotedString(psRelevance) + "'";
        }
        else
        {
            psRelevance = "NULL";
        }

        string psLookUpTypeCode = (string)poParams[12];
        if (psLookUpTypeCode.Length > 0)
        {
            psLookUpTypeCode = "'" + modGeneral.GetQuotedString(psLookUpTypeCode) + "'";
        }
        else
        {
            psLookUpTypeCode = "NULL";
        }

        string psListAttribute = (string)poParams[13];
        if (psListAttribute.Length > 0)
        {
            psListAttribute = "'" + modGeneral.GetQuotedString(psListAttribute) + "'";
        }
        else
        {
            psListAttribute = "NULL";
        }

        // ToString throws NullReferenceException on a null slot; a boxed int 1 becomes '1'.
        string sCreatorType = "'" + modGeneral.GetQuotedString(poParams[14].ToString()) + "'";

        this.moConn.StartSession();
        try
        {
        // The new key comes from GetNextID's text; a parse failure lands in the catch below.
        iID = int.Parse(modGeneral.GetNextID(this.moConn, -23));

        // CreatorType is written as a quoted value, unlike the unquoted integer in the parameter
        // bag insert.
        string sSQLString = "INSERT INTO tblActivityPropertyBag " +
                            " (ActivityPropertyID,FKActivityID,`PropertyName`,`DisplayName`,PropertyDescription,`Value`, " +
                            "`DataType`,`Attributes`,`Min`,`Max`,ExtendedAttributes,CreatorType,Mapping," +
                            "relevance,LookupTypeCode,ListAttribute) " +
                            " VALUES  " +
                            " (" + iID + "," + iActivityID + "," + sPropertyName + "," + sDisplayName + "," + sPropertyDescription + "," + sValue + "," + iDataType + "," + iAttributes + "," + dMin.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + dMax.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + sExtendedAttributes + "," + sCreatorType + "," + psMapping + "," + psRelevance + "," + psLookUpTypeCode + "," + psListAttribute + ")";
        // An insert that affects no rows yields -1, but the session still ends with true.
        if (this.moConn.ExecuteNonQuery(sSQLString) == 0)
        {
            iID = -1;
        }
        }
        catch
        {
            // Exceptions end the session with false before rethrowing, so the caller sees the
            // original error.
            this.moConn.EndSession(false);
            throw;
        }
        // Reached only after the try block completed normally.
        this.moConn.EndSession(true);

        return iID;
    }


    /*Private helper functions*/
    #endregion

    private string ParseFilter(string psQueryXML)
    {
        // Identity function; Load depends on getting the clause back unchanged.
        return psQueryXML;

    }
}
