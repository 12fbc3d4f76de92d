/*
 * Represents one workflow instance as a row of tblProcessLog. Property setters mark the object
 * dirty; Load fills it from a dataset row and clears the flag. Insert writes it with built-up SQL
 * inside a transaction on the persist context, which must be assigned before Insert or Delete.
 * Delete first clears the IsInWorkflow flag on each linked object that no other workflow still
 * holds, then removes the link rows and the log row, all in one transaction. Dates use the OLE
 * Automation zero date as the "not set" marker, and IsWorkflowOverdue relies on it.
 */
using dmsHelper;
using System;
using System.Data;

namespace renvevex
{
    public class CWkfInstanceLogItem : IPersistData, IEntity
    {
        /// <summary>
        /// Set by every property setter and cleared by Insert, Load and ResetDirty. It is exposed
        /// through IPersistData.IsDirty as 0 or -1.
        /// </summary>
        private bool mbIsDirty;
        private IPersistContext moPersistCtx;

        private int mlOID;
        private int mlFKProcessDefId;
        private CEnumValue moPriority;
        private CSecurityObjectProxy moStartedByUser;
        private ObjectStatus meObjectStatus;

        private string msProcessName = string.Empty;

        /// <summary>
        /// DateTime.FromOADate(0) is the "not set" value for every date here. It is compared by
        /// exact equality, so any other value, even one very close to it, counts as set.
        /// </summary>
        private DateTime mtCreatedOn = DateTime.FromOADate(0);
        private DateTime mtStartedOn = DateTime.FromOADate(0);
        private DateTime mtFinishedOn = DateTime.FromOADate(0);
        private DateTime mtScheduledStartTime = DateTime.FromOADate(0);
        private DateTime mtScheduledEndTime = DateTime.FromOADate(0);
        private DateTime mtScheduledTimeout = DateTime.FromOADate(0);

        public CWkfInstanceLogItem()
        {      
            mlOID = 0;            
            mtCreatedOn = DateTime.FromOADate(0);
            mtStartedOn = DateTime.FromOADate(0);
            mtFinishedOn = DateTime.FromOADate(0);
            mtScheduledStartTime = DateTime.FromOADate(0);
            mtScheduledEndTime = DateTime.FromOADate(0);
            mtScheduledTimeout = DateTime.FromOADate(0);

            mlFKProcessDefId = 0;            
            // Priority and StartedByUser get fresh objects, which Load later fills in place rather
            // than replacing.
            moPriority = new CEnumValue();                     
            moPriority.Value = 0;
            moStartedByUser = new CSecurityObjectProxy();            
            // The starter begins as an AuditUser, so the rule that the StartedByUser setter
            // enforces already holds for a new object.
            moStartedByUser.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;
            meObjectStatus = ObjectStatus.osNone;
        }

        #region Properties
        public int ID
        {
            get
            {
                return mlOID;
            }
            set
            {
                mlOID = value;
                mbIsDirty = true;
            }
        }

        public string Name
        {
            get
            {
                return msProcessName;
            }
            set
            {
                msProcessName = value;
                mbIsDirty = true;
            }
        }
        public DateTime CreatedOn
        {
            get
            {
                return mtCreatedOn;
            }
            set
            {
                mtCreatedOn = value;
                mbIsDirty = true;
            }
        }

        public DateTime StartedOn
        {
            get
            {
                return mtStartedOn;
            }
            set
            {
                mtStartedOn = value;
                mbIsDirty = true;
            }
        }

        public DateTime FinishedOn
        {
            get
            {
                return mtFinishedOn;
            }
            set
            {
                mtFinishedOn = value;
                mbIsDirty = true;
            }
        }

        public DateTime ScheduledStartTime
        {
            get
            {
                return mtScheduledStartTime;
            }
            set
            {
                mtScheduledStartTime = value;                
                mbIsDirty = true;
            }
        }

        public DateTime ScheduledEndTime
        {
            get
            {
                return mtScheduledEndTime;
            }
            set
            {
                mtScheduledEndTime = value;                
                mbIsDirty = true;
            }
        }

        public DateTime ScheduledTimeout
        {
            get
            {
                return mtScheduledTimeout;
            }
            set
            {
                mtScheduledTimeout = value;                
                mbIsDirty = true;
            }
        }

        public int WorkflowDefID
        {
            get
            {
                return mlFKProcessDefId;
            }
            set
            {
                mlFKProcessDefId = value;
                mbIsDirty = true;
            }
        }

        public CEnumValue Priority
        {
            get
            {
                return moPriority;
            }
            set
            {
                moPriority = value;
                mbIsDirty = true;
            }
        }

        public ISecurityPrincipal StartedByUser
        {
            get
            {
                return moStartedByUser;
            }
            set
            {
                // Only AuditUser principals are accepted. The cast below also requires the object
                // to be a CSecurityObjectProxy, so another ISecurityPrincipal implementation of
                // the right type throws InvalidCastException. A null value throws on the
                // PrincipalType read.
                if (value.PrincipalType != SecurityPrincipalTypeEnum.AuditUser)
                {
                    throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
                }

                moStartedByUser = (CSecurityObjectProxy)value;
                mbIsDirty = true;
            }
        }


        #endregion
        
        /// <summary>
        /// Compares the scheduled end with the finish time, or with modDateTime.UTCNow() while the
        /// workflow is unfinished; overdue means the end came strictly before it. Example: an end
        /// of 10:00 that is unfinished at 10:30 gives a span of -30 minutes, so it is overdue.
        /// Finished at 09:45 gives +15 minutes, not overdue, and finished at exactly 10:00 gives
        /// zero, also not overdue.
        /// </summary>
        public bool IsWorkflowOverdue()
        {
            bool lbIsOverdue = false;
            DateTime ltNullDate = DateTime.FromOADate(0);            
            
            //If the escalation end time is not set then there is no time limit.
            if (mtScheduledEndTime == ltNullDate)
                return lbIsOverdue;                        

            //If the finished date is null, then we can determine overdue, from the current date and time.
            if (mtFinishedOn == ltNullDate)
            {
                TimeSpan lsSpan = mtScheduledEndTime - modDateTime.UTCNow();

                // TotalMinutes is fractional, so any negative span counts, even one of a few
                // seconds.
                if (lsSpan.TotalMinutes < 0)
                {
                    lbIsOverdue = true;
                }
            }
            else
            {
                TimeSpan lsSpan = mtScheduledEndTime - mtFinishedOn;

                if (lsSpan.TotalMinutes < 0)
                {
                    lbIsOverdue = true;
                } 
            }




            return lbIsOverdue;
        }


        #region IEntity Members

        int IEntity.EntityID
        {
            get { return mlOID; }
        }

        string IEntity.EntityIDName
        {
            get { return msProcessName; }
        }

        int IEntity.EntityTypeCode
        {
            get { return 23; }
        }

        string IEntity.EntityTypeName
        {
            get { return string.Empty; }
        }

        // Not in use for object meta data
        int IEntity.MajorVersion
        {
            get { return 0; }
        }

        // Not in use for object meta data
        int IEntity.MinorVersion
        {
            get { return 0; }
        }
        #endregion

        #region IPersistData Members

        string IPersistData.ID
        {
            get { return mlOID.ToString(); }
        }


        int IPersistData.IsDirty
        {
            get
            {
                if (mbIsDirty == false)
                    return 0;
                else
                    return -1; //VB true = -1, VC++ true = 1;
            }
        }

        void IPersistData.Delete()
        {
            CEntity oEntity = null;
            IDB oDB = null;
            // The transaction opens before the link lookup, so the flag updates and both deletes
            // commit together at the end.
            moPersistCtx.BeginTrans();
            try
            {

            //Get all attached objects of the workflow 
            CPassThroughQuery oPTQuery = new CPassThroughQuery();


            oPTQuery.SQL = "SELECT EntityObjectID,BaseEntityTypeCode FROM tblEntityProcessLink WHERE ProcessID = " + mlOID.ToString();
            DataTable oRs = moPersistCtx.Execute(oPTQuery);

            if (oRs != null)
            {
                // oDB is only used to map each link's BaseEntityTypeCode to an entity. A type code
                // with no entity skips that row's flag update, but its link is still removed
                // below.
                oDB = (IDB)moPersistCtx;

                // Update all the attached documents status
                if (oRs.Rows.Count > 0)
                {
                    foreach (DataRow loDataRow in oRs.Rows)
                    {
                        oEntity = oDB.Schema.Entities.GetEntityByTypeCode((int)loDataRow["BaseEntityTypeCode"]);
                        if (oEntity != null)
                        {
                            // Change flag IsInworkflow to false for the attached object, unless it is attached to another workflow
                            oPTQuery.SQL = " SELECT 1 FROM tblEntityProcessLink WHERE ProcessID <> " + mlOID.ToString() +
                                        " AND EntityObjectID = " + Convert.ToString(loDataRow["EntityObjectID"]) +
                                        " AND BaseEntityTypecode = " + Convert.ToString(loDataRow["BaseEntityTypeCode"]);


                            // The lookup excludes this ProcessID, so it works while this
                            // workflow's own links still exist. The flag is cleared only when the
                            // lookup yields "0", the value also passed as its default. A link to
                            // another workflow yields another value and leaves IsInWorkflow set.
                            if (moPersistCtx.ExecuteScalar(oPTQuery, "0") == "0")
                            {
                                // The table name goes through GetVirtualEntitySchemaName and the
                                // WHERE clause uses the entity's primary key column, so each
                                // UPDATE touches only the linked object's row.
                                oPTQuery.SQL = " UPDATE " + moddmsHelper.GetVirtualEntitySchemaName(oEntity.SchemaName) +
                                   " SET IsInWorkflow = " + moPersistCtx.Adaptor().DBBool(false) +
                                   " WHERE " + oEntity.Attributes.PrimaryKey.SchemaName + " =  " + Convert.ToString(loDataRow["EntityObjectID"]);

                                moPersistCtx.ExecuteNonQuery(oPTQuery);
                            }
                        }
                    }

                }
            }


            // Link rows are deleted only after the loop has read them. Deleting them first would
            // leave no attached objects to reset.
            string lsDelStr = " DELETE FROM tblEntityProcessLink WHERE ProcessID = " + mlOID.ToString();
            oPTQuery.SQL = lsDelStr;

            moPersistCtx.ExecuteNonQuery(oPTQuery);

            lsDelStr = " DELETE FROM tblProcessLog WHERE ProcessID = " + mlOID.ToString();
            oPTQuery.SQL = lsDelStr;

            moPersistCtx.ExecuteNonQuery(oPTQuery);

            }
            catch
            {
                moPersistCtx.EndTrans(TransactionEnum.peRollbackTransaction);
                throw;
            }

            moPersistCtx.EndTrans(TransactionEnum.peCommitTransaction);
            // Status becomes osDeleted only after the commit call returns.
            meObjectStatus = ObjectStatus.osDeleted;
        }

        void IPersistData.Insert(Boolean pbValidate)
        {
            // Validation runs inside the transaction. A failed Validate rolls back and returns
            // with nothing written and the dirty flag still set.
            moPersistCtx.BeginTrans();
            try
            {

            if (pbValidate == true)
            {
                if (((IPersistData)this).Validate() == false)
                {
                    moPersistCtx.EndTrans(TransactionEnum.peRollbackTransaction);
                    return;
                }
            }

            // One UTC timestamp fills both CreatedDate and ModifiedDate, so a freshly inserted row
            // has them equal. CreatedOn is written from the property, not from this value.
            DateTime dtCreateDate = modDateTime.UTCNow();

            // Insert method intentionally not guarded by roles.
            // So that users can startup workflows even when they don't have insert rights to the particular table.
            CPassThroughQuery oQuery2 = new CPassThroughQuery();

            // ProcessID comes from ID as set by the caller; no key is generated here. Strings and
            // dates go through the adaptor's DB formatting helpers, while the numeric fields are
            // written with ToString.
            string lsSql = " INSERT INTO tblProcessLog (ProcessID,ProcessName,CreatedOn,StartedOn,FinishedOn" +
                                ",ScheduledStartTime,ScheduledEndTime,ScheduledTimeout,ProcessDefID,Priority,StartedByUserID"+
                                ",CreatedDate,ModifiedDate) VALUES (" +
                                mlOID.ToString() + "," + moPersistCtx.Adaptor().DBStringW(msProcessName) + "," +
                                moPersistCtx.Adaptor().DBDateTime(mtCreatedOn) + "," +
                                moPersistCtx.Adaptor().DBDateTime(mtStartedOn) + "," +
                                moPersistCtx.Adaptor().DBDateTime(mtFinishedOn) + "," +
                                moPersistCtx.Adaptor().DBDateTime(mtScheduledStartTime) + "," +
                                moPersistCtx.Adaptor().DBDateTime(mtScheduledEndTime) + "," +
                                moPersistCtx.Adaptor().DBDateTime(mtScheduledTimeout) + "," +
                                mlFKProcessDefId.ToString() + "," + moPriority.Value.ToString() + "," +
                                moStartedByUser.ID.ToString() + "," +
                                moPersistCtx.Adaptor().DBDateTime(dtCreateDate) + "," +
                                moPersistCtx.Adaptor().DBDateTime(dtCreateDate) + ")";

            oQuery2.SQL = lsSql;
            moPersistCtx.ExecuteNonQuery(oQuery2);
            }
            catch
            {
                moPersistCtx.EndTrans(TransactionEnum.peRollbackTransaction);
                throw;
            }

            meObjectStatus = ObjectStatus.osLoaded;            
            moPersistCtx.EndTrans(TransactionEnum.peCommitTransaction);           
            // The dirty flag is cleared only after the commit.
            mbIsDirty = false;
        }


        void IPersistData.Load(IArguments poArgument)
        {
            // Only CLoadFromDataset arguments are handled; anything else leaves the object
            // untouched. Besides the columns Insert writes, the row must include PriorityName and
            // StartedByUserIDName.
            if (poArgument is CLoadFromDataset)
            {
                CLoadFromDataset loArgs = (CLoadFromDataset)poArgument;

                DataRow oRow = loArgs.Fields;

                mlOID = Convert.ToInt32(oRow["ProcessID"]);
                msProcessName = Convert.ToString(oRow["ProcessName"]);

                // Convert.ToDateTime and Convert.ToInt32 throw on DBNull, so these columns must
                // hold values. Convert.ToString turns DBNull into an empty string for the name
                // columns.
                mtCreatedOn = Convert.ToDateTime(oRow["CreatedOn"]);
                mtStartedOn = Convert.ToDateTime(oRow["StartedOn"]);
                mtFinishedOn = Convert.ToDateTime(oRow["FinishedOn"]); 
                mtScheduledStartTime = Convert.ToDateTime(oRow["ScheduledStartTime"]);
                mtScheduledEndTime = Convert.ToDateTime(oRow["ScheduledEndTime"]);
                mtScheduledTimeout = Convert.ToDateTime(oRow["ScheduledTimeout"]);

                mlFKProcessDefId = Convert.ToInt32(oRow["ProcessDefID"]);

                // Priority and the starter are updated in place. Anyone holding those objects sees
                // the new row's values, and a list that reuses one item for many rows changes them
                // on every load.
                moPriority.Value = Convert.ToInt32(oRow["Priority"]);
                moPriority.Label = Convert.ToString(oRow["PriorityName"]);

                moStartedByUser.ID = Convert.ToInt32(oRow["StartedByUserID"]);
                moStartedByUser.Name = Convert.ToString(oRow["StartedByUserIDName"]);
                moStartedByUser.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;

                // Fields are assigned directly, bypassing the setters; ResetDirty then clears any
                // dirty state left by setter calls made before loading.
                meObjectStatus = ObjectStatus.osLoaded;
                ((IPersistData)this).ResetDirty();
            }
        }

        void IPersistData.ResetDirty()
        {
            mbIsDirty = false;
        }

        void IPersistData.Update(Boolean pbValidate)
        {
        }
        bool IPersistData.Validate()
        {
            return true;
        }

        IPersistContext IPersistData.PersistContext
        {
            get
            {
                return moPersistCtx;
            }
            set
            {
                moPersistCtx = value;
            }
        }

        ObjectStatus IPersistData.Status
        {
            get { return meObjectStatus; }
        }

        #endregion
    }
}
