/*
 * Holds one named, typed query parameter for COM callers: a display name, a string value, a data
 * type group and a null flag. It also keeps a default snapshot that ResetValue copies back over
 * the current state. Setting Value records that a value was supplied, and callers read that
 * through IsValueSet.
 */
using System;
using System.Runtime.InteropServices;

namespace mrg
{
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]

    [ClassInterface(ClassInterfaceType.None)]
    [Guid("0F96C408-3F0D-466d-9547-6E9ED60A189F")]
    [ComVisible(true)]
    public class DbParameter
    {
        /// <summary>
        /// Data type group of the parameter; the value itself is always held as a string.
        /// </summary>
        private DataTypeGroupEnum meParameterDataType;
        private bool mbValueset;
        private bool mbIsNull;
        /// <summary>
        /// The three default fields form the snapshot that ResetValue restores, one each for the
        /// value, its set flag and its null flag.
        /// </summary>
        private bool mbDefaultValueset;
        private bool mbIsDefaultValueNull;
        private string msName = string.Empty;
        private string msDisplayName = string.Empty;
        private string msDefaultValue = string.Empty;
        private string msValue = string.Empty;

        public string Name
        {
            get
            {
                return msName;
            }
            set
            {
                msName = value;
            }
        }

        public string DisplayName
        {
            get
            {
                return msDisplayName;
            }
            set
            {
                msDisplayName = value;
            }
        }

        public string Value
        {
            get
            {
                return msValue;
            }
            set
            {
                msValue = value;
                // Any assignment, even of an empty string, marks the value as set; the null flag
                // is kept separately and is not touched here.
                mbValueset = true;
            }
        }

        public bool IsValueSet
        {
            get
            {
                return mbValueset;
            }
        }

        public bool IsNullValue
        {
            get
            {
                return mbIsNull;
            }
            set
            {
                mbIsNull = value;
            }
        }

        public DataTypeGroupEnum ParameterDataType
        {
            get
            {
                return meParameterDataType;
            }
            set
            {
                meParameterDataType = value;
            }
        }

        /// <summary>
        /// After a reset, IsValueSet and IsNullValue report whatever the default state recorded,
        /// not true.
        /// </summary>
        public void ResetValue()
        {
            msValue = msDefaultValue;
            mbValueset = mbDefaultValueset;
            mbIsNull = mbIsDefaultValueNull;
        }
    }
}
