/*
 * Presents the choices of a list field as a lazily loaded collection over a queried DataTable, and
 * also creates, updates and deletes single options. Lookups work by label, by list value or by
 * data ID. The mlKey switch decides whether Exist and Item(object) match ListValue or ListDataID;
 * SetOption and RemoveOption set it to ListValue only for their own lookup and clear it
 * afterwards. Saving an option clears the loaded flag, so the next read runs the filter query
 * again. Enumeration reuses one shared COption that is reloaded for each row, the same way the
 * group collection reuses its CGroup.
 */
using System;
using System.Reflection;
using dmsHelper;
using System.Data;
using System.Collections;
using Newtonsoft.Json;

namespace renvevex
{

	[ DefaultMember("Item")]
	public class CListOptions : IEnumerator, IObjectRepository, IEnumerable, IEntityIterator {
		private IPersistContext moPersistCtx;
		private DependencyTypeEnum meDependencyType;
		private int mlReferenceID;
		private bool mbCacheObject;

		private IQuery moQuery;
		/// <summary>
		/// One shared option is reloaded on every enumeration step, so references taken from
		/// Current or CurrentItem change as iteration moves.
		/// </summary>
		private IPersistData moOption;
		private CLoadFromDataset moLoadArgument; 

		// result iteration
		private int mObjCount;
		private bool mbDatasetLoaded;
		/// <summary>
		/// Points one past the current row after each MoveNext; -1 marks the end or an empty
		/// result.
		/// </summary>
		private int miIndex;
		private DataTable mrsOptions;
		private const int LIST_VALUE = 1;
		/// <summary>
		/// 0 selects ListDataID matching and LIST_VALUE selects ListValue matching in Exist and
		/// Item(object); the methods that change it set it back to 0.
		/// </summary>
		private int mlKey;

		// result key columns
		private const int OID = 0;

		private string msObjectSpaceID= String.Empty;

		public CListOptions() {
			this.moLoadArgument = new CLoadFromDataset();
			this.moOption = new COption();
			this.mlReferenceID = 0;		
			this.mObjCount = 0;
			this.mbDatasetLoaded = false;
			this.miIndex = 0;
			this.mlKey = 0;
		}
		
		/// <summary>
		/// Finds the first row whose ListValue equals the number and returns its ListLabel; no
		/// match gives an empty string.
		/// </summary>
		public string GetLabel(int psLabel) {
			if	(!this.mbDatasetLoaded)
				this.Load();

			string sLabel = String.Empty;

			if	(this.mrsOptions != null && this.mrsOptions.Rows.Count > 0) {
				DataRow[] drs = this.mrsOptions.Select("ListValue = " + psLabel.ToString());

				if	(drs!= null && drs.Length > 0) {
					sLabel = Convert.ToString(drs[0]["ListLabel"] ?? "");
				}
			}

			return sLabel;
		}

		/// <summary>
		/// Single quotes are doubled so a label such as O'Brien stays one string literal in the
		/// filter expression, and a null label is searched as empty. The first match's ListValue is
		/// returned, or 0 when no label matches.
		/// </summary>
		public int GetValue(string psLabel) {
			if	(!this.mbDatasetLoaded)
				this.Load();

			int lValue = 0;

			if	(this.mrsOptions != null && this.mrsOptions.Rows.Count > 0) {
				DataRow[] drs = this.mrsOptions.Select("ListLabel = '"+(psLabel ?? String.Empty).Replace("'", "''")+"'");

				if	(drs!= null && drs.Length > 0) {
					lValue = Convert.ToInt32(drs[0]["ListValue"]);
				}
			}

			return lValue;
		}

		/// <summary>
		/// Uses the same quote escaping as GetValue; any matching row makes the result true.
		/// </summary>
		public bool IsInList(string psLabel) {
			if	(!this.mbDatasetLoaded)
				this.Load();

			bool pbExist = false;

			if	(this.mrsOptions != null && this.mrsOptions.Rows.Count > 0) {
				DataRow[] drs = this.mrsOptions.Select("ListLabel = '"+(psLabel ?? String.Empty).Replace("'", "''")+"'");

				if	(drs!= null && drs.Length > 0) {
					pbExist = true;
				}
			}

			return pbExist;
		}

		/// <summary>
		/// The column checked depends on mlKey: ListValue when it equals LIST_VALUE, ListDataID
		/// otherwise.
		/// </summary>
		public bool Exist(string psIndexKey) {
			if	(!this.mbDatasetLoaded)
				this.Load();

			bool pbExist = false;

			if (this.mlKey == LIST_VALUE) {
				pbExist = moddmsHelper.CheckIfObjectExists("ListValue = %0", psIndexKey, this.mrsOptions, ErrorModeEnum.IgnoreAndContinue);
			}
			else {
				pbExist = moddmsHelper.CheckIfObjectExists("ListDataID = %0", psIndexKey, this.mrsOptions, ErrorModeEnum.IgnoreAndContinue);
			}

			return pbExist;
		}

		/// <summary>
		/// Positional, zero-based lookup that builds a new COption from that row; with no rows
		/// loaded it returns null.
		/// </summary>
		public COption Item(int piIndexKey) {
			if	(!this.mbDatasetLoaded)
				this.Load();

			COption loOption = null;
			if	(this.mrsOptions != null && this.mrsOptions.Rows.Count > 0) {
				CLoadFromDataset loArguments = new CLoadFromDataset();
				loOption = new COption();
				((IPersistData) loOption).PersistContext = this.moPersistCtx;
				loArguments.Cache = mbCacheObject;
				loArguments.ObjectSpaceID = msObjectSpaceID;
				loArguments.Fields = this.mrsOptions.Rows[piIndexKey];
				((IPersistData) loOption).Load(loArguments);
			}

			return loOption;
		}

		/// <summary>
		/// The key is quoted into the filter in its string form, so "3" and 3 produce the same
		/// expression. Only the first match is loaded, and no match returns null.
		/// </summary>
		public COption Item(object pvIndexKey) {
			if	(!this.mbDatasetLoaded)
				this.Load();

			COption loOption = null;
			if (this.mrsOptions != null && this.mrsOptions.Rows.Count > 0) {
				DataRow[] drs = null;

				if (this.mlKey == LIST_VALUE) {
					drs = this.mrsOptions.Select("ListValue = '" + Convert.ToString(pvIndexKey).Replace("'", "''") + "'");
				}
				else {
					drs = this.mrsOptions.Select("ListDataID = '" + Convert.ToString(pvIndexKey).Replace("'", "''") + "'");
				}

				if (drs != null && drs.Length != 0) {
					CLoadFromDataset loArguments = new CLoadFromDataset();
					loOption = new COption();
					((IPersistData) loOption).PersistContext = this.moPersistCtx;
					loArguments.Cache = mbCacheObject;
					loArguments.ObjectSpaceID = msObjectSpaceID;
					loArguments.Fields = drs[0];
					((IPersistData) loOption).Load(loArguments);
				}
			}

			return loOption;
		}

		public int Count {
			get {
				if	(!this.mbDatasetLoaded)
					this.Load();

				return this.mObjCount;
			}
		}

		#region IEnumerable Members

		public System.Collections.IEnumerator GetEnumerator()
		{
			if	(!this.mbDatasetLoaded)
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
			set {
				// destroy the previous query
				if	(this.moQuery != null)
				{
					this.moQuery = null;
				}

				// record the new query
				this.moQuery = value;
			}
		}

		/// <summary>
		/// The string argument resolves to Item(object), which matches by ListValue while mlKey is
		/// LIST_VALUE. The option is deleted through the given database context, and the result is
		/// true only if its status is osDeleted afterwards. The loaded table is not reloaded here.
		/// </summary>
		public bool RemoveOption(CDB poDB, int piListValue) {
			bool bRemoved = false;

			mlKey = LIST_VALUE;
			COption loOption = this.Item(piListValue.ToString());
			mlKey = 0;
			if (loOption != null) {
				((IPersistData) loOption).PersistContext = poDB;
				((IPersistData) loOption).Delete();
				bRemoved = ( ((IPersistData) loOption).Status == ObjectStatus.osDeleted );
			}

			return bRemoved;
		}

		/// <summary>
		/// New options are inserted and all others updated, both with validation, through the given
		/// database context. The loaded flag and count are then cleared so the next access runs the
		/// filter again and sees the change. Returns the option's ID converted to an integer.
		/// </summary>
		public int SaveOption(CDB poDB, COption poOption) {
			IPersistData loOption = (IPersistData) poOption;
			
			loOption.PersistContext = poDB;

			if (loOption.Status == ObjectStatus.osNew) {
				// save to the database
				loOption.Insert(true);

			}
			else {
				loOption.Update(true);
			}

			int lOptionID = Convert.ToInt32(loOption.ID);

			// reset iteration to force a database refresh
			this.mObjCount = 0;
			this.mbDatasetLoaded = false;
			this.miIndex = 0;

			return lOptionID;
		}

		/// <summary>
		/// Needs the reference ID from Init; when it is 0, modErrorHandling.RaiseError is called
		/// first. Lookup is by list value: SetOption(db, "High", 3) relabels the option whose
		/// ListValue is 3, or otherwise creates a new one with value 3 bound to the entity whose ID
		/// is mlReferenceID. The option is saved in either case.
		/// </summary>
		public COption SetOption(CDB poDB, string psLabel, int plValue) {
			COption loOption = null;

			
			if	(this.mlReferenceID == 0)
				modErrorHandling.RaiseError(modErrorNumbers.PARENT_OBJECT_NOT_REGISTERED, "CListOptions:SetOption");

			this.mlKey = LIST_VALUE;
			
			if (this.Exist(plValue.ToString())) {
				// get a hold of the existing option
				loOption = this.Item(plValue.ToString());
				// reset the label
				loOption.ListLabel = psLabel;
			}
			else {
				// create new option
				loOption = new COption();
				// attach to the field
				CEntityProxy loEntity = new CEntityProxy();
				loEntity.EntityTypeCode = 28;
				loEntity.EntityID = this.mlReferenceID;
				loOption.BindToAttribute(loEntity);

				loOption.ListLabel = psLabel;
				loOption.ListValue = plValue;
			}
			
			// Cleared before saving so later lookups go back to matching ListDataID.
			this.mlKey = 0;
			this.SaveOption(poDB, loOption);

			return loOption;
		}
		/// <summary>
		/// Runs the filter through the context set by Init. With no filter or a null result, the
		/// count is 0 and the loaded flag stays false, so each access tries again. It always
		/// returns true.
		/// </summary>
		private bool Load() {
			// destroy the previous result set
			if	(this.mrsOptions != null)
				this.mrsOptions = null;

			if	(this.moQuery != null)
			{
				this.mrsOptions = this.moPersistCtx.Execute(this.moQuery);
			}

			if	(this.mrsOptions != null)
			{
				this.mObjCount = this.mrsOptions.Rows.Count;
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
		/// Also supplies the reference ID that SetOption requires; the shared option receives the
		/// same context twice.
		/// </summary>
		void IObjectRepository.Init(IPersistContext poPersistContext, DependencyTypeEnum peDependencyType, int piReferenceID, bool pbCacheObject, string psObjectSpaceID) {
			this.moPersistCtx = poPersistContext;
			this.moOption.PersistContext = this.moPersistCtx;
			this.meDependencyType = peDependencyType;
			this.mlReferenceID = piReferenceID;
			this.mbCacheObject = pbCacheObject;
			this.msObjectSpaceID = psObjectSpaceID;

			this.moLoadArgument.Cache = mbCacheObject;
			this.moLoadArgument.ObjectSpaceID = msObjectSpaceID;

			this.moOption.PersistContext = poPersistContext;
		}

		#endregion

		#region IEnumerator Members

		object IEnumerator.Current {
			get {
				if	(this.miIndex == -1)
					return null;
				else
					return (object) this.moOption;
			}
		}

		/// <summary>
		/// Loads the row at the index into the shared option and advances; running past the last
		/// row sets -1 and returns false.
		/// </summary>
		bool IEnumerator.MoveNext() {
			if	(this.miIndex == -1)
				return false;

			if (this.mrsOptions != null) {
				if (this.mrsOptions.Rows.Count >= (this.miIndex+1))
				{
					IPersistData loOption = this.moOption;
					moLoadArgument.Fields = this.mrsOptions.Rows[this.miIndex];
					loOption.Load(this.moLoadArgument);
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

			if(	this.miIndex == -1 )
				return false;

			return true;
		}

		void IEnumerator.Reset() {
			if	(!this.mbDatasetLoaded)
				this.Load();

			this.miIndex = (this.mrsOptions != null && this.mrsOptions.Rows.Count > 0) ? 0 : -1;
		}

		#endregion

		#region IEntityIteration Members

		int IEntityIterator.Count {
			get {
				return this.Count;
			}
		}

		bool IEntityIterator.IsDone() {
			if	(this.miIndex == -1)
				return true;
			else
				return false;
		}

		IEntity IEntityIterator.CurrentItem() {
			return (IEntity) this.moOption;
		}

		/// <summary>
		/// Positions on the first row right away, so CurrentItem is ready unless the result is
		/// empty.
		/// </summary>
		void IEntityIterator.Reset() {
			((IEnumerator) this).Reset();
			((IEnumerator) this).MoveNext();
		}

		void IEntityIterator.GetNext() {
			((IEnumerator) this).MoveNext();
		}

		/// <summary>
		/// The index already points one past the current row, so adding piSkipCount - 1 and
		/// stepping once lands piSkipCount rows ahead: from row 1 (index 2), Skip(3) loads row 4.
		/// </summary>
		void IEntityIterator.Skip(int piSkipCount) {
			if	(piSkipCount > 0 && this.miIndex != -1)
			{
				this.miIndex = this.miIndex + piSkipCount - 1;

				((IEnumerator) this).MoveNext();
			}
		}
		#endregion
	}
}
