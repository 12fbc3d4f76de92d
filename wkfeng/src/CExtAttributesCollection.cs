/*
 * Holds a workflow item's extended attributes as name/value pairs kept in insertion order and
 * looked up by name without regard to case, or by position. Load fills the collection from a
 * pipe-delimited "name=value" string and GetString writes it back in the same form. Add and Remove
 * check the edit mode and set a collection-level dirty flag, which IsDirty combines with each
 * attribute's own flag. The explicit interface members hand calls to the public ones.
 */
namespace wkfeng
{
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.Text;
    using wkflib;
    using Renrato.Common;

    public class CExtAttributesCollection : IExtAttributesCollection, IEnumerable
    {
        /// <summary>
        /// Keyed by attribute name with OrdinalIgnoreCase, so "Color" and "color" are the same key;
        /// values are CExtendedAttribute objects.
        /// </summary>
        private OrderedDictionary mCol;

        /// <summary>
        /// Starts as emEdit in the constructor and is replaced by Load or the EditMode setter;
        /// emReadOnly makes Add and Remove call RaiseError.
        /// </summary>
        private wkfEditModeEnum meEditMode;
        /// <summary>
        /// Set by Add and Remove; covers structural changes, which the attributes' own dirty flags
        /// cannot report.
        /// </summary>
        private bool mbIsDirty;

        public CExtendedAttribute Add(string vName, string vValue)
        {
            if (meEditMode == wkfEditModeEnum.emReadOnly)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_READONLY_OBJECT_CANNOT_BE_MODIFIED, "CExtAttributesCollection: Add Function");
            }

            CExtendedAttribute oExtAttribute = new CExtendedAttribute();

            oExtAttribute.Name = vName;
            oExtAttribute.Value = vValue;
            // An ID of -1 together with emNew marks an attribute that has not come from a stored
            // string.
            oExtAttribute.ID = -1;
            oExtAttribute.EditMode = wkfEditModeEnum.emNew;
            // OrderedDictionary.Add throws ArgumentException if the name already exists, compared
            // without regard to case.
            mCol.Add(vName, oExtAttribute);
            CExtendedAttribute retVal = oExtAttribute;
            oExtAttribute = null;
            mbIsDirty = true;
            return retVal;
        }

        public bool Exist(int piIndexKey)
        {
            // Tests only the upper bound against Count, so an index equal to Count gives false.
            return (piIndexKey < mCol.Count);
        }

        public bool Exist(string psIndexKey)
        {
            return mCol.Contains(psIndexKey);
        }

        public CExtendedAttribute Item(int piIndexKey)
        {
            // The int overload selects by position in insertion order, not by key.
            return (CExtendedAttribute)mCol[piIndexKey];
        }

        public CExtendedAttribute Item(string psIndexKey)
        {
            return (CExtendedAttribute)mCol[psIndexKey];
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
                bool retVal = false;
                retVal = mbIsDirty;

                // The per-attribute scan is only needed when the collection itself has not been
                // changed.
                if (!mbIsDirty)
                {
                    foreach (CExtendedAttribute poExtAttrib in mCol.Values)
                    {
                        if (poExtAttrib.IsDirty)
                        {
                            retVal = true;
                            break;
                        }
                    }
                }

                return retVal;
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

        public void Remove(int piIndexKey)
        {
            if (meEditMode == wkfEditModeEnum.emReadOnly)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_READONLY_OBJECT_CANNOT_BE_MODIFIED, "CExtAttributesCollection: Remove Sub");
            }

            // RemoveAt shifts later entries down, so positions held by callers change after a
            // removal.
            mCol.RemoveAt(piIndexKey);
            mbIsDirty = true;
        }

        public void Remove(string psIndexKey)
        {
            if (meEditMode == wkfEditModeEnum.emReadOnly)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_READONLY_OBJECT_CANNOT_BE_MODIFIED, "CExtAttributesCollection: Remove Sub");
            }

            mCol.Remove(psIndexKey);
            mbIsDirty= true;
        }

        public CExtAttributesCollection()
        {
            mCol = new OrderedDictionary(StringComparer.OrdinalIgnoreCase);
            meEditMode = wkfEditModeEnum.emEdit;
        }

        /// <summary>
        /// Load from extended attribute string
        /// </summary>
        public bool Load(wkfEditModeEnum vEditMode, string vExtendedAttributes = "")
        {
            String[] aryExtendedAttributes=null;
            string sName = string.Empty;

            CExtendedAttribute oExAttrib = null;
            meEditMode = vEditMode;

            // Clears the existing entries so that Load replaces the contents rather than merging
            // into them.
            while (mCol.Count > 0)
                mCol.RemoveAt(0);

            if (!string.IsNullOrEmpty(vExtendedAttributes))
            {
                if (vExtendedAttributes.Trim().Length == 0)
                {
                    return true;
                }
            }

            // Empty pieces between pipes are skipped, so "|a=1||b=2|" splits into "", "a=1", "",
            // "b=2", "" and yields two attributes, a and b.
            foreach(string ExAtrib in vExtendedAttributes.Split('|'))
            {
                if (ExAtrib.Trim().Length > 0)
                {
                    aryExtendedAttributes = ExAtrib.Split('=');
                    oExAttrib = new CExtendedAttribute();
                    oExAttrib.Name = aryExtendedAttributes[0];
                    oExAttrib.Value = aryExtendedAttributes[1];
                    oExAttrib.EditMode = vEditMode;
                    // The lower-cased key makes no difference to lookups, because the dictionary
                    // already compares without regard to case.
                    mCol.Add(oExAttrib.Name.ToLower(), oExAttrib);
                    oExAttrib = null;
                }
            }
            return true;
        }

        public string GetString()
        {
            StringBuilder oSB = new StringBuilder();

            // Each entry is wrapped in its own pipes, so attributes a=1 and b=2 produce
            // "|a=1||b=2|", which Load reads back into the same two attributes.
            oSB = new StringBuilder("");

            foreach (CExtendedAttribute o in mCol.Values)
                oSB.Append("|" + o.Name + "=" + o.Value + "|");

            return oSB.ToString();
        }

        EnumObjectState IExtAttributesCollection.State
        {
            get
            {
                // Converts by underlying integer value, so the result is correct only where both
                // enums give each state the same number.
                return (EnumObjectState)(EditMode);
            }
        }

        int IExtAttributesCollection.Count
        {
            get
            {
                return Count;
            }
        }
        IExtendedAttribute IExtAttributesCollection.Add(string vName, string vValue)
        {
            return Add(vName, vValue);
        }
        IExtendedAttribute IExtAttributesCollection.Item(int piIndexKey)
        {
            return Item(piIndexKey);
        }
        IExtendedAttribute IExtAttributesCollection.Item(string psIndexKey)
        {
            return Item(psIndexKey);
        }
        void IExtAttributesCollection.Remove(int piIndexKey)
        {
            Remove(piIndexKey);
        }
        void IExtAttributesCollection.Remove(string psIndexKey)
        {
            Remove(psIndexKey);
        }
    }
}
