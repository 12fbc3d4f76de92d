/*
 * Keeps a workflow item's name/value extended attributes in insertion order, tracks edit mode and
 * unsaved changes, and converts them to and from a pipe-delimited string. Load empties the
 * collection, sets the edit mode and parses each "name=value" segment into a clean attribute, and
 * GetString writes each back as "|name=value|". Add, Remove and an attribute's Value setter call
 * RaiseError with 8192 in read-only mode and otherwise set dirty flags. The collection reports
 * dirty if its own flag or any attribute's flag is set, and Save clears both levels.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Text;
using WkfHelper;

namespace Wkfdesigner
{
    public class CExtendedAttribute
    {
        private int mlID;
        private string msKey = string.Empty ;
        private string msValue = string.Empty;
        private wkfEditModeEnum meEditMode;
        private bool mbIsDirty;

        internal CExtendedAttribute()
        {
            mlID = modgeneral.NEW_OBJECT_ID;
            msKey = "";
            msValue = "";
            meEditMode = wkfEditModeEnum.emNew;
            mbIsDirty = false;
        }

        public string Name
        {
            get
            {
                return msKey;
            }
            set
            {
                // The name is trimmed, so a null name throws NullReferenceException here.
                msKey = value.Trim();
            }
        }

        internal int ID
        {
            get
            {
                return mlID;
            }
            set
            {
                mlID = value;
            }
        }

        public bool IsDirty
        {
            get
            {
                return mbIsDirty;
            }
        }

        public wkfEditModeEnum EditMode
        {
            get
            {
                return meEditMode;
            }
            set
            {
                meEditMode = value;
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
                if (this.meEditMode == wkfEditModeEnum.emReadOnly)
                    Renrato.Common.modErrorHandling.RaiseError(8192, "CExtendedAttribute: Value");
                // An unchanged value returns before the dirty flag is set, so reassigning the same
                // text does not mark the attribute dirty.
                if (msValue == value)
                    return;
                msValue = value;
                mbIsDirty = true;
            }
        }
        /// <summary>
        /// Only the dirty flag is cleared; ID and EditMode are left as they are.
        /// </summary>
        internal void Save()
        {
            mbIsDirty = false;
        }
    }
    [System.Reflection.DefaultMember("Item")]
    public class CExtAttributesCollection : IEnumerable
    {
        private OrderedDictionary mCol;
        private wkfEditModeEnum meEditMode;
        private bool mbIsDirty;

        public CExtendedAttribute Add(string vName, string vValue)
        {
            if (this.meEditMode == wkfEditModeEnum.emReadOnly)
                Renrato.Common.modErrorHandling.RaiseError(8192, "CExtAttributesCollection: Add Function");

            CExtendedAttribute objExtAttr = new CExtendedAttribute();

            objExtAttr.Name = vName;
            // The Value setter marks the attribute dirty unless vValue is empty, so Add("a", "")
            // leaves the attribute clean while the collection is still marked dirty below.
            objExtAttr.Value = vValue;
            objExtAttr.ID = modgeneral.NEW_OBJECT_ID;
            objExtAttr.EditMode = wkfEditModeEnum.emNew;

            // The key is the untrimmed vName while Name is trimmed, so a later Item lookup must
            // use the exact string passed here; a duplicate key makes OrderedDictionary.Add throw
            // ArgumentException.
            mCol.Add(vName, objExtAttr);
            CExtendedAttribute attr = objExtAttr;
            objExtAttr = null;
            mbIsDirty = true;

            return attr;
        }
        public bool Exist(int vntindexKey)
        {
            // Bounds are checked first because the integer indexer throws
            // ArgumentOutOfRangeException rather than returning null.
            return vntindexKey >= 0 && vntindexKey < mCol.Count && this.Item(vntindexKey) != null;
        }
        public bool Exist(string vntindexKey)
        {
            // A missing name returns null from the dictionary indexer, giving false.
            return this.Item(vntindexKey) != null;
        }
        public CExtendedAttribute Item(int vntindexKey)
        {
            return (CExtendedAttribute)mCol[vntindexKey];
        }
        public CExtendedAttribute Item(string vntindexKey)
        {
            return (CExtendedAttribute)mCol[vntindexKey]; // indexed by name
        }
        public int Count
        {
            get
            {
                return mCol.Count;
            }
        }
        public IEnumerator GetEnumerator()
        {
            return mCol.Values.GetEnumerator();
        }
        public bool IsDirty
        {
            get
            {
                bool llIsDirty = false;
                llIsDirty = this.mbIsDirty;
                // When the collection flag is already set, the per-attribute scan is skipped.
                if (this.mbIsDirty == false)
                {
                    foreach (CExtendedAttribute objExtAttr in mCol.Values)
                    {
                        if (objExtAttr.IsDirty == true)
                        {
                            llIsDirty = true;
                            break;
                        }
                    }
                }

                return llIsDirty;
            }
        }
        public wkfEditModeEnum EditMode
        {
            get
            {
                return this.meEditMode;
            }
            set
            {
                this.meEditMode = value;
            }
        }

        public void Remove(int vntindexKey)
        {
            if (this.meEditMode == wkfEditModeEnum.emReadOnly)
                Renrato.Common.modErrorHandling.RaiseError(8192, "CExtAttributesCollection: Remove Sub");

            mCol.RemoveAt(vntindexKey);
            mbIsDirty = true;
        }

        public void Remove(string vntindexKey)
        {
            if (this.meEditMode == wkfEditModeEnum.emReadOnly)
                Renrato.Common.modErrorHandling.RaiseError(8192, "CExtAttributesCollection: Remove Sub");

            // A missing key is ignored by OrderedDictionary.Remove, but the collection is still
            // marked dirty.
            mCol.Remove(vntindexKey);
            mbIsDirty = true;
        }
        internal CExtAttributesCollection()
        {
            mCol = new OrderedDictionary();
            // Starts editable, so Add and Remove work before any Load.
            meEditMode = wkfEditModeEnum.emEdit;
        }
        internal bool Load(wkfEditModeEnum vEditMode, string vExtendedAttributes = "")
        {
            string[] arrAttributes = null;
            CExtendedAttribute lExtAttr = null;

            meEditMode = vEditMode;

            while (mCol.Count > 0)
                mCol.RemoveAt(0);

            if (string.IsNullOrEmpty(vExtendedAttributes) || vExtendedAttributes.Trim().Length == 0)
                return true;

            // For "|a=1||b=2|" the split yields "", "a=1", "", "b=2", "", and the blank pieces are
            // skipped, so GetString output loads back. A segment without '=' throws
            // IndexOutOfRangeException, and in "a=b=c" only "b" becomes the value.
            string[] attributes = vExtendedAttributes.Split('|');
            foreach (var attribute in attributes)
            {
                if (attribute.Trim().Length > 0)
                {
                    arrAttributes = attribute.Split('=');
                    lExtAttr = new CExtendedAttribute();
                    lExtAttr.Name = arrAttributes[0];
                    lExtAttr.Value = arrAttributes[1];
                    // Value is assigned while the attribute is still emNew, and the edit mode is
                    // applied only afterwards, so loading in read-only mode does not trip the
                    // Value check. Save then clears the dirty flag that assignment set.
                    lExtAttr.Save();
                    lExtAttr.EditMode = vEditMode;
                    // Unlike Add, the key here is the trimmed name, and a repeated name throws.
                    mCol.Add(lExtAttr.Name, lExtAttr);
                    lExtAttr = null;
                }
            }
            return true;
        }
        internal string GetString()
        {
            System.Text.StringBuilder sXmlHelper = new System.Text.StringBuilder();
            sXmlHelper = new StringBuilder("");

            foreach(CExtendedAttribute ext in mCol.Values)
            {
                // Names and values are not escaped, so a '|' or '=' inside them will not parse
                // back the same way.
                sXmlHelper.Append("|" + ext.Name + "=" + ext.Value + "|");
            }

            return sXmlHelper.ToString();
        }
        internal void Save()
        {
            foreach(CExtendedAttribute ext in mCol.Values)
            {
                ext.Save();
            }
            mbIsDirty = false;
        }
    }
}
