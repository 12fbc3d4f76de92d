using System;
using WkfHelper;
using modGeneral = WkfHelper.modGeneral;

namespace wkfmysql;

public class CSwitchesDP : ISwitchesDP, IDataSource
{
    #region ISwitchesDP Members
    private IConnection moConn;
    public void Init(IConnection poConn)
    {
        moConn = poConn;
    }
    #endregion

    /*Private helper functions*/
    #region Private

    private string ParseFilter(string psQueryXML)
    {
        return psQueryXML;

    }

    #endregion
    #region ISwitchesDP Members

    public bool Delete(int piwkfDefinitionID, string psSwitchID)
    {
        //deletes the Switches entries for the entity specified from the Database
        string sSQLDel = "DELETE FROM tblSwitches WHERE SwitchID = '" + modGeneral.GetQuotedString(psSwitchID) + "' AND FKProcDefinitionID = " + piwkfDefinitionID;

        moConn.ExecuteNonQuery(sSQLDel);

        return true;


    }

    public IListIterator GetSwitchByID(int piSwitchID)
    {
        //returns a Database iterator for the switch entries for a given switch
        string sSQLString = "SELECT SwitchID,SwitchType,DisplayName,FKProcDefinitionID,SwitchProcDefID " +
            "FROM tblSwitches ";
        // Prepare Filter XML to be send to the Engine
        sSQLString = sSQLString + " WHERE SwitchID = " + piSwitchID;

        // Carry out the Query and get the Results
        return moConn.Execute(sSQLString) ;
    }

    public IListIterator GetSwitchesForProcess(int piProcessID)
    {
        //returns a Database iterator for the switch entries for a given process
        string sSQLString = "SELECT SwitchID,SwitchType,DisplayName,FKProcDefinitionID,SwitchProcDefID " +
            "FROM tblSwitches ";
        // Prepare Filter XML to be send to the Engine
        sSQLString = sSQLString + " WHERE FKProcDefinitionID = " + piProcessID;

        // Carry out the Query and get the Results
        return moConn.Execute(sSQLString) ;
    }

    public IListIterator Load(string psQueryXML = "")
    {
        //returns a Database iterator for the switch entries
        string sSQLString = "SELECT SwitchID,SwitchType,DisplayName,FKProcDefinitionID,SwitchProcDefID " +
            "FROM tblSwitches ";
        // Prepare Filter XML to be send to the Engine
        sSQLString = sSQLString + " " + ParseFilter(psQueryXML);

        // Carry out the Query and get the Results
        return  moConn.Execute(sSQLString) ;
    }

    public bool Update(int piwkfDefinitionID, string psSwitchID, params object[] poParams)
    {
        //updates the switch entries with the new values and returns true if sucess
        bool ret = false;
        string sSwitchDefID = String.Empty;
        int iSwitchType = (int)poParams[0];
        string sDisplayName = (string)poParams[1];
        if (sDisplayName.Length > 0)
        {
            sDisplayName = "'" + modGeneral.GetQuotedString(sDisplayName) + "'";
        }
        else
        {
            sDisplayName = "NULL";
        }
        string sKeyHandle2 = poParams[2].ToString();
        int iSwitchID = Convert.ToInt32(psSwitchID);


        string sSQLString = " UPDATE tblSwitches SET " +
            " SwitchType = " + iSwitchType + "," +
            "DisplayName = " + sDisplayName +
            " WHERE SwitchID = " + iSwitchID +
            " AND FKProcDefinitionID = " + sKeyHandle2;
        if (moConn.ExecuteNonQuery(sSQLString) > 0)
        {
            ret = true;
        }
        return ret;

    }

    public int Add(params object[] poParams)
    {
        //adds a new Switches entry and returns the newly created Switches' ID when sucessful otherwise returns -1 when there is a failure 
        int iID = 0;
        int iSwitchType = (int)poParams[0];
        string sDisplayName = (string)poParams[1];
        if (sDisplayName.Length > 0)
        {
            sDisplayName = "'" + modGeneral.GetQuotedString(sDisplayName) + "'";
        }
        else
        {
            sDisplayName = "NULL";
        }

        string psProcDefinitionID = poParams[2].ToString();

        string psSwitchProcDefID = "'" + modGeneral.GetQuotedString((string)poParams[3] ?? string.Empty) + "'";

        this.moConn.StartSession();
        try
        {
            iID = int.Parse(modGeneral.GetNextID(this.moConn, -6));
            string sSQLString = "INSERT INTO tblSwitches " +
                " (SwitchID,SwitchType,DisplayName,FKProcDefinitionID,SwitchProcDefID) " +
                " VALUES (" + iID + "," + iSwitchType + "," + sDisplayName + "," + psProcDefinitionID + "," + psSwitchProcDefID + ")";
            if (this.moConn.ExecuteNonQuery(sSQLString) == 0)
            {
                iID = -1;
            }
        }
        finally
        {
            this.moConn.EndSession(true);
        }

        return iID;
    }
    #endregion
}
