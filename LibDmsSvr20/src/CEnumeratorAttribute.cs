using System;

namespace LibDmsSvr20
{
    /// <summary>
    /// An attribute holding one value of an enumeration: its number (Value) and its display text
    /// (Label), as the SDK's CEnumValue holds them.
    /// </summary>
    [System.Reflection.DefaultMember("Value")]
    public class CEnumeratorAttribute : IAttribute
    {
        private int miValue;
        private string msLabel = string.Empty;
        private bool mbIsNull;
        private string msKey = string.Empty;
        private string msName = string.Empty;

        public CEnumeratorAttribute()
        {
            Init();
        }

        private void Init()
        {
            msName = "";
            miValue = 0;
            msLabel = "";
            mbIsNull = true;
        }

        public string Name
        {
            get { return msName; }
            set { msName = value; }
        }

        public int Value
        {
            get { return miValue; }
            set { miValue = value; mbIsNull = false; }
        }

        public string Label
        {
            get { return msLabel; }
            set { msLabel = value; }
        }

        public bool IsNullValue
        {
            get { return mbIsNull; }
            set
            {
                mbIsNull = value;
                if (value)
                {
                    miValue = 0;
                    msLabel = "";
                }
            }
        }

        public string KeyName
        {
            get { return msKey; }
            set { msKey = value; }
        }

        public AttributeDataTypeEnum DataType
        {
            get { return AttributeDataTypeEnum.adtEnumerator; }
        }

        object IAttribute.Value
        {
            get { return miValue; }
            set
            {
                if (value == null)
                {
                    IsNullValue = true;
                    return;
                }
                Value = Convert.ToInt32(value);
            }
        }
    }
}
