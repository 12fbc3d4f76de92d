/*
 * Manages process-level parameter definitions in tblProcessParams through the IConnection handed
 * to Init. Readers return the connection's iterator for one parameter, for one process, or for a
 * caller-supplied SQL clause. ParameterExist checks for a name clash within a process. Add and
 * Update unpack a fourteen-slot object array, fall back to the parameter name when no display name
 * is given, and write empty optional text as NULL. Add alone opens a session, taking its key from
 * GetNextID and ending the session with true on success or failure.
 */
using System;
using WkfHelper;
using modGeneral = WkfHelper.modGeneral;

namespace wkfmysql;

public class CProcessParamsDP : IProcessParamsDP, IDataSource
{
    #region IProcessParamsDP Members

    /// <summary>
    /// Returns at most one row, the one whose ParameterID equals piParameterID.
    /// </summary>
    public IListIterator GetParameterByID(int piParameterID)
    {

        //returns a Database iterator for the Parameter entry with the ParameterID specified
        string sSQLString = "SELECT ParameterID,FKProcDefID,ParameterName,DisplayName,DataType,DefaultValue,`Attributes`,ParameterType,`Min`,`Max`,CreatorType,ExtendedAttributes,Relevance,LookupTypeCode,ListAttribute " +
            "FROM tblProcessParams ";

        // Prepare Filter XML to be send to the Engine
        sSQLString = sSQLString + " WHERE ParameterID = " + piParameterID;

        // Carry out the Query and get the Results
        return moConn.Execute(sSQLString);


    }

    /// <summary>
    /// Lists every parameter whose FKProcDefID equals piProcessID; a process without parameters
    /// gives an empty iterator.
    /// </summary>
    public IListIterator GetParameterForProcess(int piProcessID)
    {
        //returns a Database iterator for the Parameter entries for the ProcessID specified
        string sSQLString = "SELECT ParameterID,FKProcDefID,ParameterName,DisplayName,DataType,DefaultValue,`Attributes`,ParameterType,`Min`,`Max`,CreatorType,ExtendedAttributes,Relevance,LookupTypeCode,ListAttribute " +
            "FROM tblProcessParams ";

        // Prepare Filter XML to be send to the Engine
        sSQLString = sSQLString + " WHERE FKProcDefID = " + piProcessID;

        // Carry out the Query and get the Results
        return moConn.Execute(sSQLString);
    }
    /// <summary>
    /// psQueryXML is appended as raw SQL after a space, e.g. "WHERE DataType = 1"; the empty
    /// default returns the whole table.
    /// </summary>
    public IListIterator Load(string psQueryXML = "")
    {
        //returns a Database iterator for the Parameter entries in the Database
        string sSQLString = "SELECT ParameterID,FKProcDefID,ParameterName,DisplayName,DataType,DefaultValue,`Attributes`,ParameterType,`Min`,`Max`,CreatorType,ExtendedAttributes,Relevance,LookupTypeCode,ListAttribute " +
            "FROM tblProcessParams ";
        // Prepare Filter XML to be send to the Engine
        sSQLString = sSQLString + " " + ParseFilter(psQueryXML);

        // Carry out the Query and get the Results
        return moConn.Execute(sSQLString);

    }

    /// <summary>
    /// True when any parameter of ProcessID has a name matching psName. No row is excluded, so
    /// during a rename the parameter's own current name counts as a match.
    /// </summary>
    public bool ParameterExist(string psName, int ProcessID)
    {
        // Wildcards in psName are escaped before quoting, so the LIKE compares literally.
        string EscapedName = modQueryHelper.EscapeLikeExpression(psName);

        return modQueryHelper.Exists(moConn, "tblProcessParams", "FKProcDefID = " + ProcessID + " AND ParameterName LIKE '" + modGeneral.GetQuotedString(EscapedName) + "'");
    }

    /// <summary>
    /// Slots: 0 process definition ID, 1 name, 2 display name, 3 data type, 4 default value, 5
    /// attributes, 6 parameter type, 7-8 Min and Max as boxed doubles, 9 creator type as a boxed
    /// int, 10 extended attributes, 11 relevance, 12 lookup type code, 13 list attribute.
    /// </summary>
    public bool Update(int piParameterID, params object[] poParams)
    {
        //updates the Parameter entries with the new values and returns true if sucess
        bool ret = false;
        int iProcDefId = (int)poParams[0];
        string sParameterName = "'" + modGeneral.GetQuotedString((string)poParams[1]) + "'";

        string sDisplayName = (string)poParams[2];
        if (sDisplayName.Length > 0)
        {
            sDisplayName = "'" + modGeneral.GetQuotedString(sDisplayName) + "'";
        }
        else
        {
            // An empty display name reuses the already quoted name, so name "Amount" with display
            // "" writes 'Amount' to both columns.
            sDisplayName = sParameterName;
        }

        int iDataType = (int)poParams[3];

        // The default value and the later optional text become NULL when empty; a null string
        // throws at .Length.
        string sDefaultValue = (string)poParams[4];
        if (sDefaultValue.Length > 0)
        {
            sDefaultValue = "'" + modGeneral.GetQuotedString(sDefaultValue) + "'";
        }
        else
        {
            sDefaultValue = "NULL";
        }

        int iAttributes = (int)poParams[5];
        int iParameterType = (int)poParams[6];
        // Unboxing needs a double; an int in slot 7 or 8 throws InvalidCastException.
        double dMin = (double)poParams[7];
        double dMax = (double)poParams[8];
        int iCreatorType = (int)poParams[9];

        // Only extended attributes use the two-argument GetQuotedString with false here.
        string sExtendedAttributes = (string)poParams[10];
        if (sExtendedAttributes.Length > 0)
        {
            sExtendedAttributes = "'" + modGeneral.GetQuotedString(sExtendedAttributes, false) + "'";
        }
        else
        {
            sExtendedAttributes = "NULL";
        }

        string sRelevance = (string)poParams[11];
        if (sRelevance.Length > 0)
        {
            sRelevance = "'" + modGeneral.GetQuotedString(sRelevance) + "'";
        }
        else
        {
            sRelevance = "NULL";
        }

        string sLookupTypeCode = (string)poParams[12];
        if (sLookupTypeCode.Length > 0)
        {
            sLookupTypeCode = "'" + modGeneral.GetQuotedString(sLookupTypeCode) + "'";
        }
        else
        {
            sLookupTypeCode = "NULL";
        }

        string sListAttribute = (string)poParams[13];
        if (sListAttribute.Length > 0)
        {
            sListAttribute = "'" + modGeneral.GetQuotedString(sListAttribute) + "'";
        }
        else
        {
            sListAttribute = "NULL";
        }

        // Min and Max are printed with InvariantCulture, so the decimal separator is always a
        // period, e.g. 1.25 rather than 1,25.
        string sSQLString = "UPDATE tblProcessParams SET " +
            " FKProcDefID =" + iProcDefId + "," +
            "`ParameterName` =" + sParameterName + "," +
            "`DisplayName` =" + sDisplayName + "," +
            "`DataType` =" + iDataType + "," +
            "`DefaultValue` =" + sDefaultValue + "," +
            "`Attributes` =" + iAttributes + "," +
            "`ParameterType` =" + iParameterType + "," +
            "`Min` =" + dMin.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," +
            "`Max` =" + dMax.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," +
            "CreatorType =" + iCreatorType + "," +
            "ExtendedAttributes =" + sExtendedAttributes + "," +
            "Relevance = " + sRelevance + "," +
            "LookupTypeCode = " + sLookupTypeCode + "," +
            "ListAttribute = " + sListAttribute +
            " WHERE ParameterID = " + piParameterID;

        // True only when the ParameterID matched a row.
        if (moConn.ExecuteNonQuery(sSQLString) > 0)
        {
            ret = true;
        }

        return ret;
    }


    /// <summary>
    /// Same slot layout, NULL handling and display name fallback as Update.
    /// </summary>
    public int Add(params object[] poParams)
    {
        //adds a new Parameter entry and returns the newly created Parameter's ID when sucessful otherwise returns -1 when there is a failure 
        int iID = 0;

        // -1 signals failure and is returned if the insert affects no rows.
        iID = -1;
        int iProcDefID = (int)poParams[0];
        string sParameterName = "'" + modGeneral.GetQuotedString((string)poParams[1]) + "'";

        string sDisplayName = (string)poParams[2];
        if (sDisplayName.Length > 0)
        {
            sDisplayName = "'" + modGeneral.GetQuotedString(sDisplayName) + "'";
        }
        else
        {
            // Same fallback as in Update: the quoted parameter name doubles as the display name.
            sDisplayName = sParameterName;
        }
        int iDataType = (int)poParams[3];

        string sDefaultValue = (string)poParams[4];
        if (sDefaultValue.Length > 0)
        {
            sDefaultValue = "'" + modGeneral.GetQuotedString(sDefaultValue) + "'";
        }
        else
        {
            sDefaultValue = "NULL";
        }
        int iAttributes = (int)poParams[5];
        int iParameterType = (int)poParams[6];
        double dMin = (double)poParams[7];
        double dMax = (double)poParams[8];
        int iCreatorType = (int)poParams[9];


        string sExtendedAttributes = (string)poParams[10];
        if (sExtendedAttributes.Length > 0)
        {
            sExtendedAttributes = "'" + modGeneral.GetQuotedString(sExtendedAttributes, false) + "'";
        }
        else
        {
            sExtendedAttributes = "NULL";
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

        this.moConn.StartSession();
        try
        {
            // GetNextID's text must parse as an int; a FormatException skips the insert and still
            // passes through the finally block.
            iID = int.Parse(modGeneral.GetNextID(this.moConn, -24));
            string sSQLString = "INSERT INTO tblProcessParams " +
                " (ParameterID,FKProcDefID,`ParameterName`,`DisplayName`, " +
                "`DataType`,`DefaultValue`,`Attributes`,`ParameterType`,`Min`,`Max`, " +
                "CreatorType,ExtendedAttributes,Relevance,LookupTypeCode,ListAttribute) " +
                " VALUES (" + iID + "," + iProcDefID + "," + sParameterName + "," + sDisplayName + "," + iDataType + "," + sDefaultValue + "," + iAttributes + "," + iParameterType + "," + dMin.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + dMax.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + iCreatorType + "," + sExtendedAttributes + "," + psRelevance + "," + psLookUpTypeCode + "," + psListAttribute + ")";
            if (this.moConn.ExecuteNonQuery(sSQLString) == 0)
            {
                iID = -1;
            }
        }
        finally
        {
            // Runs with true on every path, including when an exception is propagating.
            this.moConn.EndSession(true);
        }

        return iID;
    }


    /// <summary>
    /// Removes one parameter by ID and returns true without checking whether a row existed.
    /// </summary>
    public bool Delete(int ParameterID)
    {
        //deletes the Parameter entries for the entity specified from the Database
        string sSQLDel = "DELETE FROM tblProcessParams WHERE ParameterID = " + ParameterID;

        moConn.ExecuteNonQuery(sSQLDel);

        return true;

    }


    /// <summary>
    /// Must be called before any other member, because all of them use moConn.
    /// </summary>
    public void Init(IConnection poConn)
    {
        moConn = poConn;
    }
    #endregion

    /*Private helper functions*/
    #region Private

    private string ParseFilter(string psQueryXML)
    {
        // Load passes the caller's clause through this unchanged.
        return psQueryXML;

    }

    #endregion

    #region Attribute

    private const int NEW_OBJECT_ID = -1;

    /// <summary>
    /// Assigned only by Init and shared by every query method in the class.
    /// </summary>
    private IConnection moConn;

    #endregion

}
