/*
 * Keeps the properties of one activity in an insertion-ordered dictionary keyed by property name,
 * readable by position or by name and enumerable over the values. Deserialize picks its source
 * from the argument type: an initial definition list, a filtered load or a ready list through the
 * property-value data source, or just the parent activity id. Serialize first deletes the ids
 * listed in msDeleted, then gives each item the parent id and serializes it in order.
 */
using System;
using System.Collections;
using WkfHelper;

namespace Wkfdesigner
{
//++UC1.02IP02
	[System.Reflection.DefaultMemberAttribute("Item")]
	public class CActivityPropertyCollection : ISerializable, IEnumerable
	{

		private System.Collections.Specialized.OrderedDictionary mColProperties;
		private int mlActivityId;
		private wkfEditModeEnum meEditMode;
		private bool mbIsDirty;

//--UC1.02IP02
		#region Private Procedures
		private void InitList(IWkfDataHandler poDP, IListIterator poList) 
		{
			if(poList == null) 
			{
				return ;
			}
			poList.Reset();
			CLoadInitListItemArg loItem = new CLoadInitListItemArg();
			while(poList.GetNext())
			{
				loItem.ListItem =  poList.CurrentItem();
				ISerializable loPropVal;
				loPropVal = new CActivityProperty();
				loPropVal.Deserialize(poDP,loItem);
				mColProperties.Add(Convert.ToString(poList.CurrentItem().GetValue("name")),loPropVal);
			}
		}


		/// <summary>
		/// Works like InitList but on stored rows, keyed by "PropertyName", with a duplicate name
		/// likewise throwing.
		/// </summary>
		private void LoadList(IWkfDataHandler poDP, IListIterator poList) 
		{
			if(poList == null) 
			{
				return ;
			}
			poList.Reset();
			CLoadFromDataset loItem = new CLoadFromDataset();
			ISerializable loPropVal;
			while(poList.GetNext())
			{
				loItem.ListItem =  poList.CurrentItem();
				loPropVal = new CActivityProperty();
				loPropVal.Deserialize(poDP,loItem);
				mColProperties.Add((string)poList.CurrentItem().GetValue("PropertyName"),loPropVal);
			}
		}

		/// <summary>
		/// Empties the collection first so that a reload replaces the items. The result is true
		/// whether or not the data source returned a list.
		/// </summary>
		private bool Load(IWkfDataHandler poDP, string psFilterXML) 
		{
			//clear out the items of the collection									
			while (mColProperties.Count > 0)
				mColProperties.RemoveAt(0);

			IPropertyValueDP loDP	=  (IPropertyValueDP)poDP.GetDataSource(DataSourceEnum.dsPropertyValue);
			IListIterator loList	= loDP.Load(psFilterXML);
            if (loList == null)
            {
                return true;
            }

			LoadList(poDP,loList);
			return true;
		}
		#endregion Private Procedures

//++UC1.02IP02
		#region Public Procedure
		string msDeleted=string.Empty;
		public CActivityPropertyCollection()
		{
			mColProperties = new System.Collections.Specialized.OrderedDictionary();
			meEditMode = wkfEditModeEnum.emEdit;
			mbIsDirty = false;
		}

		// Returns the count
		public int Count
		{
			get 
			{
				return mColProperties.Count;
			}
		}

		//Returns the enumerator of the collection
		public IEnumerator GetEnumerator()
		{
			return mColProperties.Values.GetEnumerator();
		}

		
	
		//Returns true if an element with the specified index exists(integer index)
		public bool Exist(int piIndexKey) 
		{
			// Compares the index against Count only.
			return (piIndexKey<mColProperties.Count); 
		}
		
		//Returns true if an element with the specified index exists(string index)		
		public bool Exist(string vntindexKey) 
		{
			return mColProperties.Contains(vntindexKey);
		}

		// Returns the single item with the specified index(integer index)
		public CActivityProperty Item(int piIndexKey)
		{	
			// The integer overload selects by position in insertion order, not by key.
			return (CActivityProperty) mColProperties[piIndexKey];
		}

		// Returns the single item with the specified index(string index)
		public CActivityProperty Item(string psIndexKey)
		{	
			return (CActivityProperty) mColProperties[psIndexKey];
		}
		#endregion Public Procedures

		#region ISerializable Members

		
		/// <summary>
		/// Dirty when the collection's own flag is set or when any item reports dirty, stopping at
		/// the first dirty item.
		/// </summary>
		bool WkfHelper.ISerializable.IsDirty
		{
			get 
			{
				bool loRetVal = false;
				loRetVal = mbIsDirty;
				if(!loRetVal) 
				{
					foreach(ISerializable loEnum in mColProperties.Values)
					{
						if (loEnum.IsDirty) 
						{
							loRetVal = true;
							break;
						}
					}
				}
				return loRetVal;
			}
		}


		public void Deserialize(IWkfDataHandler poProvider, IArgument poArgument)
		{
			if(poArgument is CLoadInitListArg)
			{
				msDeleted="";
				CLoadInitListArg loArg = (CLoadInitListArg)poArgument ;
				InitList(poProvider, loArg.List);
				return;
			}
			if(poArgument is CLoadFilterArg)
			{
				msDeleted="";
				CLoadFilterArg loArg = (CLoadFilterArg)poArgument ;
				meEditMode = loArg.EditMode;
				Load(poProvider, loArg.FilterXML());
				return;
			}
			if(poArgument is CLoadFromList)
			{
				msDeleted="";
				CLoadFromList loArg = (CLoadFromList)poArgument	;
				meEditMode = loArg.EditMode;
				LoadList(poProvider, loArg.List);
				return ;
			}
			if(poArgument is CLoadParentInfo)
			{
				CLoadParentInfo loArg = (CLoadParentInfo)poArgument	;
				mlActivityId = Convert.ToInt32(loArg.Parent);
			}
		}

		public void Serialize(IWkfDataHandler poProvider, bool pbResetDirtyFlag)
		{
			
			// Deletes run before items are saved, e.g. "12,15" gives Delete(12, activity) then
			// Delete(15, activity). An id that is not a number makes Convert.ToInt32 throw
			// FormatException.
			if(msDeleted.Length>0)
			{
                IPropertyValueDP mobjPValue = (IPropertyValueDP)poProvider.GetDataSource(DataSourceEnum.dsPropertyValue);
				string [] strDeleted= msDeleted.Split(',');
				foreach(string id in strDeleted)
				{
					mobjPValue.Delete(Convert.ToInt32(id),mlActivityId);
				}
			}
			// Each item receives the parent id before its Serialize, so new rows are added under
			// this activity.
			CLoadParentInfo loParent = new CLoadParentInfo();
			loParent.Parent = mlActivityId.ToString();
			foreach(ISerializable loSer in mColProperties.Values)
			{
				loSer.Deserialize(poProvider,loParent);
				loSer.Serialize(poProvider,pbResetDirtyFlag);
			}
			if (pbResetDirtyFlag) 
			{
				mbIsDirty = false;
			}
		}

		#endregion
//--UC1.02IP02
	}
//--UC1.02IP02
}
