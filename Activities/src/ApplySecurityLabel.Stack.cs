using System;
using System.Xml;
using LibDmsSvr20;
using wkflib;
using LogHelper;


namespace Activities
{
    public partial class ApplySecurityLabel
    {
        /// <summary>
        /// Applies the label named by LABEL_NAME to each stack item (a data entity, by its id and
        /// type code) of the //stack list, as ProcessDocument does for documents.
        /// </summary>
        private bool ProcessStack(XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext)
        {
            Log(LogType.Debug, null, null, "BEGIN");

            bool lbApplied = false;
            XmlNode stackNode = poxmldoc.SelectSingleNode("//stack");

            if (stackNode == null)
            {
                return lbApplied;
            }

            CDmsEntity ldmsSecLabel = poDmsService.GetSecurityLabelByName((string)poTaskContext.Properties.Item("LABEL_NAME").Value);

            if (ldmsSecLabel == null)
            {
                return lbApplied;
            }

            CLookup lookupSecLabel = new CLookup();
            lookupSecLabel.EntityID = ldmsSecLabel.Id;
            lookupSecLabel.EntityType = ldmsSecLabel.TypeName;
            lookupSecLabel.EntityTypeCode = ldmsSecLabel.TypeCode;

            CLookup lookupStackItem = new CLookup();

            foreach (XmlNode loStackNode in stackNode.ChildNodes)
            {
                lookupStackItem.EntityID = Convert.ToInt32(loStackNode.Attributes.GetNamedItem("id").InnerText);
                lookupStackItem.EntityType = DATA_ENTITY;
                lookupStackItem.EntityTypeCode = Convert.ToInt32(loStackNode.Attributes.GetNamedItem("typecode").InnerText);

                poDmsService.ApplySecurityLabel(lookupStackItem, lookupSecLabel);
                Log(LogType.Info, null, null, "Applied Security Label {0} to Stack Item {1}", ldmsSecLabel.Id, lookupStackItem.EntityID);
            }
            Log(LogType.Debug, null, null, "END");

            return true;
        }
    }
}
