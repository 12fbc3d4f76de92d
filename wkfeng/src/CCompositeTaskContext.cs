/*
 * Holds the read-only scheduling data for one composite task instance, and loads the work items
 * and task properties that belong to it on first use. Deserialize fills the fields from a single
 * dataset row carried by a CLoadFromDataset argument and keeps the data handler it was given. On
 * first access, the TaskContextCollection and Properties getters use that handler to fetch their
 * lists and then cache them, so Deserialize must run before either getter. The
 * ICompositeTaskContext members expose the same values, with the three schedule times turned into
 * whole OLE Automation day numbers.
 */
namespace wkfeng
{
    using System;
    using System.Data.SqlClient;
    using System.Data;
    using wkflib;
    using WkfHelper;

    /// <summary>
    /// CCompositeTaskContext
    /// </summary>
    public class CCompositeTaskContext : ISerializable, ICompositeTaskContext
    {
        /// <summary>
        /// Cache for Properties; it stays null until the getter's first call and is then reused for
        /// the object's life.
        /// </summary>
        private CTaskPropertyCollection mcolProperties;
        /// <summary>
        /// Cache for TaskContextCollection; its getter fills it once from the work items of
        /// mlTaskID.
        /// </summary>
        private CTaskContextCollection mColTaskCtx;
        private int mlProcessID;
        private int mlTaskID;
        private int mlActivityID;
        /// <summary>
        /// Max and MaxResources both return this field.
        /// </summary>
        private int mlMaxResources;
        /// <summary>
        /// Min and MinResponse both return this field.
        /// </summary>
        private int mlMinResponse;
        private wkfPriorityEnum mePriority;
        /// <summary>
        /// Only Deserialize sets this handler, and both lazy getters dereference it, so they need
        /// Deserialize to have run first.
        /// </summary>
        private IWkfDataHandler moDataHandler;
        private string msThreshold = string.Empty;

        /// <summary>
        /// The constructor overwrites these initializers with basAppconstants.DEFAULT_DATE.
        /// </summary>
        private DateTime mtScheduledStartTime = DateTime.FromOADate(0);

        private DateTime mtScheduledEndTime = DateTime.FromOADate(0);

        private DateTime mtScheduledTimeout = DateTime.FromOADate(0);


        public CCompositeTaskContext()
        {
            mtScheduledStartTime = basAppconstants.DEFAULT_DATE;
            mtScheduledTimeout = basAppconstants.DEFAULT_DATE;
            mtScheduledEndTime = basAppconstants.DEFAULT_DATE;
            // The ids start at -1, so an object that was never deserialized can be told apart from
            // a loaded one; the lazy getters would still query with -1.
            mlProcessID = -1;
            mlTaskID = -1;
            mlActivityID = -1;
            mePriority = wkfPriorityEnum.pNormal;
        }

        /// <summary>
        /// TaskContextCollection property
        /// </summary>
        public CTaskContextCollection TaskContextCollection
        {
            get
            {
                // The collection is loaded only once, so changing TaskID through its setter does
                // not reload a collection that is already cached.
                if (mColTaskCtx == null)
                {
                    // The object is held through ISerializable so Deserialize can be called on it;
                    // it is cast back to the concrete type once filled.
                    ISerializable oTaskCtx = new CTaskContextCollection();
                    IWorkitemsDP oWorkitemsDP = (IWorkitemsDP)moDataHandler.GetDataSource(DataSourceEnum.dsWorkitems);

                    CLoadFromList oLoadArg = new CLoadFromList();
                    // The task id is the activity instance id read by Deserialize, so work items
                    // are looked up per instance.
                    oLoadArg.List = oWorkitemsDP.GetWorkItemsForATask(mlTaskID);
                    oTaskCtx.Deserialize(moDataHandler, oLoadArg);
                    this.mColTaskCtx = (CTaskContextCollection)oTaskCtx;
                }
                return this.mColTaskCtx;
            }
        }

        /// <summary>
        /// Priority property
        /// </summary>
        public wkfPriorityEnum Priority
        {
            get
            {
                return mePriority;
            }
        }

        /// <summary>
        /// ScheduledStartTime property
        /// </summary>
        public DateTime ScheduledStartTime
        {
            get
            {
                return mtScheduledStartTime;
            }
        }

        /// <summary>
        /// ScheduledTimeout property
        /// </summary>
        public DateTime ScheduledTimeout
        {
            get
            {
                return mtScheduledTimeout;
            }
        }

        /// <summary>
        /// ScheduledEndTime property
        /// </summary>
        public DateTime ScheduledEndTime
        {
            get
            {
                return mtScheduledEndTime;
            }
        }

        /// <summary>
        /// ProcessID property
        /// </summary>
        public int ProcessID
        {
            get
            {
                return mlProcessID;
            }
        }

        /// <summary>
        /// Max property
        /// </summary>
        public int Max
        {
            get
            {
                return mlMaxResources;
            }
        }

        /// <summary>
        /// Min property
        /// </summary>
        public int Min
        {
            get
            {
                return mlMinResponse;
            }
        }

        /// <summary>
        /// Threshold property
        /// </summary>
        public string Threshold
        {
            get
            {
                return msThreshold;
            }
        }

        /// <summary>
        /// ActivityID property
        /// </summary>
        public int ActivityID
        {
            get
            {
                return this.mlActivityID;
            }
        }

        /// <summary>
        /// TaskID property
        /// </summary>
        public int TaskID
        {
            get
            {
                return this.mlTaskID;
            }

            set
            {
                this.mlTaskID = value;
            }
        }

        /// <summary>
        /// Max property
        /// </summary>
        public int MaxResources
        {
            get
            {
                return mlMaxResources;
            }
        }

        /// <summary>
        /// Min property
        /// </summary>
        public int MinResponse
        {
            get
            {
                return mlMinResponse;
            }
        }

        /// <summary>
        /// Properties property
        /// </summary>
        public IPropertyValueCollection Properties
        {
            get
            {
                if (mcolProperties == null)
                {
                    ISerializable oTempProps = new CTaskPropertyCollection();
                    ITaskPropertyDP oTaskPropDP = (ITaskPropertyDP)moDataHandler.GetDataSource(DataSourceEnum.dsTaskProperty);

                    CLoadFromList oLoadArg = new CLoadFromList();
                    // Properties are looked up by both the activity definition id and the instance
                    // id.
                    oLoadArg.List = oTaskPropDP.LoadTaskInstanceProperties(mlActivityID, mlTaskID);
                    oTempProps.Deserialize(moDataHandler, oLoadArg);
                    this.mcolProperties = (CTaskPropertyCollection)oTempProps;
                }
                return this.mcolProperties;
            }
        }

        /// <summary>
        /// This property always reports clean and Serialize is empty, so nothing in this object is
        /// written back through the data handler.
        /// </summary>
        bool WkfHelper.ISerializable.IsDirty
        {
            get { return false; }
        }

        void WkfHelper.ISerializable.Deserialize(IWkfDataHandler poProvider, IArgument poArgument)
        {
            // Only a CLoadFromDataset argument fills the fields; any other argument type just
            // records the provider, leaving the ids at -1 and the dates at the default.
            if (poArgument is CLoadFromDataset)
            {
                CLoadFromDataset arg = (CLoadFromDataset)poArgument;
                IListItem oItem = arg.ListItem;
                // The direct (int) casts need the boxed column values to be exactly int, whereas
                // Min, Max and Priority go through Convert.ToInt32 and accept any convertible
                // value.
                mlTaskID = (int)(oItem.GetValue("ActivityInstanceID"));
                mlActivityID = (int)(oItem.GetValue("FKActivityID"));
                mlProcessID = (int)(oItem.GetValue("FKProcInstanceID"));
                mlMinResponse = System.Convert.ToInt32(oItem.GetValue("Min"));
                mlMaxResources = System.Convert.ToInt32(oItem.GetValue("Max"));
                msThreshold = (string)(oItem.GetValue("Threshold"));
                mtScheduledStartTime = (DateTime)(oItem.GetValue("ScheduledStartTime"));
                mtScheduledEndTime = (DateTime)(oItem.GetValue("ScheduledEndTime"));
                mtScheduledTimeout = (DateTime)(oItem.GetValue("ScheduledTimeout"));
                // The number becomes the enum without a range check, so a value outside
                // wkfPriorityEnum is kept as it is.
                mePriority = (wkfPriorityEnum)System.Convert.ToInt32(oItem.GetValue("Priority"));
            }
            // The provider is stored on every call, so a second Deserialize replaces the handler
            // but keeps any collections cached after the first.
            moDataHandler = poProvider;
        }

        void WkfHelper.ISerializable.Serialize(IWkfDataHandler poProvider, bool pbResetDirtyFlag) { }

        /// <summary>
        /// ToOADate gives days as a double, and Convert.ToInt32 rounds that to the nearest whole
        /// day with halves going to the even number. So 45000.75 becomes 45001, 45000.5 becomes
        /// 45000, and the time of day is lost.
        /// </summary>
        int ICompositeTaskContext.ScheduledEndTime
        {
            get
            {
                return System.Convert.ToInt32(this.mtScheduledEndTime.ToOADate());
            }
        }

        int ICompositeTaskContext.ScheduledStartTime
        {
            get
            {
                return System.Convert.ToInt32(this.mtScheduledStartTime.ToOADate());
            }
        }

        int ICompositeTaskContext.ScheduledTimeout
        {
            get
            {
                return System.Convert.ToInt32(this.mtScheduledTimeout.ToOADate());
            }
        }

        int ICompositeTaskContext.ProcessID
        {
            get
            {
                return mlProcessID;
            }
        }

        ITaskContextCollection ICompositeTaskContext.TaskContextCollection
        {
            get
            {
                return this.TaskContextCollection;
            }
        }

        int ICompositeTaskContext.TaskID
        {
            get
            {
                return mlTaskID;
            }
        }

        string ICompositeTaskContext.Threshold
        {
            get
            {
                return this.msThreshold;
            }
        }
    }
}
