/*
 * Copies the properties of renvevex domain objects into the named attributes of a CDmsEntity
 * proxy, and supplies the typed attribute classes, the attribute collection and the iterators that
 * those proxies and their callers use. Each fill strategy checks the runtime type of its source
 * object and reports a mismatch through modErrorHandling.RaiseError. It then sets the proxy Id and
 * writes values through CAttributesCollection's case-insensitive name indexer. For the attribute
 * classes defined here, writing a value converts it and clears the null flag, while writing null
 * marks the attribute null and resets its stored value. The two iterators share an IIterator
 * contract in which a null current item means iteration has ended.
 */
using System;
using System.Xml.XPath;
using System.Reflection;


using LibDmsSvr20;
using System.Collections.Generic;
namespace LibDmsSvr20
{
    /// <summary>
    /// Maps a CRetentionLabel onto a proxy. It copies the label's name, scope and publishing
    /// fields, the fields of its DisposalPolicy, its trigger, and three interval pairs, each made
    /// of a count and an enumerated unit.
    /// </summary>
    internal class CFillRetentionLabelStrategy : IFillStrategy
    {
        public void FillObject(object poMainObj, CDmsEntity poProxyObj)
        {
            string[] loMethodParam = null;
            // A null poMainObj fails this is-test and then reaches GetType, so callers must pass a
            // real object.
            if (!(poMainObj is renvevex.CRetentionLabel))
            {
                loMethodParam = new string[2];
                loMethodParam[0] = "CRetentionLabel";
                loMethodParam[1] = poMainObj.GetType().Name;
                // The message parameters are the expected type name and the actual runtime type
                // name. If RaiseError returns, the return below leaves the proxy untouched.
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CFillRetentionLabelStrategy: IFillStrategy_FillObject Sub", loMethodParam);
                return;
            }
            renvevex.CRetentionLabel oRetention = (renvevex.CRetentionLabel)poMainObj;
            // The proxy Id is set before any attribute, so it is already filled if a later
            // attribute lookup fails.
            poProxyObj.Id = oRetention.OID;
            // The name lookups below are case-insensitive, because CAttributesCollection
            // lowercases both stored and requested keys. A name the proxy lacks yields null, and
            // the .Value access then throws NullReferenceException.
            CAttributesCollection oAttributes = poProxyObj.Attributes;
            //'******************************************************
            //'Fill the Entity Object Attributes
            //'******************************************************
            oAttributes["Display Name"].Value = oRetention.Name;
            // DBGuid, Entity Type, EntityTypeCode and Trigger Type all come from the
            // DisposalPolicy, so it must be non-null.
            oAttributes["DBGuid"].Value = oRetention.DisposalPolicy.DBGUID;
            oAttributes["Entity Type"].Value = oRetention.DisposalPolicy.EntityType;
            oAttributes["EntityTypeCode"].Value = oRetention.DisposalPolicy.EntityTypeCode;
            oAttributes["Trigger Type"].Value = oRetention.DisposalPolicy.DisposalType;
            oAttributes["Label Scope"].Value = oRetention.LabelScope;
            oAttributes["Label Expiry Type"].Value = oRetention.LabelValidity.LabelExpiryType;
            oAttributes["Is Published"].Value = oRetention.IsPublished;
            
            // Only the OID of the job metadata object is stored, as a reference rather than the
            // object itself.
            oAttributes["JobMetadata"].Value = oRetention.DisposalPolicy.JobMetadata.OID;
            
            // Callout policies store the trigger OID under CalloutSubscription, and every other
            // disposal type stores it under Schedule. The other slot is set to null, so after this
            // step only one of the two holds a trigger OID. Example: a Callout trigger with OID 42
            // gives CalloutSubscription 42 and a null Schedule.
            if (oRetention.DisposalPolicy.DisposalType == renvevex.DisposalTypeEnum.Callout)
            {
                oAttributes["CalloutSubscription"].Value = oRetention.DisposalPolicy.Trigger.OID;
                oAttributes["Schedule"].Value = null;
            }
            else
            {
                oAttributes["CalloutSubscription"].Value = null;
                oAttributes["Schedule"].Value = oRetention.DisposalPolicy.Trigger.OID;
            }
            
            oAttributes["Retention Interval"].Value = oRetention.RetentionInterval;

            // The three interval types are enumerated attributes, so both the code and its display
            // label are copied. The cast requires these attributes to be CEnumeratorAttribute
            // instances and throws InvalidCastException otherwise.
            CEnumeratorAttribute oEnumValue = null;
            oEnumValue = (CEnumeratorAttribute)oAttributes["Retention Interval Type"];
            oEnumValue.Value = oRetention.RetentionIntervalType.Value;
            oEnumValue.Label= oRetention.RetentionIntervalType.Label;

            // The archive and delete intervals follow the same count-then-unit pattern as the
            // retention interval.
            oAttributes["Archive Interval"].Value = oRetention.ArchiveInterval;

            oEnumValue = (CEnumeratorAttribute)oAttributes["Archive Interval Type"];
            oEnumValue.Value = oRetention.ArchiveIntervalType.Value;
            oEnumValue.Label = oRetention.ArchiveIntervalType.Label;

            oAttributes["Delete Interval"].Value = oRetention.DeleteInterval;

            oEnumValue = (CEnumeratorAttribute)oAttributes["Delete Interval Type"];            
            oEnumValue.Value = oRetention.DeleteIntervalType.Value;
            oEnumValue.Label = oRetention.DeleteIntervalType.Label; 
        }
    }

    /// <summary>
    /// Maps a CRecordSeries onto a proxy. It copies two enumerated fields with both value and
    /// label, and stores its retention label only as an entity ID.
    /// </summary>
    internal class CFillRecordSeriesStrategy : IFillStrategy
    {
        public void FillObject(object poMainObj, CDmsEntity poProxyObj)
        {
            string[] loMethodParam = null;
            if (!(poMainObj is renvevex.CRecordSeries))
            {
                loMethodParam = new string[2];
                loMethodParam[0] = "CRecordSeries";
                loMethodParam[1] = poMainObj.GetType().Name;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CFillRecordSeriesStrategy: IFillStrategy_FillObject Sub", loMethodParam);
                return;
            }
            renvevex.CRecordSeries oObject = (renvevex.CRecordSeries)poMainObj;
            poProxyObj.Id = oObject.OID;
            CAttributesCollection oAttributes = poProxyObj.Attributes;
            //'******************************************************
            //'Fill the Entity Object Attributes
            //'******************************************************
            oAttributes["Name"].Value = oObject.Name;

            // EntityTypeCode and Status are read back as CEnumeratorAttribute, so both code and
            // label are copied. A proxy attribute of another class under these names makes the
            // cast throw InvalidCastException.
            CEnumeratorAttribute oEnumValue = (CEnumeratorAttribute)oAttributes["EntityTypeCode"];
            oEnumValue.Value = oObject.EntityTypeCode.Value;
            oEnumValue.Label = oObject.EntityTypeCode.Label;
            // Only the retention label's EntityID is stored; the label object itself is not copied
            // onto the proxy.
            oAttributes["Retention Label"].Value = oObject.RetentioLabel.EntityID;

            oEnumValue = (CEnumeratorAttribute)oAttributes["Status"];
            oEnumValue.Value = oObject.Status.Value;
            oEnumValue.Label = oObject.Status.Label;

            // Archived On and Created On are assigned as they come from the series, and the
            // receiving attribute class decides how they are converted.
            oAttributes["Archived On"].Value = oObject.ArchivedOn;
            oAttributes["Created On"].Value = oObject.CreatedDate;
        }
    }
    /// <summary>
    /// Maps a CComment onto a proxy. It fills the comment text and two lookup attributes that point
    /// at the commenting user and the commented entity.
    /// </summary>
    internal class CFillCommentEntityStrategy : IFillStrategy
    {
        public void FillObject(object poMainObj, CDmsEntity poProxyObj)
        {
            string[] loMethodParam = null;

            if (!(poMainObj is renvevex.CComment))
            {
                loMethodParam = new string[2];
                loMethodParam[0] = "CComment";
                loMethodParam[1] = poMainObj.GetType().Name;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CFillCommentEntityStrategy: IFillStrategy_FillObject Sub", loMethodParam);
                return;
            }

            renvevex.CComment oComment = (renvevex.CComment)poMainObj;

            //'******************************************************
            //'Set the object Id
            //'******************************************************
            poProxyObj.Id = oComment.OID;

            //'******************************************************
            //'Fill the Entity Object Attributes
            //'******************************************************
            CAttributesCollection oAttributes = poProxyObj.Attributes;
            oAttributes["Comment"].Value = oComment.Comment;
            
            // Setting EntityID on a CLookupAttribute also clears its null flag, while setting Name
            // alone does not. The ID assignment is therefore what marks each lookup as filled.
            CLookupAttribute oLookupValue = (CLookupAttribute)oAttributes["CommentedBy"];
            oLookupValue.Name = oComment.CommentBy.Name;
            oLookupValue.EntityID = oComment.CommentBy.ID;

            // The same local is reused for the second lookup. Entity takes the display name and ID
            // of the entity the comment belongs to.
            oLookupValue = (CLookupAttribute)oAttributes["Entity"];
            oLookupValue.Name = oComment.Entity.EntityIDName;
            oLookupValue.EntityID = oComment.Entity.EntityID;
        }
    }
    /// <summary>
    /// Maps a CSecurityLabel onto a proxy; besides the Id it copies only the system-defined flag
    /// and the name.
    /// </summary>
    internal class CFillSLabelEntityStrategy : IFillStrategy
    {
        public void FillObject(object poMainObj, CDmsEntity poProxyObj)
        {
            string[] loMethodParam = null;

            if (!(poMainObj is renvevex.CSecurityLabel))
            {
                //Raise Incompatible Type Error.
                loMethodParam = new string[2];
                loMethodParam[0] = "CSecurityLabel";
                loMethodParam[1] = poMainObj.GetType().Name;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CFillSLabelEntityStrategy: IFillStrategy_FillObject Sub", loMethodParam);
                return;
            }

            renvevex.CSecurityLabel oSLabel = (renvevex.CSecurityLabel)poMainObj;

            //'******************************************************
            //'Set the object Id
            //'******************************************************
            poProxyObj.Id = oSLabel.OID;

            //'******************************************************
            //'Fill the Entity Object Attributes
            //'******************************************************
            CAttributesCollection oAttributes = poProxyObj.Attributes;

            // When this attribute is a CBooleanAttribute, a bool skips the yes and no checks,
            // since its text is True or False. It then passes through Convert.ToBoolean unchanged.
            oAttributes["System Defined"].Value = oSLabel.SystemDefined;
            oAttributes["Name"].Value = oSLabel.Name;
        }
    }
    /// <summary>
    /// Maps a CStamp onto a proxy, copying its label and its type.
    /// </summary>
    internal class CFillStampEntityStrategy : IFillStrategy
    {
        public void FillObject(object poMainObj, CDmsEntity poProxyObj)
        {
            string[] loMethodParam = null;

            if (!(poMainObj is renvevex.CStamp))
            {
                //Raise Incompatible Type Error.
                loMethodParam = new string[2];
                loMethodParam[0] = "CStamp";
                loMethodParam[1] = poMainObj.GetType().Name;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CFillStampEntityStrategy: IFillStrategy_FillObject Sub", loMethodParam);
                return;
            }

            renvevex.CStamp oStamp = (renvevex.CStamp)poMainObj;

            //'******************************************************
            //'Set the object Id
            //'******************************************************
            poProxyObj.Id = oStamp.OID;

            //'******************************************************
            //'Fill the Entity Object Attributes
            //'******************************************************
            CAttributesCollection oAttributes = poProxyObj.Attributes;

            oAttributes["Stamp Label"].Value = oStamp.StampLabel;
            oAttributes["Stamp Type"].Value = oStamp.StampType;
        }
    }
    /// <summary>
    /// Maps a CUser onto a proxy, including its primary group as a lookup attribute.
    /// </summary>
    internal class CFillUserAttributeStrategy : IFillStrategy
    {
        public void FillObject(object poMainObj, CDmsEntity poProxyObj)
        {
            string[] loMethodParam = null;

            if (!(poMainObj is renvevex.CUser))
            {
                //Raise Incompatible Type Error.
                loMethodParam = new string[2];
                loMethodParam[0] = "CUser";
                loMethodParam[1] = poMainObj.GetType().Name;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CFillUserAttributeStrategy: IFillStrategy_FillObject Sub", loMethodParam);
                return;
            }

            renvevex.CUser oUser = (renvevex.CUser)poMainObj;

            //'******************************************************
            //'Set the object Id
            //'******************************************************
            poProxyObj.Id = oUser.OID;

            //'******************************************************
            //'Fill the Entity Object Attributes
            //'******************************************************
            CAttributesCollection oAttributes = poProxyObj.Attributes;
            // ID repeats the OID that is also stored as the proxy Id. The user's identifier is
            // therefore available both as the entity key and as an ordinary attribute.
            oAttributes["ID"].Value = oUser.OID;
            
            // The primary group is stored as a lookup. Assigning EntityID clears the lookup's null
            // flag, so a group with ID 0 still counts as set.
            CLookupAttribute oLookupValue = (CLookupAttribute)oAttributes["Primary Group"];
            oLookupValue.Name = oUser.PrimaryGroup.Name;
            oLookupValue.EntityID = oUser.PrimaryGroup.ID;

            oAttributes["Name"].Value = oUser.Name;
            oAttributes["Full Name"].Value = oUser.FullName;
            oAttributes["EmailID"].Value = oUser.EmailID;
            oAttributes["Title"].Value = oUser.Title;
            oAttributes["First Name"].Value = oUser.FirstName;
            oAttributes["Last Name"].Value = oUser.LastName;
        }
    }
    /// <summary>
    /// Maps a CEntity onto a proxy: its display and schema names, its type and type code, and its
    /// secured and custom flags.
    /// </summary>
    internal class CFillEntityMetadataStrategy : IFillStrategy
    {
        public void FillObject(object poMainObj, CDmsEntity poProxyObj)
        {
            string[] loMethodParam = null;

            if (!(poMainObj is renvevex.CEntity))
            {
                //Raise Incompatible Type Error.
                loMethodParam = new string[2];
                loMethodParam[0] = "CEntity";
                loMethodParam[1] = poMainObj.GetType().Name;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CFillEntityMetadataStrategy: IFillStrategy_FillObject Sub", loMethodParam);
                return;
            }

            renvevex.CEntity oEntity = (renvevex.CEntity)poMainObj;

            //'******************************************************
            //'Set the object Id
            //'******************************************************
            poProxyObj.Id = oEntity.OID;

            //'******************************************************
            //'Fill the Entity Object Attributes
            //'******************************************************
            CAttributesCollection oAttributes = poProxyObj.Attributes;

            oAttributes["Display Name"].Value = oEntity.Name;
            oAttributes["Schema Name"].Value = oEntity.SchemaName;
            oAttributes["Entity Type"].Value = oEntity.EntityType;
            oAttributes["EntityTypeCode"].Value = oEntity.EntityTypeCode;
            oAttributes["IsSecure"].Value = oEntity.IsSecured;
            oAttributes["IsCustomEntity"].Value = oEntity.IsCustomEntity;
        }
    }
    /// <summary>
    /// Holds a picklist entry as a key string and a value string plus a null flag. A new instance
    /// has an empty key, a value of 0 (the text of NEW_OBJECT_ID), and the null flag set.
    /// </summary>
    public class CPicklistAttribute : IAttribute
    {
		/// <summary>
		/// Its text form, 0, is what Key and Value revert to when the attribute is marked null.
		/// </summary>
		private const int NEW_OBJECT_ID = 0;

		/// <summary>
		/// This flag is true until Value is set. It becomes true again through IsNullValue or when
		/// null is passed through IAttribute.Value.
		/// </summary>
		private bool mbIsNull;
		private string msKeyName = string.Empty;
		private string msName = string.Empty;
		private string msKey = string.Empty;
		private string msValue = string.Empty;

        public CPicklistAttribute()
        {
            Init();
		}

		/// <summary>
		/// Init leaves msKey empty, but marking the attribute null later sets it to 0. A never-set
		/// attribute and a cleared one therefore differ in Key.
		/// </summary>
		private void Init()
		{
            msName = "" ;
			mbIsNull = true;
			msKey = "";
			msValue = NEW_OBJECT_ID.ToString();
        }

        public string Name
        {
            get { return msName; }
            set { msName = value;}
        }

        public string Key
        {
            get { return msKey; }
            set { msKey = value;}
        }

        /// <summary>
        /// Setting Value clears the null flag, even for an empty string. Key is independent and
        /// never changes the flag.
        /// </summary>
        public string Value
        {
            get { return msValue; }
            set { msValue = value; mbIsNull = false;}
        }

        /// <summary>
        /// Marking null resets both Key and Value to 0. Setting the flag back to false keeps
        /// whatever they held.
        /// </summary>
        public bool IsNullValue
        {
            get { return mbIsNull; }
            set
            {
                mbIsNull = value;
                if (value)
                {
                    msKey = NEW_OBJECT_ID.ToString();
                    msValue = NEW_OBJECT_ID.ToString();
                }
            }
        }

        public string KeyName
        {
            get { return msKeyName; }
            set { msKeyName = value; }
        }

        /// <summary>
        /// The explicit IAttribute members forward to the public ones, so both access paths follow
        /// the same null-flag rules.
        /// </summary>
        string IAttribute.KeyName
        {
            get { return KeyName; }
            set { KeyName = value; }
        }

        public AttributeDataTypeEnum DataType
        {
            get { return AttributeDataTypeEnum.adtPicklist; }
        }

        string IAttribute.Name
        {
            get { return Name; }
            set { Name = value; }
        }

        /// <summary>
        /// Reads return the string even when the attribute is null, so callers check IsNullValue to
        /// tell 0 from absent. Writes accept null to clear; any other value must be a string, and a
        /// number such as 5 makes the cast throw InvalidCastException.
        /// </summary>
        object IAttribute.Value
        {
            get { return msValue; }
            set
            {
                if (value == null)
                {
                    IsNullValue = true;
                    return;
                }
                Value = (string)value;
            }
        }

        bool IAttribute.IsNullValue
        {
            get
            {
                return mbIsNull;
            }

            set
            {
                IsNullValue = value;
            }
        }

    }


    //- End Of CPicklist Class -----

	public class CLookupAttribute : IAttribute
    {
		/// <summary>
		/// Holds a reference to another entity: its type code, ID, major and minor version and
		/// display name, plus a null flag. These constants give the values an empty lookup holds.
		/// </summary>
		private const int NEW_OBJECT_ID = 0;
		private const int DEFAULT_MAJORVERSION = 0;
		private const int DEFAULT_MINORVERSION = 0;

		private int miEntityTypeCode;
		private int miEntityID;
		private int miMajorVersion;
		private int miMinorVersion;
		/// <summary>
		/// The null flag starts true and is cleared only by setting EntityID, either directly or
		/// through Value.
		/// </summary>
		private bool mibIsNull;
		private string msKey = string.Empty;
		private string msName = string.Empty;

        public CLookupAttribute()
        {
            Init();
		}

		private void Init()
		{
            msName = "";
			mibIsNull = true;
			miEntityTypeCode = NEW_OBJECT_ID;
			miEntityID = NEW_OBJECT_ID;
			miMajorVersion = DEFAULT_MAJORVERSION;
			miMinorVersion = DEFAULT_MINORVERSION;
        }
         
        public string Name
        {
            get { return msName; }
            set { msName = value;}
        }

        /// <summary>
        /// EntityTypeCode can be set without affecting the null flag, so a lookup with a type code
        /// but no ID still reports null.
        /// </summary>
        public int EntityTypeCode
        {
            get { return miEntityTypeCode; }
            set { miEntityTypeCode = value;}
        }

        /// <summary>
        /// Any assigned ID, including 0, marks the lookup as set.
        /// </summary>
        public int EntityID
        {
            get { return miEntityID; }
            set { miEntityID = value; mibIsNull = false;}
        }

        /// <summary>
        /// Version numbers survive IsNullValue, which resets only the type code and the ID.
        /// </summary>
        public int EntityMajorVersion
        {
            get{ return miMajorVersion; }
            set{ miMajorVersion = value;}
        }

        public int EntityMinorVersion
        {
            get{ return miMinorVersion; }
            set{ miMinorVersion = value;}
        }
      
        /// <summary>
        /// Marking null through this public property resets the type code and ID to 0 but keeps the
        /// name and versions. Setting it to false changes only the flag.
        /// </summary>
        public bool IsNullValue
        {
            get { return mibIsNull; }
            set
            {
                mibIsNull = value;
                if (value)
                {
                    miEntityTypeCode = NEW_OBJECT_ID;
                    miEntityID = NEW_OBJECT_ID;
                    return;
                }
            }
        }

        public string KeyName
        {
            get { return msKey; }
            set { msKey = value;}
        }

        string IAttribute.KeyName
        {
            get { return KeyName; }
            set { KeyName = value; }
        }

        public AttributeDataTypeEnum DataType
        {
            get { return AttributeDataTypeEnum.adtLookup; }
        }

        string IAttribute.Name
        {
            get { return Name; }
            set { Name = value; }
        }

        /// <summary>
        /// Value is public rather than explicit, so it serves both the class and IAttribute. It
        /// returns the boxed entity ID. A null write clears the lookup, and anything else must be a
        /// boxed int, so a long or double throws InvalidCastException. Example: Value = 17 sets
        /// EntityID to 17 and clears the null flag.
        /// </summary>
        public object Value
        {
            get { return miEntityID; }
            set
            {
                if (value == null)
                {
                    IsNullValue = true;
                    return;
                }
                EntityID = (int)value;
            }
        }

        /// <summary>
        /// Through IAttribute only the flag changes. Setting it true here keeps the current ID and
        /// type code, unlike the public IsNullValue.
        /// </summary>
        bool IAttribute.IsNullValue
        {
            get
            {
                return mibIsNull;
            }
            set
            {
                mibIsNull = value;
            }
        }

    }
    //- End Of CLookup Class -----

    public class CAttributesCollection : System.Collections.IEnumerable
    {
        /// <summary>
        /// Stores attributes in insertion order, keyed by lowercased name. Lookups by name
        /// therefore ignore case, and lookups by integer follow the order of Add calls.
        /// </summary>
        private System.Collections.Specialized.OrderedDictionary mAttributes;
        /// <summary>
        /// Position 0 is the first attribute added; removing one shifts the later ones down by one.
        /// </summary>
        public IAttribute this[int piIndexKey]
        {
            get { return (IAttribute)mAttributes[piIndexKey]; }
        }
        /// <summary>
        /// An unknown name returns null rather than throwing, because OrderedDictionary returns
        /// null for a missing key. A null name throws NullReferenceException at ToString.
        /// </summary>
        public IAttribute this[string psIndexKey]
        {
            get
            {
                return (IAttribute)mAttributes[psIndexKey.ToString().ToLower()];
            }
        }

        public int Count
        {
            get { return mAttributes.Count; }
        }

        /// <summary>
        /// Enumerates the attributes themselves, not key-value pairs, in insertion order; the fill
        /// code casts each item to IAttribute.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return mAttributes.Values.GetEnumerator();
        }

        /// <summary>
        /// The key comes from the attribute's Name at the time of Add, and renaming the attribute
        /// afterwards does not rekey it. Adding a second attribute whose name differs only in case
        /// throws ArgumentException from the dictionary.
        /// </summary>
        public void Add(IAttribute poAttribute)
        {
            mAttributes.Add(poAttribute.Name.ToLower(), poAttribute);
        }

        public void Remove(int piIndexKey)
        {
            mAttributes.RemoveAt(piIndexKey);
        }

        /// <summary>
        /// Removing a name that is not present does nothing.
        /// </summary>
        public void Remove(string psIndexKey)
        {
            mAttributes.Remove(psIndexKey.ToString().ToLower());
        }

        public CAttributesCollection()
        {
            mAttributes = new System.Collections.Specialized.OrderedDictionary();
        }

    }
}

namespace LibDmsSvr20
{
    
    /// <summary>
    /// Pairs an entity name with an attribute name; both start as empty strings.
    /// </summary>
    internal class CFilterAttribute
    {

        public string EntityName
        {
            get
            {
                return msEntityName;
            }
            set
            {
                msEntityName = value;
            }
        }
       
        public string AttributeName
        {
            get
            {
                return msAttributeName;
            }
            set
            {
                msAttributeName = value;
            }
        }

        private string msEntityName = string.Empty;
        private string msAttributeName = string.Empty;
    }
    #region Query Class
    // CLASS CDmsQuery
    /////////////////////////
    // This is used to hold query information
    public class CDmsQuery
    { 
        /// <summary>
        /// Holds a query text and a row limit. MaxRows starts at 0, and this class enforces no
        /// range on it.
        /// </summary>
        public string QueryString
        {
            get { return msQueryString; }
            set { msQueryString = value; }
        }
               

        public int MaxRows
        {
            get { return miMaxRows; }
            set { miMaxRows = value; }
        }

        private string msQueryString = string.Empty;
        private int miMaxRows;
    }
    // END CLASS
    #endregion

    internal class CFillQueryEntityStrategy : IFillStrategy
    {
        /// <summary>
        /// Maps a CQueryListItem onto a proxy. It stores Query Name and, under Query Type, the
        /// item's entity type code.
        /// </summary>
        public void FillObject(object poMainObj, CDmsEntity poProxyObj)
        {
            string[] loMethodParam = null;
            if (! (poMainObj is renvevex.CQueryListItem))
            {
                loMethodParam = new string[2];
                loMethodParam[0] = "CQueryListItem";
                loMethodParam[1] = poMainObj.GetType().Name;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CFillQueryEntityStrategy: IFillStrategy_FillObject Sub", loMethodParam);
                return;
            }

            renvevex.CQueryListItem oObject = (renvevex.CQueryListItem)poMainObj;

            //'******************************************************
            //'Set the object Id
            //'******************************************************
            poProxyObj.Id = oObject.OID;

            //'******************************************************
            //'Fill the Entity Object Attributes
            //'******************************************************
            CAttributesCollection oAttributes = poProxyObj.Attributes;

            oAttributes["Query Name"].Value = oObject.QueryName;
            oAttributes["Query Type"].Value = oObject.EntityTypeCode;
        }
    }

    /// <summary>
    /// Maps an IField onto a proxy. The proxy Id comes from FieldID rather than from an OID.
    /// </summary>
    internal class CFillAttrEntityStrategy : IFillStrategy
    {
        public void FillObject(object poMainObj, CDmsEntity poProxyObj)
        {
            string[] loMethodParam = null;

            if (!(poMainObj is renvevex.IField))
            {
                //Raise Incompatible Type Error.
                loMethodParam = new string[2];
                loMethodParam[0] = "IField";
                loMethodParam[1] = poMainObj.GetType().Name;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CFillAttrEntityStrategy: IFillStrategy_FillObject Sub", loMethodParam);
                return;
            }
            renvevex.IField oField = (renvevex.IField)poMainObj;

            //'******************************************************
            //'Set the object Id
            //'******************************************************
            poProxyObj.Id = oField.FieldID;

            //'******************************************************
            //'Fill the Entity Object Attributes
            //'******************************************************
            CAttributesCollection oAttributes = poProxyObj.Attributes;
            oAttributes["Data Type"].Value = oField.FieldType;
            oAttributes["Schema Name"].Value = oField.SchemaName;
            oAttributes["Display Name"].Value = oField.FieldName;
            oAttributes["IsCustomField"].Value = oField.IsCustomField;
            
            oAttributes["IsEditable"].Value = oField.IsEditable;
            oAttributes["IsVirtual"].Value = oField.IsVirtual;
            // IsValidForQuery is filled from the field's IsSearchable flag.
            oAttributes["IsValidForQuery"].Value = oField.IsSearchable;
        }
    }

    /// <summary>
    /// Maps a CFileStore onto a proxy. Most values are read from its StorageLocation, which must
    /// therefore be non-null.
    /// </summary>
    internal class CFillStoreEntityStrategy : IFillStrategy
    {
        public void FillObject(object poMainObj, CDmsEntity poProxyObj)
        {
            string[] loMethodParam = null;

            if (!(poMainObj is renvevex.CFileStore))
            {
                //Raise Incompatible Type Error.
                loMethodParam = new string[2];
                loMethodParam[0] = "CStorage";
                loMethodParam[1] = poMainObj.GetType().Name;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CFillStoreEntityStrategy: IFillStrategy_FillObject Sub", loMethodParam);
                return;
            }
            renvevex.CFileStore oStorage = (renvevex.CFileStore)poMainObj;

            //'******************************************************
            //'Set the object Id
            //'******************************************************
            poProxyObj.Id = oStorage.OID;

            //'******************************************************
            //'Fill the Entity Object Attributes
            //'******************************************************
            CAttributesCollection oAttributes = poProxyObj.Attributes;
            oAttributes["FileStore Name"].Value = oStorage.FileStoreName;
            
            oAttributes["Device Label"].Value = oStorage.StorageLocation.DeviceLabel;
            oAttributes["Device Type"].Value = oStorage.StorageLocation.DeviceType;
            oAttributes["Protocol"].Value = oStorage.StorageLocation.Protocol;
            
            // Default Folder takes the store's IsDefaultFileStore flag. Storage Limit takes
            // AutoCreateDirectoryThreshold.
            oAttributes["Default Folder"].Value = oStorage.IsDefaultFileStore;
            
            oAttributes["Location"].Value = oStorage.StorageLocation.Path;
            oAttributes["Storage Limit"].Value = oStorage.AutoCreateDirectoryThreshold;
        }
    }

    /// <summary>
    /// Walks an OrderedDictionary by position, keeping a cursor and a cached current item. Init
    /// must run before Count, MoveFirst or MoveNext, because the dictionary reference starts null.
    /// </summary>
    internal class CVbCollectionIteraror : IIterator
    {


        private System.Collections.Specialized.OrderedDictionary moVBCol;
        /// <summary>
        /// The cached item doubles as the end marker: IsDone is true whenever it is null.
        /// </summary>
        private object moCurrentObj;
        private int miIndex;

        public CVbCollectionIteraror()
        {
            moVBCol = null;
            moCurrentObj = null;
            miIndex = 0;
        }

        /// <summary>
        /// Resetting the cursor and the current item lets one iterator be reused on another
        /// dictionary. IsDone stays true until MoveFirst runs.
        /// </summary>
        public void Init(System.Collections.Specialized.OrderedDictionary poVBCollection)
        {
            moVBCol = poVBCollection;
            moCurrentObj = null;
            miIndex = 0;
        }

        public int Count
        {
            get
            {
                return moVBCol.Count;
            }
        }

        public object CurrentItem()
        {
            return moCurrentObj;
        }

        /// <summary>
        /// A null value stored in the dictionary also reads as done, so iteration stops at it.
        /// </summary>
        public bool IsDone()
        {
            return moCurrentObj == null;
        }

        /// <summary>
        /// On an empty dictionary the current item becomes null, so IsDone is true at once.
        /// </summary>
        public object MoveFirst()
        {
            if (Count > 0)
            {
                miIndex = 0;
                moCurrentObj = moVBCol[miIndex];
            }
            else
            {
                moCurrentObj = null;
            }

            return moCurrentObj;
        }

        /// <summary>
        /// Advances only while a later position exists. At the end the current item becomes null
        /// and the index stays on the last item. Example with three items: MoveFirst gives index 0,
        /// two MoveNext calls give 1 and 2, and a third returns null. Calling MoveNext without
        /// MoveFirst starts at index 1 and skips the first item.
        /// </summary>
        public object MoveNext()
        {
            if (miIndex < Count - 1)
            {
                miIndex++;
                moCurrentObj = moVBCol[miIndex];
            }
            else
            {
                moCurrentObj = null;
            }

            return moCurrentObj;
        }
    }

    /// <summary>
    /// Maps a CDBConnector onto a proxy: its database name, description and database type.
    /// </summary>
    internal class CFillDBEntityStrategy : IFillStrategy
    {
        public void FillObject(object poMainObj, CDmsEntity poProxyObj)
        {
            string[] loMethodParam = null;
            if (!(poMainObj is renvevex.CDBConnector))
            {
                //Raise Incompatible Type Error.
                loMethodParam = new string[2];
                loMethodParam[0] = "CDBConnector";
                loMethodParam[1] = poMainObj.GetType().Name;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CFillDBEntityStrategy: IFillStrategy_FillObject Sub", loMethodParam);
                return;
            }

            renvevex.CDBConnector oConnector = (renvevex.CDBConnector)poMainObj;

            //'******************************************************
            //'Set the object Id
            //'******************************************************
            poProxyObj.Id = oConnector.OID;

            //'******************************************************
            //'Fill the Entity Object Attributes
            //'******************************************************
            CAttributesCollection oAttributes = poProxyObj.Attributes;
            oAttributes["Database Name"].Value = oConnector.DBName;
            oAttributes["Description"].Value = oConnector.Description;
            oAttributes["Database Type"].Value = oConnector.DBType;
        }
    }

    /// <summary>
    /// Maps a CDocument or CDocType onto a proxy. It first fills the fixed document attributes;
    /// then, for a CDocType only, it fills each remaining attribute from the doc type's columns.
    /// </summary>
    internal class CFillDocEntityStrategy : IFillStrategy
    {
        public void FillObject(object poMainObj, CDmsEntity poProxyObj)
        {
            renvevex.CDocType oDocType = null;

            string[] loMethodParam = null;

            //Check if the main Object is type of DocType/Document
            //if not raise an error
            renvevex.CLookupValue oLookupValue = null;

            // Either type is accepted, and both are then used through IDocument. The error message
            // names CDocument as the expected type.
            if (!(poMainObj is renvevex.CDocument) && (!(poMainObj is renvevex.CDocType)))
            {
                //Raise Incompatible Type Error.
                loMethodParam = new string[2];
                loMethodParam[0] = "CDocument";
                loMethodParam[1] = poMainObj.GetType().Name;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CFillDocEntityStrategy: IFillStrategy_FillObject Sub", loMethodParam);
                return;
            }

            renvevex.IDocument oDocument = (renvevex.IDocument)poMainObj;

            //'******************************************************
            //'Set the object Id
            //'******************************************************
            poProxyObj.Id = oDocument.OID;
            CAttributesCollection oAttributes = null;
            //'******************************************************
            //'Fill the Entity Object Attributes
            //'******************************************************

            //'Set the Attributes of the Entity
            oAttributes = poProxyObj.Attributes;
            oAttributes["DocumentTitle"].Value = oDocument.DocumentTitle;
            // Without a DataEntity, the two parent attributes are not written and keep whatever
            // they already held.
            if (oDocument.DataEntity != null)
            {
                // Entity IDs, version numbers and the doc type code are converted to double before
                // assignment.
                oAttributes["ParentDataEntityObjectID"].Value = (double)(oDocument.DataEntity.EntityID);
                oAttributes["ParentDataEntityTypeCode"].Value = oDocument.DataEntity.EntityTypeCode;
            }
            // CurrentVersion, its File and that File's FileStore must all be non-null here.
            oAttributes["FileName"].Value = oDocument.CurrentVersion.File.FileName;
            oAttributes["FileStoreID"].Value = (double)(oDocument.CurrentVersion.File.FileStore.EntityID);
            oAttributes["DocState"].Value = oDocument.DocumentState.Value.ToString() ;
            // Version is the text of the major and minor numbers joined by a dot; for example, 2
            // and 5 give 2.5. The two numbers are also stored separately as doubles.
            oAttributes["Version"].Value = oDocument.MajorVersion.ToString() + "." + oDocument.MinorVersion.ToString();
            oAttributes["Major Version"].Value = (double)(oDocument.MajorVersion);
            oAttributes["Minor Version"].Value = (double)(oDocument.MinorVersion);
            oAttributes["DocTypeCode"].Value = (double)(oDocument.DocumentTypeCode.Value);
            oAttributes["Created Date"].Value = oDocument.CreatedDate;
            oAttributes["Modified Date"].Value = oDocument.ModifiedDate;

            //'***************************
            //'DocType Information
            //'***************************
            renvevex.IFieldValue oFieldValue = null;
            // The CDocType pass runs after the fixed attributes so that it can skip them by name.
            if (poMainObj is renvevex.CDocType)
            {

                oDocType = (renvevex.CDocType)poMainObj;

                foreach (IAttribute oAttribute in poProxyObj.Attributes)
                {
                    // These names are the attributes already filled above, plus OID. They are
                    // compared case-sensitively with each attribute's Name. A new fixed attribute
                    // must be added to this list, or the loop would look it up in the columns and
                    // overwrite it.
                    if (!(oAttribute.Name == "OID") && (!(oAttribute.Name == "DocumentTitle")) && (!(oAttribute.Name == "ParentDataEntityTypeCode")) && (!(oAttribute.Name == "ParentDataEntityObjectID")) && (!(oAttribute.Name == "FileName")) && (!(oAttribute.Name == "FileStoreID")) && (!(oAttribute.Name == "DocState")) && (!(oAttribute.Name == "Version")) && (!(oAttribute.Name == "DocTypeCode")) && (!(oAttribute.Name == "Major Version")) && (!(oAttribute.Name == "Minor Version")) && (!(oAttribute.Name == "Created Date")) && (!(oAttribute.Name == "Modified Date")))
                    {
                        // Columns are looked up by the attribute's KeyName, not its Name, so each
                        // custom attribute needs a KeyName that matches a doc type column.
                        oFieldValue = oDocType.Columns[oAttribute.KeyName];
                        if (!(oFieldValue.IsNullValue))
                        {

                            // The branch depends on the type of the attribute's current value.
                            // String-valued attributes, such as CPicklistAttribute and
                            // CLargeTextAttribute, take the column's text. Otherwise a lookup
                            // column contributes its entity ID, and any other column is passed as
                            // text for the attribute to convert. Example: a CBooleanAttribute
                            // holds a bool, so with a non-lookup column the text goes through its
                            // yes, no and Convert.ToBoolean rules.
                            if (oAttribute.Value is string)
                            {
                                oAttribute.Value = oFieldValue.ToString;
                            }
                            else if ((int)oFieldValue.FieldType == (int)renvevex.DBFieldTypeEnum.Lookup)
                            {
                                // The column is fetched again and cast to CLookupValue, so a
                                // column typed Lookup must be that class.
                                oLookupValue = (renvevex.CLookupValue)(oDocType.Columns[oAttribute.KeyName]);
                                oAttribute.Value = oLookupValue.Value.EntityID;
                                oLookupValue = null;
                            }
                            else
                            {
                                oAttribute.Value = oFieldValue.ToString;
                            }

                        }
                        else
                        {
                            // A null column marks the attribute null, which resets its stored
                            // value.
                            oAttribute.IsNullValue = true;
                        }
                    }

                }

                oDocType = null;
            }
        }
    }


    /////////////////////////////////////////////////////
    // CVbEnumIterator
    // This class is used to iterator through a VB Enum 
    /////////////////////////
    internal class CVbEnumIterator : IIterator
    {

        /// <summary>
        /// Wraps the IEnumerator taken from the collection given to Init and caches the current
        /// item. Iteration ends when that cached item is null.
        /// </summary>
        private System.Collections.IEnumerator moVBEnum;
        private object moCurrentObj;


        public CVbEnumIterator()
        {
            moCurrentObj = null;
        }

        /// <summary>
        /// Init does not clear the cached item. IsDone and CurrentItem keep their previous state
        /// until MoveFirst or MoveNext runs.
        /// </summary>
        public void Init(System.Collections.IEnumerable poEnumCollection)
        {
            moVBEnum = poEnumCollection.GetEnumerator();
        }

        // -----------------------------------------------------
        public int Count
        {
            get
            {
                // Count works only when the enumerator implements renvevex.IEntityIterator; any
                // other enumerator makes the cast throw InvalidCastException.
                return ((renvevex.IEntityIterator)moVBEnum).Count;
            }
        }

        // -----------------------------------------------------
        public object CurrentItem()
        {
            return moCurrentObj;
        }

        // -----------------------------------------------------
        public bool IsDone()
        {
            return moCurrentObj == null;
        }

        // -----------------------------------------------------
        public object MoveFirst()
        {
            // MoveFirst depends on the enumerator supporting Reset; enumerators that do not
            // support it throw NotSupportedException here.
            moVBEnum.Reset();
            if (moVBEnum.MoveNext())
            {
                moCurrentObj = moVBEnum.Current;
            }
            else
            {
                moCurrentObj = null;
            }
            return moCurrentObj;
        }

        // -----------------------------------------------------
        public object MoveNext()
        {
            // A null element in the sequence ends iteration early, because the cached null reads
            // as done.
            if (moVBEnum.MoveNext())
            {
                moCurrentObj = moVBEnum.Current;
            }
            else
            {
                moCurrentObj = null;
            }
            return moCurrentObj;
        }
    }

    /// <summary>
    /// Holds a yes/no value with a null flag. DefaultMember names Value as the default member for
    /// late-bound callers.
    /// </summary>
    [System.Reflection.DefaultMember("Value")]
    public class CBooleanAttribute : IAttribute
    {

        private bool mbValue;
        private bool mbIsNull;
        private string msKey = string.Empty;
        private string msName = string.Empty;

        public CBooleanAttribute()
        {
            Init();
        }

        /// <summary>
        /// A new attribute is null, with a value of false.
        /// </summary>
        private void Init()
        {
            msName = "";
            mbValue = false;
            mbIsNull = true;
        }
               
        public string Name
        {
            get { return msName; }
            set { msName = value;}
        }

        /// <summary>
        /// Setting Value clears the null flag even when the value is false, so IsNullValue is what
        /// tells false apart from null.
        /// </summary>
        public bool Value
        {
            get { return mbValue; }
            set { mbValue = value; mbIsNull = false;}
        }
        
        /// <summary>
        /// Marking null resets the value to false; setting the flag to false only lowers the flag.
        /// </summary>
        public bool IsNullValue
        {
            get { return mbIsNull; }
            set
            {
                mbIsNull = value;
                if (value)
                {
                    mbValue = false;
                    return;
                }
            }
        }

        public string KeyName
        {
            get{ return msKey; }
            set{ msKey = value;}
        }
       
        string IAttribute.KeyName
        {
            get { return KeyName; }
            set { KeyName = value; }
        }

        public AttributeDataTypeEnum DataType
        {
            get { return AttributeDataTypeEnum.adtYesNo; }
        }

        string IAttribute.Name
        {
            get { return Name; }
            set { Name = value; }
        }

        /// <summary>
        /// Writes accept null to clear. Otherwise the trimmed text of the value is compared
        /// case-insensitively with yes and no, and anything else goes through Convert.ToBoolean.
        /// Examples: " YES " gives true, the integer 0 gives false, the string True gives true, and
        /// the string 1 throws FormatException.
        /// </summary>
        object IAttribute.Value
        {
            get { return mbValue; }
            set
            {
                if (value == null)
                {
                    IsNullValue = true;
                    return;
                }

                if (value.ToString().Trim().ToLower() == "yes")
                    value = true;
                else if (value.ToString().Trim().ToLower() == "no")
                    value = false;
                else
                    value = Convert.ToBoolean(value);

                Value = (bool)value;
            }
        }

        bool IAttribute.IsNullValue
        {
            get
            {
                return mbIsNull;
            }

            set
            {
                IsNullValue = value;
            }
        }

    }

    /// <summary>
    /// Holds a date and time with a null flag. Both the starting value and the null value are
    /// derived from modAppConstants.DEFAULT_DATE.
    /// </summary>
    [System.Reflection.DefaultMember("Value")]
    public class CDateTimeAttribute : IAttribute
    {

        private bool mbIsNull;
		private string msKey = string.Empty;
		private string msName = string.Empty;
		/// <summary>
		/// Init, called from the constructor, overwrites this initial value.
		/// </summary>
		private System.DateTime mdValue = System.DateTime.FromOADate(0);

        public CDateTimeAttribute()
        {
            Init();
        }

        private void Init()
        {
            msName = "";
            DateTime ldt;
            // The default is parsed, printed in the current culture's default format, and parsed
            // again. If DEFAULT_DATE does not parse, the direct Parse fallback throws
            // FormatException and construction fails.
            mdValue = DateTime.Parse((DateTime.TryParse(modAppConstants.DEFAULT_DATE, out ldt) ? ldt.ToString() : modAppConstants.DEFAULT_DATE));
            mbIsNull = true;
        }

        
        
        public string Name
        {
            get { return msName; }
            set { msName = value;}
        }

        public DateTime Value
        {
            get { return mdValue; }
            // Convert.ToDateTime on a DateTime returns it unchanged, so the setter's real effect
            // is clearing the null flag.
            set{ mdValue = Convert.ToDateTime(value);mbIsNull = false;}
        }

        public bool IsNullValue
        {
            get { return mbIsNull; }
            set
            {
                mbIsNull = value;
                if (value)
                {
                    DateTime ldt;
                    // Marking null resets the value to the default date with its time removed,
                    // because the text is formatted as MM/dd/yyyy before it is parsed.
                    mdValue = DateTime.Parse((DateTime.TryParse(modAppConstants.DEFAULT_DATE, out ldt) ? ldt.ToString("MM/dd/yyyy") : modAppConstants.DEFAULT_DATE));
                }
            }
        }

        public string KeyName
        {
            get{ return msKey; }
            set { msKey = value;}
        }

        string IAttribute.KeyName
        {
            get { return KeyName; }
            set { KeyName = value; }
        }

        public AttributeDataTypeEnum DataType
        {
            get { return AttributeDataTypeEnum.adtDateTime; }
        }

        string IAttribute.Name
        {
            get { return Name; }
            set { Name = value; }
        }

        /// <summary>
        /// Writes accept null to clear. Strings are parsed by Convert.ToDateTime using the current
        /// culture. A number such as 5.0 throws InvalidCastException, because Convert has no
        /// numeric-to-date conversion.
        /// </summary>
        object IAttribute.Value
        {
            get { return mdValue; }
            set
            {
                if (value == null)
                {
                    IsNullValue = true;
                    return;
                }
                Value = Convert.ToDateTime(value);
            }
        }

        bool IAttribute.IsNullValue
        {
            get
            {
                return mbIsNull;
            }

            set
            {
                IsNullValue = value;
            }
        }

    }

    /// <summary>
    /// Holds a number as a double with a null flag; a new or cleared attribute reads 0.
    /// </summary>
    [System.Reflection.DefaultMember("Value")]
    public class CNumericAttribute : IAttribute
    {

        private double mdValue;
        private bool mbIsNull;
        private string msKey = string.Empty;
        private string msName = string.Empty;

        public CNumericAttribute()
        {
            Init();
        }

        private void Init()
        {
            msName = "";
            mdValue = 0;
            mbIsNull = true;
        }

        
        
        public string Name
        {
            get { return msName; }
            set { msName = value;}
        }

        /// <summary>
        /// Assigning 0 clears the flag, so IsNullValue is how 0 and null are told apart.
        /// </summary>
        public double Value
        {
            get { return mdValue; }
            set { mdValue = value; mbIsNull = false;}
        }

        public bool IsNullValue
        {
            get { return mbIsNull; }
            set
            {
                mbIsNull = value;
                if (value)
                {
                    mdValue = 0;
                    return;
                }
            }
        }

        public string KeyName
        {
            get { return msKey; }
            set { msKey = value; }
        }

        string IAttribute.KeyName
        {
            get { return KeyName; }
            set { KeyName = value; }
        }

        public AttributeDataTypeEnum DataType
        {
            get { return AttributeDataTypeEnum.adtNumeric; }
        }

        string IAttribute.Name
        {
            get { return Name; }
            set { Name = value; }
        }

        object IAttribute.Value
        {
            get { return mdValue; }
            set
            {
                if (value == null)
                {
                    IsNullValue = true;
                    return;
                }
                Value = Convert.ToDouble(value);
            }
        }
        bool IAttribute.IsNullValue
        {
            get
            {
                return mbIsNull;
            }

            set
            {
                IsNullValue = value;
            }
        }


    }


    /// <summary>
    /// Holds text of any length with a null flag, which keeps empty text and null apart.
    /// </summary>
    [System.Reflection.DefaultMember("Value")]
    public class CLargeTextAttribute : IAttribute
    {

        private bool mbIsNull;
		private string msKey = string.Empty;
		private string msName = string.Empty;
		private string msValue = string.Empty;


        public CLargeTextAttribute()
        {
            Init();
        }

        private void Init()
        {
            msName = "";
            msValue = "";
            mbIsNull = true;
        }

        
        
        public string Name
        {
            get { return msName; }
            set { msName = value;}
        }

        /// <summary>
        /// Assigning any string, even an empty one, clears the null flag.
        /// </summary>
        public string Value
        {
            get { return msValue; }
            set{ msValue = value;mbIsNull = false;}
        }

        /// <summary>
        /// Marking null empties the text; setting the flag to false leaves the text as it is.
        /// </summary>
        public bool IsNullValue
        {
            get { return mbIsNull; }
            set
            {
                mbIsNull = value;
                if (value)
                {
                    msValue = "";
                    return;
                }
            }
        }

        public string KeyName
        {
            get{ return msKey; }
            set { msKey = value;}
        }

        string IAttribute.KeyName
        {
            get { return KeyName; }
            set { KeyName = value; }
        }

        public AttributeDataTypeEnum DataType
        {
            get{return AttributeDataTypeEnum.adtLargeText; }
        }

        string IAttribute.Name
        {
            get { return Name; }
            set { Name = value; }
        }

        /// <summary>
        /// Writes accept null to clear. Any non-string value, such as a number, makes the cast
        /// throw InvalidCastException rather than being converted.
        /// </summary>
        object IAttribute.Value
        {
            get { return msValue; }
            set
            {
                if (value == null)
                {
                    IsNullValue = true;
                    return;
                }
                Value = (string)value;
            }
        }

        bool IAttribute.IsNullValue
        {
            get
            {
                return mbIsNull;
            }

            set
            {
                IsNullValue = value;
            }
        }

    }
    

}
