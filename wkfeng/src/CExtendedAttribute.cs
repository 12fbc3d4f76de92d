/*
 * A named string value attached to a workflow object, with an edit mode that governs writes and a
 * dirty flag that tracks changes. The Value setter is the only place where the dirty flag changes.
 * State exposes the edit mode through the library's object-state enum.
 */
namespace wkfeng
{
    using System;
    using System.Runtime.CompilerServices;
    using wkflib;
    using Renrato.Common;

    public class CExtendedAttribute : IExtendedAttribute
    {
        private int mlId;
        private string msKey = string.Empty;
        private string msValue = string.Empty;
        private wkfEditModeEnum meEditMode;
        private bool mbIsDirty;

        public CExtendedAttribute()
        {
            // The id starts at -1, and the edit mode starts as not set, so value changes are not
            // marked dirty until a mode is chosen.
            mlId = -1;
            meEditMode = wkfEditModeEnum.emNotSet;
        }

        internal int ID
        {
            get
            {
                return mlId;
            }
            set
            {
                mlId = value;
            }
        }

        public string Name
        {
            get
            {
                return msKey;
            }
            set
            {
                // Leading and trailing spaces are removed, so setting " key " stores "key".
                msKey = value.Trim();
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
                // In read-only mode, RaiseError is called before any other step.
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_READONLY_OBJECT_CANNOT_BE_MODIFIED, "CExtendedAttribute: Value");
                }

                // An equal value returns early and leaves the dirty flag untouched.
                if (this.msValue == value)
                {
                    return;
                }
                msValue = value;
                // The flag is set from the edit mode rather than simply to true, so a changed
                // value in emNotSet mode clears an earlier dirty mark.
                mbIsDirty = meEditMode != wkfEditModeEnum.emNotSet;
            }
        }

        string IExtendedAttribute.Name
        {
            get
            {
                return Name;
            }
        }

        public EnumObjectState State
        {
            get
            {
                // The cast maps by underlying number, so each edit mode becomes the object state
                // with the same value.
                return (EnumObjectState)(EditMode);
            }
        }

        string IExtendedAttribute.Value
        {
            get
            {
                return Value;
            }
        }
    }
}
