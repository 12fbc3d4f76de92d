/*
 * Handles workflow engine events for processes whose first parameter is a "dms.object" lookup
 * holding XML. It opens the DMS database that the XML names. On PROCESS_ONSTART it registers a
 * WorkflowInstance entity, then links each listed object to it and audits the routing. On
 * PROCESS_BEFOREEND it unregisters that instance. The three audit helpers share one pattern: build
 * one AuditRecord entity, then for each child of a list element repoint its Audit Entity lookup
 * and add the record again.
 */
using System;
using System.Xml;
using System.Reflection;
using System.Diagnostics;
using wkflib;
using LibDmsSvr20;

namespace idmswkfbrg {
	public class DmsSubscriber: ISubscriber {
		#region "Declarations"
			/// <summary>
			/// Compared against the lower-cased lookup type, so this value must stay lower case to
			/// ever match.
			/// </summary>
			private const string DMSOBJECT_SELECTOR = "dms.object";
			private const string PROCESS_ENTITY = "WorkflowInstance";
			private const string  DOC_ENTITY = "Document";
			private const int DOC_ENTITYTYPECODE	= 2;
		private const string DRAFT_ENTITY = "Draft";
		/// <summary>
		/// Drafts are told apart from documents only by a negative entity id, which selects this
		/// code instead of 2.
		/// </summary>
		private const int DRAFT_ENTITYTYPECODE = -2;
		private const string  STACK_ENTITY = "DataEntity";
		private const string RECORDSERIES_ENTITY = "RecordSeries";
			private const string ATTR_PROCESSID = "Id";
			private const string ATTR_PROCESSDEFID = "Workflow Defifnition Id";
			private const string ATTR_PROCESSNAME = "Process Name";
			private const string ATTR_CREATEDON = "CreatedOn";
			private const string ATTR_STARTEDON = "StartedOn";
			private const string ATTR_FINISHEDON = "FinishedOn";
			private const string ATTR_SCHEDULEDSTARTTIME = "Scheduled Start Time";
			private const string ATTR_SCHEDULEDENDTIME = "Scheduled End Time";
			private const string ATTR_SCHEDULEDTIMEOUT = "Scheduled Timeout";
			private const string ATTR_PROCESSPRIORITY = "Priority";
			private const string ATTR_CREATORID = "Creator Id";
			private const string AUDITRECORD_ENTITY	= "AuditRecord";
			/// <summary>
			/// Every audit record written here carries this group together with a per-type event
			/// code.
			/// </summary>
			private const int EVENT_GROUP_WORKFLOW = 6;
			private const int AUDIT_EVENT_SUCCESS = 1;
			private const int AUDIT_EVENT_FAILURE = 2;
			private const int AUDIT_EVENT_PERMISSION_DENIED = 3;
			private const int AUDIT_EVENT_APPROVED = 4;
			private const int AUDIT_EVENT_REJECTED = 5;
		#endregion

		#region "Interface implementation"
		/// <summary>
		/// The event argument is the process id as text, and Convert.ToInt32 throws if it is not
		/// numeric. The sender must be both the engine and an IRuntime that offers "DmsService";
		/// otherwise a cast fails or the method returns early.
		/// </summary>
		void ISubscriber.Message(string psEventID, object poSender, string plEventArg) {
			CDmsService loService = null;
			wkfeng.CProcess loProcess = null;
			IParameterValue loParameterValue = null;
			CDmsEntity loEntity = null;
			CLookup loSourceLookup = null;
			CLookup loTargetLookup = null;
			CCredentials loCredential = null;
			XmlDocument loxmldoc = null;
			XmlNodeList loxmlnodelist = null;
			XmlNode loxmlnode = null;
			int iDBID =0;
			int iEntityID=0;
			int iEntityTypeCode =0;
			string sEntityType=string.Empty;
			string sComment = string.Empty;
		    
			wkfeng.CWkfEngine loEngine = (wkfeng.CWkfEngine)poSender;
			IRuntime loRuntime = (IRuntime)poSender;
			IService loService1 = loRuntime.GetService("DmsService");
			// Without a registered DMS service the event is ignored.
			if (loService1 == null) return;

			loProcess = loEngine.GetProcessByID(Convert.ToInt32(plEventArg));
			// Only the first parameter is examined, so processes without parameters are skipped.
			if(!(loProcess.Context.Parameters.Count>0)) return;

			//Is the process started from a Dms Object?
			loParameterValue = loProcess.Context.Parameters.Item(0);
			if((loParameterValue.LookupType.ToLower() != DMSOBJECT_SELECTOR) || loParameterValue.IsNull) return;

			loService = (CDmsService)loService1;
			//the engine's default initiator "System" is no DMS user id: the creator and audit user then stay empty
			string sInitiatorID = int.TryParse(loProcess.Context.InitiatorID, out int lInitiatorID) ? loProcess.Context.InitiatorID : string.Empty;

			loxmldoc = new XmlDocument();
			// The value must be XML with a dmsobject element carrying dbid and entitytype
			// attributes. If the element or either attribute is missing, the lines below throw.
			loxmldoc.LoadXml(Convert.ToString(loParameterValue.Value));

			//Get the Dms object
			loxmlnode = loxmldoc.SelectSingleNode("//dmsobject");
			iDBID = Convert.ToInt32(loxmlnode.Attributes.GetNamedItem("dbid").InnerText);
			// Names the element type whose nodes are linked on start, for example "document"
			// selects every //document node.
			sEntityType = loxmlnode.Attributes.GetNamedItem("entitytype").InnerText;

			// A dbid of -1 skips opening a database, yet the service is still used and CloseDB
			// still runs at the end.
			if(iDBID != -1) {
				loCredential = new CCredentials();
				try {
					// A false result and an exception both close the database and drop the event.
					if(!loService.OpenDB(iDBID,loCredential)) {
						if(loService != null) loService.CloseDB();
						return;
					}
				}
				catch {
					if(loService != null) loService.CloseDB();
					return;
				}
			}

			// Any other event id does nothing but close the database.
			switch(psEventID) {
				case "PROCESS_ONSTART":
					loEntity = loService.NewDmsEntity(PROCESS_ENTITY);
					loEntity.Attributes[ATTR_PROCESSID].Value = loProcess.ID;
					loEntity.Attributes[ATTR_PROCESSDEFID].Value = loProcess.Context.WkfDefinitionID;
					loEntity.Attributes[ATTR_PROCESSNAME].Value = loProcess.DisplayName;
					loEntity.Attributes[ATTR_CREATEDON].Value = loProcess.CreatedOn;
					loEntity.Attributes[ATTR_STARTEDON].Value = loProcess.StartedOn;
					loEntity.Attributes[ATTR_FINISHEDON].Value = loProcess.FinishedOn;
					loEntity.Attributes[ATTR_SCHEDULEDSTARTTIME].Value = loProcess.ScheduledStartTime;
					loEntity.Attributes[ATTR_SCHEDULEDENDTIME].Value = loProcess.ScheduledEndTime;
					loEntity.Attributes[ATTR_SCHEDULEDTIMEOUT].Value = loProcess.ScheduledTimeout;
					loEntity.Attributes[ATTR_PROCESSPRIORITY].Value = loProcess.Priority;
					// The creator is set only when the initiator id parsed as an integer, so a
					// non-numeric initiator leaves it unset.
					if(sInitiatorID.Length > 0) loEntity.Attributes[ATTR_CREATORID].Value = sInitiatorID;
					// A failed registration stops here, before any entity is linked to the
					// process.
					if(!loService.RegisterWorkflow(loEntity)) {
						if(loService != null) loService.CloseDB();
						return;
					}
					loxmlnodelist = loxmldoc.SelectNodes("//" + sEntityType);
					loSourceLookup = new CLookup();
					// The process is the source of every link made in the loop below.
					loSourceLookup.EntityID = loProcess.ID;
					loSourceLookup.EntityType = PROCESS_ENTITY;
					// One target lookup is reused, and each pass sets its type, code and id before
					// linking.
					loTargetLookup = new CLookup();
					// Any exception inside the loop, such as a node without an id attribute,
					// silently ends linking and auditing for the remaining nodes; the database is
					// still closed below.
					try {
						foreach(XmlNode loNode in loxmlnodelist) {
							loxmlnode = loNode;
							iEntityID = Convert.ToInt32(loxmlnode.Attributes.GetNamedItem("id").InnerText);
							iEntityTypeCode = Convert.ToInt32(loxmlnode.Attributes.GetNamedItem("typecode").InnerText);
							// The order of the checks decides the entity kind. Type code 1500
							// becomes DataEntity with code 1500, 62 becomes RecordSeries, and any
							// other code becomes Draft (-2) when the id is negative, else Document
							// (2).
							if(IsStack(iEntityTypeCode)) {
								loTargetLookup.EntityType = STACK_ENTITY;
								loTargetLookup.EntityTypeCode = iEntityTypeCode;
							}
							else if(IsRecordSeries(iEntityTypeCode)) {
								loTargetLookup.EntityType = RECORDSERIES_ENTITY;
								loTargetLookup.EntityTypeCode = iEntityTypeCode;
							}
							else {
								if(iEntityID < 0) {
									loTargetLookup.EntityType = DRAFT_ENTITY;
									loTargetLookup.EntityTypeCode = DRAFT_ENTITYTYPECODE;
								}
								else {
									loTargetLookup.EntityType = DOC_ENTITY;
									loTargetLookup.EntityTypeCode = DOC_ENTITYTYPECODE;
								}
							}
							loTargetLookup.EntityID = iEntityID;
							// A failed link is logged, and the loop still writes the audit for
							// this node.
							try{loService.LinkEntityToWorkflow(loTargetLookup,loSourceLookup);}
							catch(Exception e) {new LogHelper.LogWrapper("000000", Assembly.GetExecutingAssembly().GetName().Name, "").Log(LogHelper.LogType.Error, null, e, e.Message);}

							sComment=loProcess.DisplayName;
							if(IsStack(iEntityTypeCode)) {
								// Each audit helper re-reads its own list element from the whole
								// XML, not the current node, so it runs once for every node the
								// outer loop visits.
								AuditEvent(loxmldoc, loService, "route",sComment, AUDIT_EVENT_SUCCESS, sInitiatorID);
							}
							else if(IsRecordSeries(iEntityTypeCode)) {
								AuditRSEvent(loxmldoc, loService, "route",sComment, AUDIT_EVENT_SUCCESS, sInitiatorID);
							} 
							else {
								AuditDocumentEvent(loxmldoc, loService, "route",sComment, AUDIT_EVENT_SUCCESS, sInitiatorID);
							}
						}//each Node
					}
					catch{}
					break;
				case "PROCESS_BEFOREEND":
					loTargetLookup = new CLookup();
					// Unregisters by the event argument, the same id that located the process
					// above.
					loTargetLookup.EntityID = Convert.ToInt32(plEventArg);
					loTargetLookup.EntityType = PROCESS_ENTITY;
					loService.UnregisterWorkflow(loTargetLookup);
					break;
			}
			loService.CloseDB();
		}

		string ISubscriber.Name {
			get {
				return "idmswkfbridge";
			}
		}
		#endregion

		#region "Private Methods"
		private bool IsRecordSeries(int plETC) {
			// Only type code 62 is treated as a record series.
			return (plETC == 62);
		}

		private bool IsStack(int plETC) {
			// The range is half-open: 1000 and 1999 are stacks, 2000 is not.
			return ((plETC >= 1000) && (plETC < 2000));
		}

        /// <summary>
        /// The event code is looked up once for the document type code. Each child of the first
        /// documents element is then fetched, and one shared audit record is added per child that
        /// exists, with the fetched version numbers attached.
        /// </summary>
        private void AuditDocumentEvent(XmlDocument poxmldoc, CDmsService poDmsService, string psAuditEvent, string psComment, int plEventResult, string psUserID="") {

			CDmsEntity loDEntity = null;
			CLookupAttribute	loLkupAttr = null;
			CLookup loLkup = null;

			int lnAuditEventID = poDmsService.GetAuditEventCode(DOC_ENTITYTYPECODE, psAuditEvent);
			// An event code of 0 means the event is not defined for documents, so nothing is
			// audited.
			if (lnAuditEventID == 0) 
				return;	// event not available for this entity type

			XmlNode loxmlnode = poxmldoc.SelectSingleNode("//documents");
			if (loxmlnode == null) return;

			CDmsEntity loDmsEntity = poDmsService.NewDmsEntity(AUDITRECORD_ENTITY);
			loDmsEntity.Id = 0;

			// An empty user id marks the audit user as null; otherwise the id must be numeric or
			// Convert.ToInt32 throws.
			if (string.IsNullOrEmpty(psUserID)) {
				loDmsEntity.Attributes["Audit User"].IsNullValue = true;
			}
			else {
				loLkupAttr = (CLookupAttribute)loDmsEntity.Attributes["Audit User"];
				loLkupAttr.EntityID = Convert.ToInt32(psUserID);
			}
			loDmsEntity.Attributes["Event Result"].Value = plEventResult;
			loDmsEntity.Attributes["Event Group"].Value = EVENT_GROUP_WORKFLOW;
			loDmsEntity.Attributes["Event Code"].Value = lnAuditEventID;
			loDmsEntity.Attributes["Comment"].Value = psComment;
			// The same lookup attribute is repointed for each child, so AddDmsEntity receives the
			// one record with different target values.
			loLkupAttr = (CLookupAttribute)loDmsEntity.Attributes["Audit Entity"];
			foreach (XmlNode loDiscoveryNode in loxmlnode.ChildNodes) {

				loLkup = new CLookup();
				loLkup.EntityID = Convert.ToInt32(loDiscoveryNode.Attributes.GetNamedItem("id").InnerText);
				loLkup.EntityType = DOC_ENTITY;
				// A negative id selects the draft type code for the fetch, matching the rule used
				// when linking.
				loLkup.EntityTypeCode = (loLkup.EntityID < 0) ? DRAFT_ENTITYTYPECODE : DOC_ENTITYTYPECODE;

				loDEntity = poDmsService.GetDocEntityByID(loLkup);

				// Documents that cannot be fetched are skipped without an audit record.
				if (loDEntity != null) {

					loLkupAttr.EntityID = loDEntity.Id;
					// The type code is recomputed from the fetched entity's Id rather than taken
					// from the lookup.
					loLkupAttr.EntityTypeCode = (loLkupAttr.EntityID < 0) ? DRAFT_ENTITYTYPECODE : DOC_ENTITYTYPECODE;
					loLkupAttr.EntityMajorVersion = Convert.ToInt32(loDEntity.Attributes["Major Version"].Value);
					loLkupAttr.EntityMinorVersion = Convert.ToInt32(loDEntity.Attributes["Minor Version"].Value);

					poDmsService.AddDmsEntity(loDmsEntity);
				}
			}
		}

		/// <summary>
		/// Unlike the document variant, the event code is looked up per child from that child's own
		/// typecode attribute. Children whose type has no such event (code 0) are skipped, and
		/// versions are recorded as 0.
		/// </summary>
		private void AuditRSEvent(XmlDocument poxmldoc, CDmsService poDmsService, string psAuditEvent, string psComment, int plEventResult, string psUserID="") {

			CLookupAttribute	loLkupAttr = null;
			int lnAuditEventID = 0;

			XmlNode loxmlnode = poxmldoc.SelectSingleNode("//recordserieslist");
			if (loxmlnode == null) return;

			CDmsEntity loDmsEntity = poDmsService.NewDmsEntity(AUDITRECORD_ENTITY);
			loDmsEntity.Id = 0;
			if (string.IsNullOrEmpty(psUserID)) {
			   loDmsEntity.Attributes["Audit User"].IsNullValue = true;
			}
			else {
				loLkupAttr = (CLookupAttribute)loDmsEntity.Attributes["Audit User"];
				loLkupAttr.EntityID = Convert.ToInt32(psUserID);
			}

			loDmsEntity.Attributes["Event Result"].Value = plEventResult;
			loDmsEntity.Attributes["Event Group"].Value = EVENT_GROUP_WORKFLOW;
			loDmsEntity.Attributes["Comment"].Value = psComment;
			loLkupAttr = (CLookupAttribute)loDmsEntity.Attributes["Audit Entity"];
			foreach (XmlNode loDiscoveryNode in loxmlnode.ChildNodes) {
				loLkupAttr.EntityID = Convert.ToInt32(loDiscoveryNode.Attributes.GetNamedItem("id").InnerText);
				loLkupAttr.EntityTypeCode = Convert.ToInt32(loDiscoveryNode.Attributes.GetNamedItem("typecode").InnerText);

				lnAuditEventID = poDmsService.GetAuditEventCode(loLkupAttr.EntityTypeCode, psAuditEvent);
				if (lnAuditEventID != 0) {
					// Set inside the loop because the code depends on each child's type code.
					loDmsEntity.Attributes["Event Code"].Value = lnAuditEventID;
					loLkupAttr.EntityMajorVersion = 0;
					loLkupAttr.EntityMinorVersion = 0;

					poDmsService.AddDmsEntity(loDmsEntity);
				}
			}
		}

		/// <summary>
		/// Audits the children of the first stack element in the same way as record series, with a
		/// per-child event code and versions fixed at 0.
		/// </summary>
		private void AuditEvent(XmlDocument poxmldoc, CDmsService poDmsService, string psAuditEvent, string psComment, int plEventResult, string psUserID="") {

			CLookupAttribute	loLkupAttr = null;
			int lnAuditEventID = 0;

			XmlNode loxmlnode = poxmldoc.SelectSingleNode("//stack");
			if (loxmlnode == null) return;

			CDmsEntity loDmsEntity = poDmsService.NewDmsEntity(AUDITRECORD_ENTITY);
			loDmsEntity.Id = 0;
			if (string.IsNullOrEmpty(psUserID)) {
				loDmsEntity.Attributes["Audit User"].IsNullValue = true;

			}
			else {
				loLkupAttr = (CLookupAttribute)loDmsEntity.Attributes["Audit User"];
				loLkupAttr.EntityID = Convert.ToInt32(psUserID);
			}

			loDmsEntity.Attributes["Event Result"].Value = plEventResult;
			loDmsEntity.Attributes["Event Group"].Value = EVENT_GROUP_WORKFLOW;
			loDmsEntity.Attributes["Comment"].Value = psComment;
			loLkupAttr = (CLookupAttribute)loDmsEntity.Attributes["Audit Entity"];
			foreach (XmlNode loDiscoveryNode in loxmlnode.ChildNodes) {

				loLkupAttr.EntityID = Convert.ToInt32(loDiscoveryNode.Attributes.GetNamedItem("id").InnerText);
				loLkupAttr.EntityTypeCode = Convert.ToInt32(loDiscoveryNode.Attributes.GetNamedItem("typecode").InnerText);

				lnAuditEventID = poDmsService.GetAuditEventCode(loLkupAttr.EntityTypeCode, psAuditEvent);
				if (lnAuditEventID != 0) {

					// Set per child because each child's type code can map to a different event
					// code.
					loDmsEntity.Attributes["Event Code"].Value = lnAuditEventID;
					loLkupAttr.EntityMajorVersion = 0;
					loLkupAttr.EntityMinorVersion = 0;

					poDmsService.AddDmsEntity(loDmsEntity);
				}
			}
		}	
		#endregion
	}
}
