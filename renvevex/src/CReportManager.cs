/*
 * Creates, updates, deletes and fetches reports, which are entities of type code 55, through the
 * persistence and authorization helpers. Setting DB loads the report entity metadata, so it must
 * be set before any other call, because every permission check passes that metadata. Save and
 * delete check rights first, then persist, then write an audit entry. The retrieval and query
 * methods hand back lists or data views that are bound to the database and carry the given filter.
 */
using dmsHelper;

namespace renvevex
{
	public class CReportManager
	{
		private CDB moDB;
		private CEntity moEntityMetadata;

			/// <summary>
			/// Assigning null keeps the metadata loaded by the previous assignment.
			/// </summary>
			public CDB DB
		{
			get { return moDB; }
			set {
				moDB = value;

				if (moDB != null)
				{
					moEntityMetadata = moDB.Schema.Entities.GetEntityByTypeCode(55);
				}
			}
		}

		/// <summary>
		/// Returns the persisted ID as an int, or 0 when permission is denied and RaiseError hands
		/// control back.
		/// </summary>
		public int SaveReport(CReportListItem poReportListItem)
		{
			CAuthorizationManager oAuth = new CAuthorizationManager();
			dmsHelper.IPersistData oPersist = poReportListItem;
			//Insert operation
			if (oPersist.Status == dmsHelper.ObjectStatus.AddnewStatus) {
				// Only an explicit tsbFalse blocks the action, so any other state of the
				// three-state result lets it go ahead.
				if (oAuth.AllowAccessEx(moDB.Session.WhoAmI, moEntityMetadata, PrivilegeGroupEnum.pAdd) == PrivilegeLevelEnum.plNone) {
					modErrorHandling.RaiseError((int)idmsErrorEnum.idmsPermissionDeniedAddError,"CReportManager:SaveReport");
					return 0;
				}

				// The context is attached right before Insert so the item saves through this
				// manager's database.
				oPersist.PersistContext = moDB;
				oPersist.Insert(true);
				modAuditTrail.AuditEvent(moDB, ((int)idmsEventCodeEnum.idmsAdd).ToString() , EventGroupEnum.egAdd, 55, poReportListItem.OID , EventResultEnum.erSuccess , "");
			}
			//Update operations
			else {
				if (oAuth.AllowAccessEx(moDB.Session.WhoAmI, moEntityMetadata, PrivilegeGroupEnum.pModify) == PrivilegeLevelEnum.plNone) {
					modAuditTrail.AuditEvent(moDB, ((int)idmsEventCodeEnum.idmsEdit).ToString(), EventGroupEnum.egModify, 55, poReportListItem.OID, EventResultEnum.erPermissionDenied, "");
					modErrorHandling.RaiseError((int)idmsErrorEnum.idmsPermissionDeniedEditError, "CReportManager:SaveReport");
					return 0;
				}
				oPersist.Update(true);
				modAuditTrail.AuditEvent(moDB, ((int)idmsEventCodeEnum.idmsEdit).ToString(), EventGroupEnum.egModify, 55, poReportListItem.OID, EventResultEnum.erSuccess, "");
			}
			// The conversion throws if the ID text is not numeric.
			return System.Convert.ToInt32(oPersist.ID);
		}

		/// <summary>
		/// Returns true only when the object reaches DeletedStatus, and the reason is recorded only
		/// in that success audit entry.
		/// </summary>
		public bool DeleteReport(IEntity poReportList, string psReason)
		{
			bool functionReturnValue = false;

			dmsHelper.IPersistData oPersist = null;

			CAuthorizationManager oAuth = new CAuthorizationManager();
			//Check permission to do the operation
			if (oAuth.AllowAccessEx(moDB.Session.WhoAmI, moEntityMetadata, PrivilegeGroupEnum.pDelete) == PrivilegeLevelEnum.plNone) {
				modAuditTrail.AuditEvent(moDB, ((int)idmsEventCodeEnum.idmsDelete).ToString(), EventGroupEnum.egDelete, 55, poReportList.EntityID, EventResultEnum.erPermissionDenied, "");
				modErrorHandling.RaiseError((int)idmsErrorEnum.idmsPermissionDeniedDeleteError, "CReportManager:DeleteReport");
				return functionReturnValue;
			}

			// Items of any other type are rejected before anything is deleted.
			if (poReportList.EntityTypeCode != 55) {
				throw new System.Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			else if (poReportList is CEntityProxy) {
				// A proxy is resolved into its full entity so that Delete runs on the real
				// persisted object.
				oPersist = (dmsHelper.IPersistData)((CEntityProxy)poReportList).GetEntity(moDB);
			}
			else if(poReportList is CReportListItem){
				oPersist = (dmsHelper.IPersistData)poReportList;
			}
			else {
				throw new System.Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}

			// The ID is read before Delete so the audit entry names the deleted record.
			string sParTypeID = oPersist.ID;

			oPersist.Delete();
			// If Delete does not reach DeletedStatus, the method returns false and writes no audit
			// entry.
			if (oPersist.Status == dmsHelper.ObjectStatus.DeletedStatus) {
				modAuditTrail.AuditEvent(moDB, ((int)idmsEventCodeEnum.idmsDelete).ToString(), EventGroupEnum.egDelete, 55, System.Convert.ToInt32(sParTypeID), EventResultEnum.erSuccess, psReason);
				functionReturnValue = true;
			}

			return functionReturnValue;
		}

		public CReportList BulkRetriveReports(dmsHelper.IQuery poReport)
		{

			CReportList functionReturnValue = new CReportList();

			((IObjectRepository)functionReturnValue).Init((IPersistContext)moDB);

			((IObjectRepository)functionReturnValue).Filter = poReport;



			return functionReturnValue;
		}

		public CReportListItem RetriveReport(int plReportID)
		{

			CReportListItem functionReturnValue = null;

			CReportList oReportList = new CReportList();
			((IObjectRepository)oReportList).Init((IPersistContext)moDB);

			// Filters on the ReportID column of tblReports, so a match returns the first row and
			// no match returns null.
			((IObjectRepository)oReportList).Filter = moddmsHelper.QueryByIDEx(moDB, plReportID.ToString(), "tblReports", "ReportID");

			if (oReportList.Count > 0) {
				functionReturnValue = oReportList.Item(0);
			}

			return functionReturnValue;
		}

		public CDataView ExecuteMasterQuery (CReport poReport)
		{
			CDataView functionReturnValue = new CDataView();

			((IObjectRepository)functionReturnValue).Init((IPersistContext)moDB);

			((IObjectRepository)functionReturnValue).Filter = poReport.MasterView;

			return functionReturnValue;
		}

		public CDataView ExecuteDetailQueryByName (CReport poReport, string psDetailQueryName)
		{
			CDataView functionReturnValue = new CDataView();

			((IObjectRepository)functionReturnValue).Init((IPersistContext)moDB);

			((IObjectRepository)functionReturnValue).Filter = DetailQuery(poReport, -1, psDetailQueryName);

			return functionReturnValue;
		}

		public CDataView ExecuteDetailQueryByIndex (CReport poReport, int psDetailQueryIndex)
		{
			CDataView functionReturnValue = new CDataView();

			((IObjectRepository)functionReturnValue).Init((IPersistContext)moDB);

			((IObjectRepository)functionReturnValue).Filter = DetailQuery(poReport, psDetailQueryIndex, null);

			return functionReturnValue;
		}

		/// <summary>
		/// The query of the report's detail view at the index, or else of the one with the name
		/// (DetailViewName, any case); null when there is none.
		/// </summary>
		private static CQuery DetailQuery(CReport poReport, int piIndex, string psName)
		{
			int liIndex = 0;
			foreach (CDetailView loView in poReport.DetailViews)
			{
				if (liIndex == piIndex || (psName != null && string.Compare(loView.DetailViewName, psName, true) == 0))
				{
					return loView.Query;
				}
				liIndex++;
			}
			return null;
		}
	}
}
