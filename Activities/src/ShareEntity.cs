/*
 * Shares DMS documents, stack items or record series, named in the first workflow process
 * parameter's XML, with users and groups listed in the task's SHARED_WITH property. Execute parses
 * the dmsobject descriptor, opens the database by dbid, dispatches on entitytype and closes the
 * database in a finally block. Each handler builds one ACE entity from the ALLOW_MODIFY and
 * ALLOW_DELETE properties, expands role resources into member users through ReplaceRolesByMembers,
 * and then calls Share for every entity and resource pair. When CHILD_INHERITS is true, the stack
 * handler also shares the documents whose parent is each stack item. Handler results are
 * discarded, and Execute returns activity_completed whenever it returns normally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using LibDmsSvr20;
using wkflib;
using LogHelper;

namespace Activities
{
    public class ShareEntity : IActivityRuntime
    {
        /// <summary>
        /// Entity type names written into CLookup.EntityType; USER_ENTITY and GROUP_ENTITY mark
        /// share targets, DATA_ENTITY marks stack items and DOC_ENTITY marks documents.
        /// </summary>
        private const string RECORDSERIES_ENTITY = "RecordSeries";
        private  const string DATA_ENTITY                               = "DataEntity";
        private const string DOC_ENTITY = "Document";
        private const string ACE_ENTITY = "Ace";
        private const string USER_ENTITY = "User";
        private const string GROUP_ENTITY = "Group";
        /// <summary>
        /// Attribute name used to read the document type from queried child document entities.
        /// </summary>
        private const string ATTR_DOCTYPE = "DocTypeCode";

        #region "IActivityRuntime Implementation"
        /// <summary>
        /// No per-activity setup is needed, so initialization does nothing.
        /// </summary>
        void IActivityRuntime.Initialize(IRuntime vRuntime,
                                         ICompositeTaskContext vCompositeTaskContext)
        {
        }

        /// <summary>
        /// There is no composite-task work; evaluation reports completion immediately and writes no
        /// log entries.
        /// </summary>
        EnumCompositeTaskStatus IActivityRuntime.EvaluateCompositeTask(IRuntime vRuntime,
                                                                       ICompositeTaskContext vCompositeTaskContext,
                                                                       ITaskContext vCompositeTaskOutput)
        {
            return wkflib.EnumCompositeTaskStatus.activity_completed;
        }
        #endregion

        /// <summary>
        /// Executes the share activity to share DMS entities with users and groups.
        /// </summary>
        #region "Activity Execution"
        EnumTaskStatus IActivityRuntime.Execute(IRuntime vRuntime,
                                                ITaskContext vTaskContext)
        {
            CDmsService loDmsService = null;
            IProcessInstanceContext loProcessInstanceContext = null;
            IParameterValue loParamVal = null;
            XmlDocument loxmldoc = null;
            string lsEntityType = string.Empty;
            int liDatabaseId = 0;
            string lsEntityPath = string.Empty;
            CCredentials loCredentials = null;

            // Without a DmsService nothing is shared, the process context stays null, and the
            // audit entry after the DMS block is skipped.
            var service = (IService)vRuntime.GetService("DmsService");

            if (service != null)
            {
                // The context supplies the process name, start time, initiator and parameters; the
                // context is fetched again inside each handler for the initiator id.
                loProcessInstanceContext = vRuntime.GetProcessInstanceContext(vTaskContext.ProcessID);
                
                Log(LogType.Info, null, null, "Process Name {0} started on {1} by {2}", loProcessInstanceContext.ProcessName, loProcessInstanceContext.StartedOn, loProcessInstanceContext.InitiatorName);

                if (loProcessInstanceContext.Parameters.Count > 0)
                {
                    loParamVal = loProcessInstanceContext.Parameters.Item(0);
                    // Only the first process parameter is read. It must have lookup type
                    // dms.object, compared case-insensitively, and a non-null value, otherwise
                    // nothing is shared.
                    if (loParamVal.LookupType.ToLower() == "dms.object" && ! loParamVal.IsNull)
                    {
                        loDmsService = (CDmsService)service;
                        loxmldoc = new XmlDocument();
                        // The value must be XML containing a dmsobject element with entitytype,
                        // dbid, dbpath and dbtype attributes; a missing element or attribute
                        // yields a null node, and the InnerText access throws.
                        loxmldoc.LoadXml(Convert.ToString(loParamVal.Value));
                        XmlNode loDmsNode = loxmldoc.SelectSingleNode("//dmsobject");
                        lsEntityType = loDmsNode.Attributes.GetNamedItem("entitytype").InnerText;
                        liDatabaseId = Convert.ToInt32(loDmsNode.Attributes.GetNamedItem("dbid").InnerText);
                        lsEntityPath = loDmsNode.Attributes.GetNamedItem("dbpath").InnerText;
                        // dbtype must be an integer string, or Convert.ToInt32 throws
                        // FormatException before the database is opened.
                        int iDBType = Convert.ToInt32(loDmsNode.Attributes.GetNamedItem("dbtype").InnerText);
                    
                        

                        // A dbid of -1 skips opening the database and all sharing.
                        if (liDatabaseId != -1)
                        {
                            loCredentials = new CCredentials();
                            // OpenDB is called before the try block, so CloseDB runs only after a
                            // successful open; if OpenDB throws, no close is attempted.
                            loDmsService.OpenDB(liDatabaseId, loCredentials);
                            loCredentials = null;
                            try
                            {

                            // Entity types are matched case-insensitively; an unrecognised type
                            // shares nothing. The handlers' bool results are ignored, so the
                            // caller cannot tell from this activity whether anything was shared.
                            if (string.Compare(lsEntityType, "document", true) == 0)
                            {
                                this.ProcessDocument(vRuntime, loxmldoc, loDmsService, vTaskContext);
                            }
                            else if (string.Compare(lsEntityType, "stackitem", true) == 0)
                            {
                                this.ProcessStack(vRuntime, loxmldoc, loDmsService, vTaskContext);
                            }
                            else if (string.Compare(lsEntityType, "recordseries", true) == 0)
                            {
                                this.ProcessRecordSeries(vRuntime, loxmldoc, loDmsService, vTaskContext);
                            }

                            }
                            finally
                            {
                                // Closing in the finally keeps the database from staying open when
                                // a Share call or XML parse in a handler throws; the exception
                                // still leaves Execute.
                                loDmsService.CloseDB();
                            }
                        }
                    }
                    loParamVal = null;
                }

            }


            // The activity-level audit entry records the CHILD_INHERITS, ALLOW_MODIFY and
            // ALLOW_DELETE settings and is written only when a process context was obtained.
            if (loProcessInstanceContext != null)
            Log(LogType.User, null, null, string.Format("WkfInstanceName={0}|WkfInstanceID={1}|Activity={2}({3})|User={4}|Apply to Child Items={5}|Allow Modify={6}|Allow Delete={7}",
                                    loProcessInstanceContext.ProcessName, loProcessInstanceContext.ProcessID, "ShareEntity", vTaskContext.Properties.Item("NAME").Value, vTaskContext.ResourceName, vTaskContext.Properties.Item("CHILD_INHERITS").Value, vTaskContext.Properties.Item("ALLOW_MODIFY").Value, vTaskContext.Properties.Item("ALLOW_DELETE").Value));

            Log(LogType.Info, null, null, "Result: {0}", EnumTaskStatus.activity_completed);
            Log(LogType.Debug, null, null, "END");

            return EnumTaskStatus.activity_completed;
        }
        #endregion

        #region "Private Routines"

        /// <summary>
        /// Returns false only when the XML has no documents element. Otherwise it shares each child
        /// of the first documents element with every resolved resource and returns true.
        /// </summary>
        private bool ProcessDocument(IRuntime poRuntime, XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext)
        {
            Log(LogType.Debug, null, null, "BEGIN");

            bool lbIsShared = false;
            CLookup lookupDoc = null;
            CLookup lookupResource = null;
            string lsResourceID = string.Empty;
            string lsResourceType = string.Empty;
            string lsResourceName = string.Empty;
            XmlNode docNode = poxmldoc.SelectSingleNode("//documents");
            if (docNode == null)
            {
                return lbIsShared;
            }
            
            // One ACE entity with Id 0 carries the permission flags from the task properties and
            // is passed unchanged to every Share call made by this method.
            CDmsEntity aceEntity = poDmsService.NewDmsEntity(ACE_ENTITY);
            aceEntity.TypeName = ACE_ENTITY;
            aceEntity.TypeCode = modAppConstatns.ETC_ACE;
            aceEntity.Id = 0;
            aceEntity.Attributes["Allow Modify"].Value = poTaskContext.Properties.Item("ALLOW_MODIFY").Value;
            aceEntity.Attributes["Allow Delete"].Value = poTaskContext.Properties.Item("ALLOW_DELETE").Value;

            XmlDocument loCompDoc = new XmlDocument();
            // SHARED_WITH must be XML whose resource elements each have id, type and name
            // children; a missing child makes SelectSingleNode return null and the InnerText
            // access throws inside the loop.
            loCompDoc.LoadXml(Convert.ToString(poTaskContext.Properties.Item("SHARED_WITH").Value));
            // Roles are expanded before the resource list is selected, so the selection sees the
            // inserted user resources instead of the removed role resources.
            ReplaceRolesByMembers(poDmsService, loCompDoc);

            // The same resource list is walked for every document.
            XmlNodeList resources = loCompDoc.SelectNodes("//resource");

            IProcessInstanceContext loProcessInstanceContext = null;
            // Fetched once per call; its InitiatorID replaces the -2 resource id, and its name and
            // ID go into every audit line.
            loProcessInstanceContext = poRuntime.GetProcessInstanceContext(poTaskContext.ProcessID);

            foreach (XmlNode loDocNode in docNode.ChildNodes)
            {
                lookupDoc = new CLookup();
                // Each child needs an integer id attribute; a negative id selects the draft type
                // code, so -15 gets ETC_DRAFT and 42 gets ETC_DOCUMENT.
                lookupDoc.EntityID = Convert.ToInt32(loDocNode.Attributes.GetNamedItem("id").InnerText);
                lookupDoc.EntityType = DOC_ENTITY;
                lookupDoc.EntityTypeCode = (lookupDoc.EntityID < 0) ? modAppConstatns.ETC_DRAFT : modAppConstatns.ETC_DOCUMENT;

                Log(LogType.Info, null, null, "Lookup EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", lookupDoc.EntityType, lookupDoc.EntityID, lookupDoc.EntityTypeCode);

                foreach (XmlNode loCurNode in resources)
                {
                    lsResourceID = loCurNode.SelectSingleNode("./id").InnerText;
                    lsResourceType = loCurNode.SelectSingleNode("./type").InnerText;
                    lsResourceName = loCurNode.SelectSingleNode("./name").InnerText;
                    lookupResource = new CLookup();
                    // A resource id of exactly "-2" is replaced by the process initiator's id; for
                    // example, with InitiatorID 57 the share goes to 57. Any other id must parse
                    // as an integer.
                    lookupResource.EntityID = (lsResourceID == "-2") ? Convert.ToInt32(loProcessInstanceContext.InitiatorID) : Convert.ToInt32(lsResourceID);
                    // The type is compared case-insensitively with dms.user. Every other type,
                    // including unrecognised ones, is shared as a group, with type code 31 instead
                    // of the user's 18.
                    lookupResource.EntityType = (string.Compare(lsResourceType, "dms.user", true) == 0) ? USER_ENTITY : GROUP_ENTITY;
                    lookupResource.EntityTypeCode = (string.Compare(lsResourceType, "dms.user", true) == 0) ? 18 : 31;

                    Log(LogType.Info, null, null, "ResourceLookup EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", lookupResource.EntityType, lookupResource.EntityID, lookupResource.EntityTypeCode);

                    // Sharing is a cross product: 3 documents and 2 resources produce 6 Share
                    // calls and 6 audit entries.
                    poDmsService.Share(lookupDoc, lookupResource, aceEntity);
                    // The per-pair audit line is written after Share returns, so a failing Share
                    // leaves no entry for that pair.
                    Log(LogType.User, null, null, string.Format("WkfInstanceName={0}|WkfInstanceID={1}|Activity={2}({3})|User={4}|Share With={5} ({6})",
                                            loProcessInstanceContext.ProcessName, loProcessInstanceContext.ProcessID, "ShareEntity", poTaskContext.Properties.Item("NAME").Value,
                                            poTaskContext.ResourceName, lsResourceName, lsResourceID));
                    Log(LogType.Info, null, null, "Document shared");
                    lookupResource = null;
                }
                lookupDoc = null;
            }

            Log(LogType.Debug, null, null, "END");

            return true;
        }
        /// <summary>
        /// Returns false only when the XML has no stack element. Otherwise it shares each stack
        /// child with every resource, optionally shares that item's child documents, and returns
        /// true.
        /// </summary>
        private bool ProcessStack(IRuntime poRuntime, XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext)
        {
            Log(LogType.Debug, null, null, "BEGIN");

            bool lbIsShared = false;
            CLookup lookupStackItem = null;
            CLookup lookupResource = null;
            CDmsQuery loDmsQuery = null;
            CDmsEntityCollection loDmsEntitySet = null;
            int liDataEntityPathObjectID = 0;
            int liDataEntityPathTypeCode = 0;
            string lsDataEntityPathCode = string.Empty; ;
            string lsResourceID = string.Empty;
            string lsResourceType = string.Empty;
            string lsResourceName = string.Empty;
            // Children of the first stack element describe data entities by id and typecode.
            XmlNode stackNode = poxmldoc.SelectSingleNode("//stack");
            if (stackNode == null)
            {
                return lbIsShared;
            }

            CDmsEntity aceEntity = poDmsService.NewDmsEntity(ACE_ENTITY);
            aceEntity.TypeName = ACE_ENTITY;
            aceEntity.TypeCode = modAppConstatns.ETC_ACE;
            aceEntity.Id = 0;
            aceEntity.Attributes["Allow Modify"].Value = poTaskContext.Properties.Item("ALLOW_MODIFY").Value;
            aceEntity.Attributes["Allow Delete"].Value = poTaskContext.Properties.Item("ALLOW_DELETE").Value;

            XmlDocument loCompDoc = new XmlDocument();
            loCompDoc.LoadXml(Convert.ToString(poTaskContext.Properties.Item("SHARED_WITH").Value));
            ReplaceRolesByMembers(poDmsService, loCompDoc);

            XmlNodeList resources = loCompDoc.SelectNodes("//resource");

            IProcessInstanceContext loProcessInstanceContext = null;
            loProcessInstanceContext = poRuntime.GetProcessInstanceContext(poTaskContext.ProcessID);

            foreach (XmlNode loStackNode in stackNode.ChildNodes)
            {
                // Both attributes must parse as integers; they identify the data entity and are
                // reused below as the parent filter for child documents.
                liDataEntityPathObjectID = Convert.ToInt32(loStackNode.Attributes.GetNamedItem("id").InnerText);
                liDataEntityPathTypeCode = Convert.ToInt32(loStackNode.Attributes.GetNamedItem("typecode").InnerText);

                lookupStackItem = new CLookup();
                lookupStackItem.EntityID = liDataEntityPathObjectID;
                lookupStackItem.EntityType = DATA_ENTITY;
                lookupStackItem.EntityTypeCode = liDataEntityPathTypeCode;

                Log(LogType.Info, null, null, "Lookup EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", lookupStackItem.EntityType, lookupStackItem.EntityID, lookupStackItem.EntityTypeCode);

                foreach (XmlNode loCurNode in resources)
                {
                    lsResourceID = loCurNode.SelectSingleNode("./id").InnerText;
                    lsResourceType = loCurNode.SelectSingleNode("./type").InnerText;
                    lsResourceName = loCurNode.SelectSingleNode("./name").InnerText;
                    lookupResource = new CLookup();
                    lookupResource.EntityID = (lsResourceID == "-2") ? Convert.ToInt32(loProcessInstanceContext.InitiatorID) : Convert.ToInt32(lsResourceID);
                    lookupResource.EntityType = (string.Compare(lsResourceType, "dms.user", true) == 0) ? USER_ENTITY : GROUP_ENTITY;
                    lookupResource.EntityTypeCode = (string.Compare(lsResourceType, "dms.user", true) == 0) ? 18 : 31;

                    Log(LogType.Info, null, null, "ResourceLookup EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", lookupResource.EntityType, lookupResource.EntityID, lookupResource.EntityTypeCode);
                    // Unlike the document loop, the audit line is written before Share, so an
                    // entry exists even for a pair whose Share throws.
                    Log(LogType.User, null, null, string.Format("WkfInstanceName={0}|WkfInstanceID={1}|Activity={2}({3})|User={4}|Share With={5} ({6})",
                                            loProcessInstanceContext.ProcessName, loProcessInstanceContext.ProcessID, "ShareEntity", poTaskContext.Properties.Item("NAME").Value,
                                            poTaskContext.ResourceName, lsResourceName, lsResourceID));

                    poDmsService.Share(lookupStackItem, lookupResource, aceEntity);
                    Log(LogType.Info, null, null, "Stack shared");
                    lookupResource = null;
                }

                // CHILD_INHERITS is converted for every stack item; a null value gives false,
                // while a string other than true or false throws FormatException.
                if (Convert.ToBoolean(poTaskContext.Properties.Item("CHILD_INHERITS").Value) == true)
                {
                    //Share docs
                    Log(LogType.Info, null, null, "Sharing child items");
                    // Child documents are shared only when the stack item resolves to an existing
                    // data entity; a null result skips them silently.
                    CDmsEntity curStackEntity = poDmsService.GetDataEntityByID(lookupStackItem);
                    lookupStackItem = null;
                    if (curStackEntity != null)
                    {
                        //Query the documents of the DataEntity
                        loDmsQuery = new CDmsQuery();
                        // The query selects documents whose ParentDataEntityObjectID and
                        // ParentDataEntityTypeCode equal the stack item's XML values; for example,
                        // id 120 with type code 7 puts 120 and 7 into the two conditions. Integers
                        // need no escaping here.
                        loDmsQuery.QueryString = "<query entity=\"tblDocument\" maxrows=\"-1\" distinctmode=\"0\" columnset=\"0\"><columnset/><criteria><conditionexpression logicaloperator=\"1\"><conditionexpressions/>"
                            + "<conditions>"
                            + "<condition attributename=\"ParentDataEntityObjectID\" attributetype= \"0\" operator=\"1\" valuetype=\"0\" valuedatatype = \"2\" >" + liDataEntityPathObjectID.ToString() + "</condition>"
                            + "<condition attributename=\"ParentDataEntityTypeCode\" attributetype= \"0\" operator=\"1\" valuetype=\"0\" valuedatatype = \"2\" >" + liDataEntityPathTypeCode.ToString() + "</condition>"
                            + "</conditions>"
                            + "</conditionexpression></criteria><joins/><orderby/><parameters/></query>";
                        loDmsEntitySet = poDmsService.GetMultipleDocEntities(loDmsQuery);
                        loDmsQuery = null;
                        // The collection must be non-null, because Count is read before the loop.
                        if (loDmsEntitySet.Count > 0)
                        {
                            foreach (CDmsEntity loEntity in loDmsEntitySet)
                            {
                                var lsDocType = loEntity.Attributes[ATTR_DOCTYPE];
                                lookupStackItem = new CLookup();
                                lookupStackItem.EntityID = loEntity.Id;
                                lookupStackItem.EntityType = DOC_ENTITY;
                                // Child documents keep the draft rule: a negative entity Id
                                // selects ETC_DRAFT, any other selects ETC_DOCUMENT.
                                lookupStackItem.EntityTypeCode = (lookupStackItem.EntityID < 0) ? modAppConstatns.ETC_DRAFT : modAppConstatns.ETC_DOCUMENT;

                                Log(LogType.Info, null, null, "Lookup EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", lookupStackItem.EntityType, lookupStackItem.EntityID, lookupStackItem.EntityTypeCode);

                                // The same resources and ACE are applied to each child document;
                                // resource names are not read and no User-level audit entry is
                                // written at this level.
                                foreach (XmlNode loCurNode in resources)
                                {
                                    lsResourceID = loCurNode.SelectSingleNode("./id").InnerText;
                                    lsResourceType = loCurNode.SelectSingleNode("./type").InnerText;
                                    lookupResource = new CLookup();
                                    lookupResource.EntityID = (lsResourceID == "-2") ? Convert.ToInt32(loProcessInstanceContext.InitiatorID) : Convert.ToInt32(lsResourceID);
                                    lookupResource.EntityType = (string.Compare(lsResourceType, "dms.user", true) == 0) ? USER_ENTITY : GROUP_ENTITY;
                                    lookupResource.EntityTypeCode = (string.Compare(lsResourceType, "dms.user", true) == 0) ? 18 : 31;

                                    Log(LogType.Info, null, null, "ResourceLookup EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", lookupResource.EntityType, lookupResource.EntityID, lookupResource.EntityTypeCode);
                                    poDmsService.Share(lookupStackItem, lookupResource, aceEntity);
                                    Log(LogType.Info, null, null, "Document in Stack shared");
                                    lookupResource = null;
                                }
                                lookupStackItem = null;
                            }
                        }
                        loDmsEntitySet = null;
                    }
                }
                lookupStackItem = null;
            }

            Log(LogType.Debug, null, null, "END");

            return true;
        }
        /// <summary>
        /// Returns false only when the XML has no recordserieslist element. Otherwise it shares
        /// each record series with every resource and returns true; the type code comes from each
        /// item's XML.
        /// </summary>
        private bool ProcessRecordSeries(IRuntime poRuntime, XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext)
        {
            Log(LogType.Debug, null, null, "BEGIN");

            bool lbIsShared = false;
            CLookup lookupRecordSeries = null;
            CLookup lookupResource = null;
            int liRecordSeriesID = 0;
            int liTypeCode = 0;
            string liEntityID = string.Empty;
            string lsResourceID = string.Empty;
            string lsResourceType = string.Empty;

            XmlNode rsNode = poxmldoc.SelectSingleNode("//recordserieslist");
            if (rsNode == null)
            {
                return lbIsShared;
            }

            CDmsEntity aceEntity = poDmsService.NewDmsEntity(ACE_ENTITY);
            aceEntity.TypeName = ACE_ENTITY;
            aceEntity.TypeCode = modAppConstatns.ETC_ACE;
            aceEntity.Id = 0;
            aceEntity.Attributes["Allow Modify"].Value = poTaskContext.Properties.Item("ALLOW_MODIFY").Value;
            aceEntity.Attributes["Allow Delete"].Value = poTaskContext.Properties.Item("ALLOW_DELETE").Value;

            XmlDocument loCompDoc = new XmlDocument();
            loCompDoc.LoadXml(Convert.ToString(poTaskContext.Properties.Item("SHARED_WITH").Value));
            ReplaceRolesByMembers(poDmsService, loCompDoc);

            XmlNodeList resources = loCompDoc.SelectNodes("//resource");

            IProcessInstanceContext loProcessInstanceContext = null;
            loProcessInstanceContext = poRuntime.GetProcessInstanceContext(poTaskContext.ProcessID);

            foreach (XmlNode rsNode1 in rsNode.ChildNodes)
            {
                // Both id and typecode must parse as integers, or Convert.ToInt32 throws and the
                // remaining items are not shared.
                liRecordSeriesID = Convert.ToInt32(rsNode1.Attributes.GetNamedItem("id").InnerText);
                liTypeCode = Convert.ToInt32(rsNode1.Attributes.GetNamedItem("typecode").InnerText);

                lookupRecordSeries = new CLookup();
                lookupRecordSeries.EntityID = liRecordSeriesID;
                lookupRecordSeries.EntityType = RECORDSERIES_ENTITY;
                lookupRecordSeries.EntityTypeCode = liTypeCode;

                Log(LogType.Info, null, null, "Lookup EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", lookupRecordSeries.EntityType, lookupRecordSeries.EntityID, lookupRecordSeries.EntityTypeCode);

                // The -2 and dms.user rules match the other handlers, but no User-level audit
                // entry is written per record series.
                foreach (XmlNode loCurNode in resources)
                {
                    lsResourceID = loCurNode.SelectSingleNode("./id").InnerText;
                    lsResourceType = loCurNode.SelectSingleNode("./type").InnerText;
                    lookupResource = new CLookup();
                    lookupResource.EntityID = (lsResourceID == "-2") ? Convert.ToInt32(loProcessInstanceContext.InitiatorID) : Convert.ToInt32(lsResourceID);
                    lookupResource.EntityType = (string.Compare(lsResourceType, "dms.user", true) == 0) ? USER_ENTITY : GROUP_ENTITY;
                    lookupResource.EntityTypeCode = (string.Compare(lsResourceType, "dms.user", true) == 0) ? 18 : 31;

                    Log(LogType.Info, null, null, "ResourceLookup EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", lookupResource.EntityType, lookupResource.EntityID, lookupResource.EntityTypeCode);
                    poDmsService.Share(lookupRecordSeries, lookupResource, aceEntity);
                    Log(LogType.Info, null, null, "Record Series");
                    lookupResource = null;
                }
                lookupRecordSeries = null;
            }
            Log(LogType.Debug, null, null, "END");

            return true;
        }

        /// <summary>
        /// A DMS entity is shared with users and groups only: each dms.role resource is replaced by
        /// its member users.
        /// </summary>
        private void ReplaceRolesByMembers(CDmsService poDmsService, XmlDocument poCompDoc)
        {
            // translate lower-cases the letters of DMS.ROLE before comparing, so types such as
            // DMS.Role or dms.ROLE also match; for each matching resource the role's members are
            // looked up and spliced into the document.
            foreach (XmlNode loRoleNode in poCompDoc.SelectNodes("//resource[translate(type,'DMSROLE','dmsrole')='dms.role']"))
            {
                CDmsQuery loDmsQuery = new CDmsQuery();
                loDmsQuery.MaxRows = -1;
                // The query selects distinct users joined to the role whose RoleID is the
                // resource's id; SecurityElement.Escape encodes characters such as < and & so the
                // id cannot break the query XML.
                loDmsQuery.QueryString = "<query entity=\"tblUsers\" maxrows=\"-1\" distinctmode=\"1\" columnset=\"0\" searchmode=\"1\"><columnset/>" +
                    "<criteria><conditionexpression logicaloperator=\"1\"><conditionexpressions/>" +
                    "<conditions><condition attributename=\"UserType\" attributetype= \"13\" operator=\"1\" valuetype=\"0\" valuedatatype = \"3\" >0</condition></conditions></conditionexpression></criteria>" +
                    "<joins><join primaryentity=\"Users\" primaryentityattribute=\"UserID\" primaryintermediateattribute=\"UserID\" relatedentity=\"Role\" relateentityattribute=\"RoleID\" jointype=\"0\" >" +
                    "<columnset/><criteria><conditionexpression logicaloperator=\"1\"><conditionexpressions/>" +
                    "<conditions><condition attributename=\"RoleID\" attributetype= \"13\" operator=\"1\" valuetype=\"0\" valuedatatype = \"3\" >" + System.Security.SecurityElement.Escape(loRoleNode.SelectSingleNode("./id").InnerText) + "</condition></conditions>" +
                    "</conditionexpression></criteria><joins/></join></joins><orderby/><parameters/></query>";
                // Each member becomes a deep clone of the role node with id set to the user's id
                // and type set to dms.user. The name child keeps the role's name, so audit lines
                // show the role name with the member's id.
                foreach (CDmsEntity loUser in poDmsService.GetMultipleUsers(loDmsQuery))
                {
                    XmlNode loUserNode = loRoleNode.CloneNode(true);
                    loUserNode.SelectSingleNode("./id").InnerText = Convert.ToString(loUser.Id);
                    loUserNode.SelectSingleNode("./type").InnerText = "dms.user";
                    // Inserting before the role node keeps the members in the role's position
                    // within the list.
                    loRoleNode.ParentNode.InsertBefore(loUserNode, loRoleNode);
                }
                // The role node is removed even when the query returns no users, so an empty role
                // shares with nobody. A role with 3 members leaves 3 user resources in its place.
                loRoleNode.ParentNode.RemoveChild(loRoleNode);
            }
        }

        #endregion

        #region Logging

        /// <summary>
        /// Created on the first Log call and then kept for the lifetime of this activity instance.
        /// </summary>
        private LogWrapper _logWrapper;

        /// <summary>
        /// Forwards to LogWrapper. Because of params, a call with no arguments after the message
        /// passes an empty array rather than null, so the second branch runs only when a caller
        /// passes null explicitly.
        /// </summary>
        void Log(LogType pLogType, System.Collections.Generic.IDictionary<object, object> pExtendedColumns, Exception pException, string pMessage, params object[] args)
        {
            if (_logWrapper == null) _logWrapper = new LogWrapper("000000", "WorkflowSDK", "");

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

    }
}
