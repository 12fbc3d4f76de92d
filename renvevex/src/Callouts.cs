/*
 * Lazily loads callout subscriptions from tblCalloutSubscription into a two-level cache, and
 * persists single subscription rows. CCallouts runs a distinct query over database GUID, entity
 * type and callout event, and creates one CCallout per combination. Each CCallout gets a
 * CCalloutSubscribers repository that holds a filtered query but has not yet run it. That
 * repository reads its matching active rows into CCalloutSubscriber objects only when it is first
 * counted, enumerated or indexed, and each subscriber creates its handler component on the first
 * read of Handle. CCalloutSubscription inserts, updates and deletes one subscription row through
 * the persist context, tracking edits with bit flags. The remaining classes carry the arguments
 * handed to callouts for type-change, cancel-checkout and check-in events.
 */
using dmsHelper;
namespace renvevex
{
    /// <summary>
    /// Feb 2, 2006
    /// Callout objects repositor. Loads from DB and maintains a list of callout objects
    /// </summary>
    /// <remarks></remarks>
    [System.Reflection.DefaultMember("Item")]
    public class CCallouts : dmsHelper.IObjectRepository, System.Collections.IEnumerable
    {
        /// <summary>
        /// Keys are the lower-cased CalloutID, so Add, Exist and Item match regardless of case. The
        /// dictionary keeps insertion order, and the integer overloads index into that order.
        /// </summary>
        private System.Collections.Specialized.OrderedDictionary moCallouts; //  key = psCalloutID, data = CCallout
        /// <summary>
        /// Set only after the query returns a table. Every counting, indexing or enumerating member
        /// checks it and loads on demand, and Clear and Init reset it to force a reload.
        /// </summary>
        private bool mbLoadedFromDB; //  whether the objects have been loaded from database
        /// <summary>
        /// Supplied by Init. LoadFromDB calls Execute on it, so Init must run before any member
        /// that triggers a load.
        /// </summary>
        private dmsHelper.IPersistContext moPersistCtx; //  Context object for persisting
        /// <summary>
        /// Set through the IObjectRepository Filter property. If it is still null at load time,
        /// LoadFromDB replaces it with a default query over all subscriptions, and that query is
        /// kept for later reloads.
        /// </summary>
        private dmsHelper.IQuery moQuery; //  For filtering data
        /// <summary>
        /// Add a new callout event object if does not exist yet
        /// </summary>
        /// <param name="poCalloutHandler">new callout event object to be added</param>
        /// <remarks></remarks>
        public void Add(CCallout poCalloutHandler)
        {
            // Convert all IDs to lower case string for consistent key string at hash
            if (!moCallouts.Contains(poCalloutHandler.CalloutID.ToLower()))
            {
                // Adds only when the lower-cased key is absent, so a second callout with the same
                // ID is dropped without error and the first instance stays. The check matters
                // because OrderedDictionary.Add throws on a duplicate key. Add does not trigger a
                // load, so a later load merges database rows into what was added here.
                moCallouts.Add(poCalloutHandler.CalloutID.ToLower(), poCalloutHandler);
            }
        }
        /// <summary>
        /// 20 Oct 2010
        /// Checks if a callout event object has already been added or not
        /// </summary>
        /// <param name="piIndexKey">index of the callout event object in the dictionary</param>
        /// <returns>true if an object exists at the index, otherwise false
        /// </returns>
        /// <remarks></remarks>
        public bool Exist(int piIndexKey)
        {
            // Probes by position. The OrderedDictionary integer indexer throws for an index
            // outside 0 to Count-1, and the catch turns that into false. Neither Exist overload
            // triggers a database load, so both see only what is already in memory.
            try
            {
                object loItem = moCallouts[piIndexKey];
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 9 Nov 2006
        /// Overloaded Exist 
        /// </summary>
        /// <param name="psIndexKey">Index Key in the form of a string</param>
        /// <returns>Returns true if key is in the callout collection</returns>
        /// <remarks></remarks>
        public bool Exist(string psIndexKey)
        {
            // Lower-cases the argument the same way Add does, so "Foo" and "foo" match. A null
            // argument throws on ToLower.
            return moCallouts.Contains(psIndexKey.ToLower());
        }

        /// <summary>
        /// Returns the callout event object in a specified index in the dictionary
        /// </summary>
        /// <param name="piIndexKey">index of the callout event object in the dictionary</param>
        /// <returns>the callout event object in the specified index</returns>
        /// <remarks></remarks>
        public CCallout Item(int piIndexKey)
        {
            // Loads on first access, so the position refers to the order in which callouts entered
            // the dictionary: ones added earlier through Add, then query rows in returned order.
            // An out-of-range position throws from the indexer.
            if (!mbLoadedFromDB)
                LoadFromDB();
            return (CCallout)moCallouts[piIndexKey];
        }
        /// <summary>
        /// Returns the callout event object in a specified key in the dictionary
        /// </summary>
        /// <param name="psIndexKey">key of the callout event object in the dictionary</param>
        /// <returns>the callout event object in the specified key</returns>
        /// <remarks></remarks>
        public CCallout Item(string psIndexKey)
        {
            if (!mbLoadedFromDB)
                LoadFromDB();
            // Returns null rather than throwing when the key is absent, because the
            // OrderedDictionary key indexer yields null for a missing key.
            return (CCallout)moCallouts[psIndexKey.ToLower()];
        }

        /// <summary>
        /// Get the number of callout event objects in the dictionary
        /// </summary>
        /// <remarks></remarks>
        public int Count
        {
            get
            {
                // Reading Count forces the load. That makes it a way to populate the collection
                // before calling Exist, which does not load by itself.
                if (!mbLoadedFromDB)
                    LoadFromDB();
                return moCallouts.Count;
            }
        }

        /// <summary>
        /// Return the enumerator of objects in the dictionary
        /// </summary>
        /// <returns>the enumerator of objects in the dictionary</returns>
        /// <remarks></remarks>
        public System.Collections.IEnumerator GetEnumerator()
        {
            if (!mbLoadedFromDB)
                LoadFromDB();
            // Yields CCallout values in insertion order. Adding or removing entries while
            // enumerating invalidates the enumerator.
            return moCallouts.Values.GetEnumerator();
        }

        /// <summary>
        /// Query prop IObjectRepository - Set filter to be passed to persist context
        /// </summary>
        /// <remarks></remarks>
        dmsHelper.IQuery dmsHelper.IObjectRepository.Filter
        {
            get
            {
                return moQuery;
            }
            set
            {
                // Setting the filter does not reset the loaded flag. A new query therefore takes
                // effect only after Clear or Init makes the next access reload.
                moQuery = value;
            }
        }

        /// <summary>
        /// Clear the dictionary
        /// </summary>
        /// <remarks></remarks>
        public void Clear()
        {
            // Discards every entry, including ones added through Add. The next counting or
            // indexing access reruns LoadFromDB with the current query, which after a first load
            // is the default query unless a filter was set.
            moCallouts = new System.Collections.Specialized.OrderedDictionary();
            mbLoadedFromDB = false;
        }
        /// <summary>
        /// 20 Oct 2010
        /// SDK callout subscription - checks if an entity type of a specified callout event has been subscribed as callout event or if there are global subscribers
        /// </summary>
        /// <param name="psCalloutID">the callout event</param>
        /// <param name="plEntityTypeCode">the 1+200 entity type code</param>
        /// <returns>true - if an entity type of the specified callout event has been subscribed or if there are global subscribers; false - otherwise</returns>
        /// <remarks></remarks>
        public bool IsSubscribed(string psCalloutID, int plEntityTypeCode)
        {
            bool lbIsSubscribed = false;
            // Exist does not load, so the collection is loaded here first if needed. Example: a
            // callout present with HasGlobalSubscribers true gives true for any entity type code;
            // otherwise the answer comes from that callout's own IsSubscribed.
            if (!mbLoadedFromDB)
                LoadFromDB();
            if (Exist(psCalloutID))
            {
                // Global subscribers take precedence, and the per-type check is skipped whenever
                // any exist. Item is looked up twice by the same lower-cased key, so both calls
                // see the same object.
                if (Item(psCalloutID).HasGlobalSubscribers)
                    lbIsSubscribed = true;
                else
                    lbIsSubscribed = Item(psCalloutID).IsSubscribed(plEntityTypeCode);
            }
            else
                lbIsSubscribed = false;
            return lbIsSubscribed;
        }

        /// <summary>
        /// Class init routine
        /// </summary>
        /// <remarks></remarks>
        public CCallouts()
        {
            // Starts empty and unloaded. The persist context arrives later through Init, which
            // must come before the first access.
            moCallouts = new System.Collections.Specialized.OrderedDictionary();
        }
        /// <summary>
        /// Loads db content that is defined by the passthrough query into dictionary
        /// </summary>
        /// <remarks></remarks>
        private void LoadFromDB()
        {
            System.Data.DataTable rs;
            if (moQuery == null)
            {
                // Default query used when no filter was supplied. It is stored in moQuery, so
                // Clear followed by a reload reuses it.
                CPassThroughQuery lPTQuery = new CPassThroughQuery();
                // DISTINCT collapses all subscriptions that share the same database GUID, entity
                // type and event into one row, so each combination yields one CCallout. Inactive
                // subscriptions count here too, because only the per-callout subscriber query
                // filters on IsActive.
                lPTQuery.SQL = "SELECT DISTINCT DBGUID,EntityType,CalloutEvent FROM tblCalloutSubscription";
                moQuery = lPTQuery;
            }
            // A null table leaves mbLoadedFromDB false, so the next access runs the query again.
            rs = moPersistCtx.Execute(moQuery);
            if (rs != null)
            {
                mbLoadedFromDB = true;
                // An empty but non-null table still counts as loaded. The collection then stays as
                // it is until Clear or Init.
                if (rs.Rows.Count > 0)
                {
                    foreach (System.Data.DataRow rsRow in rs.Rows)
                    {
                        CCallout loCallout = new CCallout(); 
                        // CalloutEvent and EntityType are read without DBNull checks, and
                        // Convert.ToInt32 throws on a DBNull. A NULL DBGuid converts to an empty
                        // string.
                        loCallout.DBGUID = System.Convert.ToString(rsRow["DBGuid"]);
                        loCallout.CalloutEventType = (Renrato.Dms.CalloutBase.CalloutEventTypeEnum) System.Convert.ToInt32(rsRow["CalloutEvent"]);
                        loCallout.EntityType = (Renrato.Dms.CalloutBase.CalloutEntityTypeEnum)System.Convert.ToInt32(rsRow["EntityType"]);
                        // If an earlier row or an earlier Add produced the same CalloutID, the
                        // stored object is reused. Its subscriber query is then rebuilt below from
                        // that stored object's own values.
                        if (!Exist( loCallout.CalloutID))
                        {
                            moCallouts.Add(loCallout.CalloutID.ToLower(), loCallout);
                        }
                        else
                        {
                            // get the stored object
                            loCallout = (CCallout)moCallouts[loCallout.CalloutID.ToLower()];
                        }

                        // The subscriber query ANDs four equality conditions: IsActive is true,
                        // and DBGUID, CalloutEvent and EntityType equal this callout's values.
                        // Example: event value 3 and entity type value 1 give conditions
                        // CalloutEvent = "3" and EntityType = "1". The numbers are passed as
                        // strings, tagged with an integer field type.
                        Condition loCondition = null;
                        
                        CQuery loLocalQuery = new CQuery();
                        // All columns are requested because CCalloutSubscribers.LoadFromDB reads
                        // many columns by name, including FilterXML and JobMetadataID.
                        loLocalQuery.ColumnSet = ColumnSetEnum.csAll;
                        loLocalQuery.EntityName = "tblCalloutSubscription";
                        loLocalQuery.MaxRows = -1;
                        loLocalQuery.Criteria = new ConditionExpression();
                        loLocalQuery.Criteria.LogicalOperator = LogicalOperatorEnum.dloAnd;
                        
                        // The boolean is passed as the string produced by Convert.ToString(true),
                        // together with a yes/no field type.
                        loCondition = moddmsHelper.AddCondition("IsActive", ConditionOperatorEnum.dcoEqualto, System.Convert.ToString(true), ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftYesNo);
                        loLocalQuery.Criteria.Conditions.Add(loCondition);
                        
                        loCondition = moddmsHelper.AddCondition("DBGUID", ConditionOperatorEnum.dcoEqualto, loCallout.DBGUID, ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftSmallText);
                        loLocalQuery.Criteria.Conditions.Add(loCondition);
                        
                        loCondition = moddmsHelper.AddCondition("CalloutEvent", ConditionOperatorEnum.dcoEqualto, System.Convert.ToString((int)loCallout.CalloutEventType), ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftInteger);
                        loLocalQuery.Criteria.Conditions.Add(loCondition);
                        
                        loCondition = moddmsHelper.AddCondition("EntityType", ConditionOperatorEnum.dcoEqualto, System.Convert.ToString((int)loCallout.EntityType), ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftInteger);
                        loLocalQuery.Criteria.Conditions.Add(loCondition);
                        
                        // Only wires up the child repository. Init resets its loaded flag and
                        // gives it the context, and Filter hands it the query. No subscriber rows
                        // are read until those subscribers are counted, enumerated or indexed, so
                        // database cost is paid per callout actually consulted.
                        CCalloutSubscribers subscribers = loCallout.Subscribers;
                        ((dmsHelper.IObjectRepository)subscribers).Init(moPersistCtx, dmsHelper.DependencyTypeEnum.otNoDependency, 0, true, "");
                        ((dmsHelper.IObjectRepository)subscribers).Filter = loLocalQuery;
                    }
                }
            }
        }


        /// <summary>
        /// The only init routine for loading the callouts, since we want this dictionary to 
        /// be of a single instance
        /// </summary>
        /// <param name="poPersistContext">persist context for data access</param>
        /// <param name="peDependencyType">no meaning here</param>
        /// <param name="plReferenceID">no meaning here</param>
        /// <param name="CacheObject">no meaning here</param>
        /// <param name="psObjectSpaceID">no meaning here</param>
        /// <remarks></remarks>
        void dmsHelper.IObjectRepository.Init(dmsHelper.IPersistContext poPersistContext, dmsHelper.DependencyTypeEnum peDependencyType, int plReferenceID, bool CacheObject, string psObjectSpaceID)
        {
            // Resets the flag and swaps the context only. Existing entries stay, and the next load
            // merges new rows into them, skipping IDs already present.
            mbLoadedFromDB = false;
            moPersistCtx = poPersistContext;
        }
    }


    /// <summary>
    /// Sep 10, 05
    /// Container for all the arguments passed around during system events / callouts
    /// </summary>
    /// <remarks></remarks>
    public class CCalloutSetTypeContext : Renrato.Dms.CalloutBase.ICalloutSettypeArgs
    {
        /// <summary>
        /// The entity the type change applies to. Init has already resolved it from a proxy when
        /// one was passed.
        /// </summary>
        private IEntity moObject;
        private IDB moDB;
        /// <summary>
        /// The entity type code the object is to become, stored as the caller gave it.
        /// </summary>
        private int mlChangeToETC;
        /// <summary>
        /// Init this
        /// </summary>
        /// <param name="poObject">Object on which action is being performed</param>
        /// <param name="poDB">DB object, who knows what callouts would want to do with it</param>
        /// <remarks></remarks>
        public void Init(IEntity poObject, IDB poDB, int plChangeToETC)
        {
            // A CEntityProxy is replaced by the entity it resolves to through the given DB, so
            // callouts receive a full entity rather than a proxy. Any other IEntity, including
            // null, is stored as passed.
            moObject = poObject is CEntityProxy ? ((CEntityProxy)poObject).GetEntity(poDB) : poObject;
            moDB = poDB;
            mlChangeToETC = plChangeToETC;
        }

        /// <summary>
        /// Each callout might require differnt objects to be accessed. The object passed in
        /// is passed around as is and callouts are expected to recast
        /// </summary>
        /// <remarks></remarks>
        public IEntity Entity
        {
            get
            {
                // Entity and EntityInstance return the same stored object; only the declared type
                // differs.
                return moObject;
            }
        }

        /// <summary>
        /// Property to access the ETC of the object aboout to change
        /// </summary>
        /// <remarks></remarks>
        public int ChangeToETC
        {
            get
            {
                return mlChangeToETC;
            }
        }

        /// <summary>
        /// Each callout might require differnt objects to be accessed. The object passed in
        /// is passed around as is and callouts are expected to recast
        /// </summary>
        /// <remarks></remarks>
        public object EntityInstance
        {
            get
            {
                return moObject;
            }
        }

        /// <summary>
        /// Incase the callout just needs the ID, this might be redundent but is useful
        /// </summary>
        /// <remarks></remarks>
        public int EntityInstanceID
        {
            get
            {
                // Read from the stored entity on each call, so this and EntityTypeCode throw a
                // NullReferenceException if Init has not run or stored null.
                return moObject.EntityID;
            }
        }
        
        /// <summary>
        /// Incase the callout need just one of the core object types, this param helps
        /// </summary>
        /// <remarks></remarks>
        public int EntityTypeCode
        {
            get
            {
                // The entity's current type code; the target type is in ChangeToETC.
                return moObject.EntityTypeCode;
            }
        }
    }
    /// <summary>
    /// List of all callout subscribers for a given callout event type
    /// </summary>
    /// <remarks></remarks>
    public class CCalloutSubscriber
    {
        private const int HANDLE_ALL = 0; //Default value of the filter which indicates it will handle all events
        /// <summary>
        /// Compared with a fixed assembly name in Handle to decide how the handler component is
        /// created.
        /// </summary>
        private string msAssembly = string.Empty; //the dll name
        /// <summary>
        /// Either a system-defined handler name or a COM ProgID, depending on Assembly.
        /// </summary>
        private string msClassID = string.Empty; //the extension class name
        private int miOID; //OID of the callout event
        private AssemblyTypeEnum meAssemblyType; //Enum indicating if the assembly is an extension, system defined or COM
        /// <summary>
        /// Left at 0 when the EntityTypeCode column is NULL, which HandleAllEvents treats as all
        /// entity types.
        /// </summary>
        private int miEntityTypeCode; //The entity this callout will recieve calls for, 0 means all.
        private ICalloutEventFilter moFilter; //Depending on the event, the callout should be to generate a filter. It's implementation will be upto the callout writer.
        /// <summary>
        /// Built by CCalloutSubscribers.LoadFromDB when the row has a JobMetadataID; otherwise
        /// null.
        /// </summary>
        private CEntityProxy moJobMetadata; //the job metadata for SSISJob
        /// <summary>
        /// Created lazily and cached by Handle. Once set, later changes to Assembly or ClassID do
        /// not replace it.
        /// </summary>
        private Renrato.Dms.CalloutBase.ISDKCallout moHandle; //pointer to the class that decorates the actual callout IMP
        /// <summary>
        /// Public field, copied from the ErrorMode column on load.
        /// </summary>
        public ErrorModeEnum ErrorMode; // The behaviour if the callout fails. Abort or Ignore error.

        /// <summary>
        /// Class init
        /// </summary>
        /// <remarks></remarks>
        public CCalloutSubscriber()
        {
            // OID stays 0 until it is set from the CalloutSubscriptionID column.
            miOID = 0;
        }
        /// <summary>
        /// Get/Set OID
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public int OID
        {
            get
            {
                return miOID;
            }
            set
            {
                miOID = value;
            }
        }

        /// <summary>
        /// The entity type this subscriber will handle. If 0 or less
        /// then the callout event will be for all EntityTypes.
        /// </summary>
        /// <returns></returns>
        /// <remarks></remarks>
        public int EntityTypeCode
        {
            get
            {
                return miEntityTypeCode;
            }
            set
            {
                miEntityTypeCode = value;
            }
        }
        /// <summary>
        /// Type COM based or Extension 
        /// </summary>
        /// <returns></returns>
        /// <remarks></remarks>
        public AssemblyTypeEnum AssemblyType
        {
            get
            {
                return meAssemblyType;
            }
            set
            {
                meAssemblyType = value;
            }
        }
        /// <summary>
        /// Get/Set assembly name
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public string Assembly
        {
            get
            {
                return msAssembly;
            }
            set
            {
                msAssembly = value;
            }
        }
        /// <summary>
        /// Get/Set Class ProgID
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public string ClassID
        {
            get
            {
                return msClassID;
            }
            set
            {
                msClassID = value;
            }
        }

        /// <summary>
        /// Indicates if this subscriber reacts / handles all callout events
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public bool HandleAllEvents
        {
            get
            {
                // True for 0 and for negative codes. Example: a row whose EntityTypeCode is NULL
                // leaves the field at 0, so this subscriber applies to every entity type.
                return (miEntityTypeCode <= 0);
            }
        }

        /// <summary>
        /// Get/Set filter. Allows a subscriber to define when he want to recieve calls
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public ICalloutEventFilter Filter
        {
            get
            {
                return moFilter;
            }
            set
            {
                moFilter = value;
            }
        }

        /// <summary>
        /// If callout event type is SSISJob, this contains the job metadata
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public CEntityProxy JobMetadata
        {
            get
            {
                return moJobMetadata;
            }
            set
            {
                moJobMetadata = value;
            }
        }
        /// <summary>
        /// returns an instance of the component that handles the call
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public Renrato.Dms.CalloutBase.ISDKCallout Handle
        {
            get
            {
                // A case-sensitive exact match of the fixed assembly name sends ClassID to the
                // system-defined handler factory; any other Assembly value names the .NET assembly
                // file (a path, or a file beside the running program) whose class ClassID is the
                // handler. AssemblyType plays no part in this choice.
                if (moHandle == null)
                {
                    if (msAssembly == "renvevex.dll")
                        moHandle = moddmsHelper.CreateSystemDefinedCalloutHandlers(msClassID);
                    else
                        moHandle = (Renrato.Dms.CalloutBase.ISDKCallout) System.Reflection.Assembly.LoadFrom(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, msAssembly)).CreateInstance(msClassID);
                }
                // Runs on every read, not only when the handler is created, so the handler's
                // back-reference always points at this subscriber.
                if (moHandle is ISubscriberCtx)
                    ((ISubscriberCtx)moHandle).Subscriber = this;
                // The same cached instance is returned on every call for this subscriber.
                return moHandle;
            }
        }

    }
    /// <summary>
    /// Feb 2006
    /// Object repository that allows maintianing a list of callout subscribers for a given 
    /// callout event type
    /// </summary>
    /// <remarks></remarks>
    [System.Reflection.DefaultMember("Item")]
    public class CCalloutSubscribers : dmsHelper.IObjectRepository, System.Collections.IEnumerable
    {
        /// <summary>
        /// Keys from Add are a composite lower-case string. Keys from LoadFromDB are fresh GUID
        /// strings.
        /// </summary>
        private System.Collections.Specialized.OrderedDictionary moCalloutSubscribers; //key = psIndexKey, data=CCalloutSubscriber
        private bool mbLoadedFromDB; //whether the objects have been loaded from database
        private dmsHelper.IPersistContext moPersistCtx; //Context object for persisting
        /// <summary>
        /// When this is null nothing is queried: LoadFromDB marks the collection loaded and leaves
        /// it empty. CCallouts.LoadFromDB sets it for each callout.
        /// </summary>
        private dmsHelper.IQuery moQuery; //for filtering

        /// <summary>
        /// Add a new tbl CalloutSubscriber object to dictionary
        /// </summary>
        /// <param name="poCalloutSubscriber">new CalloutSubscriber object to be added</param>
        /// <remarks></remarks>
        public void Add(CCalloutSubscriber poCalloutSubscriber)
        {
            // Convert all IDs to lower case string for consistent key string at hash
            string lsSubscriberKey = poCalloutSubscriber.OID.ToString() + '#' + poCalloutSubscriber.EntityTypeCode +'#' + poCalloutSubscriber.Assembly + "#" + poCalloutSubscriber.ClassID;
            // Example: OID 12, EntityTypeCode 201, Assembly "Ext.dll" and ClassID "My.Handler"
            // give the key "12#201#ext.dll#my.handler". Adding the same combination again is
            // ignored without error.
            if (!moCalloutSubscribers.Contains(lsSubscriberKey.ToLower()))
                moCalloutSubscribers.Add(lsSubscriberKey.ToLower(), poCalloutSubscriber);
        }

        /// <summary>
		/// 20 Oct 2010
        /// Checks if a CalloutSubscriber object has already been added or not
		/// </summary>
		/// <param name="piIndexKey">index of the CalloutSubscriber object in the dictionary</param>
		/// <returns>true if an object exists at the index, otherwise false
        /// </returns>
		/// <remarks></remarks>
		public bool Exist(int piIndexKey)
        {
            try
            {
                // The same positional probe as CCallouts.Exist(int): an out-of-range index throws
                // inside the indexer and is reported as false. No load is triggered.
                object loItem = moCalloutSubscribers[piIndexKey];
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Overloaded Exist method 
        /// </summary>
        /// <param name="psIndexKey"> Index Key in the form of a string</param>
        /// <returns>Returns true if key is in the callout subscribers collection</returns>
        /// <remarks></remarks>
        public bool Exist(string psIndexKey)
        {
            // Convert all IDs to lower case string for consistent key string at hash
            return moCalloutSubscribers.Contains(psIndexKey.ToLower());
        }

        /// <summary>
        /// Remove the CalloutSubscriber data object with index key
        /// </summary>
        /// <param name="piIndexKey">index in the dictionary</param>
        /// <remarks></remarks>
        public void Remove(int piIndexKey)
        {
            // Indexes at or beyond Count are ignored instead of throwing. Positions follow
            // insertion order, so removing one shifts every later entry down by one.
            if (piIndexKey < moCalloutSubscribers.Count)
                moCalloutSubscribers.RemoveAt(piIndexKey);
        }
        /// <summary>
        /// Remove the CalloutSubscriber data object with index key
        /// </summary>
        /// <param name="psIndexKey">key in the dictionary</param>
        /// <remarks></remarks>
        public void Remove(string psIndexKey)
        {
            // Missing keys are ignored. Rows loaded from the database are keyed by GUID, so a
            // composite key built as in Add finds only entries that came through Add.
            if (moCalloutSubscribers.Contains(psIndexKey.ToLower()))
                moCalloutSubscribers.Remove(psIndexKey.ToLower());
        }

        /// <summary>
        /// Returns the CalloutSubscriber data in a specified key with query filter
        /// </summary>
        /// <value></value>
        /// <param name="pvIndexKey">name of the CalloutSubscriber object in the dictionary</param>
        /// <returns>the action based CalloutSubscriber object in the specified key</returns>
        /// <remarks></remarks>
        public CCalloutSubscriber Item(string pvIndexKey)
        {
            // Loads first, then looks up the lower-cased key, returning null when the key is
            // absent. A database-loaded row can be found here only by its GUID key.
            if (!mbLoadedFromDB)
                LoadFromDB();
            // Convert all IDs to lower case string for consistent key string at hash
            return (CCalloutSubscriber) moCalloutSubscribers[pvIndexKey.ToLower()];
        }

        /// <summary>
        /// Get count of objects in dictionary
        /// </summary>
        /// <returns>integer number of objects in dictionary</returns>
        /// <remarks></remarks>
        public int Count
        {
            get
            {
                // Reading Count forces the load, after which the count includes every row the
                // filter query returned plus any entries added earlier.
                if (!mbLoadedFromDB)
                    LoadFromDB();
                return moCalloutSubscribers.Count;
            }
        }

        /// <summary>
        /// Return the enumerator of objects in the dictionary
        /// </summary>
        /// <returns>the enumerator of objects in the dictionary</returns>
        /// <remarks></remarks>
        public System.Collections.IEnumerator GetEnumerator()
        {
            if (!mbLoadedFromDB)
                LoadFromDB();
            // Enumeration reaches loaded subscribers in the order the query returned them, after
            // any entries added earlier.
            return moCalloutSubscribers.Values.GetEnumerator();
        }

        /// <summary>
        /// Query prop IObjectRepository - Set filter to be passed to persist context
        /// </summary>
        /// <remarks></remarks>
        dmsHelper.IQuery dmsHelper.IObjectRepository.Filter
        {
            get
            {
                return moQuery;
            }
            set
            {
                moQuery = value;
            }
        }

        /// <summary>
        ///  Clear the dictionary
        /// </summary>
        /// <remarks></remarks>
        public void Clear()
        {
            // Replaced by a fresh dictionary and the flag reset, so the next access executes the
            // filter query again.
            moCalloutSubscribers = null;
            moCalloutSubscribers = new System.Collections.Specialized.OrderedDictionary();
            mbLoadedFromDB = false;
        }

        /// <summary>
        /// Class init routine
        /// </summary>
        /// <remarks></remarks>
        public CCalloutSubscribers()
        {
            // Starts empty and unloaded. Init supplies the context, and the Filter property
            // supplies the query.
            moCalloutSubscribers = new System.Collections.Specialized.OrderedDictionary();
        }

        /// <summary>
        /// The only init routine for loading the CalloutSubscribers, since we want this collection to 
        /// be of a single instance
        /// </summary>
        /// <remarks></remarks>
        private void LoadFromDB()
        {
            CCalloutSubscriber loCalloutSubscriber = null;
            if (moQuery == null)
            {
                // Marked loaded even though nothing was queried. A filter set later takes effect
                // only after Clear or Init resets the flag.
                mbLoadedFromDB = true;
                return;
            }

            // Each returned row becomes one subscriber. Rows are not merged or de-duplicated.
            System.Data.DataTable rs = moPersistCtx.Execute(moQuery);
            if (rs != null)
            {
                foreach (System.Data.DataRow rsRow in rs.Rows)
                {
                    //Each row represesnts instance of a registered call back
                    loCalloutSubscriber = new CCalloutSubscriber();
                    // CalloutSubscriptionID, AssemblyType and ErrorMode are read without DBNull
                    // checks, so NULL in any of them throws. Assembly and ClassID fall back to an
                    // empty string.
                    loCalloutSubscriber.OID = System.Convert.ToInt32(rsRow["CalloutSubscriptionID"]);
                    loCalloutSubscriber.AssemblyType = (AssemblyTypeEnum)System.Convert.ToInt32(rsRow["AssemblyType"]);
                    loCalloutSubscriber.Assembly = System.Convert.ToString(rsRow["Assembly"] == System.DBNull.Value ? "" : rsRow["Assembly"]);
                    loCalloutSubscriber.ClassID = System.Convert.ToString(rsRow["ClassID"] == System.DBNull.Value ? "" : rsRow["ClassID"]);
                    // A NULL EntityTypeCode leaves the field at its default 0, which makes
                    // HandleAllEvents true.
                    if (rsRow["EntityTypeCode"] != System.DBNull.Value)
                    {
                        loCalloutSubscriber.EntityTypeCode = System.Convert.ToInt32(rsRow["EntityTypeCode"]);
                    }
                    loCalloutSubscriber.ErrorMode = (ErrorModeEnum)System.Convert.ToInt32(rsRow["ErrorMode"]);
                    if (rsRow["JobMetadataID"] == System.DBNull.Value)
                    {
                        loCalloutSubscriber.JobMetadata = null;
                    }
                    else
                    {
                        // The job metadata proxy gets the ID, the display name (empty when NULL)
                        // and the fixed type code 58.
                        loCalloutSubscriber.JobMetadata = new CEntityProxy();
                        loCalloutSubscriber.JobMetadata.EntityID = System.Convert.ToInt32(rsRow["JobMetadataID"]);
                        loCalloutSubscriber.JobMetadata.EntityIDName = System.Convert.ToString(rsRow["JobDisplayName"] == System.DBNull.Value ? "" : rsRow["JobDisplayName"]);
                        loCalloutSubscriber.JobMetadata.EntityTypeCode = 58;
                    }
                    if (rsRow["FilterXML"] == System.DBNull.Value)
                    {
                        loCalloutSubscriber.Filter = null;
                    }
                    else
                    {
                        // The filter object is built from the stored XML by the helper factory. A
                        // NULL column means no filter, and the subscriber's Filter stays null.
                        loCalloutSubscriber.Filter = moddmsHelper.CalloutFilterClassFactory(System.Convert.ToString(rsRow["FilterXML"]));
                    }
                    // A new GUID per row guarantees unique keys, so two rows with identical
                    // content are both kept.
                    moCalloutSubscribers.Add(System.Guid.NewGuid().ToString(), loCalloutSubscriber);
                }
            }
            // Set whether or not the query returned a table. A null result leaves the collection
            // empty and marked loaded.
            mbLoadedFromDB = true;
        }

        /// <summary>
        /// The only init routine for loading the CalloutSubscribers, since we want this collection to 
        /// be of a single instance
        /// </summary>
        /// <param name="poPersistContext">persist context for data access</param>
        /// <param name="peDependencyType">no meaning here</param>
        /// <param name="plReferenceID">no meaning here</param>
        /// <param name="CacheObject">no meaning here</param>
        /// <param name="psObjectSpaceID">no meaning here</param>
        /// <remarks></remarks>
        void dmsHelper.IObjectRepository.Init(dmsHelper.IPersistContext poPersistContext, dmsHelper.DependencyTypeEnum peDependencyType, int plReferenceID, bool CacheObject, string psObjectSpaceID)
        {
            // Keeps existing entries. LoadFromDB adds rows under new GUID keys, so the next load
            // adds its rows alongside whatever is already present unless Clear runs first.
            mbLoadedFromDB = false;
            moPersistCtx = poPersistContext;
        }
    }


    /// <summary>
    /// Feb 09, 05
    /// This class contains data related to a callout subscriber. This object is persisted and is also used
    /// by the runtime to dispatch callouts.
    /// </summary>
    /// <remarks></remarks>
    public class CCalloutSubscription : dmsHelper.IPersistData, ITrigger, IEntity
    {
        /// <summary>
        /// Used by Insert, Update and Delete to format values and execute SQL. It must be set
        /// through the IPersistData PersistContext property before any of them.
        /// </summary>
        private dmsHelper.IPersistContext moPersistCtx; 		// a reference to the persist context
        /// <summary>
        /// Copied from the CLoadFromDataset argument during Load.
        /// </summary>
        private bool mbCacheInfo; 							//should this object be cached for access later
        private dmsHelper.ObjectStatus meObjectStatus; 		// object loading status
        /// <summary>
        /// Bit flags. Every property setter ORs in efIsDirty, CLoadIDArg adds
        /// efJobMetadataIDChanged, and ResetDirty clears all bits after a successful Insert or
        /// Update.
        /// </summary>
        private CalloutSubscriptionObjEditFlags meEditFlag; 	// indicates if the object has been edited, so that a call to update will only create the SQL if needed
        private const int HANDLE_ALL = -1; //Default value of the filter which indicates it will handle all events
        private string msObjectSpaceID = string.Empty; 			//to which objectspace this belongs to
        /// <summary>
        /// Stays 0 until Insert assigns the generated ID or Load reads it. Update and Delete use it
        /// in their WHERE clauses.
        /// </summary>
        private int miOID; 									//auto generated number
        private string msName = string.Empty; 				//the name of the callout
        private string msDBGUID = string.Empty; 				//the DB GUID this callout belongs to
        /// <summary>
        /// Both dates hold the OLE Automation zero date until Insert or Load sets real values.
        /// </summary>
        private System.DateTime mtCreatedDate = System.DateTime.FromOADate(0); 	//created on date
        private System.DateTime mtModifiedDate = System.DateTime.FromOADate(0);  //modified on date
        private int miDBId; 								//the DBId to which this object belongs to callouts are always scoped by DB
        private Renrato.Dms.CalloutBase.CalloutEntityTypeEnum meEntityType; 	//DMS/Smart Folder
        private int miEntityTypeCode; 							//EntityTypeCode #+200
        private int miEntityObjectID; 							//DMSDocument,Folder ID, etc
        private bool mbIsActive; 							//Is the callout active or not
        private bool mbIsSystemDefined; 					//Is this created by the system for e.g. eobjects callout
        private Renrato.Dms.CalloutBase.CalloutEventTypeEnum meCalloutEvent; 	//the callout event
        private ErrorModeEnum meErrorMode; 					// Handle error by Abort or Ignore
        private AssemblyTypeEnum meAssemblyType; 			// Class Type... system defined or COM type
        private string msAssembly = string.Empty; 			// dll name
        private string msClassID = string.Empty; 				//the ProgID of the extension callout class
        /// <summary>
        /// 0 when the row has no job metadata. Insert and Update write it as an integer, and Delete
        /// removes the tblJobMetadata row with this ID.
        /// </summary>
        private int miJobMetadataID; 						//JobMetadata from tblJobMetadata if callout type is SSISJob
        /// <summary>
        /// Serialized into FilterXML by Insert and Update. The column is written as NULL when
        /// serialization yields an empty string.
        /// </summary>
        private ICalloutEventFilter moFilterMetadata; 		// the filter file for this callout

        /// <summary>
        /// Class init
        /// </summary>
        /// <remarks></remarks>
        public CCalloutSubscription()
        {
            // Defaults are an active subscription, an unknown event, the COM assembly type and no
            // edits.
            miOID = 0;
            miEntityObjectID = 0;
            mbIsActive = true;
            meCalloutEvent = Renrato.Dms.CalloutBase.CalloutEventTypeEnum.eUnknown;
            meAssemblyType = AssemblyTypeEnum.atComAssembly;
            msAssembly = string.Empty;
            msClassID = string.Empty;
            moPersistCtx = null;
            meEditFlag = CalloutSubscriptionObjEditFlags.efNoChange;
            // Status starts at the enum's zero value until Load or Insert sets it to loaded.
            meObjectStatus = 0;
            moFilterMetadata = null;
        }

        /// <summary>
        /// 9 Feb 2006
        /// Get OID 
        /// </summary>
        /// <remarks></remarks>
        public int OID
        {
            get
            {
                return miOID;
            }
        }

        /// <summary>
        /// 9 Feb 2006
        /// Get/Set name
        /// </summary>
        /// <remarks></remarks>
        public string Name
        {
            get
            {
                return msName;
            }
            set
            {
                msName = value;
                // Every setter follows this pattern: assign, then OR efIsDirty into the flags so
                // that Update writes. The new value is not compared with the old one, so assigning
                // an unchanged value still marks the object dirty.
                meEditFlag = meEditFlag | CalloutSubscriptionObjEditFlags.efIsDirty;
            }
        }

        /// <summary>
        /// Get EntityType
        /// </summary>
        /// <remarks></remarks>
        public Renrato.Dms.CalloutBase.CalloutEntityTypeEnum EntityType
        {
            get
            {
                return meEntityType;
            }
            set
            {
                meEntityType = value;
                meEditFlag = meEditFlag | CalloutSubscriptionObjEditFlags.efIsDirty;
            }
        }

        /// <summary>
        /// Get/Set DBGUID
        /// </summary>
        /// <remarks></remarks>
        public string DBGUID
        {
            get
            {
                return msDBGUID;
            }
            set
            {
                msDBGUID = value;
                meEditFlag = meEditFlag | CalloutSubscriptionObjEditFlags.efIsDirty;
            }
        }

        /// <summary>
        /// Get/Set DBID
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public int DBID
        {
            get
            {
                return miDBId;
            }
            set
            {
                miDBId = value;
                meEditFlag = meEditFlag | CalloutSubscriptionObjEditFlags.efIsDirty;
            }
        }

        /// <summary>
        /// Get/Set ETC (not to be confused with the "eEntityTypeCode" enum!)
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public int EntityTypeCode
        {
            get
            {
                return miEntityTypeCode;
            }
            set
            {
                miEntityTypeCode = value;
                meEditFlag = meEditFlag | CalloutSubscriptionObjEditFlags.efIsDirty;
            }
        }

        /// <summary>
        /// Get/Set EntityObjectID
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public int EntityObjectID
        {
            get
            {
                return miEntityObjectID;
            }
            set
            {
                miEntityObjectID = value;
                meEditFlag = meEditFlag | CalloutSubscriptionObjEditFlags.efIsDirty;
            }
        }

        /// <summary>
        /// 9 Feb 2006
        /// Get Created Date
        /// </summary>
        /// <remarks></remarks>
        public System.DateTime CreatedDate
        {
            get
            {
                return mtCreatedDate;
            }
        }

        /// <summary>
        /// 9 Feb 2006
        /// Get Modified Date
        /// </summary>
        /// <remarks></remarks>
        public System.DateTime ModifiedDate
        {
            get
            {
                return mtModifiedDate;
            }
        }

        /// <summary>
        /// 20 Feb 2006
        /// Get/Set IsActive
        /// </summary>
        /// <remarks></remarks>
        public bool IsActive
        {
            get
            {
                return mbIsActive;
            }
            set
            {
                mbIsActive = value;
                meEditFlag = meEditFlag | CalloutSubscriptionObjEditFlags.efIsDirty;
            }
        }

        /// <summary>
        /// 20 Feb 2006
        /// Get/Set IsSystemDefined
        /// </summary>
        /// <remarks></remarks>
        public bool IsSystemDefined
        {
            get
            {
                return mbIsSystemDefined;
            }
            set
            {
                mbIsSystemDefined = value;
                meEditFlag = meEditFlag | CalloutSubscriptionObjEditFlags.efIsDirty;
            }
        }

        /// <summary>
        /// Get/Set Callout Event Type
        /// </summary>
        /// <remarks></remarks>
        public Renrato.Dms.CalloutBase.CalloutEventTypeEnum CalloutEvent
        {
            get
            {
                return meCalloutEvent;
            }
            set
            {
                meCalloutEvent = value;
                meEditFlag = meEditFlag | CalloutSubscriptionObjEditFlags.efIsDirty;
            }
        }
        /// <summary>
        /// Get/Set ErrorMode
        /// </summary>
        /// <returns></returns>
        /// <remarks></remarks>
        public ErrorModeEnum ErrorMode
        {
            get
            {
                return meErrorMode;
            }
            set
            {
                meErrorMode = value;
                meEditFlag = meEditFlag | CalloutSubscriptionObjEditFlags.efIsDirty;
            }
        }
        /// <summary>
        /// Get/Set AssemblyType
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public AssemblyTypeEnum AssemblyType
        {
            get
            {
                return meAssemblyType;
            }
            set
            {
                meAssemblyType = value;
                meEditFlag = meEditFlag | CalloutSubscriptionObjEditFlags.efIsDirty;
            }
        }
        /// <summary>
        /// Get/Set assembly name
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public string Assembly
        {
            get
            {
                return msAssembly;
            }
            set
            {
                msAssembly = value;
                meEditFlag = meEditFlag | CalloutSubscriptionObjEditFlags.efIsDirty;
            }
        }
        /// <summary>
        /// Get/Set Class ProgID
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public string ClassID
        {
            get
            {
                return msClassID;
            }
            set
            {
                msClassID = value;
                meEditFlag = meEditFlag | CalloutSubscriptionObjEditFlags.efIsDirty;
            }
        }
        /// <summary>
        /// Get/Set filter
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public ICalloutEventFilter Filter
        {
            get
            {
                return moFilterMetadata;
            }
            set
            {
                moFilterMetadata = value;
                meEditFlag = meEditFlag | CalloutSubscriptionObjEditFlags.efIsDirty;
            }
        }

        /// <summary>
        /// integer - entity ID (the OID)
        /// </summary>
        /// <returns></returns>
        /// <remarks></remarks>
        int IEntity.EntityID
        {
            get
            {
                // The entity ID seen through IEntity is the OID, 0 before Insert.
                return miOID;
            }
        }

        string IEntity.EntityIDName
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// integer - entity type code
        /// </summary>
        /// <returns>string</returns>
        /// <remarks></remarks>
        int IEntity.EntityTypeCode
        {
            get
            {
                // A fixed type code, the same one Insert passes to GetNextID when it generates the
                // ID.
                return 59;
            }
        }

        /// <summary>
        /// string - entity type name
        /// </summary>
        /// <returns>string</returns>
        /// <remarks></remarks>
        string IEntity.EntityTypeName
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// integer - major version cannot be shown for procedure
        /// </summary>
        /// <returns>integer - 0</returns>
        /// <remarks></remarks>
        int IEntity.MajorVersion
        {
            get
            {
                // Versions are not tracked for subscriptions, so MajorVersion and MinorVersion
                // both report 0.
                return 0;
            }
        }

        /// <summary>
        /// integer - minor version cannot be shown for procedure
        /// </summary>
        /// <returns>integer - 0</returns>
        /// <remarks></remarks>
        int IEntity.MinorVersion
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// 9 Feb 2006
        /// Get name
        /// </summary>
        /// <remarks></remarks>
        string ITrigger.Name
        {
            get
            {
                return msName;
            }
        }

        /// <summary>
        /// 9 Feb 2006
        /// Get OID 
        /// </summary>
        /// <remarks></remarks>
        int ITrigger.OID
        {
            get
            {
                return miOID;
            }
        }

        /// <summary>
        /// 24 Apr 2006
        /// Returns sub type of the trigger - this value will indicate the event which should fire the trigger.
        /// </summary>
        /// <returns></returns>
        /// <remarks></remarks>
        int ITrigger.SubType
        {
            // The sub-type is the numeric value of the callout event, so trigger consumers can
            // tell which event fires this subscription.
            get
            {
                //Return the callout event 
                return (int)(meCalloutEvent);
            }
        }

        TriggerBaseTypeEnum ITrigger.TriggerType
        {
            get
            {
                // Always reports the callout-based trigger type.
                return TriggerBaseTypeEnum.tCalloutBased;
            }
        }

        string dmsHelper.IPersistData.ID
        {
            get
            {
                // String form of the OID, "0" before Insert.
                return miOID.ToString();
            }
        }

        /// <summary>
        /// 8 Feb 2006
        /// Returns the status of the object
        /// </summary>
        /// <remarks></remarks>
        int dmsHelper.IPersistData.IsDirty
        {
            get
            {
                int liReturn = 0;
                // Only the efIsDirty bit is tested; efJobMetadataIDChanged alone would not count.
                // Example: flags 3 (efIsDirty | efJobMetadataIDChanged) AND 1 gives 1, so the
                // result is -1. Callers therefore compare with 0, as Update does, rather than with
                // 1.
                if ((meEditFlag & CalloutSubscriptionObjEditFlags.efIsDirty) == CalloutSubscriptionObjEditFlags.efIsDirty)
                {
                    liReturn = -1;
                }
                else
                {
                    liReturn = 0;
                }
                return liReturn;
            }
        }
        /// <summary>
        /// 8 Feb 2006
        /// Set or Retrieve the persist context managing this object
        /// </summary>
        /// <remarks></remarks>
        dmsHelper.IPersistContext dmsHelper.IPersistData.PersistContext
        {
            get
            {
                return moPersistCtx;
            }
            set
            {
                // Nothing here checks the context for null, so Insert, Update and Delete need it
                // set beforehand.
                moPersistCtx = value;
            }
        }

        /// <summary>
        /// 8 Feb 2006
        /// Get current status
        /// </summary>
        /// <remarks></remarks>
        dmsHelper.ObjectStatus dmsHelper.IPersistData.Status
        {
            get
            {
                return meObjectStatus;
            }
        }

        /// <summary>
        /// Deletes itself
        /// </summary>
        /// <remarks></remarks>
        void dmsHelper.IPersistData.Delete()
        {
            CPassThroughQuery lPTQuery = null;
            // System-defined subscriptions are refused through RaiseError. The return ensures that
            // no delete runs if RaiseError comes back without throwing.
            if (mbIsSystemDefined == true)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_DELETE_SYS_CALLOUT_SUBSCRIPTION, "CCalloutSubscription:Delete ");
                return;
            }
            lPTQuery = new CPassThroughQuery();
            // Both deletes run inside one transaction and are committed together. The job metadata
            // row is deleted first, by miJobMetadataID, and then the subscription row by OID.
            moPersistCtx.BeginTrans();
            lPTQuery.SQL = "DELETE FROM tblJobMetadata WHERE JobMetadataID = " + miJobMetadataID;
            moPersistCtx.ExecuteNonQuery(lPTQuery);
            lPTQuery.SQL = "DELETE FROM tblCalloutSubscription WHERE CalloutSubscriptionID = " + miOID;
            moPersistCtx.ExecuteNonQuery(lPTQuery);
            moPersistCtx.EndTrans(dmsHelper.TransactionEnum.eCommitTransaction);
            // Only the status changes. The in-memory fields keep their values, including OID.
            meObjectStatus = dmsHelper.ObjectStatus.osDeleted;
        }

        /// <summary>
        /// Inserts the callout subscriber object into the database through the persist context 
        /// </summary>
        /// <param name="pbValidate">indicate whether to check the callout subscriber in Validate function</param>
        /// <remarks></remarks>
        void dmsHelper.IPersistData.Insert(bool pbValidate)
        {
            string sql = null;
            CPassThroughQuery lPTQuery = null;
            // Validate always returns true, so pbValidate does not change the outcome at present.
            if (pbValidate)
            {
                if (!((dmsHelper.IPersistData)this).Validate())
                    return;
            }
            // One UTC timestamp serves as both the created and the modified value, in the row and
            // in the fields, so a freshly inserted subscription has equal dates.
            System.DateTime tCurrentTime = modDateTime.UTCNow();
            CAutoValueGenerator loAutoValueGenerator = new CAutoValueGenerator();
            // The ID is generated before the INSERT and written into the statement. miOID takes it
            // only after ExecuteNonQuery returns, so an insert that throws leaves the OID
            // unchanged.
            string lsNextID = loAutoValueGenerator.GetNextID(moPersistCtx, 59);
            // The filter object is converted to its XML string here; an empty result is written as
            // NULL below.
            string lsFilterXml = moddmsHelper.DeserializeCalloutFilterXML(moFilterMetadata);
            sql = " INSERT INTO tblCalloutSubscription (CalloutSubscriptionID,Name,CreatedDate,ModifiedDate,IsActive,DBGUID,EntityType,EntityTypeCode,EntityObjectID,IsSystemDefined,CalloutEvent,FilterXML,JobMetadataID,ErrorMode,AssemblyType,Assembly,ClassID) VALUES (";
            sql += lsNextID;
            // Strings are formatted by the adaptor's DBStringW with a length of 255, or 32 for
            // DBGUID; booleans and dates go through DBBool and DBDateTime. Enums and integers are
            // written as their numeric values. The order of the VALUES list must match the column
            // list above.
            sql += "," + moPersistCtx.Adaptor().DBStringW(msName, false, 255);
            sql += "," + moPersistCtx.Adaptor().DBDateTime(tCurrentTime);
            sql += "," + moPersistCtx.Adaptor().DBDateTime(tCurrentTime);
            sql += "," + moPersistCtx.Adaptor().DBBool(mbIsActive);
            sql += "," + moPersistCtx.Adaptor().DBStringW(msDBGUID, false, 32);
            sql += "," + ((int)meEntityType).ToString();//Entity type - Document/Entity object
            sql += "," + miEntityTypeCode.ToString();//entity type code  #+200
            sql += "," + miEntityObjectID.ToString();//entity object id
            sql += "," + moPersistCtx.Adaptor().DBBool(mbIsSystemDefined);
            sql += "," + ((int)meCalloutEvent).ToString();//(int)dms.om.odm.CalloutEventTypeEnum - what calloutevent this subciption is registered for
            // Null or empty XML becomes SQL NULL, which both load paths read back as no filter.
            if (string.IsNullOrEmpty(lsFilterXml))
            {
                sql += ",NULL";
            }
            else
            {
                // Unlike the other strings, the filter XML is passed with true as the second
                // argument to DBStringW.
                sql += "," + moPersistCtx.Adaptor().DBStringW(lsFilterXml, true, 255);
            }
            // Written even when 0, so every inserted row carries a JobMetadataID value.
            sql += "," + miJobMetadataID;//integer number
            sql += "," + ((int)meErrorMode).ToString();//(int)common.om.odm.ErrorMode - behaviour of the callout pipeline when a callout subscribed object errors out
            sql += "," + ((int)meAssemblyType).ToString();//(int)dms.om.odm.AssemblyType - COM/System
            sql += "," + moPersistCtx.Adaptor().DBStringW(msAssembly, false, 255);//assembly name dll
            sql += "," + moPersistCtx.Adaptor().DBStringW(msClassID, false, 255);//the xtn class name ProgID of the class
            sql = sql + ")";
            lPTQuery = new CPassThroughQuery();
            lPTQuery.SQL = sql;
            moPersistCtx.ExecuteNonQuery(lPTQuery);
            // The generated ID is a string, converted here; a non-numeric value would throw after
            // the row is already written.
            miOID = System.Convert.ToInt32(lsNextID);
            mtCreatedDate = tCurrentTime;
            mtModifiedDate = tCurrentTime;
            // Once the row is written the object counts as loaded and clean. A following Update
            // does nothing until a setter is called.
            meObjectStatus = dmsHelper.ObjectStatus.osLoaded;
            ((dmsHelper.IPersistData)this).ResetDirty();
        }

        /// <summary>
        /// Loads callout subscriber object later usage
        /// </summary>
        /// <param name="poArgument">CLoadFromDataset value - the parameter set containing data to load from original dataset - rs object from where the data is Hydrated;
        //                           CLoadIDArg value - the job metadata ID to be set; marks the object as changed;
        //                           CLoadUpdateDisposalPolicyObj - used for object update. TriggerType and TriggerID are used for variable intialization;
        //                           CLoadPublishArgs - used for publishing. IsPublished is used for IsActive variable intialization</param>
        /// <remarks></remarks>
        void dmsHelper.IPersistData.Load(dmsHelper.IArguments poArgument)
        {
            // Dispatches on the argument's runtime type. An argument of any other type is ignored
            // without error.
            if (poArgument is CLoadFromDataset)
            {
                CLoadFromDataset loArg = (CLoadFromDataset)poArgument;
                // The column names used here are aliases such as CalloutSubscriptionName,
                // CalloutSubscriptionIsActive and CSIsSystemDefined, not the table's own names.
                // The dataset must come from a query that selects those aliases.
                System.Data.DataRow rs = loArg.Fields;
                miOID = System.Convert.ToInt32(rs["CalloutSubscriptionID"]);
                msName = System.Convert.ToString(rs["CalloutSubscriptionName"]);
                msDBGUID = System.Convert.ToString(rs["DBGuid"] == System.DBNull.Value ? "" : rs["DBGuid"]);
                meEntityType = (Renrato.Dms.CalloutBase.CalloutEntityTypeEnum)System.Convert.ToInt32(rs["EntityType"]);
                // EntityTypeCode and EntityObjectID are read without DBNull checks here, unlike in
                // CCalloutSubscribers.LoadFromDB, so NULL in either throws.
                miEntityTypeCode = System.Convert.ToInt32(rs["EntityTypeCode"]);
                miEntityObjectID = System.Convert.ToInt32(rs["EntityObjectID"]);
                mbIsActive = System.Convert.ToBoolean(rs["CalloutSubscriptionIsActive"]);
                mbIsSystemDefined = System.Convert.ToBoolean(rs["CSIsSystemDefined"]);
                mtCreatedDate = System.Convert.ToDateTime(rs["CalloutSubscriptionCreatedDate"]);
                mtModifiedDate = System.Convert.ToDateTime(rs["CalloutSubscriptionModifiedDate"]);
                meCalloutEvent = (Renrato.Dms.CalloutBase.CalloutEventTypeEnum)System.Convert.ToInt32(rs["CalloutEvent"]);
                meErrorMode = (ErrorModeEnum)System.Convert.ToInt32(rs["ErrorMode"]);
                meAssemblyType = (AssemblyTypeEnum)System.Convert.ToInt32(rs["AssemblyType"]);
                msAssembly = System.Convert.ToString(rs["Assembly"] == System.DBNull.Value ? "" : rs["Assembly"]);
                msClassID = System.Convert.ToString(rs["ClassID"] == System.DBNull.Value ? "" : rs["ClassID"]);
                if (rs["JobMetadataID"] == System.DBNull.Value)
                {
                    // NULL maps to 0, the same value Insert writes for a subscription without job
                    // metadata.
                    miJobMetadataID = 0;
                }
                else
                {
                    miJobMetadataID = System.Convert.ToInt32(rs["JobMetadataID"]);
                }
                //Instantiated moFilterMetadata (Filter) from XML
                if (rs["FilterXML"] == System.DBNull.Value)
                {
                    moFilterMetadata = null;
                }
                else
                {
                    moFilterMetadata = moddmsHelper.CalloutFilterClassFactory(System.Convert.ToString(rs["FilterXML"]));
                }
                mbCacheInfo = loArg.Cache;
                msObjectSpaceID = loArg.ObjectSpaceID;
                // The edit flags are left as they were, so hydrating from a row does not make the
                // object dirty.
                meObjectStatus = dmsHelper.ObjectStatus.osLoaded;
            }
            else if (poArgument is CLoadIDArg)
            {
                CLoadIDArg loArg = (CLoadIDArg)poArgument;
                miJobMetadataID = System.Convert.ToInt32(loArg.ID);
                // Marks the object dirty so the next Update writes the new JobMetadataID. It also
                // sets efJobMetadataIDChanged, which IsDirty does not test and ResetDirty clears.
                meEditFlag = meEditFlag | CalloutSubscriptionObjEditFlags.efIsDirty | CalloutSubscriptionObjEditFlags.efJobMetadataIDChanged;
            }
            else if (poArgument is CLoadUpdateDisposalPolicyObj)
            {
                CLoadUpdateDisposalPolicyObj loArg = (CLoadUpdateDisposalPolicyObj)poArgument;
                // Applied only when the argument's trigger type equals the temporal-based value;
                // any other trigger type leaves the object unchanged.
                if (loArg.TriggerType == (int)TriggerBaseTypeEnum.tTemporalBased)
                {
                    miOID = loArg.TriggerID;
                    meObjectStatus = dmsHelper.ObjectStatus.osLoaded;
                }
            }
            else if (poArgument is CLoadPublishArgs)
            {
                CLoadPublishArgs loArg = (CLoadPublishArgs)poArgument;
                // Assigns the field directly rather than through the IsActive setter, so the dirty
                // flag is not raised. Update therefore skips the write unless something else
                // changed.
                mbIsActive = loArg.IsPublished;
            }
        }

        /// <summary>
        /// 8 Feb 2006
        /// Mark as clean of edit state
        /// </summary>
        /// <remarks></remarks>
        void dmsHelper.IPersistData.ResetDirty()
        {
            // Clears every bit, including efJobMetadataIDChanged.
            meEditFlag = CalloutSubscriptionObjEditFlags.efNoChange;
        }

        /// <summary>
        /// Saves any changes to the database
        /// </summary>
        /// <param name="pbValidate">Validate the data first on insert / update </param>
        /// <remarks></remarks>
        void dmsHelper.IPersistData.Update(bool pbValidate)
        {
            // A clean object returns at once, without touching the database or ModifiedDate.
            if (((dmsHelper.IPersistData)this).IsDirty == 0)
                return;
            if (pbValidate)
            {
                if (!((dmsHelper.IPersistData)this).Validate())
                    return;
            }
            string sql = null;
            CPassThroughQuery lPTQuery = null;
            //Create Callout Subscriber FilterXML
            string lsFilterXml = moddmsHelper.DeserializeCalloutFilterXML(moFilterMetadata);


            //This will update all fields regardless of whether it is dirty or not
            System.DateTime tCurrentTime = modDateTime.UTCNow();
            // Rewrites each listed column whether or not it changed, and sets ModifiedDate to the
            // current UTC time. CreatedDate is not in the SET list, so its stored value is kept.
            sql = " UPDATE tblCalloutSubscription SET ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(tCurrentTime);
            sql += ",Name = " + moPersistCtx.Adaptor().DBStringW(msName, false, 255);
            sql += ",DBGUID = " + moPersistCtx.Adaptor().DBStringW(msDBGUID, false, 32);
            sql += ",EntityType = " + ((int)meEntityType).ToString();//Entity type - Document/Entity object
            sql += ",EntityTypeCode = " + miEntityTypeCode.ToString();//entity type code #+200
            sql += ",EntityObjectID = " + miEntityObjectID.ToString();//entity object id
            sql += ",IsSystemDefined = " + moPersistCtx.Adaptor().DBBool(mbIsSystemDefined);
            sql += ",IsActive = " + moPersistCtx.Adaptor().DBBool(mbIsActive);
            sql += ",CalloutEvent = " + ((int)meCalloutEvent).ToString();//what calloutevent this subciption is registered for
            // Same NULL handling as Insert: null or empty filter XML clears the column.
            if (string.IsNullOrEmpty(lsFilterXml))
            {
                sql += ",FilterXML = NULL";
            }
            else
            {
                sql += ",FilterXML = " + moPersistCtx.Adaptor().DBStringW(lsFilterXml, true, 255);
            }
            sql += ",JobMetadataID = " + miJobMetadataID;//integer number
            sql += ",ErrorMode = " + ((int)meErrorMode).ToString();//behaviour of the callout pipeline when a callout subscribed object errors out
            sql += ",AssemblyType = " + ((int)meAssemblyType).ToString();//COM/System
            sql += ",Assembly = " + moPersistCtx.Adaptor().DBStringW(msAssembly, false, 255);//assembly name dll
            sql += ",ClassID = " + moPersistCtx.Adaptor().DBStringW(msClassID, false, 255);//the xtn class name
            // The row is selected by OID, so Update applies to a row that Insert or Load has
            // already identified.
            sql += " WHERE CalloutSubscriptionID = " + miOID;
            lPTQuery = new CPassThroughQuery();
            lPTQuery.SQL = sql;
            moPersistCtx.ExecuteNonQuery(lPTQuery);
            mtModifiedDate = tCurrentTime;
            // After a successful write the object is loaded and clean again, and ModifiedDate
            // matches the value just stored.
            meObjectStatus = dmsHelper.ObjectStatus.osLoaded;
            ((dmsHelper.IPersistData)this).ResetDirty();
        }
        /// <summary>
        /// 8 Feb 2006
        /// Perform validation check to ensure data is acceptable to persist
        /// </summary>
        /// <returns></returns>
        /// <remarks></remarks>
        bool dmsHelper.IPersistData.Validate()
        {

            // No checks are made, so Insert and Update proceed whatever pbValidate says.
            return true;
        }
        /// <summary>
        /// Values are powers of two so they combine with |. Example: efIsDirty |
        /// efJobMetadataIDChanged gives 3, and testing with &amp; recovers each bit.
        /// </summary>
        private enum CalloutSubscriptionObjEditFlags
        {
            efNoChange = 0x0, // It could be new, loaded or saved, but has no changes made
            efIsDirty = 0x1, // has been changed. Don't bother saving unless changed or deleted
            /// <summary>
            /// Set only by Load with a CLoadIDArg, and never tested by IsDirty.
            /// </summary>
            efJobMetadataIDChanged = 2 // called from SSISJobMetadata delete
        }
    }
    /// <summary>
    /// Oct 11, 05
    /// Contains the parms for a cancel checkout system event
    /// </summary>
    /// <remarks></remarks>
    public class CCancelCheckoutArgs : dmsHelper.IArguments
    {
        /// <summary>
        /// The document state label for the cancel-checkout event. It defaults to an empty string,
        /// never null.
        /// </summary>
        private string msDocStateLabel = string.Empty;

        /// <summary>
        /// DocState value
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public string DocStateLabel
        {
            get
            {
                return msDocStateLabel;
            }
            set
            {
                msDocStateLabel = value;
            }
        }

    }
    /// <summary>
    /// Description of CCheckinDocumentArgs.
    /// </summary>
    public class CCheckinDocumentArgs : dmsHelper.IArguments
    {
        private bool mbIncrementMinorVersion; //True if version will be incremented to next minor version
        private bool mbCreateNewVersion; //True if new version will be created else same version will be used
        private int miDocumentID; //Document whos version is being created
        private int miCurrentVersionID; //Current version of this document. Useful to get next version (in case of major inc) or next revision (in case of minor inc)

        /// <summary>
        /// Becomes true the first time LastCheckedInDate is assigned. Nothing here sets it back to
        /// false.
        /// </summary>
        private bool mbUpdateCheckinDate = false;

        /// <summary>
        /// Holds the OLE Automation zero date until a caller assigns a real check-in date.
        /// </summary>
        private System.DateTime mdtLastCheckedInDate = System.DateTime.FromOADate(0);
        private string msDocStateLabel = string.Empty;
        public string DocStateLabel
        {
            get
            {
                return msDocStateLabel;
            }
            set
            {
                msDocStateLabel = value;
            }
        }

        public System.DateTime LastCheckedInDate
        {
            get
            {
                return mdtLastCheckedInDate;
            }
            set
            {
                mdtLastCheckedInDate = value;
                // Any assignment raises the flag, even assigning the default value, so consumers
                // can tell an explicitly set date from one left at its default.
                mbUpdateCheckinDate = true;
            }
        }

        public bool UpdateLastCheckinDate
        {
            get
            {
                // Read-only. It reports whether the LastCheckedInDate setter has run on this
                // instance.
                return mbUpdateCheckinDate;
            }
        }

        /// <summary>
        /// Document ID which needs new version
        /// </summary>
        /// <remarks></remarks>
        public int DocumentID
        {
            get
            {
                return miDocumentID;
            }
            set
            {
                // A plain stored value; nothing here checks that it refers to an existing
                // document.
                miDocumentID = value;
            }
        }
        /// <summary>
        /// Version Accesor
        /// </summary>
        /// <remarks></remarks>
        public bool CreateNewVersion
        {
            get
            {
                return mbCreateNewVersion;
            }
            set
            {
                // Stored as given. CreateNewVersion and IncrementMinorVersion are independent
                // flags, and nothing here enforces any combination of them.
                mbCreateNewVersion = value;
            }
        }
        /// <summary>
        /// Accessor for current version of this document
        /// </summary>
        /// <remarks></remarks>
        public int CurrentVersionID
        {
            get
            {
                return miCurrentVersionID;
            }
            set
            {
                miCurrentVersionID = value;
            }
        }
        /// <summary>
        /// True - indicates that the next minor version = must be created
        /// </summary>
        /// <remarks></remarks>
        public bool IncrementMinorVersion
        {
            get
            {
                return mbIncrementMinorVersion;
            }
            set
            {
                mbIncrementMinorVersion = value;
            }
        }
    }
}
