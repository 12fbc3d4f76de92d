/*
 * Holds the properties of one task, keyed by property name and kept in load order. They are loaded
 * by a filter query through the task-properties data source, or from a list already in hand.
 * Deserialize chooses the path from the argument type, and a parent argument only records the task
 * ID. Serialize stamps that task ID onto every property and then saves each one, so the ID must be
 * set before new properties are saved. The IPropertyValueCollection members forward to the public
 * lookups.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using WkfHelper;
using wkflib;

namespace wkfeng
{
    public class CTaskPropertyCollection : ISerializable, IPropertyValueCollection, IEnumerable
    {
        /// <summary>
        /// Values are CTaskProperty objects, and keys come from the PropertyName column.
        /// </summary>
        private System.Collections.Specialized.OrderedDictionary mColPrpoperty;

        private IWkfDataHandler moDataHandler;

        private int mlTaskID;

        /// <summary>
        /// Starts read-only, is set from the load argument and passed to each property loaded, and
        /// becomes edit after a save.
        /// </summary>
        private wkfEditModeEnum meEditMode;

        public CTaskPropertyCollection()
        {
           mColPrpoperty = new OrderedDictionary();
            meEditMode = wkfEditModeEnum.emReadOnly;
            mlTaskID = -1;
        }

        /// <summary>
        /// Returns at once on an empty list. One argument object serves every row because each
        /// property copies the row values out. A duplicate property name makes
        /// OrderedDictionary.Add throw ArgumentException and a null name throws
        /// ArgumentNullException, leaving earlier rows loaded.
        /// </summary>
        private void LoadList(IWkfDataHandler poDP, IListIterator poList)
        {
            if(poList.Count() == 0)
                return;
            poList.Reset();
            CLoadFromDataset oArg = new CLoadFromDataset();
            while(poList.GetNext()) 
                {
                oArg.ListItem = poList.CurrentItem();
                oArg.EditMode = meEditMode;
                ISerializable oProperty = new CTaskProperty();
                oProperty.Deserialize(poDP, oArg);
                mColPrpoperty.Add((String) poList.CurrentItem().GetValue("PropertyName"), oProperty);
                }
            return;

        }


        /// <summary>
        /// Clears first so that a reload replaces the contents; a null result leaves the collection
        /// empty and still returns true.
        /// </summary>
        private bool Load(IWkfDataHandler poDP, string psFilterXML)
        {
            while (mColPrpoperty.Count>0)
                mColPrpoperty.RemoveAt(0);
            IListIterator oList = ((ITaskPropertyDP)poDP.GetDataSource(DataSourceEnum.dsTaskProperties)).Load(psFilterXML);
            if(oList == null)
                return true;
            LoadList(poDP, oList);
            return true;

        }

        /// <summary>
        /// Checks the position only: with two properties, 0 and 1 exist and 2 does not.
        /// </summary>
        public bool Exist(int piIndexKey)
        {
            return (piIndexKey < mColPrpoperty.Count);
        }

        public bool Exist(string psIndexKey)
        {
            return mColPrpoperty.Contains(psIndexKey);
        }

        public CTaskProperty Item(int piIndexKey)
        {
            return (CTaskProperty)(mColPrpoperty[piIndexKey]);
        }

        /// <summary>
        /// Returns null for an unknown name, while the position overload throws
        /// ArgumentOutOfRangeException past the end.
        /// </summary>
        public CTaskProperty Item(string psIndexKey)
        {
            return (CTaskProperty)(mColPrpoperty[psIndexKey]);
        }

        public int Count
        {
            get{return (mColPrpoperty.Count);}
        }

        public IEnumerator GetEnumerator()
        {
            return mColPrpoperty.Values.GetEnumerator();
        }

        #region "Class Serializable Implementation"

        public bool IsDirty
        {
            get
            {
                return ((ISerializable)this).IsDirty;
            }
        }

        public wkfEditModeEnum EditMode
        {
            get
            {
                return meEditMode;
            }
        }

        public EnumObjectState State
        {
            get
            {
                return (EnumObjectState)EditMode;
            }
        }

        bool ISerializable.IsDirty
        {
            get
            {
                    // The collection is dirty when any property is dirty, so an empty collection
                    // is clean.
                    bool lbFlag = false;
                    foreach(ISerializable convert in mColPrpoperty.Values)
                    {
                        if(convert.IsDirty)
                        {
                            lbFlag = true;
                            break;
                        }
                    }
                    return lbFlag;
             }
        }

        void ISerializable.Deserialize( IWkfDataHandler poProvider,
                                        IArgument poArgument)
        {
            moDataHandler = poProvider;
            if(poArgument is CLoadParentInfo)
            {
           	    CLoadParentInfo poParentInfo = (CLoadParentInfo) poArgument;
                mlTaskID = Convert.ToInt32( poParentInfo.Parent);        
            }
            else  if(poArgument is CLoadFilterArg)
            {
                CLoadFilterArg oLoadArg =(CLoadFilterArg)poArgument;
                meEditMode = oLoadArg.EditMode;
                Load(poProvider, oLoadArg.FilterXML());
                
            }
            else if(poArgument is CLoadFromList)
            {
                CLoadFromList oList = (CLoadFromList)poArgument;
                meEditMode = oList.EditMode;
                LoadList(poProvider, oList.List);
            }
 
            
        }
       
        void ISerializable.Serialize(IWkfDataHandler poProvider, bool pbResetDirtyFlag)
        {
            // Each property first receives the task ID through a parent argument, then saves and
            // clears its dirty flag. Properties already stored are updated even if unchanged,
            // because CTaskProperty.Serialize does not check the flag.
            CLoadParentInfo oParentArg = new CLoadParentInfo();
            oParentArg.Parent = mlTaskID.ToString();
            foreach(ISerializable oSer in mColPrpoperty.Values)
                {
                   oSer.Deserialize(poProvider, oParentArg);
                   oSer.Serialize(poProvider, true);
                }
            oParentArg = null;
            // Set once the loop has run, whatever the individual adds returned.
            meEditMode = wkfEditModeEnum.emEdit;

        }

        #endregion
        #region "IPropertyValueCollection Implementations"
        bool IPropertyValueCollection.Exist(int piIndexKey)
        {
            return Exist(piIndexKey);
        }

        bool IPropertyValueCollection.Exist(string psIndexKey)
        {
            return Exist(psIndexKey);
        }

        IPropertyValue IPropertyValueCollection.Item(int piIndexKey)
        {
            return (IPropertyValue)Item(piIndexKey);
        }

        IPropertyValue IPropertyValueCollection.Item(string psIndexKey)
        {
            return (IPropertyValue)Item(psIndexKey);
        }


        int IPropertyValueCollection.Count
        {
            get
            {
                return (mColPrpoperty.Count);
            }
        }
        #endregion
    }
}
