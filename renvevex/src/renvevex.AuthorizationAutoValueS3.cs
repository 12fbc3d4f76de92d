/*
 * Decides whether the current user may reach a stored record, hands out keys, event codes and
 * auto-numbered field values when several writers compete, and keeps managed files in an Amazon S3
 * bucket. CAuthorizationManager first turns the user's privileges into an access level, then asks
 * the database whether the record row is visible under an access condition built by the adaptor.
 * CAutoValueGenerator reads a counter row from tblKeyGen or tblFieldList and advances it with an
 * UPDATE that matches only the value it read, retrying with a pause when another writer got there
 * first. CAWSS3Adaptor implements IFileStoreAdaptor over an S3 client; Mount must run first
 * because every other member uses the client, bucket and root directory it sets.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.IO;
using Amazon.S3;
using Amazon.S3.IO;
using Amazon.S3.Model;
using Amazon;
using dmsHelper;

namespace renvevex
{
    /// <summary>
    /// Turns privilege groups into access levels and checks a single record by querying its row
    /// with an access condition appended.
    /// </summary>
    public class CAuthorizationManager
    {
        /// <summary>
        /// Returns 0 when access is allowed, at once for an entity that is not secured, and 1 when
        /// the user's level for the group is plNone. It returns 5 when a document, doc info or
        /// custom data list row is missing, on hold or filtered out by the access condition. Any
        /// other entity whose row fails the check returns 2.
        /// </summary>
        public  int EnforceObjectLevelAccess(IDB poDB, IEntity poObject, PrivilegeGroupEnum pePrivilegeGroup, PermissionEnum pePermission)
        {
            int _functionReturnValue = 0;

            CEntity loEntity = poDB.Schema.Entities.GetEntityByTypeCode(poObject.EntityTypeCode);
            if (!loEntity.IsSecured)
            {
                _functionReturnValue = 0;
                return _functionReturnValue;
            }

            PrivilegeLevelEnum leAccessLevel;
            // The level comes from the user's access type and the entity's user privileges, and
            // plNone stops here before any query runs.
            leAccessLevel = AllowAccessEx(poDB.Session.WhoAmI, loEntity, pePrivilegeGroup);

            if (leAccessLevel == PrivilegeLevelEnum.plNone)
            {
                return 1;
            }

            CPassThroughQuery loQuery = null;
            IPersistContext loAdaptor = null;
            string lsAccessCheckQuery = String.Empty;
            string lsSQL = String.Empty;
            string lsSchemaName = String.Empty;
            string lsPrimaryKeyFieldName = String.Empty;

            // Derived entity types are folded to their base type, so documents and doc info share
            // the tblDocument query.
            EntityTypeCodeEnum leEntityTypeCode = (EntityTypeCodeEnum)moddmsHelper.GetBaseEntityTypeCode(poObject.EntityTypeCode);
            if (leEntityTypeCode == EntityTypeCodeEnum.idmsDocument || leEntityTypeCode == EntityTypeCodeEnum.idmsDocInfo)
            {
                loAdaptor = (IPersistContext)poDB;
                loQuery = new CPassThroughQuery();

                // Matches the document only when it is not on hold, with DBBool giving false in
                // the adaptor's SQL form. For example, EntityID 42 gives SELECT 1 FROM tblDocument
                // WHERE tblDocument.DocumentID = 42 AND OnHold = followed by that literal.
                lsSQL = " SELECT 1 FROM tblDocument WHERE tblDocument.DocumentID = " + poObject.EntityID + " AND OnHold = " + loAdaptor.Adaptor().DBBool(false);
                CUserAccount loWhoAmI = poDB.Session.WhoAmI;
                // The adaptor builds the condition from the user's ID, primary group, OU and user
                // group lists, the level and the permission. An empty result adds no filter, so
                // the row test alone decides.
                lsAccessCheckQuery = loAdaptor.Adaptor().AccessCheckCondition(loWhoAmI.UserID, loWhoAmI.PrimaryGroup.ID, loWhoAmI.OUGroups.GetString(), loWhoAmI.UserGroups.GetString(), (int)leAccessLevel, (int)pePermission, "tblDocument", "DocumentID", (int)leEntityTypeCode);
                if (lsAccessCheckQuery.Length > 0)
                {
                    lsSQL = lsSQL + " AND (" + lsAccessCheckQuery + ")";
                }

                loQuery.SQL = lsSQL;
                // A zero result, which includes the "0" passed as the fallback, means the row is
                // missing, on hold or excluded by the access condition.
                if (Convert.ToInt32(loAdaptor.ExecuteScalar(loQuery, "0")) == 0)
                {
                    _functionReturnValue = 5;
                    return _functionReturnValue;
                }
            }
            else
            {
                // For non-document entities an organization-wide level grants access without a
                // query, while documents always go through the query above, even at that level.
                if (leAccessLevel == PrivilegeLevelEnum.plOrganization)
                {
                    _functionReturnValue = 0;
                    return _functionReturnValue;
                }
                loAdaptor = (IPersistContext)poDB;
                loQuery = new CPassThroughQuery();

                lsSchemaName = loEntity.SchemaName;
                // The key column name comes from the entity's primary key attribute, so the query
                // works for any entity table.
                lsPrimaryKeyFieldName = loEntity.Attributes.PrimaryKey.SchemaName;
                // Custom data lists carry an OnHold column like documents, so their held rows are
                // excluded, and other entity tables are matched by primary key only.
                if (moddmsHelper.IsCustomDataList((int)leEntityTypeCode))
                {
                    lsSQL = " SELECT 1 FROM " + lsSchemaName + " WHERE " + lsSchemaName + "." + lsPrimaryKeyFieldName + " = " + poObject.EntityID + " AND OnHold = " + loAdaptor.Adaptor().DBBool(false);
                }
                else
                {
                    lsSQL = " SELECT 1 FROM " + lsSchemaName + " WHERE " + lsSchemaName + "." + lsPrimaryKeyFieldName + " = " + poObject.EntityID;
                }

                CUserAccount loWhoAmI = poDB.Session.WhoAmI;
                // Unlike the document branch, this passes the entity's own table and key column
                // and its own type code rather than the base code.
                lsAccessCheckQuery = loAdaptor.Adaptor().AccessCheckCondition(loWhoAmI.UserID, loWhoAmI.PrimaryGroup.ID, loWhoAmI.OUGroups.GetString(), loWhoAmI.UserGroups.GetString(), (int)leAccessLevel, (int)pePermission, lsSchemaName, lsPrimaryKeyFieldName, loEntity.EntityTypeCode);
                if (lsAccessCheckQuery.Length > 0)
                {
                    lsSQL = lsSQL + " AND (" + lsAccessCheckQuery + ")";
                }

                loQuery.SQL = lsSQL;

                if (Convert.ToInt32(loAdaptor.ExecuteScalar(loQuery, "0")) == 0)
                {
                    // Custom data lists fail with 5, like documents, and every other entity fails
                    // with 2.
                    if (moddmsHelper.IsCustomDataList((int)leEntityTypeCode))
                    {
                        _functionReturnValue = 5;
                    }
                    else
                    {
                        _functionReturnValue = 2;
                    }

                    return _functionReturnValue;
                }
            }

            // Reached only after a successful row check, so the value is still the initial 0.
            return _functionReturnValue;


        }


        /// <summary>
        /// Full-access users get plOrganization when they are in the super admin role. Other
        /// full-access users get the entity's user privilege level for the group, or plOrganization
        /// when the entity defines no privilege for it. Users without full access get a level only
        /// for view and distribute, and every other group yields plNone.
        /// </summary>
        public PrivilegeLevelEnum AllowAccessEx(CUserAccount poWhoAmI, CEntity poEntity, PrivilegeGroupEnum pePrivilegeGroup)
        {
            PrivilegeLevelEnum _functionReturnValue = PrivilegeLevelEnum.plNone;
            if (poWhoAmI.AccessType == AccessTypeEnum.atFullAccess)
            {
                if (poWhoAmI.IsInSuperAdminRole == true)
                {
                    //full access should be given to all entity objects if user is in super admin
                    _functionReturnValue = PrivilegeLevelEnum.plOrganization;
                }
                else
                {
                    //for some entities this privilege may not exist (e.g. Department),
                    //in those cases give organizational access to the users
                    if (poEntity.UserPrivileges.GetPrivilegeByGroup((int)pePrivilegeGroup) == null)
                        _functionReturnValue = PrivilegeLevelEnum.plOrganization;
                    else
                        _functionReturnValue = poEntity.UserPrivileges.GetPrivilegeByGroup((int)pePrivilegeGroup).AccessLevel;

                }
            }
            else
            {
                // Users without full access keep the entity's stored level for viewing and
                // distributing only.
                if (pePrivilegeGroup == PrivilegeGroupEnum.pView || pePrivilegeGroup == PrivilegeGroupEnum.pDistribute)
                {
                    _functionReturnValue = poEntity.UserPrivileges.GetPrivilegeByGroup((int)pePrivilegeGroup).AccessLevel;
                }
                else
                {
                    _functionReturnValue = PrivilegeLevelEnum.plNone;
                }
            }

            return _functionReturnValue;
        }

        /// <summary>
        /// Has the same shape as AllowAccessEx but reads the user's system privileges instead of
        /// entity privileges. Users without full access get their stored level only for view doc
        /// versions, open DB, print, email, fax, view audit trail, export data and view.
        /// </summary>
        public PrivilegeLevelEnum AllowAccess(CUserAccount poWhoAmI, PrivilegeGroupEnum pePrivilegeGroup)
        {
            PrivilegeLevelEnum _functionReturnValue = PrivilegeLevelEnum.plNone;

            if (poWhoAmI.AccessType == AccessTypeEnum.atFullAccess)
            {
                if (poWhoAmI.IsInSuperAdminRole == true)
                {
                    //full access should be given to all entity objects if user is in super admin
                    _functionReturnValue = PrivilegeLevelEnum.plOrganization;
                }
                else
                {
                    // Full-access users outside the super admin role take whatever level their
                    // system privileges hold for the group.
                    _functionReturnValue = poWhoAmI.SystemPrivileges.GetPrivilegeByGroup((int)pePrivilegeGroup).AccessLevel;
                }
            }
            else
            {
                if (pePrivilegeGroup == PrivilegeGroupEnum.pViewDocVersions)
                {
                    _functionReturnValue = poWhoAmI.SystemPrivileges.GetPrivilegeByGroup((int)pePrivilegeGroup).AccessLevel;
                }
                else if (pePrivilegeGroup == PrivilegeGroupEnum.pOpenDB)
                {
                    _functionReturnValue = poWhoAmI.SystemPrivileges.GetPrivilegeByGroup((int)pePrivilegeGroup).AccessLevel;
                }
                else if (pePrivilegeGroup == PrivilegeGroupEnum.pPrint || pePrivilegeGroup == PrivilegeGroupEnum.pEmail || pePrivilegeGroup == PrivilegeGroupEnum.pFax || pePrivilegeGroup == PrivilegeGroupEnum.pViewAuditTrail || pePrivilegeGroup == PrivilegeGroupEnum.pExportData)
                {
                    _functionReturnValue = poWhoAmI.SystemPrivileges.GetPrivilegeByGroup((int)pePrivilegeGroup).AccessLevel;
                }
                else if (pePrivilegeGroup == PrivilegeGroupEnum.pView)
                {
                    _functionReturnValue = poWhoAmI.SystemPrivileges.GetPrivilegeByGroup((int)pePrivilegeGroup).AccessLevel;
                }
                else
                {
                    // Any group not listed above gives users without full access no rights at all.
                    _functionReturnValue = PrivilegeLevelEnum.plNone;
                }
            }

            return _functionReturnValue;
        }


        /// <summary>
        /// Reports the account's CanChangePassword flag unchanged.
        /// </summary>
        public bool ChangePassword(CUserAccount poWhoAmI)
        {
            return poWhoAmI.CanChangePassword;
        }
    }

    /// <summary>
    /// Allocates event codes, primary keys and templated field values. Keys and field values use
    /// optimistic concurrency: an UPDATE succeeds only if the stored value still equals the one
    /// read, and a zero row count means another writer won.
    /// </summary>
    internal class CAutoValueGenerator
    {

        /// <summary>
        /// Event codes live in tblStringData under AuditEventEnum, with custom codes at 6000 and
        /// above and built-in codes below 6000. For example, a highest stored code of 6004 gives a
        /// custom event 6005, and a highest code under 6000 is lifted to 6000.
        /// </summary>
        public string GetNextEventCode(IPersistContext poPersistCtx, bool pbCustomEvent)
        {
            int nextEventCode = 0;
            CPassThroughQuery query = new CPassThroughQuery();

            if (pbCustomEvent)
            {
                query.SQL = " SELECT MAX(DataValue) FROM tblStringData WHERE EnumTypeName = " + poPersistCtx.Adaptor().DBStringW("AuditEventEnum", false, 255);
                // The 5999 fallback makes an empty table give 6000 straight away.
                nextEventCode = Convert.ToInt32(poPersistCtx.ExecuteScalar(query, 5999.ToString())) + 1;
                if (nextEventCode < 6000)
                {
                    nextEventCode = 6000;
                }
            }
            else
            {
                // Only codes under 6000 count, so the next built-in code is one above the highest
                // below 6000, or 1 when none exist.
                query.SQL = " SELECT MAX(DataValue) FROM tblStringData WHERE EnumTypeName = " + poPersistCtx.Adaptor().DBStringW("AuditEventEnum", false, 255) + " AND DataValue < " + 6000;
                nextEventCode = Convert.ToInt32(poPersistCtx.ExecuteScalar(query, "0")) + 1;
            }

            return nextEventCode.ToString();
        }

        /// <summary>
        /// Realigns the tblKeyGen counter with the largest primary key actually stored in the
        /// entity's table and returns the value now in effect. For example, a table MAX of 120 and
        /// a LastAllocatedKey of 100 set the counter to 120 and return 120. The UPDATE matches only
        /// the counter value it read, so if another writer moved the counter in between, nothing
        /// changes and the read value is returned.
        /// </summary>
        private int SynchronizePK(IDB poIDB, int plEntityTypeCode)
        {
            int _functionReturnValue = default(int);

            _functionReturnValue = 0;

            CEntity loEntityForSync = poIDB.Schema.Entities.GetEntityByTypeCode(plEntityTypeCode);
            string lsSchemaName = loEntityForSync.SchemaName;
            string lsPrimaryKeyFieldName = loEntityForSync.Attributes.PrimaryKey.SchemaName;

            IPersistContext loPersistCtx = (IPersistContext)poIDB;
            CPassThroughQuery loQuery = new CPassThroughQuery();

            //Get the next available primary key
            loQuery.SQL = " SELECT MAX(" + lsPrimaryKeyFieldName + ") FROM " + lsSchemaName;
            int leMaxKeyInTable = Convert.ToInt32(loPersistCtx.ExecuteScalar(loQuery, "0"));

            //Update the Keygen table to have to same value as the Max PK
            loQuery.SQL = " SELECT LastAllocatedKey FROM tblKeyGen WHERE EntityTypeCode = " + plEntityTypeCode;
            int leLastAllocatedKey = Convert.ToInt32(loPersistCtx.ExecuteScalar(loQuery, "0"));
            if (leLastAllocatedKey != leMaxKeyInTable)
            {
                // Records the mismatch with both values and the type code before correcting it.
                modGeneral.Log(LogHelper.LogType.Error, null, null, string.Format("LastAllocatedKey={0}|MaxKaeyInTable={1}|EntityTypeCode={2}", leLastAllocatedKey, leMaxKeyInTable, plEntityTypeCode));
                
                CStatusQuery loStatusQry = new CStatusQuery();
                loStatusQry.SQL = " UPDATE tblKeyGen SET LastAllocatedKey = " + leMaxKeyInTable + " WHERE EntityTypeCode = " + plEntityTypeCode + " AND LastAllocatedKey = " + leLastAllocatedKey;
                _functionReturnValue = loPersistCtx.ExecuteNonQuery(loStatusQry);
            }

            // When no row changed, or the values already matched, the LastAllocatedKey that was
            // read is the answer.
            if (_functionReturnValue > 0)
            {
                return leMaxKeyInTable;
            }
            else
            {
                return leLastAllocatedKey;
            }
        }

        /// <summary>
        /// Returns the next primary key for an entity type by advancing LastAllocatedKey in
        /// tblKeyGen. The first key is Seed plus Offset while the counter is 0 or still equals
        /// Seed, and later keys add Increment. For example, Seed 1000, Offset 1 and Increment 1
        /// give 1001, then 1002. When the type has no tblKeyGen row the loop never runs and error
        /// 8395 is raised.
        /// </summary>
        public string GetNextID(IPersistContext poPersistCtx, int plEntityTypeCode)
        {
            int leExistingKey = 0;
            CPassThroughQuery loQuery = new CPassThroughQuery();

            loQuery.SQL = " SELECT LastAllocatedKey,Seed,Increment,tblKeyGen.Offset FROM tblKeyGen WHERE EntityTypeCode = " + plEntityTypeCode;
            System.Data.DataTable rstKey = poPersistCtx.Execute(loQuery);

            int iCounter = 0;
            int RowsAffected = 0;

            if (rstKey != null && rstKey.Rows.Count > 0)
            {
                int lNewKey = 0;

                leExistingKey = Convert.ToInt32(rstKey.Rows[0]["LastAllocatedKey"]);
                // Keeps the counter as read, so a retry can tell whether another writer moved it.
                int lExistingKeyBackup = (int)leExistingKey;
                int lIncrement = Convert.ToInt32(rstKey.Rows[0]["Increment"]);

                if (leExistingKey == 0 || leExistingKey == Convert.ToInt32(rstKey.Rows[0]["Seed"]))
                {
                    lNewKey = Convert.ToInt32(rstKey.Rows[0]["Seed"]) + Convert.ToInt32(rstKey.Rows[0]["offset"]);
                }
                else
                {
                    lNewKey = leExistingKey + Convert.ToInt32(rstKey.Rows[0]["Increment"]);
                }
                
                CStatusQuery loStatusQry = new CStatusQuery();
                do
                {
                    // Compare-and-set: the row changes only if LastAllocatedKey still equals the
                    // value this call last saw, so two callers cannot take the same key.
                    loStatusQry.SQL = " UPDATE tblKeyGen SET LastAllocatedKey = " + lNewKey + ",ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) + "  WHERE EntityTypeCode = " + plEntityTypeCode + " AND LastAllocatedKey = " + leExistingKey;
                    RowsAffected = poPersistCtx.ExecuteNonQuery(loStatusQry);

                    iCounter++;
                    // After a success leExistingKey holds the new key, which is the value the
                    // method returns.
                    leExistingKey = lNewKey;

                    if (RowsAffected > 0)
                    {
                        //Successfully updated the value, will come out of the loop
                        break;
                    }

                    loStatusQry.SQL = " SELECT LastAllocatedKey FROM tblKeyGen WHERE EntityTypeCode = " + plEntityTypeCode;
                    // After a lost race the counter is read again, falling back to the key just
                    // tried if nothing comes back.
                    leExistingKey = Convert.ToInt32(poPersistCtx.ExecuteScalar(loStatusQry, lNewKey.ToString()));

                    // If the counter has not moved since the last read, no other writer explains
                    // the failure, so the counter is resynchronised with the table's highest key
                    // before the next attempt.
                    if (lExistingKeyBackup == leExistingKey)
                    {
                        leExistingKey = SynchronizePK((IDB)poPersistCtx, plEntityTypeCode);
                    }

                    lExistingKeyBackup = (int)leExistingKey;
                    // Retries always add Increment to the current counter, even when the first
                    // attempt used Seed plus Offset.
                    lNewKey = leExistingKey + lIncrement;

                    // Waits 150 ms between attempts, and the loop stops after 101 failed updates
                    // because iCounter then exceeds 100.
                    System.Threading.Thread.Sleep(150);
                }
                while (RowsAffected == 0 && iCounter <= 100);
            }

            // Raised when every attempt failed or the last update changed other than exactly one
            // row.
            if (iCounter > 100 || RowsAffected != 1)
            {
                modErrorHandling.RaiseError(8395, "CAutoValueGenerator:GetNextID");
            }

            return leExistingKey.ToString();
        }

        //thred safe method for getting bulk id
        public string BulkGetNextID(IPersistContext poPersistCtx, int plEntityTypeCode, int piCountOfIds)
        {
            // Reserves piCountOfIds consecutive keys with a single counter update and returns the
            // first of them as a string.
            int leReturnKey = 0;
            CPassThroughQuery loQuery = new CPassThroughQuery();

            loQuery.SQL = " SELECT LastAllocatedKey,Seed,Increment,tblKeyGen.Offset FROM tblKeyGen WHERE EntityTypeCode = " + plEntityTypeCode;
            System.Data.DataTable rstKey = poPersistCtx.Execute(loQuery);

            int iCounter = 0;
            int RowsAffected = 0;

            if (rstKey != null && rstKey.Rows.Count > 0)
            {
                int oldMaxId = Convert.ToInt32(rstKey.Rows[0]["LastAllocatedKey"]);

                //Increment is always 1 when bulk get key is called the method acts like insert method
                //where all the values are sequential
                CStatusQuery loStatusQry = new CStatusQuery();

                //in case key update fails max 100 times try to update by incrementing the seed by 1
                do
                {
                    //following code prepare the new max key from the old max key 
                    int lNewKeyMin = oldMaxId + 1;
                    // For example, a counter at 500 and a request for 10 reserve 501 to 510, store
                    // 510 and return 501.
                    int lNewKeyMax = lNewKeyMin + piCountOfIds - 1;

                    //update the existing key in the tblkeygen table with newly calculated max value
                    loStatusQry.SQL = " UPDATE tblKeyGen SET LastAllocatedKey = " + lNewKeyMax + ",ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) + "  WHERE EntityTypeCode = " + plEntityTypeCode + " AND LastAllocatedKey = " + oldMaxId;
                    RowsAffected = poPersistCtx.ExecuteNonQuery(loStatusQry);

                    iCounter++; //just a counter so that we can not use infinite loop
                                //return first key if key is saved in tblKeyGen
                    if (RowsAffected > 0)
                    {
                        leReturnKey = lNewKeyMin;
                        //successfully updated the value, will come out of the loop
                        break;
                    }

                    //following line will get the last updated max id by other process
                    //so that next time we can try to increment that key
                    loStatusQry.SQL = " SELECT LastAllocatedKey FROM tblKeyGen WHERE EntityTypeCode = " + plEntityTypeCode;
                    // Unlike GetNextID, there is no resynchronisation with the table here; the
                    // next attempt starts from whatever the counter now holds.
                    oldMaxId = Convert.ToInt32(poPersistCtx.ExecuteScalar(loStatusQry, lNewKeyMin.ToString()));

                    Thread.Sleep(150);

                }
                while (RowsAffected == 0 && iCounter <= 100);//key update should not fail 100 times in a row
            }

            // When the type has no tblKeyGen row the loop is skipped, RowsAffected stays 0 and
            // this check raises the error.
            if (iCounter > 100 || RowsAffected != 1)
            {
                modErrorHandling.RaiseError(8395, "CAutoValueGenerator:GetNextID");
            }

            return leReturnKey.ToString();
        }

        /// <summary>
        /// Produces the next auto-number for a field from its tblFieldList row, which holds a
        /// template, the last generated value and a step. Small-text fields build each candidate
        /// through CValueGenerator from the template, while other fields add the step to the last
        /// integer. Each candidate is stored by an UPDATE that matches the last value read, and the
        /// loop repeats until one succeeds. Returns an empty string when the field has no row.
        /// </summary>
        public string GetNextAutoGenValue(IPersistContext poPersistCtx, IField poField)
        {
            string lsGeneratedValue = string.Empty;

            string lsTemplate = string.Empty;
            int lsStepValue = 0;


            CPassThroughQuery loQuery = new CPassThroughQuery();
            loQuery.SQL = " SELECT Template,LastGeneratedValue,StepValue FROM tblFieldList WHERE FieldListID = " + poField.FieldID;
            System.Data.DataTable rstFieldList = poPersistCtx.Execute(loQuery);

            if (rstFieldList != null && rstFieldList.Rows.Count > 0)
            {
                lsGeneratedValue = Convert.ToString(rstFieldList.Rows[0]["LastGeneratedValue"]);
                lsTemplate = Convert.ToString(rstFieldList.Rows[0]["Template"]);
                lsStepValue = Convert.ToInt32(rstFieldList.Rows[0]["StepValue"]);
            }
            else
            {
                return String.Empty;
            }


            string sql = String.Empty;
            int iGeneratedValue = 0;
            int iCounter = 0;
            string _iGeneratedValue = String.Empty;

            CPassThroughQuery loCheckVersion = new CPassThroughQuery();
            loCheckVersion.SQL = " SELECT LastGeneratedValue FROM tblFieldList WHERE FieldListID = " + poField.FieldID;

            if (poField.FieldType == DBFieldTypeEnum.ftSmallText)
            {
                // %0 is later replaced with the quoted new value, and the quoted old value is
                // appended at the end, which makes the update a compare-and-set on
                // LastGeneratedValue.
                sql = " UPDATE tblFieldList SET LastGeneratedValue = %0,ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) + " WHERE FieldListID = " + poField.FieldID + " AND LastGeneratedValue = ";

                // A negative step is turned positive in the database, and that UPDATE matches the
                // old negative step, so only one caller flips it.
                if (lsStepValue < 0)
                {
                    lsStepValue = lsStepValue * -1;

                    //decr should skip negative id-s
                    //app exe code would skip non positive gen value that would exclude negative values
                    //this modification will allow negative id-s on text fields
                    CPassThroughQuery loReverseIncrUpdateQuery = new CPassThroughQuery();
                    loReverseIncrUpdateQuery.SQL = "UPDATE tblFieldList SET StepValue = " + lsStepValue + " WHERE FieldListID = " + poField.FieldID + " AND StepValue = " + (lsStepValue * -1);

                    if (poPersistCtx.ExecuteNonQuery(loReverseIncrUpdateQuery) > 0)
                    {
                        // The caller that flipped the step returns the stored last value unchanged
                        // and skips the loop, while others generate with the positive step.
                        _iGeneratedValue = lsGeneratedValue;
                    }

                }

                CValueGenerator loValueGenerator = new CValueGenerator();
                while (String.IsNullOrEmpty(_iGeneratedValue))
                {
                    // CValueGenerator derives the candidate from the template, the step and the
                    // last value.
                    _iGeneratedValue = loValueGenerator.GenerateValue(lsTemplate, lsStepValue, lsGeneratedValue);

                    loQuery.SQL = sql + poPersistCtx.Adaptor().DBStringW(lsGeneratedValue, false, 255);
                    loQuery.SQL = loQuery.SQL.Replace("%0", poPersistCtx.Adaptor().DBStringW(_iGeneratedValue, false, 255));
                    int liScalarValue = poPersistCtx.ExecuteNonQuery(loQuery);
                    iCounter++;

                    // A zero-row update means another writer changed the value. If the candidate
                    // equals the template, though, the candidate is kept, the loop ends and the
                    // template itself is returned.
                    if (liScalarValue == 0 && _iGeneratedValue != lsTemplate)
                    {
                        //We did not get a valid value so try again, but first check value in DB if iCount is a multiple of 10
                        lsGeneratedValue = (iCounter % 10 == 0 ? poPersistCtx.ExecuteScalar(loCheckVersion, _iGeneratedValue) : _iGeneratedValue);
                        // Emptying the candidate keeps the loop going from the new last value.
                        // That value is reread from the database on every tenth failure, and
                        // otherwise the failed candidate is used.
                        _iGeneratedValue = String.Empty;
                    }
                }
            }
            else
            {
                // Both values are written as quoted placeholders, %0 for the new value and %1 for
                // the old, and the loop replaces them inside the quotes.
                sql = " UPDATE tblFieldList SET LastGeneratedValue = " + poPersistCtx.Adaptor().DBStringW("%0", false, 255) + ",ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) + " WHERE FieldListID = " + poField.FieldID + " AND LastGeneratedValue = " + poPersistCtx.Adaptor().DBStringW("%1", false, 255);


                // An empty last value starts the count at 0, so step 1 gives 1 first, and
                // non-numeric text makes Convert.ToInt32 throw.
                iGeneratedValue = string.IsNullOrEmpty(lsGeneratedValue) ? 0 : Convert.ToInt32(lsGeneratedValue);
                
                if (lsStepValue < 0)
                {
                    lsStepValue = lsStepValue * -1;
                    
                    //decr should skip negative id-s
                    //app exe code would skip non positive gen value that would exclude negative values
                    //this modification will allow negative id-s
                    CPassThroughQuery loReverseIncrUpdateQuery = new CPassThroughQuery();
                    loReverseIncrUpdateQuery.SQL = "UPDATE tblFieldList SET StepValue = " + lsStepValue + " WHERE FieldListID = " + poField.FieldID + " AND StepValue = " + (lsStepValue * -1);

                    if (poPersistCtx.ExecuteNonQuery(loReverseIncrUpdateQuery) > 0)
                    {
                        _iGeneratedValue = iGeneratedValue.ToString();
                    }
                }

                while (String.IsNullOrEmpty(_iGeneratedValue))
                {
                    // For example, a last value of 41 with step 1 tries 42, which succeeds only if
                    // the stored value is still 41.
                    _iGeneratedValue = (iGeneratedValue + lsStepValue).ToString();

                    loQuery.SQL = sql.Replace("%0", _iGeneratedValue);
                    loQuery.SQL = loQuery.SQL.Replace("%1", lsGeneratedValue);
                    int liScalarValue = poPersistCtx.ExecuteNonQuery(loQuery);

                    iCounter++;
                    //if iCount is a multiple of 10 then get the value from the DB
                    if (liScalarValue == 0)
                    {
                        // Every tenth failure rereads the stored value; otherwise the failed
                        // candidate is taken as what another writer stored, so the next try is one
                        // step beyond it.
                        iGeneratedValue = (iCounter % 10 == 0 ? Convert.ToInt32(poPersistCtx.ExecuteScalar(loCheckVersion, _iGeneratedValue)) : Convert.ToInt32(_iGeneratedValue));
                        lsGeneratedValue = iGeneratedValue.ToString();
                        _iGeneratedValue = string.Empty;
                    }
                }
            }

            return _iGeneratedValue;
        }
    }

    /// <summary>
    /// Keeps managed files in one S3 bucket under a root directory prefix. Members report
    /// SUCCESSFUL after the S3 call returns, and exceptions from those calls are not caught here.
    /// </summary>
    public class CAWSS3Adaptor : IFileStoreAdaptor
    {
        // constants
        private const int SUCCESSFUL = 1;
        /// <summary>
        /// Returned by the existence and emptiness checks when the answer is no.
        /// </summary>
        private const int FAILED = 0;
        private const int UNKNOWN = -1;
        private const int DEFAULT_FTP_TIMEOUT = 60;
        private const int DEFAULT_RETRY_COUNT = 5;
        // AWS specific fields
        private Amazon.S3.IAmazonS3 _s3client;
        /// <summary>
        /// Directory handle on the root prefix, set by Mount and used by CreateManagedFolder,
        /// IsFolderEmpty and CreateFolder.
        /// </summary>
        private Amazon.S3.IO.S3DirectoryInfo _s3RootDirectoryInfo;
        private string _s3BucketName = string.Empty;
        /// <summary>
        /// Joined to caller paths with no separator added, so callers supply any leading slash.
        /// </summary>
        private string _rootDirectory = string.Empty;
        /// <summary>
        /// Set true by Mount and false by Unmount; Unmount leaves the client and the names in
        /// place.
        /// </summary>
        private bool mbIsReady;

        bool IFileStoreAdaptor.IsReadonly { get { return false; } }
        bool IFileStoreAdaptor.IsReady { get { return mbIsReady; } }

        /// <summary>
        /// Reads the region, the credentials, the bucket and the root directory from a property bag
        /// deserialised from XML. It then builds the S3 client for that region by its system name,
        /// or for the endpoint a "serviceurl" setting names, and marks the adaptor ready.
        /// </summary>
        void IFileStoreAdaptor.Mount(string psStorageXML)
        {
            CPropertyBag loPropertyBag = new CPropertyBag();
            ((IXMLSerializer)loPropertyBag).Deserialize(psStorageXML);

            RegionEndpoint endpoint = RegionEndpoint.GetBySystemName(loPropertyBag.GetValue("region"));
            string sAwsAccessKeyId = loPropertyBag.GetValue("awsAccessKeyId");
            string sAwsSecretAccessKey = loPropertyBag.GetValue("awsSecretAccessKey");
            if (loPropertyBag.Exist("serviceurl") && loPropertyBag.GetValue("serviceurl").Length > 0)
                _s3client = new Amazon.S3.AmazonS3Client(sAwsAccessKeyId, sAwsSecretAccessKey, new AmazonS3Config { ServiceURL = loPropertyBag.GetValue("serviceurl"), ForcePathStyle = true });
            else
                _s3client = new Amazon.S3.AmazonS3Client(sAwsAccessKeyId, sAwsSecretAccessKey, endpoint);
            _s3BucketName = loPropertyBag.GetValue("bucket");
            _rootDirectory = loPropertyBag.GetValue("rootdirectory");
            _s3RootDirectoryInfo = new S3DirectoryInfo(_s3client, _s3BucketName, _rootDirectory);
            mbIsReady = true;
        }

        /// <summary>
        /// Reports success without storing the date.
        /// </summary>
        int IFileStoreAdaptor.SetFileCreatedDate(string psPath, DateTime ptDate)
        {
            // AWS inaccessible metadata property
            return SUCCESSFUL;
        }
        /// <summary>
        /// Reports success without storing the date.
        /// </summary>
        int IFileStoreAdaptor.SetFileModifiedDate(string psPath, DateTime ptDate)
        {
            // AWS inaccessible metadata property
            return SUCCESSFUL;
        }
        void IFileStoreAdaptor.Unmount()
        {
            mbIsReady = false;
        }

        /// <summary>
        /// Creates an ID folder under the root and writes two marker objects there. One is named
        /// after the file store GUID with the .assoc extension and holds that GUID. The other is
        /// named after the database GUID with the .gxdblink extension and holds that GUID.
        /// </summary>
        int IFileStoreAdaptor.CreateManagedFolder(string FileStoreGUID, string DBGUID)
        {
            _s3RootDirectoryInfo.CreateSubdirectory("ID");
            string fileName = _rootDirectory + "/" + "ID" + "/" + FileStoreGUID + ".assoc";
            S3FileInfo fInfo = new S3FileInfo(_s3client, _s3BucketName, fileName);
            System.IO.StreamWriter fStrm = fInfo.CreateText();
            fStrm.Write(FileStoreGUID);
            fStrm.Flush();
            fStrm.Close();
            fileName = _rootDirectory + "/" + "ID" + "/" + DBGUID + ".gxdblink";
            fInfo = new S3FileInfo(_s3client, _s3BucketName, fileName);
            fStrm = fInfo.CreateText();
            fStrm.Write(DBGUID);
            fStrm.Flush();
            fStrm.Close();
            return SUCCESSFUL;
        }

        /// <summary>
        /// Looks only at files in the top level of the given folder under the root directory: any
        /// file gives FAILED and none gives SUCCESSFUL.
        /// </summary>
        int IFileStoreAdaptor.IsFolderEmpty(string psFolderPath)
        {
            if (new S3DirectoryInfo(_s3client, _s3BucketName, _rootDirectory + psFolderPath).GetFiles("*.*", SearchOption.TopDirectoryOnly).Count() > 0)
                return FAILED;
            else
                return SUCCESSFUL;
        }
        int IFileStoreAdaptor.CreateFolder(string psFolderPath)
        {
            // The folder key is the root directory plus the given path, as in DeleteFolder.
            new S3DirectoryInfo(_s3client, _s3BucketName, _rootDirectory + psFolderPath).Create();
            return SUCCESSFUL;
        }
        int IFileStoreAdaptor.DeleteFile(string psFile)
        {
            // The key is the root directory plus the given path; for example, root docs and path
            // /a.pdf give docs/a.pdf.
            S3FileInfo fileInfo = new S3FileInfo(_s3client, _s3BucketName, _rootDirectory + psFile);
            fileInfo.Delete();
            return SUCCESSFUL;
        }
        int IFileStoreAdaptor.DeleteFolder(string psFolderPath)
        {
            S3DirectoryInfo s3Dir = new S3DirectoryInfo(_s3client, _s3BucketName, _rootDirectory + psFolderPath);
            s3Dir.Delete();
            return SUCCESSFUL;
        }
        int IFileStoreAdaptor.FileExists(string psFilePath)
        {
           // The path is joined to the root directory in the same way as DeleteFile before the
           // existence check.
           string fileName = _rootDirectory + psFilePath;
            S3FileInfo fInfo = new S3FileInfo(_s3client, _s3BucketName, fileName);
            
            if (fInfo.Exists)
                return SUCCESSFUL;
            else
                return FAILED;
        }
        int IFileStoreAdaptor.FolderExists(string psFolderPath)
        {
            string fileName = _rootDirectory + psFolderPath;
            S3DirectoryInfo fInfo = new S3DirectoryInfo(_s3client, _s3BucketName, fileName);
            
            if (fInfo.Exists)
                return SUCCESSFUL;
            else
                return FAILED;
        }
        int IFileStoreAdaptor.MoveFile(string poSrcFile, string psDestFile)
        {
            S3FileInfo sourceFileInfo = new S3FileInfo(_s3client, _s3BucketName, _rootDirectory + poSrcFile);
            S3FileInfo destFileInfo = new S3FileInfo(_s3client, _s3BucketName, _rootDirectory + psDestFile);
            sourceFileInfo.MoveTo(destFileInfo);
            return SUCCESSFUL;
        }
        int IFileStoreAdaptor.MoveFolder(string psSrcFolder, string psDestFolder)
        {
            S3DirectoryInfo sourceFileInfo = new S3DirectoryInfo(_s3client, _s3BucketName, _rootDirectory + psSrcFolder);
            S3DirectoryInfo destFileInfo = new S3DirectoryInfo(_s3client, _s3BucketName, _rootDirectory + psDestFolder);
            sourceFileInfo.MoveTo(destFileInfo);
            return SUCCESSFUL;
        }
        int IFileStoreAdaptor.GetFileStream(string psFile, ref System.IO.Stream poStream)
        {
            S3FileInfo fInfo = new S3FileInfo(_s3client, _s3BucketName, _rootDirectory + psFile);
            
            poStream = fInfo.OpenRead();
            return SUCCESSFUL;
        }

        int IFileStoreAdaptor.GetFile(string psFile, string psDestFile)
        {
            S3FileInfo fileInfo = new S3FileInfo(_s3client, _s3BucketName, _rootDirectory + psFile);
            // Downloads the object under the prefixed key to the local destination path.
            fileInfo.CopyToLocal(psDestFile);
            return SUCCESSFUL;
        }

        int IFileStoreAdaptor.PutFileStream(System.IO.Stream poStream, string psDestFile)
        {

            PutObjectRequest putRequest = new PutObjectRequest();
            putRequest.BucketName = _s3BucketName;
            putRequest.Key = _rootDirectory + psDestFile;
            // The caller's stream becomes the object body under the prefixed key.
            putRequest.InputStream = poStream;
            _s3client.PutObject(putRequest);

            return SUCCESSFUL;
        }

        int IFileStoreAdaptor.PutFileEx(CImage poUnmanagedFile, string psDestFile)
        {
            string lsTempFileNameTemplate = String.Empty;
            string lsTempFile = String.Empty;
            string lsExt = basFileManagement.ExtractFileExtensionEx(psDestFile);
            // The temp name is the Windows temp folder, the seconds since the start of the current
            // UTC year in hex, a %0 slot and the destination's extension. For example, 255 seconds
            // gives FF%0 followed by the extension.
            lsTempFileNameTemplate = basFileManagement.GetWindowsTempFolder("") + Convert.ToInt32(Math.Abs((modDateTime.UTCNow() - new DateTime(modDateTime.UTCNow().Year, 1, 1)).TotalSeconds)).ToString("X") + "%0." + lsExt;
            int i = 0;
            // Tries the plain name first, then (1), (2) and so on, until no local file has that
            // name.
            do
            {
                if (i == 0)
                {
                    lsTempFile = lsTempFileNameTemplate.Replace("%0", "");
                }
                else
                {
                    lsTempFile = lsTempFileNameTemplate.Replace("%0", "(" + i + ")");
                }
                i++;
            }
            while (basFileManagement.CheckIfFileExists(lsTempFile, FileAttribute.Normal));

            // ToDisk writes the image, and the path it returns is the one uploaded and then
            // deleted.
            lsTempFile = poUnmanagedFile.ToDisk(lsTempFile);

            S3FileInfo fileInfo = new S3FileInfo(_s3client, _s3BucketName, _rootDirectory + psDestFile);
            fileInfo.CopyFromLocal(lsTempFile);

            // The local temporary copy is removed once the upload has returned.
            basFileManagement.DeleteFileW(lsTempFile, FileAttribute.Normal);

            return SUCCESSFUL;
        }

        int IFileStoreAdaptor.PutFile(string psUnmanagedFile, string psDestFile)
        {
            S3FileInfo fileInfo = new S3FileInfo(_s3client, _s3BucketName, _rootDirectory + psDestFile);
            fileInfo.CopyFromLocal(psUnmanagedFile);
            return SUCCESSFUL;
        }

        int IFileStoreAdaptor.RenameFile(string psOldName, string psNewName)
        {

            // Both names are joined to the root directory, as in RenameFolder.
            S3FileInfo sourceFileInfo = new S3FileInfo(_s3client, _s3BucketName, _rootDirectory + psOldName);
            S3FileInfo destFileInfo = new S3FileInfo(_s3client, _s3BucketName, _rootDirectory + psNewName);
            sourceFileInfo.MoveTo(destFileInfo);

            return SUCCESSFUL;
        }

        int IFileStoreAdaptor.RenameFolder(string psOldName, string psNewName)
        {
            // Both names are joined to the root directory before the move.
            var sourceDirectoryInfo = new S3DirectoryInfo(_s3client, _s3BucketName, _rootDirectory + psOldName);
            var destDirectoryInfo = new S3DirectoryInfo(_s3client, _s3BucketName, _rootDirectory + psNewName);
            sourceDirectoryInfo.MoveTo(destDirectoryInfo);
            return SUCCESSFUL;
        }
    }
}
