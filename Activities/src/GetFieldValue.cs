/*
 * Reads one named field from a workflow process parameter or from a document-management entity and
 * writes its string form into the task's VALUE output parameter. Execute takes the first process
 * parameter, parses its XML, opens the database named by its dbid, and then picks a helper. The
 * helper is ProcessParameters when FIELDNAME starts with "process.", and otherwise one chosen by
 * the object's entitytype. Each entity helper walks the child nodes of one list in the same XML,
 * loads each entity through a single reused CLookup, and overwrites VALUE, so the last node
 * processed decides the result. CloseDB runs in a finally block, so a helper's "Field with name
 * ... does not exist" exception still closes the database before it leaves Execute. Log creates
 * its wrapper on first use, and every other method shares that wrapper.
 */
using System;
using System.Collections.Generic;
using LibDmsSvr20;
using wkflib;

namespace Activities
{
    /// <summary>
    /// Workflow activity run through IActivityRuntime; it does its work in Execute and keeps no
    /// per-run state apart from the lazily created log wrapper.
    /// </summary>
    public class GetFieldValue : IActivityRuntime
    {
        /// <summary>
        /// Entity type names assigned to CLookup.EntityType before each GetXxxById call; they must
        /// match what the DMS service expects.
        /// </summary>
        private const string RETENTIONLABEL_ENTITY = "RetentionLabel";
        private const string RECORDSERIES_ENTITY = "RecordSeries";
        private const string DATA_ENTITY = "DataEntity";
        private const string DOC_ENTITY = "Document";

        /// <summary>
        /// Attribute keys read from CDmsEntity.Attributes; ATTR_RETENTIONLABEL contains a space and
        /// is looked up exactly as written, unlike the lowercased user field names.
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
        private const string ATTR_RETENTIONLABEL = "Retention Label";

        /// <summary>
        /// Numeric values compared against IParameterValue.DataType in ProcessParameters; the cast
        /// there depends on these numbers, so they must not be renumbered.
        /// </summary>
        private enum EnumParameterDataType
        {
            dtText = 1,
            dtNumber = 2,
            dtBoolean = 3,
            dtDate = 4,
            dtTime = 5,
            dtLookup = 6,
            dtDateTime = 9,
            DTINTEGER = 10
        }

        /// <summary>
        /// Null until the first Log call creates it; reused for the lifetime of this activity
        /// instance.
        /// </summary>
        private LogHelper.LogWrapper _logWrapper;

        /// <summary>
        /// No setup is needed, because Execute obtains the service and context itself on every run.
        /// </summary>
        void IActivityRuntime.Initialize(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext)
        {
            return;
        }

        /// <summary>
        /// Reports the composite task as completed at once, without inspecting the composite
        /// context or output.
        /// </summary>
        EnumCompositeTaskStatus IActivityRuntime.EvaluateCompositeTask(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext, ITaskContext vCompositeTaskOutput)
        {
            return EnumCompositeTaskStatus.ctsCompleted;
        }

        /// <summary>
        /// Returns tsCompleted whenever it returns normally, whether or not a value was found.
        /// Missing service, no parameters, a non-"dms.object" parameter, a null value, dbid -1 or
        /// an unknown entity type all skip the lookup, and VALUE then keeps whatever it held
        /// before.
        /// </summary>
        EnumTaskStatus IActivityRuntime.Execute(IRuntime vRuntime, ITaskContext vTaskContext)
        {
            Log(LogHelper.LogType.Trace, null, null, "BEGIN");
            CDmsService dmsService = null;
            IProcessInstanceContext context = null;
            IParameterValue param = null;
            System.Xml.XmlDocument xmldoc = null;
            var entityType = string.Empty;
            int dbId;
            var entityPath = string.Empty;
            int entityDbType = 0;
            CCredentials credentials = null;
            // The service is fetched by name; if it is absent, control falls straight through to
            // the summary log at the end.
            IService svc = vRuntime.GetService("DmsService");
            if (svc != null)
            {
                // Needed here for both the log line and the parameter list; ProcessParameters
                // fetches its own copy by the same ProcessID.
                context = vRuntime.GetProcessInstanceContext(vTaskContext.ProcessID);

                Log(LogHelper.LogType.Debug, null, null, "Process Name {0} started on {1} by {2}",
                    context.ProcessName, context.StartedOn, context.InitiatorName);
                
                // Only the parameter at index 0 is examined; any further parameters are ignored.
                if (context.Parameters.Count > 0)
                {
                    param = context.Parameters.Item(0);

                    // The lookup type is compared after lowercasing, so "DMS.Object" matches as
                    // well.
                    if (param.LookupType.ToLower() == "dms.object")
                    {
                        if (param.IsNull == false)
                        {
                            // The cast assumes the "DmsService" service is a CDmsService; a
                            // different implementation would throw InvalidCastException here.
                            dmsService = (CDmsService)svc;
                            xmldoc = new System.Xml.XmlDocument();
                            // The parameter value is XML whose dmsobject element carries the
                            // entitytype, dbid, dbpath and dbtype attributes; the helpers later
                            // search the same document for their lists (documents, stack,
                            // recordserieslist).
                            xmldoc.LoadXml(Convert.ToString(param.Value));

                            // "//dmsobject" takes the first match anywhere in the XML.
                            // GetNamedItem returns null for a missing attribute, so an absent
                            // entitytype, dbid, dbpath or dbtype fails here with a
                            // NullReferenceException before any database is opened.
                            System.Xml.XmlNode dmsObjectNode = xmldoc.SelectSingleNode("//dmsobject");
                            entityType = dmsObjectNode.Attributes.GetNamedItem("entitytype").InnerText;
                            dbId = Convert.ToInt32(dmsObjectNode.Attributes.GetNamedItem("dbid").InnerText);
                            entityPath = dmsObjectNode.Attributes.GetNamedItem("dbpath").InnerText;
                            entityDbType = Convert.ToInt32(dmsObjectNode.Attributes.GetNamedItem("dbtype").InnerText);

                            // A dbid of -1 means no database is opened and no helper runs.
                            if (dbId != -1)
                            {
                                // A fresh, empty CCredentials is passed to OpenDB for each run,
                                // and the local reference is dropped right after.
                                credentials = new CCredentials();
                                dmsService.OpenDB(dbId, credentials);
                                credentials = null;
                                // Everything that talks to the open database sits inside this try,
                                // so CloseDB pairs with OpenDB even when a helper throws.
                                try
                                {

                                // Check if the field name is a parameter field name
                                if (Convert.ToString(vTaskContext.Properties.Item("FIELDNAME").Value).StartsWith("process."))
                                {
                                    // The "process." prefix is checked first and is
                                    // case-sensitive, so "process.InvoiceNo" reads the workflow
                                    // parameter even when the XML describes a document; the
                                    // database is still opened and closed around it.
                                    this.ProcessParameters(vRuntime, vTaskContext);
                                }
                                else if (string.Compare(entityType, "document", true) == 0)
                                {
                                    // Entity types are compared case-insensitively; any type other
                                    // than document, stackitem or recordseries writes nothing.
                                    this.ProcessDocument(xmldoc, dmsService, vTaskContext);
                                }
                                else if (string.Compare(entityType, "stackitem", true) == 0)
                                {
                                    this.ProcessStack(xmldoc, dmsService, vTaskContext);
                                }
                                else if (string.Compare(entityType, "recordseries", true) == 0)
                                {
                                    this.ProcessRecordSeries(xmldoc, dmsService, vTaskContext);
                                }
                                }
                                finally
                                {
                                    // Runs after any helper, including one that threw, so the
                                    // connection opened at OpenDB is always released.
                                    dmsService.CloseDB();
                                }
                            }
                        }
                        param = null;
                    }
                }
            }
            // Runs on every path, including skipped ones, and reads VALUE back, so it logs
            // whatever the helpers left there; context uses ?. because it stays null when the
            // service was not found.
            Log(LogHelper.LogType.Info, null, null, $"WkfInstanceName={context?.ProcessName}|WkfInstanceID={context?.ProcessID}|Activity={nameof(GetFieldValue)}({vTaskContext.Properties.Item("NAME").Value})|User={vTaskContext.ResourceName}|Field Name={vTaskContext.Properties.Item("FIELDNAME").Value}|Field Value={vTaskContext.ParameterValues.Item("VALUE").Value}");
            Log(LogHelper.LogType.Debug, null, null, "Result: {0}", EnumTaskStatus.tsCompleted);
            Log(LogHelper.LogType.Trace, null, null, "END");
            return EnumTaskStatus.tsCompleted;
        }

        /// <summary>
        /// Resolves "process.&lt;name&gt;" against the running process's parameters and writes a
        /// string to VALUE. It writes an empty string when the parameter is missing or null.
        /// </summary>
        private void ProcessParameters(IRuntime poRuntime, ITaskContext poTaskContext)
        {
            IParameterValue param = null;
            IProcessInstanceContext context = poRuntime.GetProcessInstanceContext(poTaskContext.ProcessID);
            // the parameter is named by the field name after "process."
            string sParamName = Convert.ToString(poTaskContext.Properties.Item("FIELDNAME").Value).Substring("process.".Length);

            if (context.Parameters.Exist(sParamName))
            {
                if (context.Parameters.Item(sParamName).IsNull == false)
                {
                    param = context.Parameters.Item(sParamName);

                    // The parameter's DataType is cast to the local enum. dtDate, dtTime, dtLookup
                    // and any unlisted code match no case and leave VALUE unchanged.
                    switch ((EnumParameterDataType)param.DataType)
                    {
                        case EnumParameterDataType.dtText:
                            poTaskContext.ParameterValues.Item("VALUE").Value = Convert.ToString(param.Value);
                            break;
                       
                        case EnumParameterDataType.dtNumber:
                            // The value goes through double and back to text with current-culture
                            // formatting, so a stored 12.50 becomes "12.5".
                            poTaskContext.ParameterValues.Item("VALUE").Value = Convert.ToDouble(param.Value).ToString();
                            break;

                        case EnumParameterDataType.DTINTEGER:
                            // Convert.ToInt32 rounds a fractional value to the nearest even
                            // integer, so 2.5 becomes "2" and 3.5 becomes "4".
                            poTaskContext.ParameterValues.Item("VALUE").Value = Convert.ToInt32(param.Value).ToString();
                            break;

                        case EnumParameterDataType.dtBoolean:
                            poTaskContext.ParameterValues.Item("VALUE").Value = Convert.ToString(param.Value);
                            break;

                        case EnumParameterDataType.dtDateTime:
                            poTaskContext.ParameterValues.Item("VALUE").Value = Convert.ToString(param.Value);
                            break;
                    }
                    param = null;

                }
                else
                {
                    // A parameter that exists but is null gives an empty string, the same result
                    // as a missing one.
                    poTaskContext.ParameterValues.Item("VALUE").Value = "";
                }
            }
            else
            {
                poTaskContext.ParameterValues.Item("VALUE").Value = "";
            }
        }

        /// <summary>
        /// Reads the field from each document listed under the XML's documents element. The field
        /// comes from the document itself, or from its parent data entity when the field name has a
        /// prefix other than "self.".
        /// </summary>
        private void ProcessDocument(System.Xml.XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext)
        {
            Log(LogHelper.LogType.Trace, null, null, "BEGIN");
            CDmsEntity dmsent = null;
            IAttribute attr = null;
            int documentId = 0;
            int dataEntityId = 0;
            string fieldname = string.Empty;

            // Without a documents element, the method returns before writing VALUE.
            System.Xml.XmlNode documentsNode = poxmldoc.SelectSingleNode("//documents");
            if (documentsNode == null) {
                return;
            }

            // One lookup object is reused and overwritten for every query in the loop, so each
            // query must set all three of EntityID, EntityType and EntityTypeCode.
            CLookup lookup = new CLookup();
            foreach (System.Xml.XmlNode node in documentsNode.ChildNodes)
            {
                // Each child node must carry an integer id attribute; a missing or non-numeric id
                // throws here.
                documentId = Convert.ToInt32(node.Attributes.GetNamedItem("id").InnerText);
                lookup.EntityID = documentId;
                lookup.EntityType = DOC_ENTITY;
                // A negative id marks a draft, so the first load uses ETC_DRAFT instead of
                // ETC_DOCUMENT.
                lookup.EntityTypeCode = (documentId < 0) ? modAppConstatns.ETC_DRAFT : modAppConstatns.ETC_DOCUMENT;
                dmsent = poDmsService.GetDocEntityByID(lookup);

                if (dmsent != null)
                {
                    // The field name is lowercased and trimmed, so attributes are looked up by
                    // their lowercase key; e.g. "  Self.Amount " becomes "self.amount".
                    fieldname = Convert.ToString(poTaskContext.Properties.Item("FIELDNAME").Value).ToLower().Trim();
                    Log(LogHelper.LogType.Debug, null, null, "Get value of field: {0}", fieldname);
                    // "self.x" or a name with no dot reads from the document; any other dotted
                    // name, such as "parent.x", reads from the parent data entity.
                    if ((fieldname.ToLower().StartsWith("self.") || fieldname.ToLower().IndexOf(".") < 0))
                    {
                        // When DocTypeCode is anything other than 2, the document is loaded again
                        // using its own type code, so that code's attributes become available.
                        if (Convert.ToDouble(dmsent.Attributes[ATTR_DOCTYPE].Value) != 2)
                        {
                            lookup.EntityID = documentId;
                            lookup.EntityType = DOC_ENTITY;
                            // Drafts use the negated code; e.g. id -7 with DocTypeCode 15 gives
                            // EntityTypeCode -15, while id 7 gives 15.
                            lookup.EntityTypeCode =
                                (documentId < 0)
                                    ?
                                    (-1 * Convert.ToInt32(
                                            dmsent.Attributes[ATTR_DOCTYPE].Value))
                                    :
                                    (Convert.ToInt32(dmsent.Attributes[ATTR_DOCTYPE].Value));
                            dmsent = poDmsService.GetDocEntityByID(lookup);
                        }
                    }
                    else
                    {
                        // If the parent id is null, dmsent stays the document itself, so a
                        // prefixed field is then read from the document.
                        if (dmsent.Attributes[ATTR_DATAENTITY_ID].IsNullValue == false)
                        {
                            dataEntityId = Convert.ToInt32(dmsent.Attributes[ATTR_DATAENTITY_ID].Value);
                            lookup.EntityID = dataEntityId;
                            lookup.EntityType = DATA_ENTITY;
                            lookup.EntityTypeCode = Convert.ToInt32(dmsent.Attributes[ATTR_DATAENTITY_TYPE].Value);
                            // The parent is loaded with the type code stored on the document; a
                            // null result skips this node through the check below.
                            dmsent = poDmsService.GetDataEntityByID(lookup);                            
                        }
                    }

                    if (dmsent != null)
                    {
                        // Only the text before the first dot is removed, so "parent.amount" gives
                        // "amount" and "self.a.b" gives "a.b".
                        if (fieldname.IndexOf('.') >= 0)
                        {
                            fieldname = fieldname.Substring(fieldname.IndexOf('.') + 1);
                        }

                        Log(LogHelper.LogType.Debug, null, null, "EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", dmsent.TypeName, dmsent.Id, dmsent.TypeCode);

                        attr = dmsent.Attributes[fieldname];

                        // An unknown field throws, which aborts the loop and Execute; CloseDB
                        // still runs in Execute's finally.
                        if (attr == null)
                        {
                            Log(LogHelper.LogType.Error, null, null, string.Format("Field with name {0} does not exist.", fieldname));
                            throw new Exception(string.Format("Field with name {0} does not exist.", fieldname));
                        }

                        // Each listed type writes Convert.ToString of the value. Types outside
                        // these branches, such as enumerator attributes, leave VALUE as it was.
                        if (attr.IsNullValue == false)
                        {
                            Log(LogHelper.LogType.Debug, null, null, "Field value: {0}", attr.Value);

                            // Handle boolean data
                            if (attr.DataType == AttributeDataTypeEnum.BooleanAttributeType)
                            {
                                poTaskContext.ParameterValues.Item("VALUE").Value = Convert.ToString(attr.Value);
                            }

                            // Handle integer, float and double data
                            else if (attr.DataType == AttributeDataTypeEnum.IntegerAttributeType || attr.DataType == AttributeDataTypeEnum.DoubleAttributeType ||
                                attr.DataType == AttributeDataTypeEnum.FloatAttributeType)
                            {
                                poTaskContext.ParameterValues.Item("VALUE").Value = Convert.ToString(attr.Value);
                            }

                            // Handle time
                            else if (attr.DataType == AttributeDataTypeEnum.TimeAttributeType || attr.DataType == AttributeDataTypeEnum.TimeSpanAttributeType)
                            {
                                poTaskContext.ParameterValues.Item("VALUE").Value = Convert.ToString(attr.Value);
                            }

                            // Handle date, datetime and text data
                            else if (attr.DataType == AttributeDataTypeEnum.DatetimeAttributeType || attr.DataType == AttributeDataTypeEnum.VarChar || attr.DataType == AttributeDataTypeEnum.enumLARGETEXTATTR)
                            {
                                poTaskContext.ParameterValues.Item("VALUE").Value = Convert.ToString(attr.Value);
                            }
                        }
                        else
                        {
                            // A null attribute value clears VALUE; a later document in the loop
                            // can still overwrite it.
                            poTaskContext.ParameterValues.Item("VALUE").Value = "";
                            Log(LogHelper.LogType.Debug, null, null, "Field value: null");
                        }
                    }
                }
            }
            Log(LogHelper.LogType.Trace, null, null, "END");
        }

        /// <summary>
        /// Reads the field from each record series under recordserieslist, either directly or from
        /// the retention label the series points to ("parent." prefix); unlike the other helpers it
        /// writes no log entries.
        /// </summary>
        private void ProcessRecordSeries(System.Xml.XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext)
        {
            CDmsEntity dmsent = null;
            IAttribute attr = null;
            int recordSeriesId = 0;
            int recordSeriesTypeCode = 0;
            string fieldname = string.Empty;
            CEnumeratorAttribute enumAttr = null;

            // Without a recordserieslist element, the method returns before writing VALUE.
            System.Xml.XmlNode recordseriesNode = poxmldoc.SelectSingleNode("//recordserieslist");
            if (recordseriesNode == null)
            {
                return;
            }

            CLookup lookup = new CLookup();
            foreach (System.Xml.XmlNode node in recordseriesNode.ChildNodes)
            {
                // Each node needs both id and typecode attributes, and both are passed straight
                // into the lookup.
                recordSeriesId = Convert.ToInt32(node.Attributes.GetNamedItem("id").InnerText);
                recordSeriesTypeCode = Convert.ToInt32(node.Attributes.GetNamedItem("typecode").InnerText);
                lookup.EntityID = recordSeriesId;
                lookup.EntityType = RECORDSERIES_ENTITY;
                lookup.EntityTypeCode = recordSeriesTypeCode;
                dmsent = poDmsService.GetRecordSeriesById(lookup);

                if (dmsent != null)
                {
                    fieldname = Convert.ToString(poTaskContext.Properties.Item("FIELDNAME").Value).ToLower().Trim();

                    // A plain name or "self." reads the record series' own attribute.
                    if ((fieldname.ToLower().StartsWith("self.") || fieldname.ToLower().IndexOf(".") < 0))
                    {
                        if (fieldname.IndexOf('.') >= 0)
                        {
                            fieldname = fieldname.Substring(fieldname.IndexOf('.') + 1);
                        }

                        // The lowercased name must match the attribute key; a miss throws at once.
                        attr = dmsent.Attributes[fieldname];

                        if (attr == null)
                        {
                            throw new Exception(string.Format("Field with name {0} does not exist.", fieldname));
                        }

                        if (attr.IsNullValue == false)
                        {
                            // Handle boolean data
                            if (attr.DataType == AttributeDataTypeEnum.BooleanAttributeType)
                            {
                                poTaskContext.ParameterValues.Item("VALUE").Value = Convert.ToString(attr.Value);
                            }

                            // Handle integer, float and double data
                            else if (attr.DataType == AttributeDataTypeEnum.IntegerAttributeType || attr.DataType == AttributeDataTypeEnum.DoubleAttributeType ||
                                attr.DataType == AttributeDataTypeEnum.FloatAttributeType)
                            {
                                poTaskContext.ParameterValues.Item("VALUE").Value = Convert.ToString(attr.Value);
                            }

                            // Handle enumerator
                            else if (attr.DataType == AttributeDataTypeEnum.EnumeratorAttributeType)
                            {
                                // Enumerator attributes yield their Label text rather than the raw
                                // stored value, a case the document and stack helpers do not
                                // handle.
                                enumAttr = (CEnumeratorAttribute)attr;

                                poTaskContext.ParameterValues.Item("VALUE").Value = enumAttr.Label;
                            }

                            // Handle time
                            else if (attr.DataType == AttributeDataTypeEnum.TimeAttributeType || attr.DataType == AttributeDataTypeEnum.TimeSpanAttributeType)
                            {
                                poTaskContext.ParameterValues.Item("VALUE").Value = Convert.ToString(attr.Value);
                            }

                            // Handle date, datetime and text data
                            else if (attr.DataType == AttributeDataTypeEnum.DatetimeAttributeType || attr.DataType == AttributeDataTypeEnum.VarChar || attr.DataType == AttributeDataTypeEnum.enumLARGETEXTATTR)
                            {
                                poTaskContext.ParameterValues.Item("VALUE").Value = Convert.ToString(attr.Value);
                            }

                        }
                        else
                        {
                            // A null attribute value clears VALUE for this node.
                            poTaskContext.ParameterValues.Item("VALUE").Value = "";
                        }
                    }
                    // Handle Parent Retention Label fields
                    else if (fieldname.ToLower().StartsWith("parent."))
                    {
                        // The name always contains a dot here, so this strips "parent."; e.g.
                        // "parent.code" becomes "code".
                        if (fieldname.IndexOf('.') >= 0)
                        {
                            fieldname = fieldname.Substring(fieldname.IndexOf('.') + 1);
                        }

                        // Get the Retention Label
                        attr = dmsent.Attributes[ATTR_RETENTIONLABEL];
                        // A missing or empty retention label clears VALUE and moves on to the next
                        // record series node.
                        if (attr == null || attr.IsNullValue)
                        {
                            poTaskContext.ParameterValues.Item("VALUE").Value = "";
                            continue;
                        }

                        // The label attribute's value is taken as the retention label's integer
                        // id.
                        lookup.EntityID = Convert.ToInt32(attr.Value);
                        lookup.EntityType = RETENTIONLABEL_ENTITY;
                        lookup.EntityTypeCode = 57;
                        // dmsent is replaced by the label entity, so the field below is read from
                        // the label and not from the series.
                        dmsent = poDmsService.GetRetentionLabelById(lookup);
                        if (dmsent == null)
                        {
                            // The label could not be loaded, so VALUE is cleared and the loop
                            // continues.
                            poTaskContext.ParameterValues.Item("VALUE").Value = "";
                            continue;
                        }

                        // Get the field
                        attr = dmsent.Attributes[fieldname];

                        if (attr.IsNullValue == false)
                        {
                            // Handle boolean data
                            if (attr.DataType == AttributeDataTypeEnum.BooleanAttributeType)
                            {
                                poTaskContext.ParameterValues.Item("VALUE").Value = Convert.ToString(attr.Value);
                            }

                            // Handle integer, float and double data
                            else if (attr.DataType == AttributeDataTypeEnum.IntegerAttributeType || attr.DataType == AttributeDataTypeEnum.DoubleAttributeType ||
                                attr.DataType == AttributeDataTypeEnum.FloatAttributeType)
                            {
                                poTaskContext.ParameterValues.Item("VALUE").Value = Convert.ToString(attr.Value);
                            }

                            // Handle enumerator
                            else if (attr.DataType == AttributeDataTypeEnum.EnumeratorAttributeType)
                            {
                                // The label's enumerator attributes also resolve to their Label
                                // text.
                                enumAttr = (CEnumeratorAttribute)attr;

                                poTaskContext.ParameterValues.Item("VALUE").Value = enumAttr.Label;
                            }

                            // Handle time
                            else if (attr.DataType == AttributeDataTypeEnum.TimeAttributeType || attr.DataType == AttributeDataTypeEnum.TimeSpanAttributeType)
                            {
                                poTaskContext.ParameterValues.Item("VALUE").Value = Convert.ToString(attr.Value);
                            }

                            // Handle date, datetime and text data
                            else if (attr.DataType == AttributeDataTypeEnum.DatetimeAttributeType || attr.DataType == AttributeDataTypeEnum.VarChar || attr.DataType == AttributeDataTypeEnum.enumLARGETEXTATTR)
                            {
                                poTaskContext.ParameterValues.Item("VALUE").Value = Convert.ToString(attr.Value);
                            }

                        }
                        else
                        {
                            poTaskContext.ParameterValues.Item("VALUE").Value = "";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the field from each stack item under the stack element, either from the stack's
        /// own data entity or from the documents whose parent it is. When several documents match,
        /// each one overwrites VALUE in turn.
        /// </summary>
        private void ProcessStack(System.Xml.XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext)
        {
            Log(LogHelper.LogType.Trace, null, null, "BEGIN");
            CDmsEntity dmsent = null;
            IAttribute attr = null;
            int stackId = 0;
            int stackTypeCode = 0;
            string fieldname = string.Empty;
            CDmsQuery query = null;
            CDmsEntityCollection collection = null;

            // Without a stack element, the method returns before writing VALUE.
            System.Xml.XmlNode stackNode = poxmldoc.SelectSingleNode("//stack");
            if (stackNode == null)
            {
                return;
            }

            CLookup lookup = new CLookup();
            foreach (System.Xml.XmlNode node in stackNode.ChildNodes)
            {
                // Each node needs id and typecode; the stack item is loaded as a DataEntity with
                // that type code.
                stackId = Convert.ToInt32(node.Attributes.GetNamedItem("id").InnerText);
                stackTypeCode = Convert.ToInt32(node.Attributes.GetNamedItem("typecode").InnerText);

                lookup.EntityID = stackId;
                lookup.EntityType = DATA_ENTITY;
                lookup.EntityTypeCode = stackTypeCode;
                dmsent = poDmsService.GetDataEntityByID(lookup);

                if (dmsent != null)
                {
                    Log(LogHelper.LogType.Debug, null, null, "EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", dmsent.TypeName, dmsent.Id, dmsent.TypeCode);
                    fieldname = Convert.ToString(poTaskContext.Properties.Item("FIELDNAME").Value).ToLower().Trim();
                    Log(LogHelper.LogType.Debug, null, null, "FieldName: {0}", fieldname);
                    // A plain name or "self." reads the data entity's own attribute, with the same
                    // type handling as the document helper.
                    if ((fieldname.ToLower().StartsWith("self.") || fieldname.ToLower().IndexOf(".") < 0))
                    {
                        if (fieldname.IndexOf('.') >= 0)
                        {
                            fieldname = fieldname.Substring(fieldname.IndexOf('.') + 1);
                        }

                        attr = dmsent.Attributes[fieldname];
                        if (attr == null)
                        {
                            Log(LogHelper.LogType.Error, null, null, string.Format("Field with name {0} does not exist.", fieldname));
                            throw new Exception(string.Format("Field with name {0} does not exist.", fieldname));
                        }

                        // A non-null value is written only for the listed data types; other types
                        // leave VALUE unchanged.
                        if (attr.IsNullValue == false)
                        {
                            Log(LogHelper.LogType.Debug, null, null, "Field value: {0}", attr.Value);

                            // Handle boolean data
                            if (attr.DataType == AttributeDataTypeEnum.BooleanAttributeType)
                            {
                                poTaskContext.ParameterValues.Item("VALUE").Value = Convert.ToString(attr.Value);
                            }

                            // Handle integer, float and double data
                            else if (attr.DataType == AttributeDataTypeEnum.IntegerAttributeType || attr.DataType == AttributeDataTypeEnum.DoubleAttributeType ||
                                attr.DataType == AttributeDataTypeEnum.FloatAttributeType)
                            {
                                poTaskContext.ParameterValues.Item("VALUE").Value = Convert.ToString(attr.Value);
                            }

                            // Handle time
                            else if (attr.DataType == AttributeDataTypeEnum.TimeAttributeType || attr.DataType == AttributeDataTypeEnum.TimeSpanAttributeType)
                            {
                                poTaskContext.ParameterValues.Item("VALUE").Value = Convert.ToString(attr.Value);
                            }

                            // Handle date, datetime and text data
                            else if (attr.DataType == AttributeDataTypeEnum.DatetimeAttributeType || attr.DataType == AttributeDataTypeEnum.VarChar || attr.DataType == AttributeDataTypeEnum.enumLARGETEXTATTR)
                            {
                                poTaskContext.ParameterValues.Item("VALUE").Value = Convert.ToString(attr.Value);
                            }
                        }
                        else
                        {
                            // A null value clears VALUE; a later stack node can still overwrite
                            // it.
                            poTaskContext.ParameterValues.Item("VALUE").Value = "";
                            Log(LogHelper.LogType.Debug, null, null, "Field value: null");
                        }
                    }
                    else
                    {
                        // Any other dotted prefix (for example "child.amount") is stripped and the
                        // field is read from the documents below this stack item.
                        if (fieldname.IndexOf('.') >= 0)
                        {
                            fieldname = fieldname.Substring(fieldname.IndexOf('.') + 1);
                        }


                        // Since the document is the parent - search for it
                        query = new CDmsQuery();
                        // The query selects documents whose ParentDataEntityObjectID and
                        // ParentDataEntityTypeCode equal this stack's id and typecode; the numbers
                        // are concatenated straight into the query XML, and maxrows is -1.
                        query.QueryString = "<query entity=\"tblDocument\" maxrows=\"-1\" distinctmode=\"0\" columnset=\"0\"><columnset/><criteria><conditionexpression logicaloperator=\"1\"><conditionexpressions/><conditions><condition attributename=\"ParentDataEntityObjectID\" attributetype= \"0\" operator=\"1\" valuetype=\"0\" valuedatatype = \"2\" >" + stackId.ToString() + "</condition><condition attributename=\"ParentDataEntityTypeCode\" attributetype= \"0\" operator=\"1\" valuetype=\"0\" valuedatatype = \"2\" >" + stackTypeCode.ToString() + "</condition></conditions></conditionexpression></criteria><joins/><orderby/><parameters/></query>";
                        // A fresh query object is built for each stack node, because the criteria
                        // depend on stackId and stackTypeCode.
                        collection = poDmsService.GetMultipleDocEntities(query);
                        query = null;

                        // With no matching documents, nothing is written for this stack node.
                        if (collection.Count > 0)
                        {
                            foreach (CDmsEntity docEnt in collection)
                            {
                                // Each document's DocTypeCode is read so that it can be reloaded
                                // with its full type-specific attributes.
                                attr = docEnt.Attributes[ATTR_DOCTYPE];

                                lookup.EntityID = docEnt.Id;
                                lookup.EntityType = DOC_ENTITY;
                                // Drafts have negative ids and use the negated type code; e.g. id
                                // -3 with DocTypeCode 8 gives -8.
                                lookup.EntityTypeCode = lookup.EntityID < 0 ? -1 * Convert.ToInt32(attr.Value) : Convert.ToInt32(attr.Value);
                                dmsent = poDmsService.GetDocEntityByID(lookup);

                                Log(LogHelper.LogType.Debug, null, null, "EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", dmsent.TypeName, dmsent.Id, dmsent.TypeCode);

                                // The same lowercased name is looked up on every document, and the
                                // first document missing it throws and ends the run.
                                attr = dmsent.Attributes[fieldname];
                                if (attr == null)
                                {
                                    Log(LogHelper.LogType.Error, null, null, string.Format("Field with name {0} does not exist.", fieldname));
                                    throw new Exception(string.Format("Field with name {0} does not exist.", fieldname));
                                }

                                if (attr.IsNullValue == false)
                                {
                                    Log(LogHelper.LogType.Debug, null, null, "Field value: {0}", attr.Value);

                                    // Handle boolean data
                                    if (attr.DataType == AttributeDataTypeEnum.BooleanAttributeType)
                                    {
                                        poTaskContext.ParameterValues.Item("VALUE").Value = Convert.ToString(attr.Value);
                                    }

                                    // Handle integer, float and double data
                                    if (attr.DataType == AttributeDataTypeEnum.IntegerAttributeType || attr.DataType == AttributeDataTypeEnum.DoubleAttributeType ||
                                        attr.DataType == AttributeDataTypeEnum.FloatAttributeType)
                                    {
                                        // Each matching document overwrites VALUE, so the result
                                        // is the value from the last document the query returns.
                                        poTaskContext.ParameterValues.Item("VALUE").Value = Convert.ToString(attr.Value);
                                    }

                                    // Handle time
                                    else if (attr.DataType == AttributeDataTypeEnum.TimeAttributeType || attr.DataType == AttributeDataTypeEnum.TimeSpanAttributeType)
                                    {
                                        poTaskContext.ParameterValues.Item("VALUE").Value = Convert.ToString(attr.Value);
                                    }

                                    // Handle date, datetime and text data
                                    else if (attr.DataType == AttributeDataTypeEnum.DatetimeAttributeType || attr.DataType == AttributeDataTypeEnum.VarChar || attr.DataType == AttributeDataTypeEnum.enumLARGETEXTATTR)
                                    {
                                        poTaskContext.ParameterValues.Item("VALUE").Value = Convert.ToString(attr.Value);
                                    }
                                }
                                else
                                {
                                    // A null value on one document clears VALUE, but a later
                                    // document in the collection can set it again.
                                    poTaskContext.ParameterValues.Item("VALUE").Value = "";
                                    Log(LogHelper.LogType.Debug, null, null, "Field value: null");
                                }
                                // Cleared so that the next document starts from fresh references.
                                attr = null;
                                dmsent = null;
                            }
                        }
                        collection = null;
                    }
                }
            }

            Log(LogHelper.LogType.Trace, null, null, "END");
        }

        /// <summary>
        /// Every logging call in the class goes through here. Because args is a params array,
        /// callers that pass no extra arguments get an empty array, and the formatted overload is
        /// then used.
        /// </summary>
        private void Log(LogHelper.LogType pLogType, IDictionary<object, object> pExtendedColumns, Exception pException, string pMessage, params object[] args)
        {
            if (_logWrapper == null)
            {
                // The wrapper is built on first use with fixed constructor arguments, and every
                // later call reuses it.
                _logWrapper = new LogHelper.LogWrapper("000000", "WorkflowSDK", "");
            }

            if (args != null)
            {
                _logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage, args);
            }
            else
            {
                // Reached only when a caller passes null explicitly for args.
                _logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage);
            }
        }
        
    }
}
