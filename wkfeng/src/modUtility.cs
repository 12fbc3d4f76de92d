/*
 * Loads workflow objects by ID through data providers taken from an IWkfDataHandler, and renders
 * task parameters as an XML or JSON payload. The single-object loaders ask a provider for rows,
 * move the iterator to the first one, wrap it in a CLoadFromDataset and pass it to a new object's
 * ISerializable.Deserialize; they return null when nothing is found. The process-task loader does
 * the same with a CLoadFromList over all rows. The parameter method writes every row through an
 * XmlWriter into a StringBuilder and can convert the text with Newtonsoft. No state is kept
 * between calls.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Newtonsoft.Json;

namespace wkfeng
{
    using WkfHelper;

    internal static class modUtility
    {
        /// <summary>
        /// T and Z are not format specifiers, so they are copied literally between and after the
        /// date and time parts.
        /// </summary>
        internal const string DEFAULT_DATETIME_FORMAT = "yyyy-MM-ddTHH:mm:ssZ";

        /// <summary>
        /// Reads the task row for plTaskID and deserializes it into a new CTask. Returns null when
        /// the provider gives no rows; if several come back, only the first is used.
        /// </summary>
        internal static ISerializable RetriveTask(IWkfDataHandler poDataHandler, int plTaskID)
        {
            ISerializable oTask = null;
            CLoadFromDataset oArgument = null;
            IListIterator oIterator;
            oIterator = ((IActivityInstanceDP)poDataHandler.GetDataSource(DataSourceEnum.dsActivityInstance)).GetTaskByID(plTaskID);
            if (oIterator.Count() > 0)
            {
                // Reset then GetNext places the iterator on the first row; CurrentItem is read
                // only after that move.
                oIterator.Reset();
                oIterator.GetNext();
                
                oArgument = new CLoadFromDataset();
                oArgument.ListItem = oIterator.CurrentItem();
                CTask poTask = new CTask();
                ((ISerializable)poTask).Deserialize(poDataHandler, oArgument);
                oTask = poTask;
                oArgument = null;
            }
            return oTask;
        }

        /// <summary>
        /// Same load pattern as RetriveTask, for a workitem row typed as CWorkitem.
        /// </summary>
        internal static CWorkitem RetriveWorkitem(IWkfDataHandler poDataHandler, int plWorkitemID)
        {
            CWorkitem oWorkitem = null;
            CLoadFromDataset oArgument = null;
            IListIterator oIterator;
            oIterator = ((IWorkitemsDP)poDataHandler.GetDataSource(DataSourceEnum.dsWorkitems)).GetWorkItemByID(plWorkitemID);
            if (oIterator.Count() > 0)
            {
                oIterator.Reset();
                oIterator.GetNext();
                
                oArgument = new CLoadFromDataset();
                oArgument.ListItem = oIterator.CurrentItem();
                CWorkitem poWorkitem = new CWorkitem();
                ((ISerializable)poWorkitem).Deserialize(poDataHandler, oArgument);
                oWorkitem = poWorkitem;
                oArgument = null;
            }
            return oWorkitem;
        }

        /// <summary>
        /// Loads the workitem row and builds a CTaskContext from it only when its State passes the
        /// tests below. Otherwise, or when no row exists, it returns null.
        /// </summary>
        internal static ISerializable RetriveTaskContext(IWkfDataHandler poDataHandler, int plWorkitemID, int plTaskIndex)
        {
            ISerializable oTask = null;
            CLoadFromDataset oArgument = null;
            IListIterator oIterator;
            EnumWorkitemState eWorkitemState = 0;
            oIterator = ((IWorkitemsDP)poDataHandler.GetDataSource(DataSourceEnum.dsWorkitems)).GetWorkItemByID(plWorkitemID);
            if (oIterator.Count() > 0)
            {
                oIterator.Reset();
                oIterator.GetNext();
                // The explicit cast unboxes, so State must come back boxed as the enum's
                // underlying integer type, or the cast throws InvalidCastException.
                eWorkitemState = (EnumWorkitemState)oIterator.CurrentItem().GetValue("State");

                // Only support retrieval of task context
                // of workitems that do not have error state
                if ((eWorkitemState == EnumWorkitemState.wsOpenSuspended) ||
                    (eWorkitemState == EnumWorkitemState.wsOpenAcknowledge) ||
                    (eWorkitemState == EnumWorkitemState.wsOpenRunning) ||
                    ((eWorkitemState & EnumWorkitemState.wsClose) == EnumWorkitemState.wsClose))
                {
                    // Reached for open-suspended, open-acknowledge and open-running, or for any
                    // state whose close bits are all set.
                    oArgument = new CLoadFromDataset();
                    oArgument.ListItem = oIterator.CurrentItem();
                    CTaskContext poTask = new CTaskContext();
                    ((ISerializable)poTask).Deserialize(poDataHandler, oArgument);
                    oTask = poTask;
                    oArgument = null;
                }
            }
            return oTask;
        }

        /// <summary>
        /// Same single-row pattern, for a process row deserialized into CProcess.
        /// </summary>
        internal static ISerializable RetriveProcess(IWkfDataHandler poDataHandler, int piProcessID)
        {
            ISerializable oProcess = null;
            CLoadFromDataset oArgument = null;
            IListIterator oIterator;

            oIterator = ((IProcInstanceDP)poDataHandler.GetDataSource(DataSourceEnum.dsProcessInstance)).GetProcessByID(piProcessID);
            if (oIterator.Count() > 0)
            {
                oIterator.Reset();
                oIterator.GetNext();

                oArgument = new CLoadFromDataset();
                oArgument.ListItem = oIterator.CurrentItem();
                CProcess poProcess = new CProcess();
                ((ISerializable)poProcess).Deserialize(poDataHandler, oArgument);
                oProcess = poProcess;
                oArgument = null;
            }
            return oProcess;

        }

        /// <summary>
        /// Builds a one-condition query, FKProcInstanceID equal to plProcessID, and loads the
        /// matching task rows through the filter XML. Deserializes the whole iterator into a
        /// CTaskCollection, which is returned even when no rows match.
        /// </summary>
        internal static ISerializable RetriveTasksForProcess(IWkfDataHandler poDataHandler, int plProcessID)
        {
            CLoadFilterArg oArgument = null;
            CLoadFromList oList = null;
            IListIterator oIterator;
            CQuery oQuery = new CQuery();
            oQuery.Criteria = new CConditionExpression();
            CCondition oCond = new CCondition();
            oCond.AttributeName = "FKProcInstanceID";
            oCond.Operator = ConditionOperatorEnum.dcoEqualto;
            oCond.Value = plProcessID;
            oQuery.Criteria.Conditions.Add(oCond);
                
            oArgument = new CLoadFilterArg();
            oArgument.Query = oQuery;
            oIterator = ((IActivityInstanceDP)poDataHandler.GetDataSource(DataSourceEnum.dsActivityInstance)).Load(oArgument.FilterXML());

            oList = new CLoadFromList();
            oList.List = oIterator;
            CTaskCollection poTaskCollection = new CTaskCollection();
            ((ISerializable)poTaskCollection).Deserialize(poDataHandler, oList);

            return poTaskCollection;
        }
        
        /// <summary>
        /// Hands the ID straight to the task-parameter provider with the flag set to true and
        /// returns its iterator unread.
        /// </summary>
        internal static IListIterator RetriveActivityInstanceDataForActivityInstances(IWkfDataHandler poDataHandler, Int32 piActivityInstanceID)
        {
            return ((ITaskParamsDP)poDataHandler.GetDataSource(DataSourceEnum.dsTaskParamsData)).GetActivityInstanceData(piActivityInstanceID, true);
        }
        
        // BPM10176 - For Flex soapcalls, we need get back xml or json payload for Activity Params
        // outputFormat = {xml|json}
        internal static string RetriveActivityInstanceDataForActivityInstances(IWkfDataHandler poDataHandler, CQuery poQuery, string pOutputFormat = "xml")
        {
            // Writes every row the query returns as a workitemparameter element inside
            // response/workitemparameters, followed by a summary element. Returns that XML, or its
            // JSON conversion when pOutputFormat is exactly "json" (case-sensitive); any other
            // value yields XML.
            IListIterator oIterator;
            Int32 iResults = 0;
            oIterator = ((ITaskParamsDP)poDataHandler.GetDataSource(DataSourceEnum.dsTaskParamsData)).GetActivityInstanceData(poQuery.ToXML(), true);
            
            StringBuilder sWriterBuffer = new StringBuilder();
            XmlWriterSettings writerSettings = new XmlWriterSettings();
            writerSettings.Encoding = Encoding.UTF8;
            writerSettings.Indent = true;
            // Fragment conformance means the writer emits no XML declaration of its own.
            writerSettings.ConformanceLevel = ConformanceLevel.Fragment;
            XmlWriter oWriter = XmlWriter.Create(sWriterBuffer, writerSettings);

            oWriter.WriteStartElement("response");
            
            oWriter.WriteStartElement("workitemparameters");
            
            if (oIterator.Count() > 0)
            {
                oIterator.Reset();
                while (oIterator.GetNext())
                {
                    IListItem oListItem = oIterator.CurrentItem();
                    // The template and instance attribute flags are ORed, so a value counts as set
                    // if either carries paValueSet.
                    Int32 iCombinedAttribute = System.Convert.ToInt32(oListItem.GetValue("TemplateAttributes")) | System.Convert.ToInt32(oListItem.GetValue("Attributes"));
                    
                    oWriter.WriteStartElement("workitemparameter");
                    
                    oWriter.WriteStartElement("oid");
                    oWriter.WriteValue(System.Convert.ToString(oListItem.GetValue("AIParameterID")));
                    oWriter.WriteEndElement();
                    
                    oWriter.WriteStartElement("displayname");
                    oWriter.WriteValue(System.Convert.ToString(oListItem.GetValue("DisplayName")));
                    oWriter.WriteEndElement();

                    oWriter.WriteStartElement("datatype");
                    oWriter.WriteValue(System.Convert.ToString(oListItem.GetValue("DataType")));
                    oWriter.WriteEndElement();

                    oWriter.WriteStartElement("datatypevalue");
                    // datatypevalue always holds the integer form via Convert.ToInt32, whatever
                    // type the stored DataType value has.
                    oWriter.WriteValue(System.Convert.ToString(System.Convert.ToInt32(oListItem.GetValue("DataType"))));
                    oWriter.WriteEndElement();
                    
                    oWriter.WriteStartElement("max");
                    // A null Max, Min or TaskIndex becomes "0", since Convert.ToInt32 maps a null
                    // object to 0.
                    oWriter.WriteValue(System.Convert.ToString(System.Convert.ToInt32(oListItem.GetValue("Max"))));
                    oWriter.WriteEndElement();
                    
                    oWriter.WriteStartElement("min");
                    oWriter.WriteValue(System.Convert.ToString(System.Convert.ToInt32(oListItem.GetValue("Min"))));
                    oWriter.WriteEndElement();
                    
                    oWriter.WriteStartElement("taskindex");
                    oWriter.WriteValue(System.Convert.ToString(System.Convert.ToInt32(oListItem.GetValue("TaskIndex"))));
                    oWriter.WriteEndElement();

                    oWriter.WriteStartElement("name");
                    oWriter.WriteValue(System.Convert.ToString(oListItem.GetValue("ParameterName")));
                    oWriter.WriteEndElement();
 
                    oWriter.WriteStartElement("parametertype");
                    oWriter.WriteValue(System.Convert.ToString(oListItem.GetValue("ParameterType")));
                    oWriter.WriteEndElement();
 
                    oWriter.WriteStartElement("parametertypevalue");
                    oWriter.WriteValue(System.Convert.ToString(System.Convert.ToInt32(oListItem.GetValue("ParameterType"))));
                    oWriter.WriteEndElement();
 
                    oWriter.WriteStartElement("activityinstanceid");
                    oWriter.WriteValue(System.Convert.ToString(oListItem.GetValue("ActivityInstanceID")));
                    oWriter.WriteEndElement();

                    oWriter.WriteStartElement("value");
                    if ((iCombinedAttribute & (int)modEnumerator.AttributesEnum.paValueSet) != 0)
                    {
                        // This cast unboxes directly, so DataType must be boxed as an int, unlike
                        // the Convert.ToInt32 calls above.
                        DataTypeEnum eDataType = (DataTypeEnum)(int)oListItem.GetValue("DataType");
                        string sValue = string.Empty;
                        if (eDataType == DataTypeEnum.dtText || eDataType == DataTypeEnum.dtLookup)
                        {
                            // Text and lookup values come from TextValue, with null giving an
                            // empty string. Every other type reads NumericValue, and a null
                            // NumericValue leaves sValue empty.
                            sValue = oListItem.GetValue("TextValue")?.ToString() ?? "";
                        }
                        else if (oListItem.GetValue("NumericValue") != null)
                        {
                            // The number goes through decimal to double and is printed with the
                            // current culture's default double formatting.
                            sValue = ((double)System.Convert.ToDecimal(oListItem.GetValue("NumericValue"))).ToString();
                        }
                        
                        switch (eDataType)
                        {

                            case DataTypeEnum.dtBoolean:
                                // Booleans are stored as numbers, so "1" becomes "True" and "0"
                                // becomes "False"; an empty sValue stays empty.
                                if (!string.IsNullOrEmpty(sValue))
                                    sValue = Convert.ToBoolean(int.Parse(sValue)).ToString();
                                break;
                            //dtNumber: leave as is
                            //dtText: leave as is
                            case DataTypeEnum.dtDate:
                            case DataTypeEnum.dtTime:
                            case DataTypeEnum.dtDateTime:
                                // Date and time types hold an OLE Automation date in NumericValue;
                                // a null there converts to 0.0, the OLE Automation base date.
                                sValue = DateTime.FromOADate(System.Convert.ToDouble(oListItem.GetValue("NumericValue"))).ToString(DEFAULT_DATETIME_FORMAT);
                                break;
                        }
                        // Text and lookup values go out as CDATA so markup characters in them are
                        // kept verbatim; other types are written as escaped text.
                        if (eDataType == DataTypeEnum.dtText || eDataType == DataTypeEnum.dtLookup)
                            oWriter.WriteCData(sValue);
                        else
                            oWriter.WriteValue(sValue);
                    }
                    // A full end tag keeps the value element present as an explicit open and close
                    // pair even when no value was written.
                    oWriter.WriteFullEndElement();

                    oWriter.WriteEndElement(); //workitemparameter
                    
                    // Counts written rows for the summary's returned attribute.
                    iResults++;
                }

            }


            oWriter.WriteEndElement(); //workitemparameters

            oWriter.WriteStartElement("summary");
            oWriter.WriteAttributeString("listtype", "workitemparameters");
            oWriter.WriteAttributeString("listitemtype", "workitemparameter");
            // These are fixed constants; only returned varies with the row count.
            oWriter.WriteAttributeString("start_index", "1");
            oWriter.WriteAttributeString("max_results", "-1");
            oWriter.WriteAttributeString("returned", iResults.ToString());
            oWriter.WriteEndElement(); // summary

            oWriter.WriteEndElement(); // response
            
            // Flush and Close must run before reading the StringBuilder, or buffered output may be
            // missing from the payload.
            oWriter.Flush();
            oWriter.Close();
            
            string sPayload = sWriterBuffer.ToString();
            if(pOutputFormat == "json")
            {
                XmlDocument doc = new XmlDocument();
                // LoadXml needs a single root, which response provides.
                doc.LoadXml(sPayload);

                // Removes at most one declaration node; the break also stops the foreach right
                // after the removal changes the child list.
                foreach(XmlNode childNode in doc)
                {
                   if(childNode.NodeType == XmlNodeType.XmlDeclaration)
                   {
                       doc.RemoveChild(childNode);
                       break;
                   }
                }
                // get rid of XMLDeclaration element, because it's not supported by newtonsoft
                sPayload = JsonConvert.SerializeXmlNode(doc);
                
            }
            

            // In JSON, Newtonsoft turns a single workitemparameter into an object and two or more
            // into an array, so readers must accept both shapes.
            return sPayload;

        }

        /// <summary>
        /// Lazily yields items from the 1-based plStartIndex onward. The counter is incremented
        /// before the test, so 1 or less yields everything and 3 skips the first two. Each item is
        /// cast to T during enumeration and throws InvalidCastException if it is not one.
        /// </summary>
        private static IEnumerable<T> GetRange<T>(System.Collections.IEnumerable poSource, int plStartIndex)
        {
            int i = 0;
            foreach (T item in poSource)
            {
                if (++i >= plStartIndex)
                {
                    yield return item;
                }
            }
        }
    }
}
