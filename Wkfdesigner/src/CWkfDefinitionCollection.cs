/*
 * Keeps workflow definitions in load order, keyed by the text of each row's ProcessDefID, and
 * loads or saves them through a workflow data handler. Deserialize with a filter argument records
 * the edit mode, empties the collection and asks the definitions data source for matching rows.
 * Each row becomes a new definition that fills itself from that row. Serialize passes the handler
 * to every held definition in turn, and the collection is dirty when its own flag is set or any
 * definition reports dirty.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections;
using WkfHelper;

namespace Wkfdesigner
{
	[System.Reflection.DefaultMemberAttribute("Item")]
	public class CWkfDefinitionCollection : WkfHelper.ISerializable, System.Collections.IEnumerable
	{
		/// <summary>
		/// The int indexer reads by position, so index 0 is the first definition loaded.
		/// </summary>
		private System.Collections.Specialized.OrderedDictionary mcolWorkflowDef;
		private string msDeleted = String.Empty;

		private wkfEditModeEnum meEditMode;
		private bool mbIsDirty;
		internal CWkfDefinitionCollection()
		{
			mcolWorkflowDef = new System.Collections.Specialized.OrderedDictionary();
			meEditMode = wkfEditModeEnum.emEdit;
			mbIsDirty = false;

		}

		public int Count
		{
			get
			{
				return mcolWorkflowDef.Count;
			}
		}
		/// <summary>
		/// Enumerates the definitions themselves, not their keys.
		/// </summary>
		public System.Collections.IEnumerator GetEnumerator()
		{
			return mcolWorkflowDef.Values.GetEnumerator();
		}
		public bool IsDirty
		{
			get
			{
				bool IsDirtyRet = false;

				IsDirtyRet = mbIsDirty;

				if (!IsDirtyRet)
				{
					foreach (object item in mcolWorkflowDef.Values)
					{
						if (((WkfHelper.ISerializable)(item)).IsDirty == true)
						{
							IsDirtyRet = true;

							break;
						}
					}
				}
				return IsDirtyRet;
			}
		}

		/// <summary>
		/// The range check is needed because the positional indexer throws for an index outside 0
		/// to Count-1 instead of returning null; for example, with 3 items, 3 gives false.
		/// </summary>
		public bool Exist(int vntindexKey)
		{
			return (vntindexKey >= 0 && vntindexKey < mcolWorkflowDef.Count && mcolWorkflowDef[vntindexKey] != null);
		}

		/// <summary>
		/// A missing key makes the indexer return null, so this gives false rather than throwing.
		/// </summary>
		public bool Exist(string vntindexKey)
		{
			return (mcolWorkflowDef[vntindexKey] != null);
		}
		/// <summary>
		/// Unlike Exist, this throws for an out-of-range position.
		/// </summary>
		public CWkfDefinition Item(int vntindexKey)
		{
			return (CWkfDefinition)(mcolWorkflowDef[vntindexKey]);
		}
		public CWkfDefinition Item(string vntindexKey)
		{
			return (CWkfDefinition)(mcolWorkflowDef[vntindexKey]);
		}

		private void LoadList(WkfHelper.IWkfDataHandler poDP, ref WkfHelper.IListIterator poList)
		{
			WkfHelper.ISerializable poItem = null;

			if (poList == null) return;

			// Rewinds so every row is read even if the iterator was advanced before.
			poList.Reset();

			CLoadFromDataset poItemArg = new CLoadFromDataset();

			while (poList.GetNext())
			{
				poItemArg.ListItem = poList.CurrentItem();

				poItem = new CWkfDefinition();
				poItem.Deserialize(poDP, poItemArg);

				// A repeated ProcessDefID makes Add throw, which stops the load but keeps the rows
				// added before it.
				mcolWorkflowDef.Add(poList.CurrentItem().GetValue("ProcessDefID").ToString(), poItem);

				poItem = null;

			}

			poItemArg = null;
			poList = null;

		}

		private bool Load(WkfHelper.IWkfDataHandler poDP, string psFilterXML)
		{
			// Clearing first makes a reload replace earlier results instead of merging with them.
			while (mcolWorkflowDef.Count > 0)
			{
				mcolWorkflowDef.RemoveAt(0);
			}

			WkfHelper.IListIterator pList = ((WkfHelper.IWkfDefinitionsDP)(poDP.GetDataSource(WkfHelper.DataSourceEnum.WkfDefinitions))).Load(psFilterXML);
			if (pList == null) return true;

			LoadList(poDP, ref pList);
			return true;
		}

		public void Deserialize(WkfHelper.IWkfDataHandler poProvider, WkfHelper.IArgument poArgument)
		{
			//used to load all workflow definitions matching the filter

			CLoadFilterArg poFilterArg = null;

			// Any other argument type leaves the collection and edit mode unchanged.
			if (poArgument is CLoadFilterArg)
			{
				msDeleted = "";
				poFilterArg = (CLoadFilterArg)poArgument;


				meEditMode = poFilterArg.EditMode;

				Load(poProvider, poFilterArg.FilterXML());

				poFilterArg = null;
			}
		}

		public void Serialize(WkfHelper.IWkfDataHandler poProvider, bool pbResetDirtyFlag)
		{
			//used to serialize all pre-loaded workflow definitions.

			WkfHelper.IWkfDefinitionsDP pWkfDefinitionDP = (WkfHelper.IWkfDefinitionsDP)(poProvider.GetDataSource(WkfHelper.DataSourceEnum.WkfDefinitions));

			foreach (object item in mcolWorkflowDef.Values)
			{
				((WkfHelper.ISerializable)(item)).Serialize(poProvider, pbResetDirtyFlag);
			}

			// Only the collection's own flag is reset here; each definition was passed the same
			// flag in its Serialize call.
			if (pbResetDirtyFlag)
			{
				mbIsDirty = false;
			}
		}
	}
}
