/*
 * Runs a workflow approval step whose data lives in a document management service. Execute handles
 * one approver's task: it stamps the date, task name and approver, renders a details text from a
 * format template, can attach the approver's comments as a note on each linked document or stack
 * item, and writes audit records. EvaluateCompositeTask tallies the answered subtasks of a
 * multi-approver step, sets the combined APPROVED result and decides whether to keep waiting.
 * Initialize records the approval request. Every DMS write reads the first process parameter as
 * dmsobject XML, opens that database, dispatches on entity type and closes the database in a
 * finally block.
 */
using wkflib;
using LibDmsSvr20;

using LogHelper;
using System;
using System.Xml;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Collections.Specialized;
namespace Activities
{
	/// <summary>
	/// Each entry point may write DMS audit records. Auditing is skipped only when an
	/// AUDIT_ACTIVITY property exists and is false. In EvaluateCompositeTask the flag is read only
	/// after the step has finished with at least one resource.
	/// </summary>
	public class DocApproval : IActivityRuntime
	{
		/// <summary>
		/// Created on the first Log call and reused for the life of the instance.
		/// </summary>
		private LogWrapper _logWrapper = null;
		/// <summary>
		/// Entity type names passed to NewDmsEntity and to lookups.
		/// </summary>
		private const string RECORDSERIES_ENTITY = "RecordSeries";
		private const string DATA_ENTITY = "DataEntity";
		private const string DOC_ENTITY = "Document";
		/// <summary>
		/// Also used as the attribute name that holds the text on both comment and audit records.
		/// </summary>
		private const string COMMENT_ENTITY = "Comment";
		private const string AUDITRECORD_ENTITY = "AuditRecord";
		/// <summary>
		/// Stored as Event Group on every audit record written here.
		/// </summary>
		private const int EVENT_GROUP_WORKFLOW = 6;
		/// <summary>
		/// Stored as Event Result. SUCCESS is used for the request and for each approver's answer;
		/// APPROVED and REJECTED are used for the composite outcome.
		/// </summary>
		private const int AUDIT_EVENT_SUCCESS = 1;
		private const int AUDIT_EVENT_FAILURE = 2;
		private const int AUDIT_EVENT_PERMISSION_DENIED = 3;
		private const int AUDIT_EVENT_APPROVED = 4;
		private const int AUDIT_EVENT_REJECTED = 5;
		/// <summary>
		/// A subtask counts as answered in EvaluateCompositeTask only in this work item state; any
		/// other state adds nothing to the tallies.
		/// </summary>
		private const int WORKITEM_STATE_CLOSED_COMPLETED = 134217729;
		/// <summary>
		/// Lookup type codes. A negative entity ID gets the generic code and any other ID gets the
		/// document code: ID 42 gives 2, ID -7 gives -2.
		/// </summary>
		private const int DBINDEX_GENERIC = -2;
		private const int DBINDEX_DOCUMENT = 2;
		/// <summary>
		/// Set explicitly on comments added to stack items.
		/// </summary>
		private const int DBINDEX_COMMENT = 17;
		

		/// <summary>
		/// Records an approval_request audit event credited to the process initiator. This happens
		/// only when auditing is on and at least one resource is assigned; with MaxResources 0
		/// nothing is written. Example details: "CaseID: &lt;name&gt;; Approval Request: 3; Min
		/// Approvals: 2".
		/// </summary>
		void IActivityRuntime.Initialize(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext)
		{
			Log(LogType.DEBUG, null, null, "BEGIN");

			string sDetails = string.Empty;
			IProcessInstanceContext oPIContext = null;

			bool bAuditActivity = true;

			if (vCompositeTaskContext.Properties.Exist("AUDIT_ACTIVITY"))
			{
				// This is an unboxing cast, so a value that is not a bool throws instead of being
				// converted.
				bAuditActivity = (bool)vCompositeTaskContext.Properties.Item("AUDIT_ACTIVITY").Value;
			}

			if (bAuditActivity && vCompositeTaskContext.MaxResources > 0)
			{
				Log(LogType.INFO, null, null, "Audit Enabled");

				{
					// The process name, start time and initiator come from the process instance
					// context, not from the composite task.
					oPIContext = vRuntime.GetProcessInstanceContext(vCompositeTaskContext.ProcessID);

					Log(LogType.INFO, null, null, "Process Name {0} started on {1} by {2}", oPIContext.ProcessName, oPIContext.StartedOn, oPIContext.InitiatorName);

					sDetails = "CaseID: " + oPIContext.ProcessName + "; " +
						"Approval Request: " + vCompositeTaskContext.MaxResources.ToString() + "; " +
						"Min Approvals: " + vCompositeTaskContext.Threshold;

					AuditEvent(vRuntime, oPIContext, sDetails, "approval_request", AUDIT_EVENT_SUCCESS, oPIContext.InitiatorID);
					Log(LogType.INFO, null, null, "Event recorded");
					oPIContext = null;
				}
			}

			Log(LogType.DEBUG, null, null, "END");
		}

		/// <summary>
		/// Counts answered subtasks and approvals, then takes one of the six branches below. It
		/// returns Continue while the outcome can still change and Approve once it is settled.
		/// Approve is also returned with APPROVED false when the missing approvals can no longer
		/// arrive. It fills the output task's date, details, name and approver on every call, and
		/// audits the outcome only when it finishes.
		/// </summary>
		EnumCompositeTaskStatus IActivityRuntime.EvaluateCompositeTask(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext, ITaskContext vCompositeTaskOutput)
		{
			Log(LogType.DEBUG, null, null, "BEGIN");

			// Every branch below overwrites this value.
			EnumCompositeTaskStatus nResult = Wokflow.CompositeTaskStatus.Approve;
			bool bAuditActivity = false;
			string sAuditDetails = string.Empty;

			IProcessInstanceContext oPIContext = vRuntime.GetProcessInstanceContext(vCompositeTaskContext.ProcessID);

			int iApprovedCount = 0;
			int iResponseCount = 0;

			StringBuilder sbDetails = new StringBuilder();

			foreach (ITaskContext oTaskContext in vCompositeTaskContext.TaskContextCollection)
			{
				// Pending subtasks are skipped, so they count neither as responses nor as
				// approvals.
				if (oTaskContext.WorkitemState == WORKITEM_STATE_CLOSED_COMPLETED)
				{
					iResponseCount++;
					if (Convert.ToBoolean(oTaskContext.ParameterValues.Item("APPROVED").Value))
					{
						iApprovedCount++;
					}

					if (!oTaskContext.ParameterValues.Item("DETAILS").IsNull)
					{
						// Details of the answered subtasks are appended in collection order with
						// no separator.
						sbDetails.Append(Convert.ToString(oTaskContext.ParameterValues.Item("DETAILS").Value));
					}
				}
			}

			Log(LogType.INFO, null, null, "vCompositeTaskContext.MaxResources: {0}", vCompositeTaskContext.MaxResources);
			Log(LogType.INFO, null, null, "vCompositeTaskContext.MinResponse: {0}", vCompositeTaskContext.MinResponse);
			Log(LogType.INFO, null, null, "vCompositeTaskContext.Threshold: {0}", vCompositeTaskContext.Threshold);
			Log(LogType.INFO, null, null, "Total Approval: {0}", iApprovedCount);
			Log(LogType.INFO, null, null, "Total Response: {0}", iResponseCount);

			// No resources are assigned, so the step is approved at once without looking at any
			// responses.
			if (vCompositeTaskContext.MaxResources == 0)
			{
				//Any Resource
				vCompositeTaskOutput.ParameterValues.Item("APPROVED").Value = true;
				nResult = Wokflow.CompositeTaskStatus.Approve;
			}
			else if (vCompositeTaskContext.MinResponse == 0 && Convert.ToInt32(vCompositeTaskContext.Threshold) == 0)
			{
				//All Resources and No Approve Count
				vCompositeTaskOutput.ParameterValues.Item("APPROVED").Value = iApprovedCount > 0;
				// MinResponse 0 with threshold 0: APPROVED is true if any answered subtask
				// approved, and the step finishes on this first evaluation whatever the response
				// count.
				nResult = Wokflow.CompositeTaskStatus.Approve;
			}
			else if (vCompositeTaskContext.MinResponse == 0 && Convert.ToInt32(vCompositeTaskContext.Threshold) > 0)
			{
				//All Resources and Approve Count
				if (iApprovedCount >= Convert.ToInt32(vCompositeTaskContext.Threshold))
				{
					// MinResponse 0 with a positive threshold: the step finishes approved as soon
					// as the approvals reach the threshold.
					vCompositeTaskOutput.ParameterValues.Item("APPROVED").Value = true;
					nResult = Wokflow.CompositeTaskStatus.Approve;
				}
				else
				{
					// Otherwise the step waits only while the unanswered subtasks could still
					// supply the missing approvals. Example: 5 resources, threshold 3, 3 answers
					// with 1 approval gives 5-3=2 ≥ 3-1=2, so Continue. A 4th answer that is not
					// an approval gives 1 < 2, so the step finishes with APPROVED false.
					vCompositeTaskOutput.ParameterValues.Item("APPROVED").Value = false;

					if (vCompositeTaskContext.MaxResources - iResponseCount >= Convert.ToInt32(vCompositeTaskContext.Threshold) - iApprovedCount)
					{
						nResult = Wokflow.CompositeTaskStatus.Continue;
					}
					else
					{
						nResult = Wokflow.CompositeTaskStatus.Approve;
					}
				}
			}
			else if (iResponseCount == vCompositeTaskContext.MaxResources)
			{
				//All Response and Approval Count
				vCompositeTaskOutput.ParameterValues.Item("APPROVED").Value = (iApprovedCount >= Convert.ToInt32(vCompositeTaskContext.Threshold));
				// Every resource has answered, so the step finishes with APPROVED set just above
				// by comparing the approvals with the threshold.
				nResult = Wokflow.CompositeTaskStatus.Approve;
			}
			else if (iResponseCount >= vCompositeTaskContext.MinResponse)
			{
				// Enough answers but not all of them: the same approve-or-wait rule as the
				// MinResponse 0 branch applies.
				if (iApprovedCount >= Convert.ToInt32(vCompositeTaskContext.Threshold))
				{
					vCompositeTaskOutput.ParameterValues.Item("APPROVED").Value = true;
					nResult = Wokflow.CompositeTaskStatus.Approve;
				}
				else
				{
					vCompositeTaskOutput.ParameterValues.Item("APPROVED").Value = false;

					if (vCompositeTaskContext.MaxResources - iResponseCount >= Convert.ToInt32(vCompositeTaskContext.Threshold) - iApprovedCount)
					{
						nResult = Wokflow.CompositeTaskStatus.Continue;
					}
					else
					{
						nResult = Wokflow.CompositeTaskStatus.Approve;
					}
				}
			}
			else
			{
				// Fewer answers than MinResponse: keep waiting, with APPROVED false for now.
				vCompositeTaskOutput.ParameterValues.Item("APPROVED").Value = false;
				nResult = Wokflow.CompositeTaskStatus.Continue;
			}

			// These outputs are written on every evaluation, including ones that return Continue.
			vCompositeTaskOutput.ParameterValues.Item("APPROVALDATE").Value = DateTime.Now;
			vCompositeTaskOutput.ParameterValues.Item("DETAILS").Value = sbDetails.ToString();
			if (vCompositeTaskOutput.ParameterValues.Exist("TASKNAME"))
			{
				// The name is taken from the output task's own NAME property.
				vCompositeTaskOutput.ParameterValues.Item("TASKNAME").Value = vCompositeTaskOutput.Properties.Item("NAME").Value;
			}
			if (vCompositeTaskOutput.ParameterValues.Exist("APPROVER"))
			{
				vCompositeTaskOutput.ParameterValues.Item("APPROVER").Value = vCompositeTaskOutput.ResourceName;
			}

			// Pipe-separated key=value line at AUDIT log level, recording the APPROVED value at
			// this point.
			Log(LogType.AUDIT, null, null, string.Format(@"WkfInstanceName={0}|WkfInstanceID={1}|Activity={2}({3})|Action=End|Result={4}",
				oPIContext.ProcessName, oPIContext.ProcessID, "DocApproval", vCompositeTaskContext.Properties.Item("NAME").Value, vCompositeTaskOutput.ParameterValues.Item("APPROVED").Value));

			// Only a finished step with resources is audited. Here AUDIT_ACTIVITY starts false but
			// is set to true before the property is checked.
			if (nResult == Wokflow.CompositeTaskStatus.Approve && vCompositeTaskContext.MaxResources > 0)
			{
				bAuditActivity = true;
				if (vCompositeTaskContext.Properties.Exist("AUDIT_ACTIVITY"))
				{
					bAuditActivity = (bool)vCompositeTaskContext.Properties.Item("AUDIT_ACTIVITY").Value;
				}
				if (bAuditActivity)
				{
					Log(LogType.INFO, null, null, "Audit event enabled");

					oPIContext = vRuntime.GetProcessInstanceContext(vCompositeTaskContext.ProcessID);
					Log(LogType.INFO, null, null, "Process Name {0} started on {1} by {2}", oPIContext.ProcessName, oPIContext.StartedOn, oPIContext.InitiatorName);

					// Rejected is answers minus approvals, so unanswered subtasks are not counted.
					// Example: 4 answers with 3 approvals gives "User Approved:3; User
					// Rejected:1;".
					sAuditDetails = "CaseID: " + oPIContext.ProcessName + "; " +
						"Approval Request: " + vCompositeTaskContext.MaxResources.ToString() + "; " +
						"Min Approvals: " + vCompositeTaskContext.Threshold + "; " +
						"User Approved:" + iApprovedCount.ToString() + "; " +
						"User Rejected:" +  (iResponseCount - iApprovedCount).ToString() + ";";

					if (!Convert.ToBoolean(vCompositeTaskOutput.ParameterValues.Item("APPROVED").Value))
					{
						// No user ID is passed, so the audit record's user is left null.
						AuditEvent(vRuntime, oPIContext, sAuditDetails, "approval_response", AUDIT_EVENT_REJECTED);
						Log(LogType.INFO, null, null, "Event recorded: {0}", AUDIT_EVENT_REJECTED);
					}
					else
					{
						AuditEvent(vRuntime, oPIContext, sAuditDetails, "approval_response", AUDIT_EVENT_APPROVED);
						Log(LogType.INFO, null, null, "Event recorded: {0}", AUDIT_EVENT_APPROVED);
					}
				}
			}

			Log(LogType.INFO, null, null, "Result: {0}", nResult);
			Log(LogType.DEBUG, null, null, "END");
			return nResult;
		}

		/// <summary>
		/// Handles one approver's finished task. It fills the task's output parameters, builds
		/// DETAILS from the template, can store the comments as a DMS note, and audits the approve
		/// or reject answer. It always returns Continue.
		/// </summary>
		EnumTaskStatus IActivityRuntime.Execute(IRuntime vRuntime, ITaskContext vTaskContext)
		{
			Log(LogType.DEBUG, null, null, "BEGIN");

			EnumTaskStatus nResult = Wokflow.TaskStatus.Continue;
			string sDetails = string.Empty;
			string sAuditDetails = string.Empty;
			string sDetailFormat = string.Empty;
			string sComments = string.Empty;

			DateTime dtApprovalDate = DateTime.Now;

			// Set first so that SetVariableValue finds APPROVALDATE non-null when the template
			// refers to it.
			vTaskContext.ParameterValues.Item("APPROVALDATE").Value = dtApprovalDate;

			Log(LogType.DEBUG, null, null, string.Format("vTaskContext.Properties.Item(\"NAME\").Value = {0}", vTaskContext.Properties.Item("NAME").Value));
			if (vTaskContext.ParameterValues.Exist("TASKNAME"))
			{
				vTaskContext.ParameterValues.Item("TASKNAME").Value = vTaskContext.Properties.Item("NAME").Value;
			}

			if (vTaskContext.ParameterValues.Exist("APPROVER"))
			{
				vTaskContext.ParameterValues.Item("APPROVER").Value = vTaskContext.ResourceName;
			}

			// A null DETAIL_FORMAT gives an empty template. When DETAIL_FORMAT is set and the task
			// has a TASKNAME parameter, the fixed template below is used instead of the configured
			// one.
			if (!vTaskContext.Properties.Item("DETAIL_FORMAT").IsNull)
			{
				if (vTaskContext.ParameterValues.Exist("TASKNAME"))
				{
					// The fixed template lists the variables taskname, resourcename, approvaldate,
					// approved and comments after its text. Their values come from
					// SetVariableValue.
					sDetailFormat = "{{\"Task Name:\\t\\t\\0\\nApprover:\\t\\t\\1\\nApproved on:\\t\\2\\nApproved:\\t\\t\\3\nComment:\\t\\t\\4\\n\\n\",taskname,resourcename,approvaldate,approved,comments}}";
				}
				else
				{
					sDetailFormat = (string)vTaskContext.Properties.Item("DETAIL_FORMAT").Value;
				}
			}
			else
			{
				sDetailFormat = "";
			}

			CFormatParser oFormatParser = new CFormatParser();
			// A null result skips detail building and leaves DETAILS as an empty string.
			OrderedDictionary dicFormat = oFormatParser.Parse(sDetailFormat);

			// Fetched once and passed by ref to the helpers, which reload it only when it is null.
			IProcessInstanceContext oPIContext = vRuntime.GetProcessInstanceContext(vTaskContext.ProcessID);

			if (dicFormat != null)
			{
				foreach (CFormatExpression oFormatExp in dicFormat.Values)
				{
					if (oFormatExp.Repeat)
					{
						if (oFormatExp.LoopObject != "")
						{
							// Fills the per-item variables and returns the number of linked items,
							// which becomes LoopCount; the result is 0 when nothing can be read.
							oFormatExp.LoopCount = this.SetObjectVariable(vRuntime, oFormatExp.LoopObject, vTaskContext, ref oPIContext, oFormatExp);
						}

						foreach (CVariable oVariable in oFormatExp.Variables.Values)
						{
							// Skips variables whose lower-cased name contains the lower-cased loop
							// object name. The pattern is unanchored and built from that name
							// without escaping. The skipped variables keep whatever
							// SetObjectVariable stored for them.
							if (oFormatExp.LoopObject == "" || !Regex.IsMatch(oVariable.Name.ToLower(), oFormatExp.LoopObject.ToLower() + ".*"))
							{
								oVariable.SetValue(0, this.SetVariableValue(vRuntime, oVariable.Name.ToUpper(), vTaskContext, ref oPIContext));

								//Check for multi-value
								if (oFormatExp.LoopCount > 1)
								{
									// Copies the single value into every repetition. With 3 linked
									// items, index 0 is copied to indexes 1 and 2.
									int iValueCount = oFormatExp.LoopCount;
									for (int iIndex = 1; iIndex < iValueCount; iIndex++)
									{
										oVariable.SetValue(iIndex, oVariable.GetValue(0));
									}
								}
							}
						}

						// Each expression overwrites this, so DETAILS ends up with the rendered
						// text of the last expression in the dictionary.
						sAuditDetails = oFormatExp.ToStringHashCode;
					}
					else
					{
						foreach (CVariable oVariable in oFormatExp.Variables.Values)
						{
							oVariable.SetValue(0, this.SetVariableValue(vRuntime, oVariable.Name.ToUpper(), vTaskContext, ref oPIContext));
						}

						// Without Repeat only index 0 of each variable is filled.
						sAuditDetails = oFormatExp.ToStringHashCode;
					}
				}

				dicFormat = null;
			}

			sComments = string.Empty;
			// The COMMENTSASNOTES property must be present.
			if (Convert.ToBoolean(vTaskContext.Properties.Item("COMMENTSASNOTES").Value))
			{
				Log(LogType.INFO, null, null, "Add comments as note");
				sComments = Convert.ToString(vTaskContext.ParameterValues.Item("COMMENTS").Value);
				// Comments are trimmed, so text made only of whitespace adds no note.
				sComments = sComments.Trim();

				if (sComments.Length > 0)
				{
					AddNote(vRuntime, vTaskContext, sComments);
					Log(LogType.INFO, null, null, "Added comments as note");
				}
			}

			vTaskContext.ParameterValues.Item("DETAILS").Value = sAuditDetails;
			// The task always continues whether it was approved or rejected.
			nResult = Wokflow.TaskStatus.Continue;

			Log(LogType.AUDIT, null, null, string.Format(@"WkfInstanceName={0}|WkfInstanceID={1}|Activity={2}({3})|User={4}|Result={5}|Comments={6}",
				oPIContext.ProcessName, oPIContext.ProcessID, "DocApproval", vTaskContext.Properties.Item("NAME").Value, vTaskContext.ResourceName, vTaskContext.ParameterValues.Item("APPROVED").Value, sComments));

			// Auditing defaults to on unless AUDIT_ACTIVITY exists and is false.
			bool bAuditActivity = true;

			if (vTaskContext.Properties.Exist("AUDIT_ACTIVITY"))
			{
				bAuditActivity = (bool)vTaskContext.Properties.Item("AUDIT_ACTIVITY").Value;
			}

			if (bAuditActivity)
			{
				Log(LogType.INFO, null, null, "Audti event enabled");

				// The per-approver audit details hold only the case name.
				sDetails = "CaseID: " + oPIContext.ProcessName + ";";

				if (Convert.ToBoolean(vTaskContext.ParameterValues.Item("APPROVED").Value))
				{
					// Both answers are recorded as SUCCESS and told apart by the event name. Each
					// is credited to the approver's ResourceID.
					AuditEvent(vRuntime, oPIContext, sDetails, "approved", AUDIT_EVENT_SUCCESS, vTaskContext.ResourceID);
					Log(LogType.INFO, null, null, "Audit event logged: Approved");
				}
				else
				{
					AuditEvent(vRuntime, oPIContext, sDetails, "rejected", AUDIT_EVENT_SUCCESS, vTaskContext.ResourceID);
					Log(LogType.INFO, null, null, "Audit event logged: Rejected");
				}
			}
			
			Log(LogType.INFO, null, null, "Result: {0}", nResult);
			Log(LogType.DEBUG, null, null, "END");
			return nResult;
		}

		/// <summary>
		/// Attaches psNote as a comment on every object listed in the first process parameter's
		/// dmsobject XML. It returns without doing anything when there is no DmsService, no
		/// parameters, or a first parameter that is not a non-null dms.object, or when dbid is -1.
		/// </summary>
		private void AddNote(IRuntime vRuntime, ITaskContext vTaskContext, string psNote)
		{
			Log(LogType.DEBUG, null, null, "BEGIN");

			CDmsService oDmsService = null;
			IProcessInstanceContext oProcessContext = null;
			IParameterValue oDmsObjectParameter = null;

			XmlDocument oOriginalXml = null;

			int iDBID = 0;
			string sEntityType = string.Empty;

			CCredentials oUserCredentials;

			IService oService = vRuntime.GetService("DmsService");
			if (oService == null)
			{
				Log(LogType.DEBUG, null, null, "END");
				return;
			}

			oProcessContext = vRuntime.GetProcessInstanceContext(vTaskContext.ProcessID);
			if (oProcessContext.Parameters.Count > 0)
			{
				oDmsObjectParameter = oProcessContext.Parameters.Item(0);

				// The lookup type is compared case-insensitively; only the first parameter is ever
				// examined.
				if (oDmsObjectParameter.LookupType.ToLower() == "dms.object" && !oDmsObjectParameter.IsNull)
				{
					oDmsService = (CDmsService)oService;

					oOriginalXml = new XmlDocument();
					// Malformed XML makes LoadXml throw out of this method.
					oOriginalXml.LoadXml(Convert.ToString(oDmsObjectParameter.Value));

					XmlNode oResultNode = oOriginalXml.SelectSingleNode("//dmsobject");
					// Expects a dmsobject element carrying entitytype and dbid; a missing
					// attribute throws when InnerText is read.
					sEntityType = oResultNode.Attributes.GetNamedItem("entitytype").InnerText;
					iDBID = Convert.ToInt32(oResultNode.Attributes.GetNamedItem("dbid").InnerText);
					string sDBPath = oResultNode.Attributes.GetNamedItem("dbpath").InnerText;
					int iDBType = Convert.ToInt32(oResultNode.Attributes.GetNamedItem("dbtype").InnerText);

					if (iDBID != -1)
					{
						oUserCredentials = new CCredentials();

						// Opens the database with a fresh CCredentials. The try block starts only
						// after OpenDB returns, so CloseDB runs only for a database that was
						// opened.
						oDmsService.OpenDB(iDBID, oUserCredentials);
						oUserCredentials = null;
						try
						{

						// Matched case-insensitively. Entity types other than document and
						// stackitem open and close the database without adding a note.
						if (string.Compare(sEntityType, "document", true) == 0)
						{
							ProcessDocument(oOriginalXml, oDmsService, vTaskContext, psNote);
						}
						else if (string.Compare(sEntityType, "stackitem", true) == 0)
						{
							ProcessStack(oOriginalXml, oDmsService, vTaskContext, psNote);
						}
						}
						finally
						{
							oDmsService.CloseDB();
						}
					}
				}
				oDmsObjectParameter = null;
			}
			Log(LogType.DEBUG, null, null, "END");
		}

		/// <summary>
		/// Writes audit records for the objects in the first process parameter's dmsobject XML,
		/// with the same guards as AddNote. An empty psUserID leaves the record's Audit User null.
		/// Record series are handled here too, which AddNote does not do.
		/// </summary>
		private void AuditEvent(IRuntime poRuntime, IProcessInstanceContext poPIContext, string psComment, string psEvent, int plEventResult, string psUserID = "")
		{
			Log(LogType.DEBUG, null, null, "BEGIN");
			Log(LogType.INFO, null, null, "Audit Event: {0} | Result: {1} | Comment: {2}", psEvent, plEventResult, psComment);

			string sEntityType = string.Empty;
			int iDBID = 0;
			IService oService;

			CCredentials oUserCredentials;
			IParameterValue oDmsObjectParameter;
			XmlDocument oOriginalXml;
			CDmsService oDmsService;

			oService = poRuntime.GetService("DmsService");
			if (oService == null)
			{
				return;
			}

			if (poPIContext.Parameters.Count > 0)
			{
				oDmsObjectParameter = poPIContext.Parameters.Item(0);

				if (oDmsObjectParameter.LookupType.ToLower() == "dms.object" && !oDmsObjectParameter.IsNull)
				{
		
					oDmsService = (CDmsService)oService;

					oOriginalXml = new XmlDocument();
					oOriginalXml.LoadXml(Convert.ToString(oDmsObjectParameter.Value));

					XmlNode oResultNode = oOriginalXml.SelectSingleNode("//dmsobject");
					sEntityType = oResultNode.Attributes.GetNamedItem("entitytype").InnerText;
					iDBID = Convert.ToInt32(oResultNode.Attributes.GetNamedItem("dbid").InnerText);

					if (iDBID != -1)
					{
						oUserCredentials = new CCredentials();

						// Opened with a fresh CCredentials and closed in the finally block once it
						// is open.
						oDmsService.OpenDB(iDBID, oUserCredentials);
						oUserCredentials = null;
						try
						{

						Log(LogType.INFO, null, null, "Entity Type: {0}", sEntityType);
						if (string.Compare(sEntityType, "document", true) == 0)
						{
							AuditDocumentEvent(oOriginalXml, oDmsService, psEvent, psComment, plEventResult, psUserID);
						}
						else if (string.Compare(sEntityType, "stackitem", true) == 0)
						{
							AuditStackEvent(oOriginalXml, oDmsService, psEvent, psComment, plEventResult, psUserID);
						}
						else if (string.Compare(sEntityType, "recordseries", true) == 0)
						{
							AuditRecordSeriesEvent(oOriginalXml, oDmsService, psEvent, psComment, plEventResult, psUserID);
						}
						}
						finally
						{
							oDmsService.CloseDB();
						}
					}

					oOriginalXml = null;
					oDmsService = null;
				}

				oDmsObjectParameter = null;
			}
			poPIContext = null;
			Log(LogType.DEBUG, null, null, "END");

		}

		/// <summary>
		/// Resolves the event name to a code for the document index once; a code of 0 means nothing
		/// is recorded. One AuditRecord entity is built, and it is added again for each document
		/// found, with only its Audit Entity lookup and versions changed between adds.
		/// </summary>
		private void AuditDocumentEvent(XmlDocument poxmldoc, CDmsService poDmsService, string psAuditEvent, string psComment, int plEventResult, string psUserID = "")
		{
			Log(LogType.DEBUG, null, null, "BEGIN");
			Log(LogType.INFO, null, null, "Audit Event: {0} | Result: {1} | Comment: {2}", psAuditEvent, plEventResult, psComment);

			CDmsEntity oDmsEntity = null;
			CLookupAttribute oLookupAttr = null;
			CLookup oLookup = null;

			int iAuditEventCode = poDmsService.GetAuditEventCode(DBINDEX_DOCUMENT, psAuditEvent);
			if (iAuditEventCode == 0)
			{
				return;
			}

			XmlNode oDocList = poxmldoc.SelectSingleNode("//documents");
			if (oDocList == null)
			{
				return;
			}

			CDmsEntity oRecord = poDmsService.NewDmsEntity(AUDITRECORD_ENTITY);

			oRecord.Id = 0;
			if (string.IsNullOrEmpty(psUserID))
			{
				oRecord.Attributes["Audit User"].IsNullValue = true;
			}
			else
			{
				oLookupAttr = (CLookupAttribute)oRecord.Attributes["Audit User"];
				// psUserID must be an integer string, or Convert.ToInt32 throws.
				oLookupAttr.EntityID = Convert.ToInt32(psUserID);
				oLookupAttr = null;
			}
			// Numeric attributes are stored as doubles here, while the other two audit methods
			// store ints.
			oRecord.Attributes["Event Result"].Value = (double)Convert.ToDouble(plEventResult);
			oRecord.Attributes["Event Group"].Value = (double)Convert.ToDouble(EVENT_GROUP_WORKFLOW);
			oRecord.Attributes["Event Code"].Value = (double)Convert.ToDouble(iAuditEventCode);
			oRecord.Attributes[COMMENT_ENTITY].Value = psComment;

			oLookupAttr = (CLookupAttribute)oRecord.Attributes["Audit Entity"];
			foreach (XmlNode oDocNode in oDocList.ChildNodes)
			{
				oLookup = new CLookup();
				oLookup.EntityID = Convert.ToInt32(oDocNode.Attributes.GetNamedItem("id").InnerText);
				oLookup.EntityType = DOC_ENTITY;
				// The sign of the ID picks the lookup type code, as the DBINDEX constants
				// describe.
				oLookup.EntityTypeCode = oLookup.EntityID < 0 ? DBINDEX_GENERIC : DBINDEX_DOCUMENT;

				// Documents that cannot be fetched get no audit record.
				oDmsEntity = poDmsService.GetDocEntityByID(oLookup);

				if (oDmsEntity != null)
				{
					oLookupAttr.EntityID = oDmsEntity.Id;
					
					// The type code is recomputed from the fetched entity's ID, and the version
					// comes from that entity's attributes.
					oLookupAttr.EntityTypeCode = oLookupAttr.EntityID < 0 ? DBINDEX_GENERIC : DBINDEX_DOCUMENT;
					oLookupAttr.EntityMajorVersion = Convert.ToInt32(oDmsEntity.Attributes["Major Version"].Value);
					oLookupAttr.EntityMinorVersion = Convert.ToInt32(oDmsEntity.Attributes["Minor Version"].Value);

					poDmsService.AddDmsEntity(oRecord);
				}

				oDmsEntity = null;
				oLookup = null;
			}
			Log(LogType.DEBUG, null, null, "END");
		}

		/// <summary>
		/// Looks up the event code separately for each listed series, using the series' own
		/// typecode attribute. Series whose type has no such event (code 0) are skipped and the
		/// rest each get a record with version 0.0. The shared record entity is re-added for each
		/// series.
		/// </summary>
		private void AuditRecordSeriesEvent(XmlDocument poxmldoc, CDmsService poDmsService, string psAuditEvent, string psComment, int plEventResult, string psUserID = "")
		{
			Log(LogType.DEBUG, null, null, "BEGIN");
			Log(LogType.INFO, null, null, "Audit Event: {0} | Result: {1} | Comment: {2}", psAuditEvent, plEventResult, psComment);

			CLookupAttribute oLookupAttr = null;
			int iAuditEventCode = 0;

			XmlNode oDocList = poxmldoc.SelectSingleNode("//recordserieslist");
			if (oDocList == null)
			{
				return;
			}

			CDmsEntity oRecord = poDmsService.NewDmsEntity(AUDITRECORD_ENTITY);

			oRecord.Id = 0;
			if (string.IsNullOrEmpty(psUserID))
			{
				oRecord.Attributes["Audit User"].IsNullValue = true;
			}
			else
			{
				oLookupAttr = (CLookupAttribute)oRecord.Attributes["Audit User"];
				oLookupAttr.EntityID = Convert.ToInt32(psUserID);
				oLookupAttr = null;
			}
			// Stored as ints, unlike AuditDocumentEvent.
			oRecord.Attributes["Event Result"].Value = (int)plEventResult;
			oRecord.Attributes["Event Group"].Value = (int)EVENT_GROUP_WORKFLOW;
			oRecord.Attributes[COMMENT_ENTITY].Value = psComment;

			oLookupAttr = (CLookupAttribute)oRecord.Attributes["Audit Entity"];
			foreach (XmlNode oRecordSeriesNode in oDocList.ChildNodes)
			{
				oLookupAttr.EntityID = Convert.ToInt32(oRecordSeriesNode.Attributes.GetNamedItem("id").InnerText);
				oLookupAttr.EntityTypeCode = Convert.ToInt32(oRecordSeriesNode.Attributes.GetNamedItem("typecode").InnerText);

				iAuditEventCode = poDmsService.GetAuditEventCode(oLookupAttr.EntityTypeCode, psAuditEvent);

				if (iAuditEventCode != 0)
				{
					oRecord.Attributes["Event Code"].Value = (int)iAuditEventCode;
					oLookupAttr.EntityMajorVersion = 0;
					oLookupAttr.EntityMinorVersion = 0;

					poDmsService.AddDmsEntity(oRecord);
				}					
			}
			Log(LogType.DEBUG, null, null, "END");
		}

		/// <summary>
		/// Same steps as AuditRecordSeriesEvent, applied to the children of the stack element. Each
		/// child's id and typecode attributes select the entity and its event code.
		/// </summary>
		private void AuditStackEvent(XmlDocument poxmldoc, CDmsService poDmsService, string psAuditEvent, string psComment, int plEventResult, string psUserID = "")
		{
			Log(LogType.DEBUG, null, null, "BEGIN");
			Log(LogType.INFO, null, null, "Audit Event: {0} | Result: {1} | Comment: {2}", psAuditEvent, plEventResult, psComment);

			CLookupAttribute oLookupAttr = null;
			int iAuditEventCode = 0;

			XmlNode oDocList = poxmldoc.SelectSingleNode("//stack");
			if (oDocList == null)
			{
				return;
			}

			CDmsEntity oRecord = poDmsService.NewDmsEntity(AUDITRECORD_ENTITY);

			oRecord.Id = 0;
			if (string.IsNullOrEmpty(psUserID))
			{
				oRecord.Attributes["Audit User"].IsNullValue = true;
			}
			else
			{
				oLookupAttr = (CLookupAttribute)oRecord.Attributes["Audit User"];
				oLookupAttr.EntityID = Convert.ToInt32(psUserID);
				oLookupAttr = null;
			}
			oRecord.Attributes["Event Result"].Value = (int)plEventResult;
			oRecord.Attributes["Event Group"].Value = (int)EVENT_GROUP_WORKFLOW;
			oRecord.Attributes[COMMENT_ENTITY].Value = psComment;

			oLookupAttr = (CLookupAttribute)oRecord.Attributes["Audit Entity"];
			foreach (XmlNode oRecordSeriesNode in oDocList.ChildNodes)
			{
				oLookupAttr.EntityID = Convert.ToInt32(oRecordSeriesNode.Attributes.GetNamedItem("id").InnerText);
				oLookupAttr.EntityTypeCode = Convert.ToInt32(oRecordSeriesNode.Attributes.GetNamedItem("typecode").InnerText);

				iAuditEventCode = poDmsService.GetAuditEventCode(oLookupAttr.EntityTypeCode, psAuditEvent);

				if (iAuditEventCode != 0)
				{
					oRecord.Attributes["Event Code"].Value = (int)iAuditEventCode;
					oLookupAttr.EntityMajorVersion = 0;
					oLookupAttr.EntityMinorVersion = 0;

					poDmsService.AddDmsEntity(oRecord);
				}
			}
			Log(LogType.DEBUG, null, null, "END");
		}

		/// <summary>
		/// Adds one comment entity, holding the note and authored by the task's resource, to every
		/// child of the documents element. It returns false on every path, and AddNote ignores the
		/// result.
		/// </summary>
		private bool ProcessDocument(XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext, string psNote)
		{
			Log(LogType.DEBUG, null, null, "BEGIN");

			XmlNode oDocList = poxmldoc.SelectSingleNode("//documents");
			if (oDocList == null)
			{
				return false;
			}

			CDmsEntity oComment = poDmsService.NewDmsEntity(COMMENT_ENTITY);

			oComment.Id = 0;
			oComment.Attributes[COMMENT_ENTITY].Value = psNote;

			CLookupAttribute oLookupAtt = (CLookupAttribute)oComment.Attributes["CommentedBy"];
			// ResourceID must be an integer string, or Convert.ToInt32 throws.
			oLookupAtt.EntityID = Convert.ToInt32(poTaskContext.ResourceID);

			// One lookup object is reused and refilled for each document before AddComment.
			CLookup oLookup = new CLookup();
			foreach (XmlNode oDocNode in oDocList.ChildNodes)
			{
				oLookup.EntityID = Convert.ToInt32(oDocNode.Attributes.GetNamedItem("id").InnerText);
				oLookup.EntityType = DOC_ENTITY;
				oLookup.EntityTypeCode = oLookup.EntityID < 0 ? DBINDEX_GENERIC : DBINDEX_DOCUMENT;

				poDmsService.AddComment(oLookup, oComment);
			}
			Log(LogType.DEBUG, null, null, "END");
			return false;
		}

		/// <summary>
		/// Adds the note to every child of the stack element. Items are addressed as DataEntity
		/// with each node's own typecode, and the comment's type name and type code are set
		/// explicitly.
		/// </summary>
		private void ProcessStack(XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext, string psNote)
		{
			int iEntityID = 0;
			int iEntityTypeCode = 0;

			XmlNode oStackList = poxmldoc.SelectSingleNode("//stack");
			if (oStackList == null)
			{
				return;
			}

			CDmsEntity oComment = poDmsService.NewDmsEntity(COMMENT_ENTITY);

			oComment.TypeName = COMMENT_ENTITY;
			oComment.TypeCode = DBINDEX_COMMENT;

			oComment.Id = 0;
			oComment.Attributes[COMMENT_ENTITY].Value = psNote;

			CLookupAttribute oLookupAtt = (CLookupAttribute)oComment.Attributes["CommentedBy"];
			oLookupAtt.EntityID = Convert.ToInt32(poTaskContext.ResourceID);

			CLookup oLookup = new CLookup();
			foreach (XmlNode oStackItemNode in oStackList.ChildNodes)
			{
				iEntityID = Convert.ToInt32(oStackItemNode.Attributes.GetNamedItem("id").InnerText);
				iEntityTypeCode = Convert.ToInt32(oStackItemNode.Attributes.GetNamedItem("typecode").InnerText);

				oLookup.EntityID = iEntityID;
				oLookup.EntityType = DATA_ENTITY;
				oLookup.EntityTypeCode = iEntityTypeCode;

				poDmsService.AddComment(oLookup, oComment);
			}
		}

		/// <summary>
		/// Reads the process parameter named by the loop object. When it is a non-null dms.object
		/// holding loadable XML with a dmsobject element, it finds the elements named by entitytype
		/// and fills dmsobject.link, dmsobject.id and dmsobject.name at one index per element. It
		/// returns that element count, or 0 otherwise.
		/// </summary>
		private int SetObjectVariable(IRuntime poRuntime, string psObjName, ITaskContext poTaskContext, ref IProcessInstanceContext poPIContext, CFormatExpression poFormatExp)
		{
			XmlDocument oRootXmlDoc = null;
			XmlNode oEntityRoot = null;

			XmlNodeList oLinkedEntityNodeList = null;
			XmlNode oLinkedEntityNode = null;

			string sDBID = string.Empty;
			string sEntityType = string.Empty;

			string sValue = string.Empty;
			string sLinkedEntityPath = string.Empty;

			IService oService = null;
			int iResult = 0;

			// Reloads the context only when it is null; the ref parameter hands the loaded context
			// back to the caller.
			if (poPIContext == null)
			{
				poPIContext = poRuntime.GetProcessInstanceContext(poTaskContext.ProcessID);
			}

			IParameterValue oParamValue = poPIContext.Parameters.Item(poFormatExp.LoopObject);

			if (oParamValue.LookupType.ToLower() == "dms.object" && !oParamValue.IsNull)
			{
				oRootXmlDoc = new XmlDocument();

				bool bValidXml = false;
				// Bad XML is swallowed here, giving a count of 0 instead of an exception.
				try
				{
					oRootXmlDoc.LoadXml(Convert.ToString(oParamValue.Value));
					bValidXml = true;
				}
				catch
				{
					bValidXml = false;
				}

				if (bValidXml)
				{
					oEntityRoot = oRootXmlDoc.SelectSingleNode("//dmsobject");
					if (oEntityRoot != null)
					{
						sDBID = oEntityRoot.Attributes.GetNamedItem("dbid").InnerText;
						sEntityType = oEntityRoot.Attributes.GetNamedItem("entitytype").InnerText;

						// Selects every element whose tag equals the entitytype value. For
						// example, entitytype "document" matches all document elements anywhere in
						// the XML.
						oLinkedEntityNodeList = oRootXmlDoc.SelectNodes("//" + sEntityType);
						iResult = oLinkedEntityNodeList.Count;

						oService = poRuntime.GetService("ConfigurationService");
						if (oService != null)
						{
							// Link template for this entity type, read from the Links settings
							// section. It stays empty when the service is missing, and
							// dmsobject.link values are then empty.
							sLinkedEntityPath = ((IConfigurationHandler)oService).GetSettings("Links", sEntityType, "");
							oService = null;
						}

						if (oLinkedEntityNodeList != null)
						{
							for (int i = 0; i < iResult; i++)
							{
								oLinkedEntityNode = oLinkedEntityNodeList.Item(i);

								foreach (CVariable oVariable in poFormatExp.Variables.Values)
								{
									// Variable names are matched case-insensitively; any other
									// variable is left untouched here.
									if (oVariable.Name.ToLower() == "dmsobject.link")
									{
										sValue = sLinkedEntityPath;
										// In the template, =# becomes the item's id, =$ its
										// typecode and =! the database id. Example:
										// "open?id=#&t=$&db=!" with id 12, typecode 5 and dbid 3
										// gives "open?id=12&t=5&db=3".
										sValue = sValue.Replace("=#", "=" + oLinkedEntityNode.Attributes.GetNamedItem("id").InnerText);
										sValue = sValue.Replace("=#", "=" + 1.ToString());
										sValue = sValue.Replace("=$", "=" + oLinkedEntityNode.Attributes.GetNamedItem("typecode").InnerText);
										sValue = sValue.Replace("=!", "=" + sDBID);
										oVariable.SetValue(i, sValue);
									}
									else if (oVariable.Name.ToLower() == "dmsobject.id")
									{
										oVariable.SetValue(i, oLinkedEntityNode.Attributes.GetNamedItem("id").InnerText);
									}
									else if (oVariable.Name.ToLower() == "dmsobject.name")
									{
										oVariable.SetValue(i, oLinkedEntityNode.Attributes.GetNamedItem("name").InnerText);
									}
									
								}
							}
							oLinkedEntityNodeList = null;
						}
						oEntityRoot = null;
					}
				}
				
				oRootXmlDoc = null;
			}
			return iResult;
		}

		/// <summary>
		/// Maps an upper-cased variable name to a string taken from the task parameters, the task's
		/// resource and IDs, or the process instance. Group membership is an IndexOf test on a
		/// comma-joined list, checked in order. A name found in no list returns an empty string.
		/// </summary>
		private string SetVariableValue(IRuntime poRuntime, string psVarName, ITaskContext poTaskContext, ref IProcessInstanceContext poPIContext)
		{
			Log(LogType.DEBUG, null, null, "BEGIN");
			Log(LogType.INFO, null, null, "Variable Name: {0}", psVarName);

			string sValue = string.Empty;

			//'User supplied attributes
			if (("TASKNAME,APPROVED,COMMENTS,DETAILS,APPROVALDATE").IndexOf(psVarName) >= 0)
			{
				// A null parameter renders as "-".
				if (poTaskContext.ParameterValues.Item(psVarName).IsNull)
				{
					sValue = "-";
				}
				else if (string.Compare(psVarName, "APPROVED", true) == 0)
				{
					// Convert.ToString of a bool gives "True" or "False".
					sValue = Convert.ToString(poTaskContext.ParameterValues.Item(psVarName).Value);
				}
				else if (string.Compare(psVarName, "APPROVALDATE", true) == 0)
				{
					// Rendered with the format ddd, MMM d yyyy h:mm tt: abbreviated weekday and
					// month, day without a leading zero, year, and 12-hour time with an AM/PM
					// designator. The value must be a DateTime or the cast throws.
					sValue = ((DateTime)poTaskContext.ParameterValues.Item(psVarName).Value).ToString("ddd, MMM d yyyy h:mm tt");
				}
				else
				{
					// The remaining task parameters are cast directly, so a value that is not a
					// string throws.
					sValue = (string)poTaskContext.ParameterValues.Item(psVarName).Value;
				}
			}
			//'System relevant info
			else if (("RESOURCENAME,RESOURCEID,RESOURCETYPE,TASKID,TASKINDEX,PROCESSID,ACTIVITYID").IndexOf(psVarName) >= 0)
			{
				// Cases match exact upper-case names. A name that passes the IndexOf test but
				// matches no case keeps the empty string.
				switch (psVarName)
				{
					case "RESOURCENAME":
					{
						sValue = poTaskContext.ResourceName;
						break;
					}

					case "RESOURCEID":
					{
						sValue = poTaskContext.ResourceID;
						break;
					}


					case "RESOURCETYPE":
					{
						sValue = poTaskContext.ResourceType;
						break;
					}

					case "TASKID":
					{
						sValue = poTaskContext.TaskID.ToString();
						break;
					}

					case "TASKINDEX":
					{
						sValue = poTaskContext.TaskIndex.ToString();
						break;
					}
						
					case "PROCESSID":
					{
						sValue = poTaskContext.ProcessID.ToString();
						break;
					}
					
					case "ACTIVITYID":
					{
						sValue = poTaskContext.ActivityID.ToString();
						break;
					}
				}
			}
			
			//Process Information
			else if (("PROCESSNAME,INITIATORCOMMENT,INITIATORID,INITIATORNAME,INITIATORTYPE").IndexOf(psVarName) >= 0)
			{
				// Loaded on demand and handed back through ref, so later calls reuse it.
				if (poPIContext == null)
				{
					poPIContext = poRuntime.GetProcessInstanceContext(poTaskContext.ProcessID);
				}
				switch (psVarName)
				{
					case "PROCESSNAME":
					{
						sValue = poPIContext.ProcessName;
						break;
					}

					case "INITIATORCOMMENT":
					{
						sValue = poPIContext.InitiatorComments;
						break;
					}

					case "INITIATORID":
					{
						sValue = poPIContext.InitiatorID;
						break;
					}
					
					case "INITIATORNAME":
					{
						sValue = poPIContext.InitiatorName;
						break;
					}
					
					case "INITIATORTYPE":
					{
						sValue = poPIContext.InitiatorType;
						break;
					}
				}
			}
			Log(LogType.INFO, null, null, "{0}={1}", psVarName, sValue);
			Log(LogType.DEBUG, null, null, "END");
			return sValue;
		}

		/// <summary>
		/// Creates the shared wrapper on the first call. The params array is null only when a
		/// caller passes null explicitly, so calls without arguments still take the first branch
		/// with an empty array.
		/// </summary>
		private void Log(LogType pLogType, IDictionary<object, object> pExtendedColumns, Exception pException, string pMessage, params object[] args)
		{
			if (_logWrapper == null)
			{
				_logWrapper = new LogWrapper("000000", "WorkflowSDK", string.Empty);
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
}
}
