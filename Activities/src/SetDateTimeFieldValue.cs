/*
 * Writes a date-time value, or clears it, into one named field on DMS entities picked out by the
 * process's first parameter. Execute reads that parameter as XML naming an entity type and a
 * database. It opens the database on the DMS service and hands the same XML and service to
 * ProcessDocument, ProcessStack or ProcessRecordSeries. It then closes the database in a finally
 * block. Each of those methods loops over its item list in the XML, fetches each entity, and
 * resolves the task's FIELDNAME property to that entity or to a related one; it then sets the
 * attribute from the VALUE parameter and saves the entity. Every path logs through Log, which
 * creates the shared log wrapper on first use.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using wkflib;
using LogHelper;
using LibDmsSvr20;


namespace Activities
{
	/// <summary>Sets A Date Time field value e-Remit System</summary>
	public class SetDateTimeFieldValue : IActivityRuntime
	{

		#region class constants
		/// <summary>
		/// Entity type names passed in CLookup.EntityType; ProcessDocument also compares a fetched
		/// entity's TypeName with DOC_ENTITY to choose the update call.
		/// </summary>
		private const string RETENTIONLABEL_ENTITY = "RetentionLabel";
		private const string RECORDSERIES_ENTITY = "RecordSeries";
		private const string DATA_ENTITY = "DataEntity";
		private const string DOC_ENTITY = "Document";

		/// <summary>
		/// Attribute names on DMS entities; DocTypeCode supplies the type code used to fetch a
		/// document again, and the two ParentDataEntity attributes link a document to the data
		/// entity above it.
		/// </summary>
		private const string ATTR_DOCID = "OID";
		private const string ATTR_DOCNAME = "DocumentTitle";
		private const string ATTR_DATAENTITY_TYPE = "ParentDataEntityTypeCode";
		private const string ATTR_DATAENTITY_ID = "ParentDataEntityObjectID";
		private const string ATTR_FILENAME = "FileName";
		private const string ATTR_STOREID = "FileStoreID";
		private const string ATTR_DOCSTATE = "DocState";
		private const string ATTR_DOCVER = "Version";
		private const string ATTR_DOCTYPE = "DocTypeCode";

		#endregion


		#region implementation of Interface 'IActivityRuntime'
		/// <summary>
		/// Needs no setup, because Execute gathers all of its state on each call.
		/// </summary>
		void IActivityRuntime.Initialize(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext)
		{
		}

        /// <summary>
        /// Returns finished at once, so composite evaluation never waits on this activity.
        /// </summary>
        EnumCompositeTaskStatus IActivityRuntime.EvaluateCompositeTask(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext, ITaskContext vCompositeTaskOutput)
		{
            return EnumCompositeTaskStatus.CompositeTaskFinished;
		}

        /// <summary>
        /// Reports TaskFinished on every normal return. When the service, parameter or dbid checks
        /// fail, nothing is written, but the info line is still logged. Exceptions from XML
        /// parsing, entity lookups, date conversion or a missing field propagate to the caller.
        /// </summary>
        EnumTaskStatus IActivityRuntime.Execute(IRuntime vRuntime, ITaskContext vTaskContext)
		{
			Log(LogType.FunctionEntry, null, null, "BEGIN");

			CDmsService lDmsService = null;
			IProcessInstanceContext lProcCtxt = null;
			IParameterValue lParamVal = null;

			XmlDocument lXmlDoc = null;
			string lEntityType = string.Empty;
			int lDBID = 0;
			string lDBPath = string.Empty;

			CCredentials lCredentials = null;
			
			/*Get Dms Service instance */
			IService lService = vRuntime.GetService("DmsService");
			// The DmsService must be registered with the runtime; without it the activity only
			// logs and finishes.
			if (lService != null)
			{

				lProcCtxt = vRuntime.GetProcessInstanceContext(vTaskContext.ProcessID);

				// Only the first process parameter is read; any further parameters are not
				// consulted.
				if (lProcCtxt.Parameters.Count > 0)
				{
					// Get the Input Parameter Value
					lParamVal = lProcCtxt.Parameters.Item(0);
					// The lookup type is compared in lower case, so "DMS.Object" also matches; a
					// null parameter value is skipped rather than parsed.
					if (lParamVal.LookupType.ToLower() == "dms.object" && !(lParamVal.IsNull))
					{
						lDmsService = (CDmsService)lService;

						lXmlDoc = new XmlDocument();
						// The parameter value must be XML containing a dmsobject element; each
						// Process method later searches this same document again for its own item
						// list.
						lXmlDoc.LoadXml(Convert.ToString(lParamVal.Value));

						XmlNode lDoc = lXmlDoc.SelectSingleNode("//dmsobject");

						// Attributes are read without null checks, so a dmsobject lacking
						// entitytype, dbid, dbpath or dbtype fails here with an exception.
						lEntityType = lDoc.Attributes.GetNamedItem("entitytype").InnerText;
						lDBID = Convert.ToInt32(lDoc.Attributes.GetNamedItem("dbid").InnerText);
						lDBPath = lDoc.Attributes.GetNamedItem("dbpath").InnerText;

						int lDBType = Convert.ToInt32(lDoc.Attributes.GetNamedItem("dbtype").InnerText);

						// A dbid of -1 means no database is opened and no entity is processed.
						if (lDBID != -1)
						{
							lCredentials = new CCredentials();

							lDmsService.OpenDB(lDBID, lCredentials);

							// The credentials object is only needed by OpenDB and is released
							// right after.
							lCredentials = null;
							// The try begins after OpenDB returns, so CloseDB runs only for a
							// database that was opened, even when a Process method throws.
							try
							{

							// Entity type is matched case-insensitively; any other type opens and
							// closes the database without touching an entity.
							if (string.Compare(lEntityType, "document", true) == 0)
							{
								ProcessDocument(lXmlDoc, lDmsService, vTaskContext);
							}
							else if (string.Compare(lEntityType, "stackitem", true) == 0)
							{
								ProcessStack(lXmlDoc, lDmsService, vTaskContext);
							}
							else if (string.Compare(lEntityType, "recordseries", true) == 0)
							{
								ProcessRecordSeries(lXmlDoc, lDmsService, vTaskContext);
							}


							
							}
							finally
							{
								lDmsService.CloseDB();
							}
						}

					}
					lParamVal = null;
				}
			}

			// The logged values come from the task's NAME and FIELDNAME properties and its VALUE
			// parameter, so these are read even when nothing was processed; ProcessName and
			// ProcessID fall back to null when no process context was fetched.
			Log(LogType.Info, null, null,
				String.Format("WkfInstanceName={0}|WkfInstanceID={1}|Activity={2}({3})|User={4}|Field Name={5}|Field Value={6}",
					lProcCtxt != null ? lProcCtxt.ProcessName : null,
					lProcCtxt != null ? (object)lProcCtxt.ProcessID : null,
					"SetDateTimeFieldValue",
					vTaskContext.Properties.Item("NAME").Value,
					vTaskContext.ResourceName,
					vTaskContext.Properties.Item("FIELDNAME").Value,
					vTaskContext.ParameterValues.Item("VALUE").Value
				)	
			);

            Log(LogType.DeveloperAssertion, null, null, "Result: {0}", EnumTaskStatus.TaskFinished);
			Log(LogType.FunctionEntry, null, null, "END");

            return EnumTaskStatus.TaskFinished;
		}

		#endregion

		#region Private Functions

		/// <summary>
		/// Updates the field either on each listed document or on each document's parent data
		/// entity. Item ids come from the id attribute of the children of the documents element. A
		/// negative id is looked up as ETC_DRAFT and any other id as ETC_DOCUMENT.
		/// </summary>
		private void ProcessDocument(System.Xml.XmlDocument poxmldoc, LibDmsSvr20.CDmsService poDmsService, ITaskContext poTaskContext)
		{

			Log(LogType.FunctionEntry, null, null, "BEGIN");

			LibDmsSvr20.CDmsEntity lDmsEntity = null;
			LibDmsSvr20.IAttribute lDmsAttribute = null;

			int lDocID = 0;
			int lDocEntityID = 0;
			string lFieldName = string.Empty;

			// Without a documents element there is nothing to update and the method returns.
			XmlNode lDocList = poxmldoc.SelectSingleNode("//documents");
			if (lDocList == null)
			{
				return;
			}

			// One lookup object is reused; every field it carries is reassigned before each fetch.
			LibDmsSvr20.CLookup lLookup = new CLookup();

			foreach (XmlNode oItm in lDocList.ChildNodes)
			{
				lDocID = Convert.ToInt32(oItm.Attributes.GetNamedItem("id").InnerText);
				lLookup.EntityID = lDocID;
				lLookup.EntityType = DOC_ENTITY;
				lLookup.EntityTypeCode = lDocID < 0 ? modAppConstatns.ETC_DRAFT : modAppConstatns.ETC_DOCUMENT;

				Log(LogType.DeveloperAssertion, null, null, "Lookup EntityType: {0}", lLookup.EntityType);
				Log(LogType.DeveloperAssertion, null, null, "Lookup EntityID: {0}", lLookup.EntityID);
				Log(LogType.DeveloperAssertion, null, null, "Lookup EntityTypeCode: {0}", lLookup.EntityTypeCode);

				lDmsEntity = poDmsService.GetDocEntityByID(lLookup);

				if (lDmsEntity != null)
				{
					// The field name is read per item, lowered and trimmed, so attribute lookups
					// use the lower-case name.
					lFieldName = Convert.ToString(poTaskContext.Properties.Item("FIELDNAME").Value).ToLower().Trim();

					Log(LogType.DeveloperAssertion, null, null, "FieldName: {0}", lFieldName);

					// A name with no dot, or one starting with self., targets the document itself.
					// Any other prefix, e.g. parent.duedate, targets the data entity the document
					// belongs to.
					if (lFieldName.ToLower().StartsWith("self.") || lFieldName.ToLower().IndexOf(".") < 0)
					{
						/* lets check if this is actual or Enclosure document */
						lDmsAttribute = lDmsEntity.Attributes[ATTR_DOCTYPE];
						// When DocTypeCode is not 2, the document is fetched again using
						// DocTypeCode as its type code, negated for a negative id: id -15 with
						// DocTypeCode 7 gives EntityTypeCode -7.
						if (Convert.ToDouble(lDmsAttribute.Value) != 2)
						{
							lLookup.EntityID = lDocID;
							lLookup.EntityType = DOC_ENTITY;
							lDmsAttribute = lDmsEntity.Attributes[ATTR_DOCTYPE];
							lLookup.EntityTypeCode = lDocID < 0 ? -1 * Convert.ToInt32(lDmsAttribute.Value) : Convert.ToInt32(lDmsAttribute.Value);
							lDmsEntity = poDmsService.GetDocEntityByID(lLookup);
						}

					}
					else
					{
						// will be parent data entity	
						lDmsAttribute = lDmsEntity.Attributes[ATTR_DATAENTITY_ID];

						// A document with no parent id leaves the entity null, so nothing is
						// written for this item.
						if (!(lDmsAttribute.IsNullValue))
						{
							lDocEntityID = Convert.ToInt32(lDmsAttribute.Value);

							lLookup.EntityID = lDocEntityID;
							lLookup.EntityType = DATA_ENTITY;
							lDmsAttribute = lDmsEntity.Attributes[ATTR_DATAENTITY_TYPE];
							lLookup.EntityTypeCode = Convert.ToInt32(lDmsAttribute.Value);

							lDmsEntity = poDmsService.GetDataEntityByID(lLookup);
						}
						else
						{
							lDmsEntity = null;
						}
					}

					if (lDmsEntity != null)
					{

						Log(LogType.DeveloperAssertion, null, null, "EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", lDmsEntity.TypeName, lDmsEntity.Id, lDmsEntity.TypeCode);



						// Only the text after the first dot is kept: self.duedate becomes duedate
						// and a.b.c becomes b.c.
						if (lFieldName.IndexOf('.') >= 0)
						{
							lFieldName = lFieldName.Substring(lFieldName.IndexOf('.') + 1);
						}


						lDmsAttribute = lDmsEntity.Attributes[lFieldName];

						// A missing field stops the whole activity with an exception instead of
						// moving on to the next item.
						if (lDmsAttribute == null)
						{
							Log(LogType.Error, null, null, "Field with name {0} does not exist.", lFieldName);
							throw new Exception(String.Format("Field with name {0} does not exist.", lFieldName));
						}

						// now set the value

						if (Convert.ToString(poTaskContext.ParameterValues.Item("VALUE").Value).Trim().Length != 0)
						{
							// Non-blank VALUE text goes through Convert.ToDateTime, which throws
							// FormatException for text that is not a date; blank or whitespace
							// input takes the else branch and stores null.
							lDmsAttribute.Value = Convert.ToDateTime(poTaskContext.ParameterValues.Item("VALUE").Value);
							Log(LogType.DeveloperAssertion, null, null, "Field value: {0}", lDmsAttribute.Value);

						}
						else
						{
							lDmsAttribute.Value = null;
							Log(LogType.DeveloperAssertion, null, null, "Field value: null");
						}



						// Now check which type of Entity and update into db
						if (lDmsEntity.TypeName == DOC_ENTITY)
						{
							// TypeName is compared case-sensitively with DOC_ENTITY; a parent data
							// entity goes through UpdateDataEntity instead.
							poDmsService.UpdateDocEntity(lDmsEntity);
						}
						else
						{
							poDmsService.UpdateDataEntity(lDmsEntity);
						}
						Log(LogType.DeveloperAssertion, null, null, "Entity Field updated in DB");
						lDmsAttribute = null;
						lDmsEntity = null;

					}

				}
			}


		}

		/// <summary>
		/// Updates the field on each record series listed under recordserieslist, fetched by its id
		/// and typecode attributes. Only self. or undotted field names are applied; with any other
		/// prefix the series is fetched but left unchanged.
		/// </summary>
		private void ProcessRecordSeries(System.Xml.XmlDocument poxmldoc, LibDmsSvr20.CDmsService poDmsService, ITaskContext poTaskContext)
		{
			Log(LogType.FunctionEntry, null, null, "BEGIN");

			LibDmsSvr20.CDmsEntity lDmsEntity = null;
			LibDmsSvr20.IAttribute lDmsAttribute = null;

			int lId = 0;
			int lTypeCode = 0;
			string lFieldName = string.Empty;

			// Without a recordserieslist element the method returns before its END log line.
			XmlNode lRecSeriesList = poxmldoc.SelectSingleNode("//recordserieslist");
			if (lRecSeriesList == null)
			{
				return;
			}

			LibDmsSvr20.CLookup lLookup = new CLookup();

			foreach (XmlNode oItm in lRecSeriesList.ChildNodes)
			{
				lId = Convert.ToInt32(oItm.Attributes.GetNamedItem("id").InnerText);
				// Record series carry their own typecode in the XML, so unlike documents they need
				// no second fetch.
				lTypeCode = Convert.ToInt32(oItm.Attributes.GetNamedItem("typecode").InnerText);
				lLookup.EntityID = lId;
				lLookup.EntityType = RECORDSERIES_ENTITY;
				lLookup.EntityTypeCode = lTypeCode;

				Log(LogType.DeveloperAssertion, null, null, "Lookup EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}",
					lLookup.EntityType, lLookup.EntityID, lLookup.EntityTypeCode);

				lDmsEntity = poDmsService.GetRecordSeriesById(lLookup);

				if (lDmsEntity != null)
				{
					Log(LogType.DeveloperAssertion, null, null, "EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}",
						lDmsEntity.TypeName, lDmsEntity.Id, lDmsEntity.TypeCode);
										
					lFieldName = Convert.ToString(poTaskContext.Properties.Item("FIELDNAME").Value).ToLower().Trim();

					Log(LogType.DeveloperAssertion, null, null, "FieldName: {0}", lFieldName);

					if (lFieldName.ToLower().StartsWith("self.") || lFieldName.ToLower().IndexOf(".") < 0)
					{
						if (lFieldName.IndexOf('.') >= 0)
						{
							lFieldName = lFieldName.Substring(lFieldName.IndexOf('.') + 1);
						}
						lDmsAttribute = lDmsEntity.Attributes[lFieldName];

						if (lDmsAttribute == null)
						{
							Log(LogType.Error, null, null, "Field with name {0} does not exist.", lFieldName);
							throw new Exception(String.Format("Field with name {0} does not exist.", lFieldName));
						}

						// now set the value

						if (Convert.ToString(poTaskContext.ParameterValues.Item("VALUE").Value).Trim().Length != 0)
						{
							lDmsAttribute.Value = Convert.ToDateTime(poTaskContext.ParameterValues.Item("VALUE").Value);
							Log(LogType.DeveloperAssertion, null, null, "Field value: {0}", lDmsAttribute.Value);

						}
						else
						{
							lDmsAttribute.Value = null;
							Log(LogType.DeveloperAssertion, null, null, "Field value: null");
						}

						// Each series is saved as soon as its attribute is set, one write per
						// listed item.
						poDmsService.UpdateRecordSeriesEntity(lDmsEntity);
						Log(LogType.DeveloperAssertion, null, null, "Record series Field updated in DB");
						lDmsAttribute = null;
						lDmsEntity = null;
	
					}
				
				
				}
			}
			Log(LogType.FunctionEntry, null, null, "END");
		}


		/// <summary>
		/// Handles stack items, which are data entities listed under stack with id and typecode
		/// attributes. A self. or undotted field name updates the stack item itself. Any other
		/// prefix updates every document whose parent is that stack item.
		/// </summary>
		private void ProcessStack(System.Xml.XmlDocument poxmldoc, LibDmsSvr20.CDmsService poDmsService, ITaskContext poTaskContext)
		{

			Log(LogType.FunctionEntry, null, null, "BEGIN");

			LibDmsSvr20.CDmsEntity lDmsEntity = null;
			LibDmsSvr20.IAttribute lDmsAttribute = null;

			int lItemID = 0;
			int lEntityTypeCode = 0;

			string lFieldName = string.Empty;

			LibDmsSvr20.CDmsQuery lDmsQuery = null;
			CDmsEntityCollection lDmsCollection = null;

			XmlNode lStackItmList = poxmldoc.SelectSingleNode("//stack");
			if (lStackItmList == null)
			{
				return;
			}

			LibDmsSvr20.CLookup lLookup = new CLookup();

			foreach (XmlNode oItm in lStackItmList.ChildNodes)
			{

				lItemID = Convert.ToInt32(oItm.Attributes.GetNamedItem("id").InnerText);
				lEntityTypeCode = Convert.ToInt32(oItm.Attributes.GetNamedItem("typecode").InnerText);

				lLookup.EntityID = lItemID;
				lLookup.EntityType = DATA_ENTITY;
				lLookup.EntityTypeCode = lEntityTypeCode;

				lDmsEntity = poDmsService.GetDataEntityByID(lLookup);

				if (lDmsEntity != null)
				{

					Log(LogType.DeveloperAssertion, null, null, "EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", lDmsEntity.TypeName, lDmsEntity.Id, lDmsEntity.TypeCode);


					lFieldName = Convert.ToString(poTaskContext.Properties.Item("FIELDNAME").Value).ToLower().Trim();

					Log(LogType.DeveloperAssertion, null, null, "FieldName: {0}", lFieldName);

					if (lFieldName.ToLower().StartsWith("self.") || lFieldName.ToLower().IndexOf(".") < 0)
					{
						
						if (lFieldName.IndexOf('.') >= 0)
						{
							lFieldName = lFieldName.Substring(lFieldName.IndexOf('.') + 1);
						}
                        lDmsAttribute = lDmsEntity.Attributes[lFieldName];

						if (lDmsAttribute == null)
						{
							Log(LogType.Error, null, null, "Field with name {0} does not exist.", lFieldName);
							throw new Exception(String.Format("Field with name {0} does not exist.", lFieldName));
						}


						// now set the value

						if (Convert.ToString(poTaskContext.ParameterValues.Item("VALUE").Value).Trim().Length != 0)
						{
							lDmsAttribute.Value = Convert.ToDateTime(poTaskContext.ParameterValues.Item("VALUE").Value);
							Log(LogType.DeveloperAssertion, null, null, "Field value: {0}", lDmsAttribute.Value);

						}
						else
						{
							lDmsAttribute.Value = null;
							Log(LogType.DeveloperAssertion, null, null, "Field value: null");
						}
											


						/* Update into DB */
						poDmsService.UpdateDataEntity(lDmsEntity);
						Log(LogType.DeveloperAssertion, null, null, "Stack Item Field updated in DB");

						lDmsAttribute = null;
						lDmsEntity = null;
					}
					else
					{
						// The prefix is dropped before the query so the remaining name can be
						// looked up on each child document.
						if (lFieldName.IndexOf('.') >= 0)
						{
							lFieldName = lFieldName.Substring(lFieldName.IndexOf('.') + 1);
						}

						// The query selects tblDocument rows whose ParentDataEntityObjectID and
						// ParentDataEntityTypeCode equal this stack item's id and type code.
						lDmsQuery = new CDmsQuery();

						//using the stack id and stack entity type code
						//we will find the entities to be updated.
						lDmsQuery.QueryString = "<query entity=\"tblDocument\" maxrows=\"-1\" distinctmode=\"0\" columnset=\"0\"><columnset/><criteria><conditionexpression logicaloperator=\"1\"><conditionexpressions/><conditions><condition attributename=\"ParentDataEntityObjectID\" attributetype= \"" +
							"0" + "\" operator=\"" + "1" + "\" valuetype=\"" + "0" + "\" valuedatatype = \"" +
							"2" + "\" >" + lItemID.ToString() + "</condition><condition attributename=\"ParentDataEntityTypeCode\" attributetype= \"" +
							"0" + "\" operator=\"" + "1" + "\" valuetype=\"" + "0" + "\" valuedatatype = \"" +
							"2" + "\" >" + lEntityTypeCode.ToString() + "</condition></conditions></conditionexpression></criteria><joins/><orderby/><parameters/></query>";

						lDmsCollection = poDmsService.GetMultipleDocEntities(lDmsQuery);

						lDmsQuery = null;

						// An empty result leaves the stack item's documents untouched and raises
						// no error.
						if (lDmsCollection.Count > 0)
						{
							foreach (CDmsEntity lDmsItem in lDmsCollection)
							{
								lDmsAttribute = lDmsItem.Attributes[ATTR_DOCTYPE];
								lLookup.EntityID = lDmsItem.Id;
								lLookup.EntityType = DOC_ENTITY;
								// The query result only supplies ids and DocTypeCode. Each
								// document is fetched again with DocTypeCode as its type code,
								// negated when the id is negative, before it is changed.
								lLookup.EntityTypeCode = lLookup.EntityID < 0 ? -1 * Convert.ToInt32(lDmsAttribute.Value) : Convert.ToInt32(lDmsAttribute.Value);
								
								lDmsEntity = poDmsService.GetDocEntityByID(lLookup);
								// A document that cannot be fetched is skipped, whereas a missing
								// field on a fetched one throws.
								if (lDmsEntity == null)
								{
									continue;
								}
								
								Log(LogType.DeveloperAssertion, null, null, "EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", lDmsEntity.TypeName, lDmsEntity.Id, lDmsEntity.TypeCode);
								
								lDmsAttribute = lDmsEntity.Attributes[lFieldName];
								if (lDmsAttribute == null)
								{
									Log(LogType.Error, null, null, "Field with name {0} does not exist.", lFieldName);
									throw new Exception(String.Format("Field with name {0} does not exist.", lFieldName));
								}

								if (Convert.ToString(poTaskContext.ParameterValues.Item("VALUE").Value).Trim().Length != 0)
								{
									lDmsAttribute.Value = Convert.ToDateTime(poTaskContext.ParameterValues.Item("VALUE").Value);
									Log(LogType.DeveloperAssertion, null, null, "Field value: {0}", lDmsAttribute.Value);

								}
								else
								{
									lDmsAttribute.Value = null;
									Log(LogType.DeveloperAssertion, null, null, "Field value: null");
								}
                                

								poDmsService.UpdateDocEntity(lDmsEntity);
								Log(LogType.DeveloperAssertion, null, null, "Field updated in DB");

								lDmsAttribute = null;
								lDmsEntity = null;

							}
						}
						
						lDmsCollection = null;
					}


				}
				
			}


		}

		/// <summary>
		/// Forwards to the shared LogWrapper, creating it on the first call so that every method
		/// logs through one instance. The params array is empty, not null, when no arguments are
		/// given, so the first branch is the usual path; the second runs only when a caller passes
		/// null explicitly.
		/// </summary>
		private void Log(LogType pLogType, IDictionary<object, object> pExtendedColumns, System.Exception pException, string pMessage, params object[] args)
		{
			if (_logWrapper == null)
			{
				_logWrapper = new LogWrapper("000000", "WorkflowSDK", "");
			}

			if (args != null)
			{
				_logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage, args);
			}
			else
			{
				_logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage);
			}
		}


		#endregion

		#region local variables
		/// <summary>
		/// Created by Log on its first call and then kept for the life of this activity object.
		/// </summary>
		private LogWrapper _logWrapper;
		#endregion

	}
}
