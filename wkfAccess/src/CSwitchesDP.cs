/*
 * Reads and writes the switch rows of process definitions in tblSwitches through the IConnection
 * set by Init. Delete and Update match a row on both SwitchID and FKProcDefinitionID, and
 * int.TryParse turns non-numeric IDs into 0. Add allocates SwitchID from modGeneral.GetNextID
 * inside a session that is closed in finally with EndSession(true).
 */
using System;
using WkfHelper;
using modWkflib;

namespace wkfAccess
{
    /// <summary>
    /// tblSwitches
    /// </summary>
    public class CSwitchesDP : ISwitchesDP, IDataSource
    {

        private IConnection moConn;
 
        public void Init(IConnection poConn)
        {
            moConn = poConn;	
        }

        private string ParseFilter(string psQueryXML)
        {
            return psQueryXML;
        }

        #region ISwitchesDP Members
        
        public Boolean Delete(int piwkfDefinitionID, string psSwitchID)
        {
            int liSwitchID;
            int.TryParse(psSwitchID, out liSwitchID);
            // Both IDs must match, so a switch ID belonging to another definition is not deleted;
            // a non-numeric psSwitchID becomes 0. True is returned regardless of the rows
            // affected.
            string lsSQL = "DELETE FROM tblSwitches WHERE SwitchID = "
                + liSwitchID.ToString() + " AND FKProcDefinitionID = " + piwkfDefinitionID.ToString();
            moConn.ExecuteNonQuery(lsSQL);
            return true;
        }

        public IListIterator GetSwitchByID(int piSwitchID)
        {
            string lsSQL = "SELECT SwitchID,SwitchType,DisplayName,FKProcDefinitionID,SwitchProcDefID ";
            lsSQL += "FROM tblSwitches ";
            lsSQL += " WHERE SwitchID = " + piSwitchID.ToString();
            return moConn.Execute(lsSQL);
        }

        public IListIterator GetSwitchesForProcess(int piProcessID)
        {
            string lsSQL = "SELECT SwitchID,SwitchType,DisplayName,FKProcDefinitionID,SwitchProcDefID ";
            lsSQL += "FROM tblSwitches ";
            lsSQL += " WHERE FKProcDefinitionID = " + piProcessID.ToString();
            return moConn.Execute(lsSQL);
        }

        public IListIterator Load(string psQueryXML = "")
        {
            string lsSQL = "SELECT SwitchID,SwitchType,DisplayName,FKProcDefinitionID,SwitchProcDefID ";
            lsSQL = lsSQL + "FROM tblSwitches ";
            // An empty filter selects all switches.
            lsSQL = lsSQL + " " + ParseFilter(psQueryXML);
            return moConn.Execute(lsSQL);
        }
        
        public bool Update(int piwkfDefinitionID, string psSwitchID, params object[] Params)
        {
            bool lbResult = false;
            string lsSQL = string.Empty;
            // Params: 0 switch type, 1 display name, 2 process definition ID given as any value
            // whose text parses as an int, e.g. 12 or "12"; anything else becomes 0.
            int iswitch_type = (int)Params[0];
            string dispname = (string)Params[1];
            if (dispname.Length > 0)
                dispname = "'" + modGeneral.GetQuotedString(dispname, true) + "'";
            else
                dispname = "NULL";
            int liProcID;
            int.TryParse(Params[2].ToString(), out liProcID);
            string progID = liProcID.ToString();
            int ilSwitchID;
            int.TryParse(psSwitchID, out ilSwitchID);
            // Only SwitchType and DisplayName change; SwitchProcDefID keeps its stored value.
            lsSQL = " UPDATE tblSwitches SET  SwitchType = " + iswitch_type.ToString() + ",DisplayName = " + dispname + " WHERE SwitchID = " + ilSwitchID.ToString() + " AND FKProcDefinitionID = " + progID;
            // True when a switch with both IDs exists.
            if (moConn.ExecuteNonQuery(lsSQL) > 0)
                lbResult = true;

            return lbResult;
        }

        public int Add(params object[] Params)
        {
            // This 0 is replaced by GetNextID's value before any return, and an exception from
            // GetNextID propagates, so callers see either the new ID or -1.
            int liNewID = 0;
            int islct_type = (int)Params[0];
            string dispname = (string)Params[1];
            if (dispname.Length > 0)
                dispname = "'" + modGeneral.GetQuotedString(dispname, true) + "'";
            else
                dispname = "NULL";
            int liProcID;
            int.TryParse(Params[2].ToString(), out liProcID);
            string progID = liProcID.ToString();
            // Params[3] is written to SwitchProcDefID and is always quoted.
            string _proc_def_id = "'" + modGeneral.GetQuotedString((string)Params[3], true) + "'";

            moConn.StartSession();
            try
            {
            //Use the generic object ID generator to create a new unique object id
            liNewID = System.Convert.ToInt32(modGeneral.GetNextID(moConn, (int)ObjectIdResource.okWkfSwitch));
            string lsSQL = "INSERT INTO tblSwitches " +
                        " (SwitchID,SwitchType,DisplayName,FKProcDefinitionID,SwitchProcDefID) " +
                        " VALUES (" + liNewID.ToString() + "," + islct_type.ToString() + "," + dispname + "," + progID + "," + _proc_def_id + ")";
            // -1 replaces the allocated ID when no row is inserted.
            if (moConn.ExecuteNonQuery(lsSQL) == 0)
                liNewID = -1; //insert failed
            }
            finally
            {
                moConn.EndSession(true);
            }
            return liNewID;

        }

        #endregion
    }
}
