/*
 * Presents the groups returned by a query as a lazily loaded collection that can be indexed and
 * enumerated. Init supplies the persistence context and load settings, and the Filter query must
 * be set before first access; that access runs the query once and keeps the resulting DataTable.
 * Item lookups build a new CGroup from a row each time. Enumeration and the IEntityIterator
 * methods instead reuse one shared CGroup that is reloaded from the current row on every step. The
 * collection is its own enumerator, so only one iteration can be in progress at a time.
 */
using System;
using System.Reflection;
using dmsHelper;
using System.Collections;
using System.Data;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace renvevex
{
	[ DefaultMember("Item")]
	public class CGroups : IEntityIterator, IObjectRepository, IEnumerator, IEnumerable {
		private IPersistContext moPersistCtx;
		private DependencyTypeEnum meDependencyType;
		private int mlReferenceID;
		private bool mbCacheObject;

		private IQuery moQuery;
		/// <summary>
		/// One instance is reused for every enumeration step, so a reference taken from Current or
		/// CurrentItem changes as iteration advances.
		/// </summary>
		private IPersistData moGroup;
		private CLoadFromDataset moLoadArgument;

		// result iteration
		private int mObjCount;
		private bool mbDatasetLoaded;
		/// <summary>
		/// Holds the row to load on the next MoveNext, so it sits one past the current item; -1
		/// marks the end or an empty result.
		/// </summary>
		private int miIndex;
		private DataTable mrsGroups;

		private string msObjectSpaceID= String.Empty;

		public CGroups() {
			this.moLoadArgument = new CLoadFromDataset();
			this.moGroup = new CGroup();
			this.mObjCount = 0;
			this.mbDatasetLoaded = false;
			this.miIndex = 0;
		}

		/// <summary>
		/// Loads on first use, then passes the loaded table to moddmsHelper.CheckIfObjectExists in
		/// IgnoreAndContinue mode.
		/// </summary>
		public bool Exist(int piIndexKey) {
			if	(!this.mbDatasetLoaded)
				this.Load();

			return moddmsHelper.CheckIfObjectExists(piIndexKey, this.mrsGroups, ErrorModeEnum.IgnoreAndContinue);
		}

		public bool Exist(string psIndexKey) {
			if	(!this.mbDatasetLoaded)
				this.Load();

			return moddmsHelper.CheckIfObjectExists("GroupID = %0", psIndexKey, this.mrsGroups, ErrorModeEnum.IgnoreAndContinue);
		}


		public CGroup Item(int piIndexKey) {

			if (!this.mbDatasetLoaded)
				this.Load();

			if (this.mrsGroups == null) {
				return null;
			}
			else {
				// Positional and zero-based: index 2 needs at least 3 rows, otherwise null is
				// returned.
				if (this.mrsGroups.Rows.Count < piIndexKey+1) {
					return null;
				}
				else {
					DataRow dr = this.mrsGroups.Rows[piIndexKey];
					CLoadFromDataset loArguments = new CLoadFromDataset();
					CGroup loGroup = new CGroup();
					((IPersistData) loGroup).PersistContext = moPersistCtx;
				
					loArguments.Cache = mbCacheObject;
					loArguments.ObjectSpaceID = msObjectSpaceID;

					loArguments.Fields = dr;

					((IPersistData) loGroup).Load(loArguments);
					
					return loGroup;
				}
			}
		}

		public CGroup Item(string psIndexKey) {
			if (!this.mbDatasetLoaded)
				this.Load();

			IPersistData loGroup = null;

			if (this.mrsGroups != null) {
				if (this.mrsGroups.Rows.Count > 0) {
					// Matches on GroupID with the key quoted in the filter expression; only the
					// first matching row is loaded, and no match returns null.
					DataRow[] drs = this.mrsGroups.Select("GroupID = '" + psIndexKey.Replace("'", "''") + "'");
					if (drs != null && drs.Length > 0) {
						CLoadFromDataset loArguments = new CLoadFromDataset();
						loGroup = new CGroup();
						loGroup.PersistContext = moPersistCtx;
						loArguments.Cache = mbCacheObject;
						loArguments.ObjectSpaceID = msObjectSpaceID;
						loArguments.Fields = drs[0];

						loGroup.Load(loArguments);
					}
				}
			}

			return (CGroup) loGroup;
		}

		public int Count {
			get {
				if (!this.mbDatasetLoaded)
					this.Load();

				return this.mObjCount;
			}
		}

		#region IEnumerable Members

		public System.Collections.IEnumerator GetEnumerator()
		{
			if (!this.mbDatasetLoaded)
				this.Load();

			((IEnumerator) this).Reset();

			return this;
		}

		#endregion 

		#region IObjectRepository Members

		IQuery IObjectRepository.Filter {
			get {
				return this.moQuery;
			}
			// Setting a filter does not clear mbDatasetLoaded, so a new query only runs if no
			// table has been loaded yet.
			set {
				// destroy the previous query
				if (this.moQuery != null) {
					this.moQuery = null;
				}

				// record the new query
				this.moQuery = value;
			}
		}

		/// <summary>
		/// Runs the filter through the context set by Init. Without a filter, or with a null
		/// result, the count is 0 and the loaded flag stays false, so each later access tries
		/// again. It always returns true.
		/// </summary>
		private bool Load() {
			// destroy the previous result set
			if (this.mrsGroups != null)
				this.mrsGroups = null;

			if (this.moQuery != null)
			{
				this.mrsGroups = this.moPersistCtx.Execute(this.moQuery);
			}

			if (this.mrsGroups != null)
			{
				this.mObjCount = this.mrsGroups.Rows.Count;
				this.mbDatasetLoaded = true;
			}
			else
			{
				this.mbDatasetLoaded = false;
				this.mObjCount = 0;
			}

			return true; 	
		}

		/// <summary>
		/// Must run before the first load, since Load executes through moPersistCtx. The cache and
		/// object-space settings are copied into the shared load argument so enumerated groups load
		/// the same way as those returned by Item.
		/// </summary>
		void IObjectRepository.Init(IPersistContext poPersistContext, DependencyTypeEnum peDependencyType, int piReferenceID, bool pbCacheObject, string psObjectSpaceID) {
			this.moPersistCtx = poPersistContext;
			this.moGroup.PersistContext = this.moPersistCtx;
			this.meDependencyType = peDependencyType;
			this.mlReferenceID = piReferenceID;
			this.mbCacheObject = pbCacheObject;
			this.msObjectSpaceID = psObjectSpaceID;

			this.moLoadArgument.Cache = mbCacheObject;
			this.moLoadArgument.ObjectSpaceID = msObjectSpaceID;
		}

		#endregion

		#region IEnumerator Members

		object IEnumerator.Current {
			get {
				if (this.miIndex == -1)
					return null;
				else
					return (object) this.moGroup;
			}
		}

		/// <summary>
		/// With three rows, Reset sets the index to 0; three calls load rows 0, 1 and 2 and leave
		/// the index at 3. The fourth call finds no row 3, sets -1 and returns false.
		/// </summary>
		bool IEnumerator.MoveNext() {
			if (this.miIndex == -1)
				return false;

			if (this.mrsGroups != null) {
				if (this.mrsGroups.Rows.Count >= (this.miIndex+1))
				{
					IPersistData loGroup = moGroup;
					moLoadArgument.Fields = this.mrsGroups.Rows[this.miIndex];
					loGroup.Load(moLoadArgument);
					this.miIndex++;
				}
				else
				{
					this.miIndex = -1;
				}
			}
			else {
				this.miIndex = -1;
			}

			if (this.miIndex == -1 )
				return false;

			return true;			
		}

		void IEnumerator.Reset() {
			if (!this.mbDatasetLoaded)
				this.Load();

			this.miIndex = (this.mrsGroups != null && this.mrsGroups.Rows.Count > 0) ? 0 : -1;
		}

		#endregion

		#region IEntityIterator Members

		int IEntityIterator.Count {
			get {
				return this.Count;
			}
		}

		IEntity IEntityIterator.CurrentItem() {
			return (IEntity) this.moGroup;
		}

		bool IEntityIterator.IsDone() {
			if	(this.miIndex == -1)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Unlike IEnumerator.Reset, this also loads the first row, so CurrentItem is ready
		/// straight after it unless the result is empty.
		/// </summary>
		void IEntityIterator.Reset() {
			((IEnumerator) this).Reset();
			((IEnumerator) this).MoveNext();
		}

		void IEntityIterator.GetNext() {
			((IEnumerator) this).MoveNext();
		}

		/// <summary>
		/// Starting on row 0 (index 1), Skip(2) sets the index to 2 and MoveNext loads row 2;
		/// counts of zero or less do nothing.
		/// </summary>
		void IEntityIterator.Skip(int piSkipCount) {
			if	(piSkipCount > 0 && this.miIndex != -1)
			{
				// we always move to the next item in iteration so we have to account this
				this.miIndex = this.miIndex + (piSkipCount-1);

				((IEnumerator) this).MoveNext();
			}
		}

		#endregion
	}
}
