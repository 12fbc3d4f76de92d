using System;
using System.Text;
using System.Xml;
using wkflib;
using LibDmsSvr20;

namespace DmsUserMgr
{
    /// <summary>
    /// This class implements the IResourceManager and IService interface  to provide 
    ///     down the line user allocation
    ///     checking whether user is member of specified role or group
    /// </summary>
    public class CDmsUserMgr : IResourceManager, IService
    {
        #region Constant Definition

        /// <summary>
        /// This stores the default service name for the resource manager service
        /// </summary>
        private const string DEFAULT_DMS_RESOURCE_MANAGER = "DmsResourceManagerService";

        /// <summary>
        /// This stores the default service name for the DMS service
        /// </summary>
        private const string RENRATO_DMS_SERVICE = "DmsService";

        private const string DEFAULT_INITIATOR_ID = "-2";

        /// <summary>
        /// This strores the attribute name of user ID
        /// </summary>
        private const string ATTR_USERID = "ID";

        /// <summary>
        /// This strores the attribute name of the user Primary Group
        /// </summary>
        private const string ATTR_USERPRIMARYGROUP = "Primary Group";

        /// <summary>
        /// This strores the attribute name of user name
        /// </summary>
        private const string ATTR_USERNAME = "Name";

        /// <summary>
        /// This strores the attribute name of user full name
        /// </summary>
        private const string ATTR_USERFULLNAME = "Full Name";

        /// <summary>
        /// This strores the attribute name of user email ID
        /// </summary>
        private const string ATTR_USEREMAILID = "EmailID";

        /// <summary>
        /// This strores the attribute name of user title
        /// </summary>
        private const string ATTR_USERTITLE = "Title";

        /// <summary>
        /// This strores the attribute name of user first name
        /// </summary>
        private const string ATTR_USERFIRSTNAME = "First Name";

        /// <summary>
        /// This strores the attribute name of user last name
        /// </summary>
        private const string ATTR_USERLASTNAME = "Last Name";

        #endregion

        #region private data member

        /// <summary>
        /// This stores the service state
        /// </summary>
        private EnumServiceState meState = EnumServiceState.STOPPED;

        /// <summary>
        /// This stores the IServiceManager instance 
        /// </summary>
        private IServiceManager moServiceMgr = null;

        #endregion

        #region Constructor

        /// <summary>
        /// This method initialises the instance variable of <see cref="CDmsUserMgr"/>
        /// </summary>
        public CDmsUserMgr()
        {
            this.meState = EnumServiceState.STOPPED;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// This method calculates the number from the given percentage figure
        /// </summary>
        /// <param name="plTotalItems">The number on which to work out the percentage</param>
        /// <param name="plPercentage">The percentage use for calculation</param>
        /// <returns>The number calculated</returns>
        private int ConvertResourcePercentToNumber(int plTotalItems, int plPercentage)
        {
            return plTotalItems * plPercentage / 100;
        }

        /// <summary>
        /// This method adds the members of the specified DMS group to the passed 
        ///     Resources
        /// </summary>
        /// <param name="poResources"> The CResources object to which members of the DMS group
        ///     are to be added</param>
        /// <param name="psGroupID">The DMS group ID from which to retrieve the member Group list</param>
        private void AddGroupMembers(CDmsService poDmsSDK, CResources poResources, string psGroupID)
        {
            CResource poResource = null;

            if (poDmsSDK == null) return;

            CDmsQuery poDmsQuery = new CDmsQuery();
            poDmsQuery.MaxRows = -1;
            poDmsQuery.QueryString = "<query entity=\"tblUsers\" maxrows=\"-1\" distinctmode=\"1\" columnset=\"0\" searchmode=\"1\"><columnset/>" +
                                            "<criteria><conditionexpression logicaloperator=\"1\"><conditionexpressions/>" +
                                            "<conditions><condition attributename=\"UserType\" attributetype= \"13\" operator=\"1\" valuetype=\"0\" valuedatatype = \"3\" >0</condition></conditions>" +
                                            "</conditionexpression></criteria><joins><join primaryentity=\"Users\" primaryentityattribute=\"UserID\" primaryintermediateattribute=\"UserID\" relatedentity=\"Group\"" +
                                            " relateentityattribute=\"GroupID\" jointype=\"0\" >" +
                                            "<columnset/><criteria><conditionexpression logicaloperator=\"1\"><conditionexpressions/>" +
                                            "<conditions><condition attributename=\"GroupID\" attributetype= \"13\" operator=\"1\" valuetype=\"0\" valuedatatype = \"3\" >" + System.Security.SecurityElement.Escape(psGroupID) + "</condition></conditions>" +
                                            "</conditionexpression></criteria><joins/></join></joins><orderby/><parameters/></query>";

            CDmsEntityCollection poGroupMembers = poDmsSDK.GetMultipleUsers(poDmsQuery);
            foreach (CDmsEntity poDmsEntity in poGroupMembers)
            {
                if (poResources.GetExist(System.Convert.ToString(poDmsEntity.Id).ToLower()) == true)
                {
                    poResources[System.Convert.ToString(poDmsEntity.Id).ToLower()].Weight++;
                }
                else
                {
                    poResource = new CResource();
                    poResource.ResourceID = System.Convert.ToString(poDmsEntity.Id);
                    poResource.ResourceType = "dms.user";

                    string lsTempName = System.Convert.ToString(poDmsEntity.Attributes[ATTR_USERFULLNAME].Value);
                    poResource.ResourceName = string.IsNullOrEmpty(lsTempName) ? string.Empty : lsTempName.Trim();

                    poResource.ResourceEmailID = System.Convert.ToString(poDmsEntity.Attributes[ATTR_USEREMAILID].Value);

                    poResources.Add(poResource);
                }
            }
        }

        /// <summary>
        /// This method adds the members of the specified DMS role to the passed Resources
        /// </summary>
        /// <param name="poResources">the CResources object to which members of the DMS role
        ///     are to be added</param>
        /// <param name="psRoleID">The DMS role ID from which to retrieve the member Role list</param>
        private void AddMemberInRole(CDmsService poDmsSDK, CResources poResources, string psRoleID)
        {
            CResource poResource = null;

            if (poDmsSDK == null) return;

            CDmsQuery poDmsQuery = new CDmsQuery();
            poDmsQuery.MaxRows = -1;
            poDmsQuery.QueryString = "<query entity=\"tblUsers\" maxrows=\"-1\" distinctmode=\"1\" columnset=\"0\" searchmode=\"1\"><columnset/>" +
                                            "<criteria><conditionexpression logicaloperator=\"1\"><conditionexpressions/>" +
                                            "<conditions><condition attributename=\"UserType\" attributetype= \"13\" operator=\"1\" valuetype=\"0\" valuedatatype = \"3\" >0</condition></conditions>" +
                                            "</conditionexpression></criteria><joins><join primaryentity=\"Users\" primaryentityattribute=\"UserID\" primaryintermediateattribute=\"UserID\" relatedentity=\"Role\"" +
                                            " relateentityattribute=\"RoleID\" jointype=\"0\" >" +
                                            "<columnset/><criteria><conditionexpression logicaloperator=\"1\"><conditionexpressions/>" +
                                            "<conditions><condition attributename=\"RoleID\" attributetype= \"13\" operator=\"1\" valuetype=\"0\" valuedatatype = \"3\" >" + System.Security.SecurityElement.Escape(psRoleID) + "</condition></conditions>" +
                                            "</conditionexpression></criteria><joins/></join></joins><orderby/><parameters/></query>";
            CDmsEntityCollection poRoleMembers = poDmsSDK.GetMultipleUsers(poDmsQuery);
            foreach (CDmsEntity poDmsEntity in poRoleMembers)
            {
                if (poResources.GetExist(System.Convert.ToString(poDmsEntity.Id).ToLower()) == true)
                {
                    poResources[System.Convert.ToString(poDmsEntity.Id).ToLower()].Weight++;
                }
                else
                {
                    poResource = new CResource();
                    poResource.ResourceID = System.Convert.ToString(poDmsEntity.Id);
                    poResource.ResourceType = "dms.user";

                    string lsTempName = System.Convert.ToString(poDmsEntity.Attributes[ATTR_USERFULLNAME].Value);
                    poResource.ResourceName = string.IsNullOrEmpty(lsTempName) ? string.Empty : lsTempName.Trim();
                    poResource.ResourceEmailID = System.Convert.ToString(poDmsEntity.Attributes[ATTR_USEREMAILID].Value);

                    poResources.Add(poResource);
                }
            }
        }
        #endregion

        #region IResourceManager methods

        /// <summary>
        /// This method allocates the resources
        /// </summary>
        /// <param name="poPIContext">The <see cref="IProcessInstanceContext"/></param>
        /// <param name="psResourceProfile">The XML profile containing the resources</param>
        /// <param name="psRequiredResourceCount">The count or percetage of resource required</param>
        /// <returns>The XML string containing the allocated resource IDs</returns>
        public string AllocateResource(IProcessInstanceContext poPIContext, string psResourceProfile, string psRequiredResourceCount)
        {
            int liTotalCountRequired = 0;
            int liPercent = 0;
            XmlDocument sourceDoc = null;
            XmlNodeList poResources = null;
            string lsResourceID = string.Empty;
            string lsResourceType = string.Empty;
            string lsResourceName = string.Empty;
            string lsResourceMailID = string.Empty;
            CResource poResource = null;
            CDmsService poDmsSDK = (CDmsService)this.moServiceMgr.GetService(RENRATO_DMS_SERVICE);
            CResources poUserResources = new CResources();

            //********** LOGIC TO FIND OUT RESOURCE MEMBERS***********//
            if (psResourceProfile.Length > 0)
            {
                sourceDoc = new XmlDocument();
                sourceDoc.LoadXml(psResourceProfile);
                poResources = sourceDoc.SelectNodes("//resource");

                #region Institial Logic - To Get the full list of Users

                foreach (XmlNode poResourceNode in poResources)
                {
                    //get the resource details from the resources XML
                    lsResourceID = poResourceNode.SelectSingleNode("./id").InnerText;
                    lsResourceType = poResourceNode.SelectSingleNode("./type").InnerText.ToLower();
                    lsResourceName = poResourceNode.SelectSingleNode("./name").InnerText;

                    #region Resource Type Specific Handling

                    //if the resource type is user then add the user details to the User list
                    if (lsResourceType == "dms.user")
                    {
                        poResource = new CResource();
                        poResource.ResourceID = lsResourceID;
                        poResource.ResourceType = lsResourceType;
                        poResource.ResourceName = lsResourceName;

                        if (poDmsSDK == null)
                        {
                            poResource.ResourceEmailID = poResourceNode.SelectSingleNode("./email").InnerText;
                        }
                        else
                        {
                            if (poResource.ResourceID == DEFAULT_INITIATOR_ID)
                            { 
                                poResource.ResourceEmailID = poDmsSDK.RetriveUserEmailID(Convert.ToInt32(poPIContext.InitiatorID));
                            }
                            else
                            {
                                poResource.ResourceEmailID = poDmsSDK.RetriveUserEmailID(System.Convert.ToInt32(lsResourceID));
                            }
                        }

                        // If the resource ID is the initiator placeholder then use the initiator of the process instance
                        //****************' TO GET THE INITIATOR ID ********************

                        if (poResource.ResourceID == DEFAULT_INITIATOR_ID)
                        {
                            poResource.ResourceID = poPIContext.InitiatorID;
                            poResource.ResourceName = poPIContext.InitiatorName;

                        }
                        poUserResources.Add(poResource);

                    }
                    //if the resource type is group then get the members of the group and call the
                    //      method for adding members of the group to the resource list
                    else if (lsResourceType == "dms.group")
                    {
                        this.AddGroupMembers(poDmsSDK, poUserResources, lsResourceID);
                    }
                    //if the resource type is role then get the members of the role and call hte method
                    //      for adding members of the role to the resource list
                    else if (lsResourceType == "dms.role")
                    {
                        this.AddMemberInRole(poDmsSDK, poUserResources, lsResourceID);
                    }

                    #endregion

                }

                poResources = null;
                sourceDoc = null;
                poDmsSDK = null;
            }

            #endregion

            //******** DETERMINE HOW MANY POINTS ARE RQUIRED ***********//

            #region Calculate the total number of Required Users
            
            // Total number of resource AVAILABLE for work list is stored in liTotalCountAvail
            int liTotalCountAvail = poUserResources.Count;

            // Total number of resources REQUIRED from the list AVAILABLE is stored in liTotalCountRequired
            string lsRequiredResourceCount = psRequiredResourceCount.Trim();

            double lvNumberCheck = 0;
            if (Double.TryParse(lsRequiredResourceCount,System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.CurrentCulture.NumberFormat, out lvNumberCheck) == false)
            {
                //Get the percentage into variable
                liPercent = System.Convert.ToInt32((lsRequiredResourceCount).Substring(0, (lsRequiredResourceCount).Length - 1));
                liTotalCountRequired = this.ConvertResourcePercentToNumber(liTotalCountAvail, liPercent);
            }
            else
            {
                liPercent = 100;
                liTotalCountRequired = System.Convert.ToInt32(lsRequiredResourceCount);
            }

            #endregion

            #region Resource Allocation Loop
            int liTotalRecordFetched = 0;
            StringBuilder poResourceSetBuilder = new StringBuilder();
            if (liTotalCountRequired > 0)
            {
                foreach (CResource po_resource in poUserResources)
                {
                    poResource = po_resource;

                    poResourceSetBuilder.Append("<resource>");
                    poResourceSetBuilder.Append("<id>" + System.Security.SecurityElement.Escape(poResource.ResourceID) + "</id>");
                    poResourceSetBuilder.Append("<name>" + System.Security.SecurityElement.Escape(poResource.ResourceName) + "</name>");

                    if (String.IsNullOrEmpty(poResource.ResourceEmailID) == true)
                    {
                        poResourceSetBuilder.Append("<email />");
                    }
                    else
                    {
                        poResourceSetBuilder.Append("<email>" + System.Security.SecurityElement.Escape(poResource.ResourceEmailID) + "</email>");
                    }

                    poResourceSetBuilder.Append("<type>" + System.Security.SecurityElement.Escape(poResource.ResourceType) + "</type>");
                    poResourceSetBuilder.Append("</resource>");

                    liTotalRecordFetched++;
                    if (liTotalRecordFetched >= liTotalCountRequired && liTotalCountRequired > 0)
                    {
                        break;
                    }
                }
                
                poResource = null;
            }



            #endregion

            //construct the XML
            poResourceSetBuilder.Append("</resourceset>");
            StringBuilder resourcesetBuilder = new StringBuilder("<resourceset requested=\"" + liTotalCountRequired.ToString() + "\" allocated= \"" + liTotalRecordFetched.ToString() + "\" >" + poResourceSetBuilder.ToString());
            return resourcesetBuilder.ToString();
        }

        /// <summary>
        /// This method checks whether the specified resource belongs to the specified group
        /// </summary>
        /// <param name="psGroupID">The group id to check for membership</param>
        /// <param name="psGroupType">The group type to check for membership</param>
        /// <param name="psGroupName">The group name to check for membership</param>
        /// <param name="psResourceID">The resource id to check for group membership</param>
        /// <param name="psResourceType">The resource type to check for group membership</param>
        /// <param name="psResourceName">The resource name to check for group membership</param>
        /// <returns>True if the resource is the user itself or a member of the group or role</returns>
        public bool IsMemberOf(string psGroupID, string psGroupType, string psGroupName,
                                string psResourceID, string psResourceType, string psResourceName)
        {
            CDmsService poDmsSDK = (CDmsService)this.moServiceMgr.GetService(RENRATO_DMS_SERVICE);
            CResources poMembers = new CResources();

            if (psGroupType.ToLower() == "dms.user")
            {
                return psGroupID == psResourceID;
            }
            else if (psGroupType.ToLower() == "dms.group")
            {
                this.AddGroupMembers(poDmsSDK, poMembers, psGroupID);
            }
            else if (psGroupType.ToLower() == "dms.role")
            {
                this.AddMemberInRole(poDmsSDK, poMembers, psGroupID);
            }
            return poMembers.GetExist(psResourceID);
        }
        #endregion

        #region IService methods

        /// <summary>
        /// This property returns the name of the service
        /// </summary>
        public string ServiceName
        {
            get
            {
                return DEFAULT_DMS_RESOURCE_MANAGER;
            }
        }

        /// <summary>
        /// This property returns the current state of the service
        /// </summary>
        public EnumServiceState State
        {
            get
            {
                return this.meState;
            }
        }

        /// <summary>
        /// This method starts the service
        /// </summary>
        /// <param name="pServiceManager">The <see cref="IServiceManager"/> object which provides the
        ///     services in the sytem to the service being started
        ///</param>
        /// <returns>True if the service succesfully started, otherwise false</returns>
        public bool Start(IServiceManager pServiceManager)
        {
            this.meState = EnumServiceState.STARTED;
            this.moServiceMgr = pServiceManager;
            return true;
        }

        /// <summary>
        /// This method stops the service
        /// </summary>
        /// <returns>True if the service succesfully stopped, otherwise false</returns>
        public bool Stop()
        {
            this.moServiceMgr = null;
            this.meState = EnumServiceState.STOPPED;
            return true;
        }

        #endregion
    }
}
