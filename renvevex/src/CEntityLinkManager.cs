/*
 * Provides the entry points for saving, deleting and finding links through one database connection
 * held in moDB. Saving picks Insert or Update from the link's status, removal accepts a link or a
 * proxy that resolves to one, and every lookup returns a CEntityLinkList that runs its query only
 * when first read. LinkedTo and LinkedFrom build the same join and differ only in which end they
 * match.
 */
using System;
/// <summary>
//Manages all CEntityLink operations
/// </summary>
namespace renvevex
{
    using dmsHelper;

    class CEntityLinkManager
    {
        /// <summary>
        /// Held as IPersistContext but set and read through DB as IDB, so the object must implement
        /// both interfaces.
        /// </summary>
        IPersistContext moDB;  // (IDB)

        public IDB DB
        {
            get { return (IDB)moDB; }
            set { moDB = (IPersistContext)value; }
        }

        /// <summary>
        /// Accepts only objects reporting type code 16, the code CEntityLink gives itself; a proxy
        /// is resolved to the stored link first. Returns true only when Delete actually removed a
        /// row.
        /// </summary>
        public bool RemoveEntityLink(IEntity poEntityLink)
        {
            IPersistData loEntityLink = null;

            if (poEntityLink.EntityTypeCode != 16)
                throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));

            if (poEntityLink is CEntityProxy)
            {
                loEntityLink = (IPersistData)((CEntityProxy)poEntityLink).GetEntity((IDB)moDB);
            }
            else if (poEntityLink is CEntityLink)
            {
                loEntityLink = (CEntityLink)poEntityLink;
            }
            else
            {
                throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
            }

            loEntityLink.Delete();
            return (loEntityLink.Status == ObjectStatus.Deleted);
        }

        /// <summary>
        /// Unsaved links get the manager's context and are inserted; saved links are updated with
        /// the context they already carry, such as the one set by the list that loaded them. Both
        /// paths validate. Returns the key, which is 0 when an insert failed validation or wrote no
        /// row.
        /// </summary>
        public int SaveEntityLink(CEntityLink poEntityLink)
        {
            IPersistData loEntityLink = (IPersistData)poEntityLink;

            if (loEntityLink.Status == ObjectStatus.Unset)
            {
                loEntityLink.PersistContext = moDB;
                loEntityLink.Insert(true);
            }
            else
            {
                loEntityLink.Update(true);
            }
            return Convert.ToInt32(loEntityLink.ID);

        }
        public CEntityLink RetriveEntityLink(int plEntityLinkID)
        {
            CEntityLinkList loObjRepository = new CEntityLinkList();
            CEntityLink oEntityLink = null;

            IQuery loQuery;
            ((IObjectRepository)loObjRepository).Init(moDB, DependencyTypeEnum.None, 0, true, "");
            loQuery = (IQuery)moddmsHelper.QueryByIDEx((IDB)moDB, plEntityLinkID.ToString(), "tblEntityLink", "EntityLinkID");
            ((IObjectRepository)loObjRepository).Filter = loQuery;

            // Reading Count runs the query; Item(0) then builds the first matching link, and null
            // is returned when nothing matched.
            if (loObjRepository.Count > 0)
            {
                oEntityLink = loObjRepository.Item(0);
            }
            return oEntityLink;
        }

        /// <summary>
        /// The query is stored, not run; it executes when the returned list is first read.
        /// </summary>
        public CEntityLinkList BulkRetriveEntityLink(IQuery poQuery)
        {
            CEntityLinkList loObjRepository = new CEntityLinkList();
            ((IObjectRepository)loObjRepository).Init(moDB, DependencyTypeEnum.None, 0, true, "");
            ((IObjectRepository)loObjRepository).Filter = poQuery;
            return loObjRepository;
        }

        /// <summary>
        /// Returns the links whose source is the given object, matched by base type code, so every
        /// type sharing that base counts.
        /// </summary>
        public CEntityLinkList LinkedTo(int plEntityTypeCode, int plEntityObjectID)
        {
            CEntityLinkList loObjRepository = new CEntityLinkList();

            CPassThroughQuery loQuery = new CPassThroughQuery();

            int liEntityTypeCode;

            liEntityTypeCode = moddmsHelper.GetBaseEntityTypeCode(plEntityTypeCode);

            loQuery.MaxRows = -1;
            //All except blob columns.
            loQuery.SQL = " SELECT EntityLinkID,LinkName,LinkToEntityTypeCode,LinkToEntityObjectID,LinkToEntityObjectIDName,LinkToBaseETC,LinkToMajorVersion,LinkToMinorVersion,ListOrder,LinkFromEntityTypeCode,LinkFromEntityObjectID,LinkFromEntityObjectIDName,LinkFromBaseETC,LinkFromMajorVersion,LinkFromMinorVersion,tblEntityLink.CreatedDate,tblEntityLink.ModifiedDate,LinkTo.DataLabel AS LinkToEntityTypeCodeName,LinkFrom.DataLabel AS LinkFromEntityTypeCodeName ";
            // The inner joins to tblStringData supply the type labels that CEntityLink.Load reads,
            // and leave out links whose type codes have no EntityTypeCodeEnum label.
            loQuery.SQL = loQuery.SQL + " FROM ((tblEntityLink INNER JOIN tblStringData AS LinkTo ON (LinkTo.EnumTypeName = " + moDB.Adaptor().DBStringW("EntityTypeCodeEnum", false, 255) + " AND LinkTo.DataValue = tblEntityLink.LinkToEntityTypeCode)) INNER JOIN tblStringData AS LinkFrom ON (LinkFrom.EnumTypeName = " + moDB.Adaptor().DBStringW("EntityTypeCodeEnum", false, 255) + " AND LinkFrom.DataValue = tblEntityLink.LinkFromEntityTypeCode)) ";
            loQuery.SQL = loQuery.SQL + " WHERE LinkFromBaseETC = " + liEntityTypeCode.ToString() + " AND LinkFromEntityObjectID = " + plEntityObjectID.ToString();

            ((IObjectRepository)loObjRepository).Init(moDB, DependencyTypeEnum.DependentsOfType, 0, true, "");
            ((IObjectRepository)loObjRepository).Filter = loQuery;

            return loObjRepository;
        }

        /// <summary>
        /// Returns the links whose target is the given object; the query matches LinkedTo except
        /// for the WHERE clause.
        /// </summary>
        public CEntityLinkList LinkedFrom(int plEntityTypeCode, int plEntityObjectID)
        {
            CEntityLinkList loObjRepository = new CEntityLinkList();

            CPassThroughQuery loQuery = new CPassThroughQuery();

            int liEntityTypeCode;

            liEntityTypeCode = moddmsHelper.GetBaseEntityTypeCode(plEntityTypeCode);

            loQuery.MaxRows = -1;
            //All except blob columns.
            loQuery.SQL = " SELECT EntityLinkID,LinkName,LinkToEntityTypeCode,LinkToEntityObjectID,LinkToEntityObjectIDName,LinkToBaseETC,LinkToMajorVersion,LinkToMinorVersion,ListOrder,LinkFromEntityTypeCode,LinkFromEntityObjectID,LinkFromEntityObjectIDName,LinkFromBaseETC,LinkFromMajorVersion,LinkFromMinorVersion,tblEntityLink.CreatedDate,tblEntityLink.ModifiedDate,LinkTo.DataLabel AS LinkToEntityTypeCodeName,LinkFrom.DataLabel AS LinkFromEntityTypeCodeName ";
            loQuery.SQL = loQuery.SQL + " FROM ((tblEntityLink INNER JOIN tblStringData AS LinkTo ON (LinkTo.EnumTypeName = " + moDB.Adaptor().DBStringW("EntityTypeCodeEnum", false, 255) + " AND LinkTo.DataValue = tblEntityLink.LinkToEntityTypeCode)) INNER JOIN tblStringData AS LinkFrom ON (LinkFrom.EnumTypeName = " + moDB.Adaptor().DBStringW("EntityTypeCodeEnum", false, 255) + " AND LinkFrom.DataValue = tblEntityLink.LinkFromEntityTypeCode)) ";
            loQuery.SQL = loQuery.SQL + " WHERE LinkToBaseETC = " + liEntityTypeCode.ToString() + " AND LinkToEntityObjectID = " + plEntityObjectID.ToString();

            ((IObjectRepository)loObjRepository).Init(moDB, DependencyTypeEnum.DependentsOfType, 0, true, "");
            ((IObjectRepository)loObjRepository).Filter = loQuery;

            return loObjRepository;
        }


    }
}
