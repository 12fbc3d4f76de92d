/*
 * Holds one attribute reference from a condition: the activity name or ID, the attribute name and
 * its data type, which starts as text. The class is marked serializable, and each property is a
 * plain get and set over its field.
 */
using System;

namespace wkfeng
{
    [Serializable]
    public class ConditionAttribute
    {
        private string msActivityName = string.Empty;
        /// <summary>
        /// Stays empty when the object is built by AttributeRule, which fills only the two names.
        /// </summary>
        private string msActivityID = string.Empty;
        private string msAttributeName = string.Empty;
        private wkfDataTypeEnum meAttributeDataType = wkfDataTypeEnum.dtText;
        public ConditionAttribute()
        {

        }
        #region "Properties"
        public wkfDataTypeEnum AttributeDataType
        {
            get { return this.meAttributeDataType; }
            set { this.meAttributeDataType = value; }
        }
        public string ActivityID
        {
            get { return this.msActivityID; }
            set { this.msActivityID = value; }
        }
        public string ActivityName
        {
            get { return this.msActivityName; }
            set { this.msActivityName = value; }
        }
        public string AttributeName
        {
            get { return this.msAttributeName; }
            set { this.msAttributeName = value; }
        }
        #endregion
    }
}
