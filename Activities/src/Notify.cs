using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Security;
using System.Xml;
using System.IO;
// Controlled Access
using wkflib;
using LibDmsSvr20;

namespace Activities
{
    public class Notify : IActivityRuntime
    {
        # region Member Variables

        private LogHelper.LogWrapper _logWrapper;
        /// <summary> Default Email ID value</summary>
        private const string DEFAULT_SYSTEM_RESOURCEEMAILID = "superadmin@mail.example";

        /// <summary> Default System ResourceType value</summary>
        /// USED IN CASE WHERE USERID IS USED AS "SENDTYPE" E.G. SUPERADMIN ADMIN
        private const string DEFAULT_SYSTEM_RESOURCETYPE = "System";
        private const string DEFAULT_SYSTEM_RESOURCEID = "0";
        private const string DEFAULT_SYSTEM_RESOURCENAME = "System";

        /// <summary> Attribute name of User ID</summary>
        private const string ATTR_USERID = "ID";

        /// <summary> Attribute name of User's primary group</summary>
        private const string ATTR_USERPRIMARYGROUP = "Primary Group";

        /// <summary> Attribute name of User Name</summary>
        private const string ATTR_USERNAME = "Name";

        /// <summary> Attribute name of User's full name</summary>
        private const string ATTR_USERFULLNAME = "Full Name";

        /// <summary> Attribute name of User's email ID</summary>
        private const string ATTR_USEREMAILID = "EmailID";

        /// <summary> Attribute name of User's title</summary>
        private const string ATTR_USERTITLE = "Title";

        /// <summary> Attribute name of User's first name</summary>
        private const string ATTR_USERFIRSTNAME = "First Name";

        /// <summary> Attribute name of User's last name</summary>
        private const string ATTR_USERLASTNAME = "Last Name";

        #endregion

        /// <summary> 
        /// Not Used
        /// </summary>
        /// <param name="vRuntime">Process Engine object</param>
        /// <param name="vCompositeTaskContext">Subflow Task object</param>
        void IActivityRuntime.Initialize(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext)
        {

        }

        /// <summary> 
        /// Not Used
        /// </summary>
        /// <param name="vRuntime"> Process Engine object </param>
        /// <param name="vCompositeTaskContext">Subflow task object</param>
        /// <param name="vCompositeTaskOutput">Subflow output object</param>
        /// <returns>Task Complete</returns>
        EnumCompositeTaskStatus IActivityRuntime.EvaluateCompositeTask(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext, ITaskContext vCompositeTaskOutput)
        {
            IProcessInstanceContext poPIContext = vRuntime.GetProcessInstanceContext(vCompositeTaskContext.ProcessID);
            Log(LogHelper.LogType.Transaction, null, null, string.Format("WkfInstanceName={0}|WkfInstanceID={1}|Activity={2}({3})|Action=End", poPIContext.ProcessName, poPIContext.ProcessID, "Notify", vCompositeTaskContext.Properties.Item("NAME").Value));
            // Log - End
            return EnumCompositeTaskStatus.Completed;
        }

        /// <summary> Activity Runitme. Steps.
        /// <list type="number">
        /// <item>Get the process context</item>
        /// <item>Get the properties of current task</item>
        /// <item>Read the xml of Notify Users</item>
        /// <item>Get the Notification service</item>
        /// <item>Get the message body. If it is template based, replace template values with Task values</item>
        /// <item>If MessageBody has new lines, convert them in html compatible format i.e </item>
        /// <item>Get Mode. If Mode = EMAIL, send email. Else only internal message</item>
        /// </list>
        /// </summary>
        /// <param name="poRuntime">Process Engine Object</param>
        /// <param name="poTaskContext">Notify taskcontext object</param>
        /// <returns>Task Runtime Status - 0 for OK return</returns>
        EnumTaskStatus IActivityRuntime.Execute(IRuntime poRuntime, ITaskContext poTaskContext)
        {
            Log(LogHelper.LogType.FunctionBegin, null, null, "BEGIN");
            INotification poNotification = null;
            IConfigurationHandler poConfiguration = null;
            IParameterValue poAttachment = null;
            /// Internal Message
            IMessage poObjMessage = null;
            /// Email Message
            IMessage poEmailMessage = null;
            int psMsgID = 0;

            #region process context declaration

            var psMsgBody = string.Empty;
            string fullNotifMessBody = string.Empty;
            bool isTemplateMessageBody = false;

            #endregion

            /// Step 1.
            /// Get the process context
            IProcessInstanceContext poPIContext = poRuntime.GetProcessInstanceContext(poTaskContext.ProcessID);
            Log(LogHelper.LogType.Debug, null, null, "Process Name {0} started on {1} by {2}", poPIContext.ProcessName, poPIContext.StartedOn, poPIContext.InitiatorName);
            /// Step 2.
            /// Notify Users XML from Task Context.
            CResources psSenderList = GetSenderList(poRuntime, poPIContext, Convert.ToString(poTaskContext.Properties.Item("SENDER_LIST").Value).Trim());

            /// Step 3.
            /// Get Notification Service
            IService poNotificationService = poRuntime.GetService("NotificationService");
            if (poNotificationService != null)
            {
                Log(LogHelper.LogType.Debug, null, null, "Prepare internal message to be sent");
                poNotification = (INotification)poNotificationService;
                poConfiguration = (IConfigurationHandler)poRuntime.GetService("ConfigurationService");

                /// Step 4.
                /// Message Body and Subject are available in task inputs. Set In the Message Properties

                Log(LogHelper.LogType.Debug, null, null, "Fetching message body...");
                psMsgBody = (string)poTaskContext.Properties.Item("MESSAGE_BODY").Value;
                isTemplateMessageBody = IsTemplateBased(psMsgBody);
                Log(LogHelper.LogType.Debug, null, null, "Message body is template based: {0}", isTemplateMessageBody);

                foreach (CResource recipient in psSenderList)
                {
                    poObjMessage = poNotification.NewMessage();

                    // if message body has template values, it shall be evaluated here.
                    fullNotifMessBody = psMsgBody;
                    string previousNotifMessBody = null;
                    while (IsTemplateBased(fullNotifMessBody) && fullNotifMessBody != previousNotifMessBody)
                    {
                        previousNotifMessBody = fullNotifMessBody;
                        fullNotifMessBody = FormatTemplate(fullNotifMessBody, poRuntime, poTaskContext, ref poPIContext, recipient);
                    }
                    if (!string.IsNullOrEmpty(fullNotifMessBody) && !fullNotifMessBody.ToLower().Contains("<br>"))
                    {
                        /// File READ / Write are giving extrs length. so \r\n is again at end character.
                        fullNotifMessBody = fullNotifMessBody.Replace("\r\n", "<br>");
                    }
                    poObjMessage.MessageBody = fullNotifMessBody;
                    poObjMessage.Subject = (poTaskContext.Properties.Item("SUBJECT").Value != null) ? poTaskContext.Properties.Item("SUBJECT").Value.ToString() : String.Empty;
                    Log(LogHelper.LogType.Debug, null, null, "Message Subject: {0}", poObjMessage.Subject);
                    poObjMessage.SenderEmailId = poConfiguration.GetSettings("General", "AdminEmailId", DEFAULT_SYSTEM_RESOURCEEMAILID);
                    poObjMessage.SenderId = DEFAULT_SYSTEM_RESOURCEID;
                    poObjMessage.SenderType = DEFAULT_SYSTEM_RESOURCETYPE;
                    poObjMessage.SenderName = poConfiguration.GetSettings("General", "AdminName", DEFAULT_SYSTEM_RESOURCENAME);
                    poObjMessage.MessageType = 0;
                    if (!string.IsNullOrEmpty(fullNotifMessBody))
                    {
                        if (fullNotifMessBody.Contains("</") || fullNotifMessBody.Contains("<br>"))
                            poObjMessage.MessageType = 2;

                    }
                    poObjMessage.MessageDate = System.DateTime.Now;
                    poObjMessage.Direction = EnumMsgDirection.Outgoing;
                    poObjMessage.Priority = EnumMsgPriority.Normal;
                    // Attachment: should be added if required.
                    // Dealt with classes.
                    if (poPIContext.Parameters.Count > 0)
                    {
                        poAttachment = poPIContext.Parameters.Item(0);//- complete process context. It'll have one more setting when dms param comes in.
                        if (poAttachment.LookupType.ToLower() == "dms.object" && poAttachment.IsNull == false)
                        {
                            poObjMessage.AddAttachment("text/xml", "", Convert.ToString(poAttachment.Value));
                            Log(LogHelper.LogType.Debug, null, null, "Added attachment to message");
                        }
                    }
                    Log(LogHelper.LogType.Debug, null, null, "Recepient Name: {0} | Email ID: {1}", recipient.ResourceName, recipient.ResourceEmailID);
                    // For Task Based Notifications, only one recepient thus no priority issue.
                    // Great thing is that AddReceipents is overloaded.
                    poObjMessage.AddReceipents(recipient.ResourceID, recipient.ResourceType, recipient.ResourceName, recipient.ResourceEmailID);
                    Log(LogHelper.LogType.Debug, null, null, "Recepient added");
                    // Saving notification message
                    psMsgID = poNotification.SaveMessage(poObjMessage);
                    Log(LogHelper.LogType.Debug, null, null, "Intenal message saved. ID: {0} ", psMsgID);

                    poNotification.SendMessage(psMsgID);

                    Log(LogHelper.LogType.Debug, null, null, "Internal message sent");
                    Log(LogHelper.LogType.Transaction, null, null, string.Format("WkfInstanceName={0}|WkfInstanceID={1}|Activity={2}({3})|User={4}|Action=Internal message sent to {5}", poPIContext.ProcessName, poPIContext.ProcessID, "Notify", poTaskContext.Properties.Item("NAME").Value, poTaskContext.ResourceName, recipient.ResourceName));

                    // Send emails only if mode itself is set as email.
                    if (poTaskContext.Properties.Exist("MODE") && Convert.ToString(poTaskContext.Properties.Item("MODE").Value).ToLower().Equals("email") && recipient.ResourceEmailID.Length != 0)
                    {
                        Log(LogHelper.LogType.Debug, null, null, "Message mode: email ");

                        // Prepare email message

                        Log(LogHelper.LogType.Debug, null, null, "Prepare email message to be sent");
                        poEmailMessage = poNotification.NewMessage();
                        poEmailMessage.MessageBody = poObjMessage.MessageBody;
                        poEmailMessage.Subject = poObjMessage.Subject;
                        poEmailMessage.SenderEmailId = poObjMessage.SenderEmailId;
                        poEmailMessage.SenderId = poObjMessage.SenderId;
                        poEmailMessage.SenderType = poObjMessage.SenderType;
                        poEmailMessage.SenderName = poObjMessage.SenderName;
                        poEmailMessage.MessageType = poObjMessage.MessageType;
                        poEmailMessage.MessageDate = poObjMessage.MessageDate;
                        poEmailMessage.Direction = poObjMessage.Direction;
                        poEmailMessage.Priority = poObjMessage.Priority;
                        Log(LogHelper.LogType.Debug, null, null, "Recepient Name: {0} | Email ID: {1}", recipient.ResourceName, recipient.ResourceEmailID);
                        poEmailMessage.AddReceipents(recipient.ResourceID, recipient.ResourceType, recipient.ResourceName, recipient.ResourceEmailID);
                        Log(LogHelper.LogType.Debug, null, null, "Recepient added to email message");
                        Log(LogHelper.LogType.Transaction, null, null, string.Format("WkfInstanceName={0}|WkfInstanceID={1}|Activity={2}({3})|User={4}|Action=Email message sent to {5}", poPIContext.ProcessName, poPIContext.ProcessID, "Notify", poTaskContext.Properties.Item("NAME").Value, poTaskContext.ResourceName, recipient.ResourceName));

                        // Send email
                        poNotification.SendEmail(poEmailMessage);
                        Log(LogHelper.LogType.Debug, null, null, "Email message sent");

                        // Cleanup
                        poEmailMessage = null;
                    }

                    // Clear for next recipient (previous one already added)
                    poObjMessage = null;

                }
            }
            Log(LogHelper.LogType.Debug, null, null, "Result: {0}", EnumTaskStatus.Completed);
            Log(LogHelper.LogType.FunctionBegin, null, null, "END");

            // Return success
            return EnumTaskStatus.Completed;
        }

        /// <summary> 
        /// Parses Xml definition of users list and generates recepient list 
        /// </summary>
        /// <param name="poRuntime">Process Engine object</param>
        /// <param name="poPIContext">Process context object</param>
        /// <param name="psSenderListXML">Xml representation fo users list</param>
        /// <returns></returns>
        private CResources GetSenderList(IRuntime poRuntime, IProcessInstanceContext poPIContext, string psSenderListXML)
        {
            CResources oSenderList = null;
            CResource oSender = null;

            var psSenderID = string.Empty;
            var psSenderType = string.Empty;/*Bug_ID 1299636*/
            var psSenderName = string.Empty;
            /* Parse Xml 
            <users>
                <resource>
			        <id>1</id>
			        <type>dms.user</type>
			        <name>Administrator</name>
		        </resource>
                <resource>
			        <id>-2</id>
			        <type>dms.user</type>
			        <name>Administrator</name>
                    <url>/images/user.gif</url> 
		        </resource>
                <resource>
			        <id>2</id>
			        <type>dms.group</type>
			        <name>Everyone</name>
                    <url></url> 
		        </resource>
                <resource>
			        <id>2</id>
			        <type>dms.role</type>
			        <name>DocAdmin</name>
                    <url></url> 
		        </resource>
                </users> */

            oSenderList = new CResources();
            if (string.IsNullOrEmpty(psSenderListXML))
            {
                return oSenderList;
            }

            var objXmlDoc = new XmlDocument();
            objXmlDoc.LoadXml(psSenderListXML);
            XmlNodeList objRecipientsList = objXmlDoc.SelectNodes("//resource");

            // Get the Dms Service
            CDmsService poDMSService = (CDmsService)poRuntime.GetService("DmsService");

            foreach (XmlNode poReceipientNode in objRecipientsList)
            {
                psSenderID = poReceipientNode.SelectSingleNode("./id").InnerText;
                psSenderType = poReceipientNode.SelectSingleNode("./type").InnerText.ToLower();
                psSenderName = poReceipientNode.SelectSingleNode("./name").InnerText;

                if (psSenderType == "dms.user")
                {

                    oSender = new CResource();
                    oSender.ResourceID = psSenderID;
                    oSender.ResourceType = psSenderType;
                    oSender.ResourceName = psSenderName;

                    // For non-dms users
                    if (poDMSService == null)
                    {
                        oSender.ResourceEmailID = poReceipientNode.SelectSingleNode("./email").InnerText;
                    }
                    // For dms users
                    else
                    {
                        // For InitiatorID, userID is not saved in EmailID - keeping it null
                        if (oSender.ResourceID == "-2")
                        {
                            oSender.ResourceEmailID = poDMSService.RetriveUserEmailID(Convert.ToInt32(poPIContext.InitiatorID));
                        }
                        else
                        {
                            oSender.ResourceEmailID = poDMSService.RetriveUserEmailID(Convert.ToInt32(psSenderID));
                        }
                    }

                    // Avoid duplicates, StrComments itself sends mail when strComments are added.
                    // NotifyUsers only for other users. Also reset emailID for initiatorid
                    if (oSender.ResourceID == "-2")
                    {
                        oSender.ResourceID = poPIContext.InitiatorID;
                        oSender.ResourceName = poPIContext.InitiatorName;
                    }

                    if (!oSenderList.GetExist(oSender.ResourceID))
                    {
                        oSenderList.Add(oSender);
                    }
                }
                else if (psSenderType == "dms.group")
                {
                    AddGroupMembers(poDMSService, oSenderList, psSenderID);
                }
                else if (psSenderType == "dms.role")
                {
                    AddMemberInRole(poDMSService, oSenderList, psSenderID);
                }
            }
            return oSenderList;
        }

        /// <summary>
        /// Get all members of a group - store in senderList
        /// </summary>
        /// <param name="poDmsSDK">DMS Service for SDK calls</param>
        /// <param name="poResources">Resources instance to store user list</param>
        /// <param name="psGroupID">Group ID</param>
        private void AddGroupMembers(CDmsService poDmsSDK, CResources poResources, string psGroupID)
        {
            CResource poResource = null;

            if (poDmsSDK == null)
            {
                return;
            }

            // Prepare Query
            // Use Intermediate table filter
            // Get users filtered on IM tables
            // Distinctmode - none

            var poDmsQuery = new CDmsQuery
            {
                MaxRows = -1,
                QueryString = "<query entity=\"tblUsers\" maxrows=\"-1\" distinctmode=\"1\" columnset=\"0\" searchmode=\"1\"><columnset/><criteria><conditionexpression logicaloperator=\"1\"><conditionexpressions/><conditions><condition attributename=\"UserType\" attributetype= \"13\" operator=\"1\" valuetype=\"0\" valuedatatype = \"3\" >0</condition></conditions></conditionexpression></criteria><joins><join primaryentity=\"Users\" primaryentityattribute=\"UserID\" primaryintermediateattribute=\"UserID\" relatedentity=\"Group\" relateentityattribute=\"GroupID\" jointype=\"0\" ><columnset/><criteria><conditionexpression logicaloperator=\"1\"><conditionexpressions/><conditions><condition attributename=\"GroupID\" attributetype= \"13\" operator=\"1\" valuetype=\"0\" valuedatatype = \"3\" >"
            + SecurityElement.Escape(psGroupID) + "</condition></conditions></conditionexpression></criteria><joins/></join></joins><orderby/><parameters/></query>"
            };

            /* Bug_ID 1299636*/
            foreach (CDmsEntity poDmsEntity in poDmsSDK.GetMultipleUsers(poDmsQuery))
            {
                if (poResources.GetExist(Convert.ToString(poDmsEntity.Id).ToLower()))
                {
                    // Send a maximum of one email per user.
                    // But priority will increase if mail gets priority.
                    poResources[Convert.ToString(poDmsEntity.Id).ToLower()].Weight++;
                }
                else
                {
                    poResource = new CResource();
                    poResource.ResourceID = Convert.ToString(poDmsEntity.Id);
                    poResource.ResourceType = "dms.user";
                    poResource.ResourceName = Convert.ToString(poDmsEntity.Attributes[ATTR_USERFULLNAME].Value) == null ? string.Empty : Convert.ToString(poDmsEntity.Attributes[ATTR_USERFULLNAME].Value).Trim();
                    poResource.ResourceEmailID = Convert.ToString(poDmsEntity.Attributes[ATTR_USEREMAILID].Value);
                    // Add member.
                    poResources.Add(poResource);
                }
            }
        }

        /// <summary>
        /// Get all members of a Role - store in senderList 
        /// </summary>
        /// <param name="poDmsSDK">DMS Service for SDK calls</param>
        /// <param name="poResources">Resources instance to store user list</param>
        /// <param name="psRoleID">Role ID</param>
        private void AddMemberInRole(CDmsService poDmsSDK, CResources poResources, string psRoleID)
        {
            CResource poResource = null;

            if (poDmsSDK == null)
            {
                return;
            }

            // Prepare Query
            // Use Intermediate table filter
            // Get users filtered on IM tables
            // Distinctmode - none

            var poDmsQuery = new CDmsQuery
            {
                MaxRows = -1,
                QueryString = "<query entity=\"tblUsers\" maxrows=\"-1\" distinctmode=\"1\" columnset=\"0\" searchmode=\"1\"><columnset/><criteria><conditionexpression logicaloperator=\"1\"><conditionexpressions/><conditions><condition attributename=\"UserType\" attributetype= \"13\" operator=\"1\" valuetype=\"0\" valuedatatype = \"3\" >0</condition></conditions></conditionexpression></criteria><joins><join primaryentity=\"Users\" primaryentityattribute=\"UserID\" primaryintermediateattribute=\"UserID\" relatedentity=\"Role\" relateentityattribute=\"RoleID\" jointype=\"0\" ><columnset/><criteria><conditionexpression logicaloperator=\"1\"><conditionexpressions/><conditions><condition attributename=\"RoleID\" attributetype= \"13\" operator=\"1\" valuetype=\"0\" valuedatatype = \"3\" >"
            + SecurityElement.Escape(psRoleID) + "</condition></conditions></conditionexpression></criteria><joins/></join></joins><orderby/><parameters/></query>"
            };

            /* Bug_ID 1299636*/
            foreach (CDmsEntity poDmsEntity in poDmsSDK.GetMultipleUsers(poDmsQuery))
            {
                // Avoid duplicates.
                if (poResources.GetExist(Convert.ToString(poDmsEntity.Id).ToLower()))
                {
                    // Send a maximum of one email per user.
                    // But priority will increase if mail gets priority.
                    poResources[Convert.ToString(poDmsEntity.Id).ToLower()].Weight++;
                }
                else
                {
                    poResource = new CResource();
                    poResource.ResourceID = Convert.ToString(poDmsEntity.Id);
                    poResource.ResourceType = "dms.user";
                    poResource.ResourceName = Convert.ToString(poDmsEntity.Attributes[ATTR_USERFULLNAME].Value) == null ? string.Empty : Convert.ToString(poDmsEntity.Attributes[ATTR_USERFULLNAME].Value).Trim();
                    poResource.ResourceEmailID = Convert.ToString(poDmsEntity.Attributes[ATTR_USEREMAILID].Value);

                    // Add member.
                    poResources.Add(poResource);
                }
            }

        }

        /// <summary> 
        /// Determines if format string is template based. Input string has at least one {{}} 
        /// </summary>
        /// <param name="psVariable">String to check if it is template based</param>
        /// <returns>Contains {{}}? true/false</returns>
        private bool IsTemplateBased(string psVariable)
        {
            if (string.IsNullOrEmpty(psVariable))
            {
                return false;
            }

            // Check if input contains template symbol

            return (psVariable.IndexOf("{{", System.StringComparison.CurrentCultureIgnoreCase) + 1 > 0);
        }

        /// <summary> Format a template based string. Replacing actual value
        /// for all template marked variables in passed input string.
        /// <pre>
        ///   Check {CFormatParser.cs} for input string example
        /// </pre>
        /// </summary>
        /// <param name="psFormatString">Input string with variables (template)</param>
        /// <param name="poRuntime">Process Engine object to get process context</param>
        /// <param name="poTaskContext">Task parameters</param>
        /// <param name="poPIContext">Process parameters</param>
        /// <param name="poResource">Receipent Parameters used in formatting string</param>
        /// <returns>String with values replaced. 
        /// &lt;/br&gt;Each template based variable is replaced with corresponding value.
        /// &lt;/br&gt;If no value is found, the variable is replaced with string.Empty ("")
        ///   </returns>
        private string FormatTemplate(string psFormatString, IRuntime poRuntime, ITaskContext poTaskContext, ref IProcessInstanceContext poPIContext, CResource poResource)
        {
            string psStringWithValue = string.Empty;
            /// Object which holds the formatted values.
            var poFormatParser = new CFormatParser();

            /// Parse every {{}} template variable and store the value in poOrderedColl
            /// Set LoopCount, for objects / completed task with loop
            /// Structure of OrderedCollection
            /// Key - LoopingObject.LoopId - eg. DMSOBJECT.1 dmsobject is looping variable
            /// Fields -> (Name, FinalValue, Value[LoopCount])
            var poOrderedColl = poFormatParser.Parse(psFormatString);

            if (poOrderedColl != null)
            {
                foreach (CFormatExpression poFormatExp in poOrderedColl.Values)
                {
                    if (poFormatExp.Repeat)
                    {
                        if (poFormatExp.LoopObject != "")
                        {
                            poFormatExp.LoopCount = SetObjectVariable(poRuntime, poFormatExp.LoopObject, poTaskContext, ref poPIContext, poFormatExp);
                        }
                        foreach (CVariable poVar in poFormatExp.Variables.Values)
                        {
                            // Loop object variables are already filled in SetObjectVariable with DmsObject values.

                            if (poFormatExp.LoopObject != "" && Regex.IsMatch(poVar.Name.ToLower(), poFormatExp.LoopObject.ToLower() + ".*"))
                                continue;

                            // Bug id: 1299639 - [Notify] [URGENT][11.1.1] - Are you aware? literal is not replaced
                            poVar.SetValue(0, SetVariableValue(poRuntime, poVar.Name.ToUpper(), poTaskContext, ref poPIContext, poResource));
                            if (poFormatExp.LoopCount > 1)
                            {
                                for (int i = poFormatExp.LoopCount, count = 1; count < i; count++)
                                {
                                    poVar.SetValue(count, poVar.GetValue(0));
                                }
                            }
                        }

                    }
                    /// Look for process name, initiator name, task name,
                    /// resource name, resource email id.
                    else
                    {
                        foreach (CVariable poVar in poFormatExp.Variables.Values)
                        {
                            poVar.SetValue(0, SetVariableValue(poRuntime, poVar.Name.ToUpper(), poTaskContext, ref poPIContext, poResource));
                        }
                    }
                }
                psStringWithValue = poFormatParser.ToStringHashCode(psFormatString, poOrderedColl);
                poOrderedColl = null;
            }
            // If {{}} is not found, or there are no {{}} variables, return the original string.
            else
            {
                psStringWithValue = psFormatString;
            }

            // Return the replaced string.
            return psStringWithValue;
        }

        /// <summary>
        /// This function sets the var with the names of the objects stored in the specified title.
        /// After execting this will have as many objects as the number of objects in the dms object
        /// specified.
        /// </summary>
        /// <param name="poRuntime">Process engine object</param>
        /// <param name="psObjName">Name of the loop object</param>
        /// <param name="poTaskContext">Task context of specifed object</param>
        /// <param name="poPIContext">Task context of specifed object</param>
        /// <returns>returns number objects in the specified variable (that holds dms objects)</returns>
        private int SetObjectVariable(IRuntime poRuntime, string psObjName, ITaskContext poTaskContext, ref IProcessInstanceContext poPIContext, CFormatExpression poFormatExp)
        {
            XmlDocument xmldoc = null;
            XmlNode dmsobject = null;
            XmlNodeList entities = null;
            XmlNode entity = null;
            string dbid = string.Empty;
            string type = string.Empty;
            string strLink = string.Empty;
            string objectCode = string.Empty;
            IService poService = null;
            int totalObjects = 0;

            if (poPIContext == null)
            {
                poPIContext = poRuntime.GetProcessInstanceContext(poTaskContext.ProcessID);
            }

            /// Get the paramater holding the DMS Object - LoopObject
            IParameterValue poParams = poPIContext.Parameters.Item(poFormatExp.LoopObject);

            /// Check if this is valid DMS Object.
            if (poParams.LookupType.ToLower() == "dms.object" && poParams.IsNull == false)
            {
                /// This is definetly a DMS Object.
                /// Parse the value.
                xmldoc = new XmlDocument();
                bool loadSuccess = false;
                try
                {
                    xmldoc.LoadXml(Convert.ToString(poParams.Value));
                    loadSuccess = true;
                }
                catch
                {
                    loadSuccess = false;
                }

                if (loadSuccess)
                {
                    dmsobject = xmldoc.SelectSingleNode("//dmsobject");
                    if (dmsobject != null)
                    {
                        dbid = dmsobject.Attributes.GetNamedItem("dbid").InnerText;
                        type = dmsobject.Attributes.GetNamedItem("entitytype").InnerText;
                        entities = xmldoc.SelectNodes("//" + type);
                        totalObjects = entities.Count;
                        /// Get the link from configuration file.

                        poService = poRuntime.GetService("ConfigurationService");
                        if (poService != null)
                        {
                            strLink = ((IConfigurationHandler)poService).GetSettings("Links", type, "");
                            poService = null;
                        }

                        /// Get all the entities in the collection .
                        if (entities != null)
                        {
                            for (int j = 0; j < totalObjects; j++)
                            {
                                entity = entities.Item(j);

                                /// set the desired value in the desired place
                                foreach (CVariable poVar in poFormatExp.Variables.Values)
                                {
                                    if (poVar.Name.ToLower() == "dmsobject.link")
                                    {
                                        objectCode = strLink;
                                        objectCode = objectCode.Replace("=#", "=" + entity.Attributes.GetNamedItem("id").InnerText);
                                        objectCode = objectCode.Replace("=$", "=" + entity.Attributes.GetNamedItem("typecode").InnerText);
                                        objectCode = objectCode.Replace("=!",  "=" + dbid );
                                       
                                        // Set value at jth position.
                                        poVar.SetValue(j, objectCode);
                                    }
                                    else if (poVar.Name.ToLower() == "dmsobject.id")
                                    {
                                        poVar.SetValue(j, entity.Attributes.GetNamedItem("id").InnerText);
                                    }
                                    else if (poVar.Name.ToLower() == "dmsobject.name")
                                    {
                                        poVar.SetValue(j, entity.Attributes.GetNamedItem("name").InnerText);
                                    }

                                }
                            }
                            entities = null;
                        }
                        dmsobject = null;
                    }
                }
                xmldoc = null;
            }
            // Return number of objects.
            return totalObjects;
        }

        /// <summary>
        /// Set variable value to be replaced in place of {{varname}}
        /// </summary>
        /// <param name="poRuntime">Process Engine object</param>
        /// <param name="psVarName">Variable Name - eg. INITIATORNAME</param>
        /// <param name="poTaskContext">Task context</param>
        /// <param name="poPIContext">Process instance context</param>
        /// <param name="poResource">Receipient object</param>
        private string SetVariableValue(IRuntime poRuntime, string psVarName, ITaskContext poTaskContext, ref IProcessInstanceContext poPIContext, CResource poResource)
        {
            var psVarValue = string.Empty;

            var restoken = "RESOURCENAME,RESOURCEID,RESOURCETYPE,TASKID,TASKINDEX,PROCESSID,ACTIVITYID";
            var pstoken = "PROCESSNAME,INITIATORCOMMENT,INITIATORID,INITIATORNAME,INITIATORTYPE";
            if (restoken.IndexOf(psVarName) >= 0)
            {
                // The values are filled from task or receipient context
                switch (psVarName)
                {
                    case "RESOURCENAME":
                        psVarValue = poResource.ResourceName;
                        break;

                    case "RESOURCEID":
                        psVarValue = poResource.ResourceID;
                        break;

                    case "RESOURCETYPE":
                        psVarValue = poResource.ResourceType;
                        break;

                    case "TASKID":
                        psVarValue = poTaskContext.TaskID.ToString();
                        break;

                    case "TASKINDEX":
                        psVarValue = poTaskContext.TaskIndex.ToString();
                        break;

                    case "PROCESSID":
                        psVarValue = poTaskContext.ProcessID.ToString();
                        break;

                    case "ACTIVITYID":
                        psVarValue = poTaskContext.ActivityID.ToString();
                        break;
                }
            }
            // The values are filled from Process Context
            else if (pstoken.IndexOf(psVarName) >= 0)
            {
                // If pConInst is null, the get the process context,
                if (poPIContext == null)
                {
                    poPIContext = poRuntime.GetProcessInstanceContext(poTaskContext.ProcessID);
                }
                switch (psVarName)
                {
                    case "PROCESSNAME":
                        psVarValue = poPIContext.ProcessName;
                        break;

                    case "INITIATORCOMMENT":
                        psVarValue = poPIContext.InitiatorComments;
                        break;

                    case "INITIATORID":
                        psVarValue = poPIContext.InitiatorID;
                        break;

                    case "INITIATORNAME":
                        psVarValue = poPIContext.InitiatorName;
                        break;
                    case "INITIATORTYPE":
                        psVarValue = poPIContext.InitiatorType;
                        break;
                    default:
                        break;
                }
            }
            return psVarValue;
        }

        private void Log(LogHelper.LogType pLogType, System.Collections.Generic.IDictionary<object, object> pExtendedColumns, System.Exception pException, string pMessage, params object[] args)
        {
            if (this._logWrapper == null)
            {
                this._logWrapper = new LogHelper.LogWrapper("000000", "WorkflowSDK", "");
            }

            if (args != null)
            {
                this._logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage, args);
            }
            else
            {
                this._logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage);
            }

        }
    }
}
