/*
 * Holds one user group in memory and saves it through an IPersistContext, which must be assigned
 * before Members, Validate, Insert, Update or Delete are used. The property setters record what
 * changed in a set of edit flags. Update reads those flags to decide whether to reparent, which
 * columns to write and what to log, and ResetDirty clears them once the transaction completes.
 * Insert and Reparent keep tblGroupMap with one row for each pair of a group and one of its
 * ancestors; Validate uses those rows to reject cycles, and Delete removes them. After a replica
 * load, the next save keeps the stored ID and dates and writes nothing to the replication log.
 */
using dmsHelper;
using System;
using System.Data;
using System.Text;

namespace renvevex
{
    #region GROUPS

    #region ENUM
    #endregion

    #region CLASS
    /// <summary>
    /// Reports its principal type as Group, so one CGroup can be assigned as another group's
    /// ParentGroup.
    /// </summary>
    public class CGroup : ISecurityPrincipal, IPersistData, IEntity
    {
        #region Members
        /// <summary>
        /// Members casts this context to both CMasterDB and IDB, so the assigned object has to
        /// implement both.
        /// </summary>
        private IPersistContext moPersistCtx;
        private bool mbCacheInfo;
        private ObjectStatus meObjectStatus;
        /// <summary>
        /// Bit flags that are combined with OR. Setting Name on an unchanged object gives efIsDirty
        /// | efGroupNameChanged = 3. The value is cast to int and written to the replication log,
        /// and a replica load restores it from the argument's EditMask.
        /// </summary>
        [Flags()]
        private enum GroupObjEditFlags
        {
            efNoChange = 0,
            efIsDirty = 1,
            efGroupNameChanged = 2,
            efParentChanged = 4
        };


        /// <summary>
        /// Only the constructor and ResetDirty set this back to efNoChange; every setter ORs bits
        /// into it.
        /// </summary>
        private GroupObjEditFlags meEditFlag;

        private string msObjectSpaceID = string.Empty;

        /// <summary>
        /// Zero for a new group until a local Insert assigns the generated ID. It is concatenated
        /// straight into the SQL text below.
        /// </summary>
        private int mlOID;
        private string msName = string.Empty;
        private string msDescription = string.Empty;
        private bool mbDeactivated;
        private bool mbIsSystemDefined = false;
        private bool mbIsHidden = false; // Bug #16816 - Add new access option to Global Groups <Hidden>
        /// <summary>
        /// OLE date zero until a load or a save sets the real value.
        /// </summary>
        private DateTime mtCreatedDate = DateTime.FromOADate(0);
        private DateTime mtModifiedDate = DateTime.FromOADate(0);
        /// <summary>
        /// Null means a top-level group. After a dataset load it holds a CSecurityObjectProxy that
        /// carries only the ID, the principal type and the name.
        /// </summary>
        private ISecurityPrincipal moParent = null;
        /// <summary>
        /// Filled on the first read of Members and reused after that. A dataset Load sets it back
        /// to null, so the next read queries again.
        /// </summary>
        private CUsers mcolMembers = null;
        /// <summary>
        /// True only from a replica Load until the next Insert, Update or Delete clears it. While
        /// it is set, saves keep the loaded ID and dates, and skip both the replication log and the
        /// renaming of access entries.
        /// </summary>
        private bool mbIsReplica;
        #endregion

        /// <summary>
        /// A fresh object has status dmlosNew and OID 0, so Insert is its save path, and Validate
        /// checks its name against every existing row.
        /// </summary>
        public CGroup()
        {
            this.meEditFlag = GroupObjEditFlags.efNoChange;
            this.mlOID = 0;
            this.meObjectStatus = ObjectStatus.dmlosNew;
        }
        #region Properties
        public Int32 OID
        {
            get
            {
                return mlOID;
            }
        }

        public string Name
        {
            get
            {
                return msName;
            }
            set
            {
                // Trim is called on the value, so it must not be null; "  Sales " is stored as
                // "Sales". Both flags are set even when the trimmed name is unchanged, so Update
                // rewrites GroupName and Validate checks uniqueness again.
                this.msName = value.Trim();
                meEditFlag = meEditFlag | GroupObjEditFlags.efIsDirty | GroupObjEditFlags.efGroupNameChanged;
            }
        }
        public string Description
        {
            get
            {
                return msDescription;
            }
            set
            {
                // Only the dirty bit is needed, because Update always writes the description.
                this.msDescription = value.Trim();
                meEditFlag |= GroupObjEditFlags.efIsDirty;
            }
        }

        public bool Deactivated
        {
            get
            {
                return mbDeactivated;
            }
        }

        public bool IsSystemDefined
        {
            get
            {
                return this.mbIsSystemDefined;
            }
        }

        // Bug #16816 - Add new access option to Global Groups <Hidden>
        public bool IsHidden
        {
            get
            {
                return this.mbIsHidden;
            }
        }

        public DateTime CreatedDate
        {
            get
            {
                return mtCreatedDate;
            }
        }

        public DateTime ModifiedDate
        {
            get
            {
                return mtModifiedDate;
            }
        }

        public ISecurityPrincipal ParentGroup
        {
            get
            {
                return moParent;
            }
            set
            {
                // Only group principals are accepted. Assigning the saved group to itself, or
                // giving the same ID as the current parent, returns without marking anything. A
                // null value always clears the parent and sets efParentChanged, which makes Update
                // run Reparent.
                if (value != null)
                {
                    // Make sure PrincipalType is of type group and that it has a valid ID
                    if (value.PrincipalType != SecurityPrincipalTypeEnum.Group)
                        throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));//Parent group's object type is of type Group.Object is of type user
                    if (mlOID == value.ID && meObjectStatus != ObjectStatus.dmlosNew)
                    {
                        return;
                    }
                    else if (moParent != null && moParent.ID == value.ID)
                    {
                        return;
                    }
                }

                this.moParent = value;

                this.meEditFlag = meEditFlag | GroupObjEditFlags.efIsDirty | GroupObjEditFlags.efParentChanged;
            }
        }

        public CUsers Members
        {
            get
            {
                CUserManager userMgr;
                IDB lodb;
                CQuery usersQuery;
                CEntity oUsersEntity, oGroupsEntity;
                CJoinExpression joinExpression;
                int lRelationshipID = 0;
                CRelationship oRelationship;
                // Built once per object and then returned from the cached field.
                if (this.mcolMembers == null)
                {
                    userMgr = new CUserManager();
                    userMgr.MasterDB = (CMasterDB)moPersistCtx;
                    lodb = (IDB)moPersistCtx;
                    usersQuery = new CQuery();
                    // Code 31 is the same code that IEntity.EntityTypeCode returns for this class,
                    // so oGroupsEntity is the group entity.
                    oUsersEntity = lodb.Schema.Entities.GetEntityByTypeCode(18);
                    oGroupsEntity = lodb.Schema.Entities.GetEntityByTypeCode(31);
                    usersQuery.EntityName = oUsersEntity.SchemaName;
                    usersQuery.MaxRows = -1;

                    // Takes the first relationship on the user entity that has the group entity at
                    // either end. If none matches, lRelationshipID stays 0.
                    foreach (CRelationship crel in oUsersEntity.Relationship)
                    {
                        if ((crel.RelatedEntityName == oGroupsEntity.Name) ||
                             (crel.PrimaryEntityName == oGroupsEntity.Name))
                        {
                            lRelationshipID = crel.OID;
                            break;
                        }
                    }

                    // Looks the relationship up again by its OID as a string. Only when it is
                    // found is the join added, filtered to the group's primary key being equal to
                    // mlOID.
                    oRelationship = oUsersEntity.Relationship.Item(lRelationshipID.ToString());
                    if (oRelationship != null)
                    {
                        joinExpression = moddmsHelper.CreateJoin(oRelationship.PrimaryEntityName,
                            oRelationship.PrimaryEntityAttributeName,
                            oRelationship.RelatedEntityName,
                            oRelationship.RelatedEntityAttributeName);

                        joinExpression.Criteria = new ConditionExpression();
                        joinExpression.Criteria.Conditions.Add(moddmsHelper.AddCondition(oGroupsEntity.Attributes.PrimaryKey.SchemaName, ConditionOperatorEnum.dcoEqualto, mlOID.ToString(),
                            ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftIdentity));
                        usersQuery.Joins.Add(joinExpression);
                    }
                    // Whatever BulkRetriveUsers returns is cached, so later changes to the
                    // membership are not seen until the next dataset Load.
                    this.mcolMembers = userMgr.BulkRetriveUsers(usersQuery);
                }
                return mcolMembers;
            }
        }
        #endregion
        #region IEntity implementation

        int IEntity.EntityID
        {
            get
            {
                return this.OID;
            }
        }

        string IEntity.EntityIDName
        {
            get
            {
                return this.msName;
            }
        }

        int IEntity.EntityTypeCode
        {
            get
            {
                // Same code that Members uses to look up the group entity in the schema.
                return 31;
            }
        }

        string IEntity.EntityTypeName
        {
            get
            {
                return string.Empty;
            }
        }

        Int32 IEntity.MajorVersion
        {
            get
            {
                return 0;
            }
        }

        Int32 IEntity.MinorVersion
        {
            get
            {
                return 0;
            }
        }
        #endregion

        #region ISecurityPrincipal Members

        /// <summary>
        /// ID, Name and PrincipalType are what the ParentGroup setter of another group checks when
        /// this object is assigned to it.
        /// </summary>
        int ISecurityPrincipal.ID
        {
            get
            {
                return this.mlOID;
            }
        }

        string ISecurityPrincipal.Name
        {
            get
            {
                return this.msName;
            }
        }

        SecurityPrincipalTypeEnum ISecurityPrincipal.PrincipalType
        {
            get
            {
                return SecurityPrincipalTypeEnum.Group;
            }
        }
        #endregion
        #region IPersistData implementation
        string IPersistData.ID
        {
            get { return this.mlOID.ToString(); }
        }

        int IPersistData.IsDirty
        {
            get
            {
                // Returns -1 when the dirty bit is set and 0 otherwise, so callers test against 0,
                // as Update does. For example, an edit mask of 4 (parent change only) returns 0.
                if ((this.meEditFlag & GroupObjEditFlags.efIsDirty) == GroupObjEditFlags.efIsDirty)
                    return -1;
                else
                    return 0;
            }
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
            get
            {
                return meObjectStatus;
            }
        }

        /// <summary>
        /// The branch is chosen by the argument's runtime type; any other argument type leaves the
        /// object unchanged.
        /// </summary>
        void IPersistData.Load(IArguments poArgument)
        {
            CLoadFromDataset loParam;
            DataRow dr;
            bool temp;
            CLoadFromReplica loParam1;
            if (poArgument is CLoadFromDataset)
            {
                // Cached members are dropped because the loaded GroupID may belong to a different
                // group.
                this.mcolMembers = null;
                loParam = (CLoadFromDataset)poArgument;
                dr = loParam.Fields;
                this.mlOID = Convert.ToInt32(dr["GroupID"]);
                // DBNull.ToString returns an empty string, so a NULL name column loads as empty.
                this.msName = dr["GroupName"] == null ? string.Empty : dr["GroupName"].ToString();
                this.msDescription = dr["GroupDescription"] == null ? string.Empty : dr["GroupDescription"].ToString();
                this.mbDeactivated = Convert.ToBoolean(dr["Deactivated"]);
                this.mbIsSystemDefined = Convert.ToBoolean(dr["IsSystemDefined"]);
                this.mbIsHidden = Convert.ToBoolean(dr["IsHidden"]);
                this.mtCreatedDate = Convert.ToDateTime(dr["CreatedDate"]);
                this.mtModifiedDate = Convert.ToDateTime(dr["ModifiedDate"]);
                
                // A NULL GroupParentID makes the group top level.
                if (dr["GroupParentID"] == DBNull.Value)
                {
                    this.moParent = null;
                }
                else
                {
                    // An existing CSecurityObjectProxy parent is reused; any other parent object
                    // is replaced by a new proxy so the cast below succeeds.
                    if (!(moParent is CSecurityObjectProxy))
                        moParent = new CSecurityObjectProxy();
                    CSecurityObjectProxy loGroup;

                    loGroup = (CSecurityObjectProxy)this.moParent;
                    loGroup.ID = Convert.ToInt32(dr["GroupParentID"]);
                    loGroup.PrincipalType = SecurityPrincipalTypeEnum.Group;
                    loGroup.Name = dr["GroupParentIDName"] == null ? string.Empty : dr["GroupParentIDName"].ToString();
                    this.moParent = loGroup;
                }
                temp = loParam.Cache;
                mbCacheInfo = temp;
                this.msObjectSpaceID = loParam.ObjectSpaceID;
                // Rows read from the database are clean. Clearing mbIsReplica makes the next save
                // generate its own dates and write to the log.
                meObjectStatus = ObjectStatus.dmlosClean;
                mbIsReplica = false;
            }
            else if (poArgument is CLoadFromReplica)
            {
                // Unlike the dataset path, this leaves the parent, the members, the cache flag and
                // the object space untouched. It takes the edit flags from EditMask, so Update
                // treats the replica's changes as dirty and writes them with the loaded
                // ModifiedDate.
                loParam1 = (CLoadFromReplica)poArgument;
                dr = loParam1.Fields;
                this.mlOID = Convert.ToInt32(dr["GroupID"]);
                this.msName = dr["GroupName"] == null ? string.Empty : dr["GroupName"].ToString();
                this.msDescription = dr["GroupDescription"] == null ? string.Empty : dr["GroupDescription"].ToString();
                this.mbDeactivated = Convert.ToBoolean(dr["Deactivated"]);
                this.mbIsSystemDefined = Convert.ToBoolean(dr["IsSystemDefined"]);
                this.mbIsHidden = Convert.ToBoolean(dr["IsHidden"]);
                this.mtCreatedDate = Convert.ToDateTime(dr["CreatedDate"]);
                this.mtModifiedDate = Convert.ToDateTime(dr["ModifiedDate"]);
                meEditFlag = (GroupObjEditFlags)loParam1.EditMask;
                this.mbIsReplica = true;
                meObjectStatus = ObjectStatus.dmlosClean;
            }
            else if (poArgument is CLoadReactivateArgs)
            {
                // The object is made clean and dirty at once. A following Update then writes
                // Deactivated = false with a new ModifiedDate, and rewrites the other columns with
                // their current values.
                this.meObjectStatus = ObjectStatus.dmlosClean;
                this.mbDeactivated = false;
                this.meEditFlag |= GroupObjEditFlags.efIsDirty;
            }
            return;
        }

        void IPersistData.ResetDirty()
        {
            // Called at the end of Insert and Update. It also clears efParentChanged, so calling
            // it before Update means Reparent will not run.
            this.meEditFlag = GroupObjEditFlags.efNoChange;
        }

        /// <summary>
        /// A soft delete. The tblGroups row stays with Deactivated set, while user links, access
        /// entries, child parent pointers and map rows are removed inside one transaction.
        /// </summary>
        void IPersistData.Delete()
        {
            DateTime ldModifiedDate = DateTime.FromOADate(0);
            CPassThroughQuery lpassThroughQuery;
            // System-defined groups are refused before any transaction is started.
            if (this.mbIsSystemDefined == true)
            {
                modErrorHandling.RaiseError((int)ModuleSEError.CAN_NOT_DELETE_IS_SYSTEM_DEFINED_GROUP, "CGroup:Delete ");
                return;
            }
            lpassThroughQuery = new CPassThroughQuery();
            moPersistCtx.BeginTrans();
            //Delete related groups if no related user exists
            lpassThroughQuery.SQL = "SELECT COUNT(*) FROM tblUsers WHERE PrimaryGroupID = " + mlOID;
            // The removal goes ahead only when no user has this group as PrimaryGroupID.
            if (Convert.ToInt32(moPersistCtx.ExecuteScalar(lpassThroughQuery, "0")) == 0)
            {
                lpassThroughQuery.SQL = "DELETE FROM tblGroupUserLink WHERE GroupID = " + mlOID;
                moPersistCtx.ExecuteNonQuery(lpassThroughQuery);
                lpassThroughQuery.SQL = "DELETE FROM tblSecurityLabelAce WHERE PrincipalID = " + mlOID + " AND PrincipalType = " + (int)SecurityPrincipalTypeEnum.Group;
                moPersistCtx.ExecuteNonQuery(lpassThroughQuery);
                lpassThroughQuery.SQL = "DELETE FROM tblExtLabelAce WHERE PrincipalID = " + mlOID + " AND PrincipalType = " + (int)SecurityPrincipalTypeEnum.Group;
                moPersistCtx.ExecuteNonQuery(lpassThroughQuery);
                //Update all group parent
				//BUG #SSDB00046697 - Resetting parent to NULL in tblGroups introduced constraints
                lpassThroughQuery.SQL = "UPDATE tblGroups SET GroupParentID = NULL WHERE GroupParentID = " + mlOID;
                // Direct children become top-level groups.
                moPersistCtx.ExecuteNonQuery(lpassThroughQuery);
                // Descendants lose their map rows to this group's ancestors.
                lpassThroughQuery.SQL = "SELECT GroupMapID FROM tblGroupMap WHERE GroupID IN (SELECT GroupID FROM tblGroupMap WHERE AncestorGroupID = " + mlOID + ") AND AncestorGroupID IN (SELECT AncestorGroupID FROM tblGroupMap WHERE GroupID = " + mlOID + ")";
                DataTable oMapTable = moPersistCtx.Execute(lpassThroughQuery);
                if (oMapTable != null)
                {
                    foreach (DataRow dr in oMapTable.Rows)
                    {
                        lpassThroughQuery.SQL = "DELETE FROM tblGroupMap WHERE GroupMapID = " + Convert.ToString(dr["GroupMapID"]);
                        moPersistCtx.ExecuteNonQuery(lpassThroughQuery);
                    }
                }
                // Removes map rows where this group is either the descendant or the ancestor.
                lpassThroughQuery.SQL = "DELETE FROM tblGroupMap WHERE AncestorGroupID = " + mlOID + " OR GroupID = " + mlOID;
                moPersistCtx.ExecuteNonQuery(lpassThroughQuery);
                // The same timestamp is used for the row, the log entry and mtModifiedDate.
                ldModifiedDate = modDateTime.UTCNow();
                lpassThroughQuery.SQL = "UPDATE tblGroups SET Deactivated = " + moPersistCtx.Adaptor().DBBool(true) + ",ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(ldModifiedDate) + " WHERE GroupID = " + mlOID;
                moPersistCtx.ExecuteNonQuery(lpassThroughQuery);
                // A replica delete writes no log entry and clears the flag.
                if (mbIsReplica)
                    mbIsReplica = false;
                else
                    modAuditTrail.UpdateReplicationLog(moPersistCtx, 31, mlOID.ToString(), (int)modMain.ModificationType.dmlmtDeleted, ldModifiedDate, (int)meEditFlag);
                this.mtModifiedDate = ldModifiedDate;
                meObjectStatus = ObjectStatus.dmlosDeleted;
            }
            else
            {
                moPersistCtx.EndTrans(TransactionEnum.dmltAbort);
                modErrorHandling.RaiseError((int)ModuleSEError.GROUP_CAN_NOT_DELETE_WITH_REF, "CGroup:Delete ");
                return;
            }
            moPersistCtx.EndTrans(TransactionEnum.dmltComplete);
        }

        /// <summary>
        /// Validation runs inside the transaction. On failure it aborts the transaction and leaves
        /// the object new.
        /// </summary>
        void IPersistData.Insert(bool pbValidate)
        {
            string lsNextID = string.Empty;
            CPassThroughQuery lpassThroughQuery;
            DateTime ldModifiedDate = DateTime.FromOADate(0);
            string lsSQLString;
            moPersistCtx.BeginTrans();

            if (pbValidate == true && ((IPersistData)this).Validate() == false)
            {
                moPersistCtx.EndTrans(TransactionEnum.dmltAbort);
                return;
            }
            lpassThroughQuery = new CPassThroughQuery();

            // A local insert takes the next ID from the generator and stamps the current UTC time.
            // A replica keeps its loaded OID and uses CreatedDate for both date columns.
            if (mbIsReplica == false)
            {
                CAutoValueGenerator loIDGen;
                loIDGen = new CAutoValueGenerator();

                lsNextID = loIDGen.GetNextID(this.moPersistCtx, (int)SchemaEntities.GROUPS);

                ldModifiedDate = modDateTime.UTCNow();
            }
            else
            {
                lsNextID = mlOID.ToString();
                ldModifiedDate = mtCreatedDate;
            }

            lsSQLString = "INSERT INTO tblGroups (GroupID,GroupName,GroupDescription,Deactivated,IsSystemDefined,IsHidden,CreatedDate,ModifiedDate,GroupParentID) " +
                "VALUES (";
            lpassThroughQuery.SQL = lsSQLString + lsNextID;
            // Name and description are passed through DBStringW with a length argument of 255.
            lpassThroughQuery.SQL = lpassThroughQuery.SQL + "," + moPersistCtx.Adaptor().DBStringW(msName, false, 255);
            lpassThroughQuery.SQL = lpassThroughQuery.SQL + "," + moPersistCtx.Adaptor().DBStringW(msDescription, false, 255);
            lpassThroughQuery.SQL = lpassThroughQuery.SQL + "," + moPersistCtx.Adaptor().DBBool(mbDeactivated);
            lpassThroughQuery.SQL = lpassThroughQuery.SQL + "," + moPersistCtx.Adaptor().DBBool(this.mbIsSystemDefined);
            lpassThroughQuery.SQL = lpassThroughQuery.SQL + "," + moPersistCtx.Adaptor().DBBool(this.mbIsHidden);
            lpassThroughQuery.SQL = lpassThroughQuery.SQL + "," + moPersistCtx.Adaptor().DBDateTime(ldModifiedDate);
            lpassThroughQuery.SQL = lpassThroughQuery.SQL + "," + moPersistCtx.Adaptor().DBDateTime(ldModifiedDate);
            if (moParent == null)
                lpassThroughQuery.SQL = lpassThroughQuery.SQL + ",NULL"; // Top level group
            else
                lpassThroughQuery.SQL = lpassThroughQuery.SQL + "," + this.moParent.ID.ToString();

            lpassThroughQuery.SQL = lpassThroughQuery.SQL + ")";
            moPersistCtx.ExecuteNonQuery(lpassThroughQuery);
            //Update group map
            if (this.moParent != null)
            {
                // Adds one map row for the direct parent and one for each ancestor of the parent.
                // If parent P has ancestor R, the new group G gets (G,P) and (G,R).
                this.AddGroupMap(Convert.ToInt32(lsNextID), moParent.ID);
                lpassThroughQuery.SQL = "SELECT AncestorGroupID FROM tblGroupMap WHERE GroupID = " +
                    this.moParent.ID.ToString();
                DataTable oTable = moPersistCtx.Execute(lpassThroughQuery);
                if (oTable != null && oTable.Rows.Count > 0)
                {

                    foreach (DataRow dr in oTable.Rows)
                    {
                        this.AddGroupMap(Convert.ToInt32(lsNextID), Convert.ToInt32(dr["AncestorGroupID"]));
                    }

                }
            }
            // mlOID is assigned here only for local inserts, because a replica already holds its
            // ID.
            if (mbIsReplica == false)
            {
                this.mlOID = Convert.ToInt32(lsNextID);
                this.mtCreatedDate = ldModifiedDate;
                this.mtModifiedDate = ldModifiedDate;
                // The log receives the edit flags before ResetDirty clears them.
                modAuditTrail.UpdateReplicationLog(this.moPersistCtx, (int)SchemaEntities.GROUPS, this.mlOID.ToString(), (int)modMain.ModificationType.dmlmtCreated, ldModifiedDate, (int)meEditFlag);
            }
            else
                this.mbIsReplica = false;

            // Dirty flags and status are reset only after the transaction has completed.
            moPersistCtx.EndTrans(TransactionEnum.dmltComplete);
            ((IPersistData)this).ResetDirty();
            meObjectStatus = ObjectStatus.dmlosClean;
        }

        void IPersistData.Update(bool pbValidate)
        {
            DateTime ldModifiedDate = DateTime.FromOADate(0);
            CPassThroughQuery lpassThroughQuery;

            // Returns without opening a transaction when IsDirty is 0.
            if (((IPersistData)this).IsDirty == 0)
                return;//Not dirty

            moPersistCtx.BeginTrans();

            if (pbValidate == true && ((IPersistData)this).Validate() == false)
            {
                moPersistCtx.EndTrans(TransactionEnum.dmltAbort);
                return;
            }
            //Update parent
            if ((this.meEditFlag & GroupObjEditFlags.efParentChanged) == GroupObjEditFlags.efParentChanged)
                this.Reparent();
            lpassThroughQuery = new CPassThroughQuery();

            // A replica keeps its loaded ModifiedDate, so both sides store the same value.
            if (this.mbIsReplica == false)
            {
                ldModifiedDate = modDateTime.UTCNow();
            }
            else
            {
                ldModifiedDate = this.mtModifiedDate;
            }

            // ModifiedDate, Deactivated and the description are always written; GroupName is
            // written only when efGroupNameChanged is set.
            lpassThroughQuery.SQL = " UPDATE tblGroups SET ";
            lpassThroughQuery.SQL = lpassThroughQuery.SQL + " ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(ldModifiedDate);
            lpassThroughQuery.SQL = lpassThroughQuery.SQL + ",Deactivated = " + moPersistCtx.Adaptor().DBBool(mbDeactivated);
            lpassThroughQuery.SQL = lpassThroughQuery.SQL + ",GroupDescription = " + moPersistCtx.Adaptor().DBStringW(msDescription, false, 255);

            if ((this.meEditFlag & GroupObjEditFlags.efGroupNameChanged) == GroupObjEditFlags.efGroupNameChanged)
                lpassThroughQuery.SQL = lpassThroughQuery.SQL + ",GroupName = " + moPersistCtx.Adaptor().DBStringW(msName, false, 255);

            lpassThroughQuery.SQL = lpassThroughQuery.SQL + " WHERE GroupID = " + this.mlOID;
            moPersistCtx.ExecuteNonQuery(lpassThroughQuery);
            //Bug # 14538
            if (this.mbIsReplica == false)
            {
                // For local saves, a rename is copied into PrincipalIDName of this group's
                // tblSecurityLabelAce rows, using the same timestamp.
                if ((this.meEditFlag & GroupObjEditFlags.efGroupNameChanged) == GroupObjEditFlags.efGroupNameChanged)
                {
                    lpassThroughQuery.SQL = " UPDATE tblSecurityLabelAce SET PrincipalIDName = " + moPersistCtx.Adaptor().DBStringW(msName, false, 255) + ",ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(ldModifiedDate) + " WHERE PrincipalID = " + this.mlOID + " AND PrincipalType = " + (int)SecurityPrincipalTypeEnum.Group;
                    moPersistCtx.ExecuteNonQuery(lpassThroughQuery);
                }

                modAuditTrail.UpdateReplicationLog(this.moPersistCtx, (int)SchemaEntities.GROUPS, this.mlOID.ToString(), (int)modMain.ModificationType.dmlmtUpdated, ldModifiedDate, (int)meEditFlag);
            }

            moPersistCtx.EndTrans(TransactionEnum.dmltComplete);
            // mtModifiedDate and mbIsReplica change only after the commit.
            this.mtModifiedDate = ldModifiedDate;
            mbIsReplica = false;

            ((IPersistData)this).ResetDirty();
            meObjectStatus = ObjectStatus.dmlosClean;
        }

        /// <summary>
        /// On the first failed check it raises the error through modErrorHandling and returns
        /// false; Insert and Update then abort their transactions.
        /// </summary>
        bool IPersistData.Validate()
        {
            CPassThroughQuery lpassThroughQuery;
            lpassThroughQuery = new CPassThroughQuery();

            // A name set to spaces through the Name setter is empty after trimming and fails this
            // check.
            if (string.IsNullOrEmpty(this.msName) == true)
            {
                modErrorHandling.RaiseError((int)ModuleSEError.GROUP_NAME_NOT_SPECIFIED, "CGroup:Validate ");
                return false;
            }

            if ((meEditFlag & GroupObjEditFlags.efGroupNameChanged) == GroupObjEditFlags.efGroupNameChanged)
            {
                // For a clean, saved group, the outer SELECT needs the group's own row to exist,
                // and the EXISTS looks for a different GroupID with the same name, so keeping
                // one's own name passes. For any other status, including a new group, any row with
                // that name fails.
                if (meObjectStatus == ObjectStatus.dmlosClean)
                {
                    lpassThroughQuery.SQL = " SELECT 1 FROM tblGroups WHERE GroupID = " + this.mlOID;
                    lpassThroughQuery.SQL = lpassThroughQuery.SQL + " AND EXISTS (SELECT 1 FROM tblGroups WHERE " +
                        "GroupName = " + moPersistCtx.Adaptor().DBStringW(msName, false, 255) + " AND " +
                        "GroupID <> " + this.mlOID + ")";
                }
                else
                    lpassThroughQuery.SQL = " SELECT 1 FROM tblGroups WHERE " +
                        "GroupName = " + moPersistCtx.Adaptor().DBStringW(msName, false, 255);

                if (Convert.ToInt32(moPersistCtx.ExecuteScalar(lpassThroughQuery, "0")) > 0)
                {
                    modErrorHandling.RaiseError((int)ModuleSEError.GROUPNAME_EXIST, "CGroup:Validate ", this.msName);
                    return false;
                }
            }

            // Skipped for new groups and when the parent is cleared. A map row with this group as
            // ancestor and the new parent as descendant means the parent lies below this group.
            // With A above B above C, moving A under C finds (C,A) and is rejected.
            if ((this.meEditFlag & GroupObjEditFlags.efParentChanged) == GroupObjEditFlags.efParentChanged &&
                this.meObjectStatus != ObjectStatus.dmlosNew && this.moParent != null)
            {
                //Check if new parent's group contain current group
                lpassThroughQuery.SQL = "SELECT COUNT(*) FROM tblGroupMap WHERE AncestorGroupID" +
                    " = " + this.mlOID + " AND GroupID = " + moParent.ID;
                if (Convert.ToInt32(moPersistCtx.ExecuteScalar(lpassThroughQuery, "0")) > 0)
                {
                    modErrorHandling.RaiseError((int)ModuleSEError.CIRCULAR_GROUPS_FORBIDDEN, "CGroup:Validate ", this.msName);
                    return false;
                }
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Rewrites this group's part of the map. With R above A above D, and A moved under S whose
        /// ancestor is T: step 1 deletes (D,R), and step 2 deletes (A,R). Then GroupParentID is
        /// set, (A,S) and (A,T) are added, and the join adds (D,S) and (D,T). Rows from descendants
        /// to A itself, such as (D,A), are kept throughout.
        /// </summary>
        private void Reparent()
        {
            DataTable resultTable = null;
            CPassThroughQuery lpassThroughQuery;
            lpassThroughQuery = new CPassThroughQuery();
            //Remove old group reference
            //1. Old ancestor -->  this group's childs
            lpassThroughQuery.SQL = @"SELECT GroupMapID FROM tblGroupMap" +
                @" WHERE GroupID IN (SELECT GroupID" +
                @" FROM tblGroupMap WHERE AncestorGroupID" +
                " = " + this.mlOID + @")" + @" AND AncestorGroupID" +
                @" IN (SELECT AncestorGroupID" +
                @" FROM tblGroupMap WHERE GroupID" +
                " = " + this.mlOID + @")";
            // Matching rows are read first and then deleted one at a time by GroupMapID.
            resultTable = moPersistCtx.Execute(lpassThroughQuery);
            //Found some records. Wipe them
            if (resultTable != null && resultTable.Rows.Count > 0)
            {
                foreach (DataRow dr in resultTable.Rows)
                {
                    lpassThroughQuery.SQL = "DELETE FROM tblGroupMap WHERE " +
                        "GroupMapID = " + Convert.ToString(dr["GroupMapID"]);
                    moPersistCtx.ExecuteNonQuery(lpassThroughQuery);
                }
            }
            //2. This group's ancestor--> child
            lpassThroughQuery.SQL = "DELETE FROM tblGroupMap WHERE " +
                "GroupID = " + mlOID;
            moPersistCtx.ExecuteNonQuery(lpassThroughQuery);
            // With no parent, the group becomes top level, no rows are added, and its descendants
            // keep only their rows up to this group.
            if (moParent == null)
                lpassThroughQuery.SQL = "UPDATE tblGroups SET " +
                    "GroupParentID = NULL WHERE " +
                    "GroupID = " + mlOID.ToString();
            else
                lpassThroughQuery.SQL = "UPDATE tblGroups SET " +
                    "GroupParentID = " + moParent.ID + " WHERE " +
                    "GroupID = " + mlOID.ToString();
            moPersistCtx.ExecuteNonQuery(lpassThroughQuery);
            //Update Group map table
            if (this.moParent != null)
            {
                // These inserts must come before the join below, which reads this group's new
                // ancestor rows in order to extend them to every descendant.
                this.AddGroupMap(this.mlOID, moParent.ID);
                lpassThroughQuery.SQL = " SELECT AncestorGroupID" +
                    " FROM tblGroupMap WHERE GroupID" +
                    " = " + moParent.ID.ToString();
                resultTable = moPersistCtx.Execute(lpassThroughQuery);
                if (resultTable != null && resultTable.Rows.Count > 0)
                {
                    foreach (DataRow dr in resultTable.Rows)
                    {
                        this.AddGroupMap(this.mlOID, Convert.ToInt32(dr["AncestorGroupID"]));
                    }
                }
                //New link
                lpassThroughQuery.SQL = " SELECT tblGroupMap.GroupID" +
                    @", tblGroupMap_1.AncestorGroupID " +
                    " FROM tblGroupMap" + @" INNER JOIN tblGroupMap" + @" AS tblGroupMap_1" +
                    " ON tblGroupMap.AncestorGroupID = " +
                    "tblGroupMap_1.GroupID " +
                    " WHERE tblGroupMap.AncestorGroupId" +
                    "=" + this.mlOID.ToString();

                // Pairs each descendant row (D, this group) with each ancestor row (this group, X)
                // and inserts (D, X).
                resultTable = moPersistCtx.Execute(lpassThroughQuery);
                if (resultTable != null && resultTable.Rows.Count > 0)
                {
                    foreach (DataRow dr in resultTable.Rows)
                    {
                        this.AddGroupMap(Convert.ToInt32(dr["GroupID"]), Convert.ToInt32(dr["AncestorGroupID"]));
                    }

                }

            }
        }

        /// <summary>
        /// Inserts one map row with a newly generated GROUPMAP ID and both dates set to the current
        /// UTC time, and returns that ID.
        /// </summary>
        private int AddGroupMap(int plGroupID, int plAncestorGroupID)
        {
            CPassThroughQuery lpassThroughQuery;
            DateTime ldModifiedDate;
            lpassThroughQuery = new CPassThroughQuery();
            ldModifiedDate = modDateTime.UTCNow();
            CAutoValueGenerator loIDGen;
            string lsNextID;
            loIDGen = new CAutoValueGenerator();
            lsNextID = loIDGen.GetNextID(this.moPersistCtx, (int)SchemaEntities.GROUPMAP);
            lpassThroughQuery.SQL = "INSERT INTO tblGroupMap (GroupMapID" +
                ",GroupID" +
                ",AncestorGroupID" +
                ",CreatedDate" +
                ",ModifiedDate" +
                ") VALUES (";
            lpassThroughQuery.SQL = lpassThroughQuery.SQL + lsNextID + "," + plGroupID + "," + plAncestorGroupID +
                "," + moPersistCtx.Adaptor().DBDateTime(ldModifiedDate) +
                "," + moPersistCtx.Adaptor().DBDateTime(ldModifiedDate) + ")";
            moPersistCtx.ExecuteNonQuery(lpassThroughQuery);
            return Convert.ToInt32(lsNextID);

        }
    }
    #endregion

    #endregion
}
