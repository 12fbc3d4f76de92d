/*
 * A tag record that holds an ID and a trimmed name, tracks whether the name was edited, and writes
 * itself to tblTag through the persist context it is given. Load fills it from a dataset row.
 * Insert takes a new key from CAutoValueGenerator, and Update rewrites the name and modified date;
 * both run Validate first when asked to, then clear the edit flags. The persist context must be
 * set before any member that touches the database. LinkedEntities builds, on demand, a collection
 * of this tag's rows in tblEntityTagLink, and that collection is dropped whenever links change or
 * the state is reset.
 */
using System;
using System.Data;

using dmsHelper;

namespace renvevex
{
    public class CTag : IPersistData, IEntity
    {
        /// <summary>
        /// Connection used by every database call. It is set through IPersistData.PersistContext,
        /// either by the CTags collection that loads the tag or by CTagManager.Save before an
        /// insert.
        /// </summary>
        private IPersistContext moPersistCtx;
        private bool mbCacheInfo;
        /// <summary>
        /// Lifecycle state: osNew from the constructor, osLoaded after Load or Insert, and
        /// osDeleted after Delete. CTagManager.Save chooses between insert and update from this
        /// value.
        /// </summary>
        private ObjectStatus meObjectStatus;

        private TagObjEditFlags meEditFlag;
        private int miTagID;
        private string msTagName = string.Empty;
        private CEntityItemList mcolLinkedEntities;
        private string msObjectSpaceID = string.Empty;

        /// <summary>
        /// Bit flags combined with |=, so dirty and name-changed can be set together. IsDirty tests
        /// only the dirty bit, and Validate tests only the name bit.
        /// </summary>
        [Flags()]
        private enum TagObjEditFlags
        {
            efNoChange = 0,
            efIsDirty = 1,
            efTagNameChanged = 2
        }

        public CTag()
        {
            miTagID = 0;
            meEditFlag = TagObjEditFlags.efNoChange;
            meObjectStatus = ObjectStatus.osNew;
        }

        public int OID
        {
            get
            {
                return miTagID;
            }
        }

        public string TagName
        {
            get
            {
                return msTagName;
            }
            set
            {
                // Trims the value, so " urgent " is stored as "urgent"; a null value throws here.
                // Both flags are set on every assignment, so the next Update writes and
                // re-validates even when the trimmed text is unchanged.
                msTagName = value.Trim();
                meEditFlag |= TagObjEditFlags.efIsDirty | TagObjEditFlags.efTagNameChanged;
            }
        }

        /// <summary>
        /// Uses a new CTagManager on this tag's context, which requires the context to be a CDB or
        /// the cast throws. The manager finds the tag by name, creating it if it is missing, and
        /// returns null after raising an error when linking is refused. Only a successful link
        /// discards the cached LinkedEntities.
        /// </summary>
        public bool LinkEntity(IEntity poEntity)
        {
            CTagManager loTagMgr = new CTagManager();
            loTagMgr.DB = (CDB)moPersistCtx;

            bool lbLinked = loTagMgr.AddEntityTagLink(msTagName, poEntity) != null;
            if (lbLinked)
            {
                mcolLinkedEntities = null;
            }
            return lbLinked;
        }

        public CEntityItemList LinkedEntities
        {
            get
            {
                // Built once and reused until LinkEntity, Load or ResetDirty sets it back to null.
                if (mcolLinkedEntities == null)
                {
                    mcolLinkedEntities = new CEntityItemList();

                    CPassThroughQuery loCmd;

                    loCmd = new CPassThroughQuery();
                    string entityTypeCodeEnum = "EntityTypeCodeEnum";
                    // The enum type name is formatted by the adaptor before it is placed in the
                    // join condition.
                    string enumTypeNameEntityTypeCodeEnum = moPersistCtx.Adaptor().DBStringW(entityTypeCodeEnum);

                    // Joins each link row to tblStringData so the result carries a readable
                    // EntityTypeCodeName for its EntityTypeCode, limited to links that point at
                    // this tag.
                    loCmd.SQL = "SELECT EntityTagLinkID,tblEntityTagLink.EntityTypeCode,tblStringData.DataLabel as EntityTypeCodeName,EntityObjectID,TagID,CreatorID,tblEntityTagLink.EntityObjectIDName FROM tblEntityTagLink INNER JOIN tblStringData ON (tblStringData.EnumTypeName = " + enumTypeNameEntityTypeCodeEnum + " AND tblStringData.DataValue = tblEntityTagLink.EntityTypeCode) WHERE TagID = " + miTagID;

                    loCmd.MaxRows = -1;

                    ((IObjectRepository)mcolLinkedEntities).Init(moPersistCtx, DependencyTypeEnum.dptItemsInRelation, 0, true, "");
                    ((IObjectRepository)mcolLinkedEntities).Filter = loCmd;
                }
                return mcolLinkedEntities;
            }
        }

        #region "IEntity"

        /// <summary>
        /// Tags report entity type tTag and version 1.0, and the tag name serves as EntityIDName.
        /// </summary>
        int IEntity.EntityID { get { return miTagID; } }
        string IEntity.EntityIDName { get { return msTagName; } }
        int IEntity.EntityTypeCode { get { return (int)EntityTypeCodeEnum.tTag; } }
        string IEntity.EntityTypeName { get { return string.Empty; } }
        int IEntity.MajorVersion { get { return 1; } }
        int IEntity.MinorVersion { get { return 0; } }

        #endregion

        #region "IPersist Object Interface"

        string IPersistData.ID
        {
            get
            {
                return miTagID.ToString();
            }
        }

        int IPersistData.IsDirty
        {
            get
            {
                // Dirty is reported as -1 rather than 1. Update compares against 0, so any nonzero
                // value counts as dirty.
                if ((meEditFlag & TagObjEditFlags.efIsDirty) == TagObjEditFlags.efIsDirty)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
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
        /// Expects a CLoadFromDataset whose row has TagID and TagName columns; a DBNull TagName
        /// becomes an empty string through ToString. Afterwards the status is osLoaded and the
        /// flags are cleared, so an untouched loaded tag is skipped by Update.
        /// </summary>
        void IPersistData.Load(IArguments poArgument)
        {
            CLoadFromDataset loArg = (CLoadFromDataset)poArgument;
            DataRow loRow = loArg.Fields;

            miTagID = Convert.ToInt32(loRow["TagID"]);
            msTagName = loRow["TagName"]?.ToString() ?? "";

            mcolLinkedEntities = null;
            mbCacheInfo = loArg.Cache;
            msObjectSpaceID = loArg.ObjectSpaceID;
            meObjectStatus = ObjectStatus.osLoaded;
            ((IPersistData)this).ResetDirty();
        }

        void IPersistData.ResetDirty()
        {
            mcolLinkedEntities = null;
            meEditFlag = TagObjEditFlags.efNoChange;
        }

        /// <summary>
        /// Removes the tag's link rows before the tag row itself. The status becomes osDeleted only
        /// if both statements return without throwing.
        /// </summary>
        void IPersistData.Delete()
        {
            CPassThroughQuery loCmd;

            loCmd = new CPassThroughQuery();
            loCmd.SQL = " DELETE FROM tblEntityTagLink WHERE TagID = " + miTagID;
            moPersistCtx.ExecuteNonQuery(loCmd);

            loCmd.SQL = " DELETE FROM tblTag WHERE TagID = " + miTagID;
            moPersistCtx.ExecuteNonQuery(loCmd);
            meObjectStatus = ObjectStatus.osDeleted;
        }

        void IPersistData.Insert(bool pbValidate)
        {
            // When validation is requested and fails, the method returns without writing. The
            // status stays osNew and the ID stays 0, which is what Save then returns.
            if (pbValidate == true)
            {
                if (((IPersistData)this).Validate() == false)
                {
                    return;
                }
            }

            CPassThroughQuery loCmd;
            CAutoValueGenerator loFactory = new CAutoValueGenerator();
            string lsKey;
            DateTime currentDateTime;

            lsKey = loFactory.GetNextID(moPersistCtx, (int)EntityTypeCodeEnum.tTag);

            loCmd = new CPassThroughQuery();
            // One UTC timestamp is used for both CreatedDate and ModifiedDate, so the two match
            // exactly on insert.
            currentDateTime = modDateTime.UTCNow();
            loCmd.SQL = " INSERT INTO tblTag (TagID,TagName,CreatedDate,ModifiedDate) VALUES (" + lsKey + "," + moPersistCtx.Adaptor().DBStringW(msTagName) + "," + moPersistCtx.Adaptor().DBDateTime(currentDateTime) + "," + moPersistCtx.Adaptor().DBDateTime(currentDateTime) + ")";

            moPersistCtx.ExecuteNonQuery(loCmd);

            // The generated key comes back as a string; it is spliced into the VALUES list as-is
            // and then parsed here so OID reflects the new row.
            miTagID = Convert.ToInt32(lsKey);

            meObjectStatus = ObjectStatus.osLoaded;
            ((IPersistData)this).ResetDirty();
        }

        void IPersistData.Update(bool pbValidate)
        {
            // A loaded tag whose name was never assigned is neither validated nor written.
            if (((IPersistData)this).IsDirty == 0)
            {
                return;
            }

            if (pbValidate == true)
            {
                if (((IPersistData)this).Validate() == false)
                {
                    return;
                }
            }

            string lsSQL;
            lsSQL = " UPDATE tblTag" +
                    " SET ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) +
                    " ,TagName = " + moPersistCtx.Adaptor().DBStringW(msTagName);

            lsSQL += " WHERE TagID = " + miTagID;

            var loCmd = new CPassThroughQuery();
            loCmd.SQL = lsSQL;
            moPersistCtx.ExecuteNonQuery(loCmd);
            ((IPersistData)this).ResetDirty();
        }

        bool IPersistData.Validate()
        {
            // Raises tag_0 for an empty name. Because TagName trims, a name of only spaces also
            // ends up here.
            if (string.IsNullOrEmpty(msTagName))
            {
                modErrorHandling.RaiseError((int)DMSEM.tag_0, "CTag:IPersistData_Validate");
                return false;
            }
            else
            {
                CPassThroughQuery loCmd;

                loCmd = new CPassThroughQuery();
                string lsSQL;
                lsSQL = " SELECT TagID FROM tblTag WHERE TagName = " + moPersistCtx.Adaptor().DBStringW(msTagName);
                lsSQL += " AND TagID <> " + miTagID;

                // The uniqueness query runs only when the name changed since the last load or
                // save, and it excludes this tag's own ID. A missing row yields the "0" default,
                // which means no clash. Example: "Red" exists as TagID 7 and a new tag (ID 0) is
                // named "Red"; the query returns "7", which is nonzero, so tag_1 is raised and
                // false returned.
                if ((meEditFlag & TagObjEditFlags.efTagNameChanged) == TagObjEditFlags.efTagNameChanged)
                {
                    loCmd.SQL = lsSQL;
                    string lsTagID = moPersistCtx.ExecuteScalar(loCmd, "0");

                    if (Convert.ToInt32(lsTagID) != 0)
                    {
                        modErrorHandling.RaiseError((int)DMSEM.tag_1, "CTag:IPersistData_Validate", msTagName);
                        return false;
                    }
                }
            }

            return true;
        }

        #endregion
    }
}
