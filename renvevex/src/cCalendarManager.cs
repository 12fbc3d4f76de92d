/*
 * Acknowledges, saves, deletes and retrieves reminders and reminder-to-record links through one
 * persist context, which must be set via MasterDB before any other call. Saves choose insert or
 * update from the object's status. Deletes accept either the loaded object or a CEntityProxy,
 * which is resolved through the context. Single retrievals filter a repository by primary key and
 * return its first item; bulk retrievals return a repository with the caller's query as its
 * filter.
 */
using System;
using System.Data;
using dmsHelper;
using Renrato.Dms.CalloutBase;

namespace renvevex
{
    public class CCalendarManager
    {
        private IPersistContext moPersistCtx;

        public CMasterDB MasterDB
        {
            get
            {
                return (CMasterDB)moPersistCtx;
            }
            set
            {
                moPersistCtx = value;
            }
        }


        /// <summary>
        /// Rejects entities that are not reminders, then sets the acknowledged flag and a UTC
        /// modified date directly in tblReminder, with both values formatted by the database
        /// adaptor. Returns true when at least one row changed, so an unknown ID gives false.
        /// </summary>
        public bool AcknowledgeReminder(IEntity poReminder)
        {
            if (poReminder.EntityTypeCode != (int)DMSEntityTypeCodes.enReminder)
            {
                throw (new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH)));
            }
            CPassThroughQuery poPassThrough = new CPassThroughQuery();

            poPassThrough.SQL = " UPDATE tblReminder SET IsAcknowledeged = "
                                + moPersistCtx.Adaptor().DBBool(true)
                                + ", ModifiedDate = "
                                + moPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow())
                                + " WHERE ReminderID = " + poReminder.EntityID.ToString() + "";
            return moPersistCtx.ExecuteNonQuery(poPassThrough) > 0;
        }

        /// <summary>
        /// Only new reminders receive this manager's context before Insert. Dirty ones update
        /// through the context they already carry, and unchanged ones are not written. The ID is
        /// returned in every case.
        /// </summary>
        public int SaveReminder(CReminder poReminder)
        {
            IPersistData pData = (IPersistData)poReminder;
            if (pData.Status == (ObjectStatus.osToBeInserted))
            {
                pData.PersistContext = moPersistCtx;
                pData.Insert(true);
            }
            else if (pData.Status == ObjectStatus.osDirty)
            {

                pData.Update(true);
            }
            return Convert.ToInt32(pData.ID);
        }

        /// <summary>
        /// A proxy is resolved into the full reminder through the context before deletion, and any
        /// other entity type throws. Returns true when the status becomes osToBeDeleted.
        /// </summary>
        public bool DeleteReminder(IEntity poReminder)
        {
            IPersistData pData = null;

            if (poReminder.EntityTypeCode != (int)DMSEntityTypeCodes.enReminder)
            {
                throw (new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH)));
            }

            if (poReminder is CEntityProxy)
                pData = (IPersistData)((CEntityProxy)poReminder).GetEntity((IDB)moPersistCtx);

            else if (poReminder is CReminder)
                pData = (IPersistData)poReminder;
            else
                throw (new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH)));

            pData.Delete();
            return pData.Status == ObjectStatus.osToBeDeleted;
        }

        /// <summary>
        /// The filter is on ReminderID, so at most one row is expected. Count triggers the read and
        /// Item(0) takes the first row; null is returned when nothing matches.
        /// </summary>
        public CReminder RetriveReminder(int plReminderID)
        {
            CReminder poReminder = null; 
            CReminders poReminders = new CReminders();
            ((IObjectRepository)poReminders).Init(moPersistCtx, DependencyTypeEnum.detConnection, 0, true, "");
            ((IObjectRepository)poReminders).Filter = (IQuery)moddmsHelper.QueryByIDEx((IDB)moPersistCtx, plReminderID.ToString(), "tblReminder", "ReminderID");

            if (poReminders.Count > 0)
            {
                poReminder = poReminders.Item(0);
            }
            else
            {
                return null;
            }
            return poReminder;
        }

        /// <summary>
        /// Returns a repository whose filter is poQuery; this method does not run the query.
        /// </summary>
        public CReminders BulkRetriveReminder(IQuery poQuery)
        {
            CReminders poReminders = new CReminders();
            ((IObjectRepository)poReminders).Init(moPersistCtx, DependencyTypeEnum.detConnection, 0, true, "");
            ((IObjectRepository)poReminders).Filter = poQuery;

            return poReminders;
        }


        public bool SaveReminderEntityLink(CReminderEntityLink poReminderEntity)
        {
            bool RetVal = false;
            Object oResult = null;
            IPersistData pData = poReminderEntity;

            if (pData.Status == (ObjectStatus.osToBeInserted))
            {
                pData.PersistContext = moPersistCtx;
                pData.Insert(true);
            }
            else if (pData.Status == ObjectStatus.osDirty)
            {

                pData.Update(true);
            }
            // The ID is read as a boolean. The text "True" or "False" parses directly; otherwise
            // the text is parsed as an int, where any nonzero value is true. So ID "42" gives true
            // and "0" gives false, and non-numeric text throws.
            oResult = pData.ID;
            if (!bool.TryParse(oResult.ToString(), out RetVal))
            {
                RetVal = Convert.ToBoolean(int.Parse(oResult.ToString()));
            }
            return RetVal;
        }

        /// <summary>
        /// Works like DeleteReminder, but for entities of type enReminderLink.
        /// </summary>
        public bool RemoveReminderEntityLink(IEntity poReminderEntity)
        {
            IPersistData pData = null;

            if (poReminderEntity.EntityTypeCode != (int)DMSEntityTypeCodes.enReminderLink)
            {
                throw (new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH)));
            }

            if (poReminderEntity is CEntityProxy)
                pData = (IPersistData)((CEntityProxy)poReminderEntity).GetEntity((IDB)moPersistCtx);

            else if (poReminderEntity is CReminderEntityLink)
                pData = (IPersistData)poReminderEntity;
            else
                throw (new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH)));

            pData.Delete();
            return pData.Status == ObjectStatus.osToBeDeleted;
        }


        /// <summary>
        /// Filters tblEntityReminderLink on EntityReminderLinkID and returns the first match, or
        /// null when there is none.
        /// </summary>
        public CReminderEntityLink RetriveReminderEnityLink(int plReminderEntityID)
        {
            CReminderEntityList poReminderEntityList = null;
            CReminderEntityLink poReminderEntity = null;

            poReminderEntityList = new CReminderEntityList();
            ((IObjectRepository)poReminderEntityList).Init(moPersistCtx, DependencyTypeEnum.detConnection, 0, true, "");
            ((IObjectRepository)poReminderEntityList).Filter = (IQuery)moddmsHelper.QueryByIDEx((IDB)moPersistCtx, plReminderEntityID.ToString(), "tblEntityReminderLink", "EntityReminderLinkID");

            if (poReminderEntityList.Count > 0)
            {
                poReminderEntity = poReminderEntityList.Item(0);
            }

            return poReminderEntity;
        }

        public CReminderEntityList BulkRetriveReminderEntityLink(IQuery poQuery)
        {
            CReminderEntityList poReminderEntities = new CReminderEntityList();
            ((IObjectRepository)poReminderEntities).Init(moPersistCtx, DependencyTypeEnum.detConnection, 0, true, "");
            ((IObjectRepository)poReminderEntities).Filter = poQuery;

            return poReminderEntities;
        }
    }
}
