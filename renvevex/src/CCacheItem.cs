/*
 * Represents one row of tblClientCache with type, ID, key and value strings. Setting any of those
 * four marks the object dirty. Insert allocates a new ID and writes the row, Update always
 * refreshes ModifiedDate and rewrites the four columns only when the object is dirty, Load fills
 * the fields from a dataset row, and Delete removes the row. Status moves from osNew to osSaved on
 * a successful insert, update or load, and to osDeleted on delete.
 */
using System;
using System.Data;
using dmsHelper;

namespace renvevex
{
	public class CCacheItem : IPersistData, IEntity
	{
		/// <summary>
		/// Must be set through IPersistData.PersistContext before Insert, Update or Delete, since
		/// each of them runs SQL on it.
		/// </summary>
		private IPersistContext moPersistCtx;

		private bool mbCacheInfo;

		private string msObjectSpaceID = string.Empty;

		private ObjectStatus meObjectStatus;

		private CCacheItem.CacheItemObjEditFlags meEditFlag;

		private int mlCacheItemID;

		private string msItemType = string.Empty;

		private string msItemID = string.Empty;

		private string msItemKey = string.Empty;

		private string msItemValue = string.Empty;

		private DateTime mtCreateDate = DateTime.FromOADate(0);

		private DateTime mtModifiedDate = DateTime.FromOADate(0);

		int IEntity.EntityID
		{
			get
			{
				return this.mlCacheItemID;
			}
		}

		string IEntity.EntityIDName
		{
			get
			{
				return this.mlCacheItemID.ToString();
			}
		}

		int IEntity.EntityTypeCode
		{
			get
			{
				// The same type code 48 is passed to the ID generator in Insert.
				return 48;
			}
		}

		string IEntity.EntityTypeName
		{
			get
			{
				return string.Empty;
			}
		}

		int IEntity.MajorVersion
		{
			get
			{
				return 0;
			}
		}

		int IEntity.MinorVersion
		{
			get
			{
				return 0;
			}
		}

		string dmsHelper.IPersistData.ID
		{
			get
			{
				return this.mlCacheItemID.ToString();
			}
		}

		int dmsHelper.IPersistData.IsDirty
		{
			get
			{
				int num = 0;
				// Reports -1 when the dirty bit is set and 0 otherwise.
				if ((this.meEditFlag & CCacheItem.CacheItemObjEditFlags.efIsDirty) != CCacheItem.CacheItemObjEditFlags.efIsDirty)
				{
					num = 0;
				}
				else
				{
					num = -1;
				}
				return num;
			}
		}

		dmsHelper.IPersistContext dmsHelper.IPersistData.PersistContext
		{
			get
			{
				return this.moPersistCtx;
			}
			set
			{
				this.moPersistCtx = value;
			}
		}

		dmsHelper.ObjectStatus dmsHelper.IPersistData.Status
		{
			get
			{
				return this.meObjectStatus;
			}
		}

		public int OID
		{
			get
			{
				return this.mlCacheItemID;
			}
		}

		public DateTime CreateDate
		{
			get
			{
				return this.mtCreateDate;
			}
		}

		public string ItemID
		{
			get
			{
				return this.msItemID;
			}
			set
			{
				this.msItemID = value;
				// Each setter marks the item dirty even when the value is unchanged, so the next
				// Update rewrites all four item columns.
				this.meEditFlag = this.meEditFlag | CCacheItem.CacheItemObjEditFlags.efIsDirty;
			}
		}

		public string ItemKey
		{
			get
			{
				return this.msItemKey;
			}
			set
			{
				this.msItemKey = value;
				this.meEditFlag = this.meEditFlag | CCacheItem.CacheItemObjEditFlags.efIsDirty;
			}
		}

		public string ItemType
		{
			get
			{
				return this.msItemType;
			}
			set
			{
				this.msItemType = value;
				this.meEditFlag = this.meEditFlag | CCacheItem.CacheItemObjEditFlags.efIsDirty;
			}
		}

		public string ItemValue
		{
			get
			{
				return this.msItemValue;
			}
			set
			{
				this.msItemValue = value;
				this.meEditFlag = this.meEditFlag | CCacheItem.CacheItemObjEditFlags.efIsDirty;
			}
		}

		public DateTime ModifiedDate
		{
			get
			{
				return this.mtModifiedDate;
			}
		}

		public CCacheItem()
		{
			this.mlCacheItemID = 0;
			// A new item keeps ID 0 and status osNew until Insert succeeds.
			this.meObjectStatus = ObjectStatus.osNew;
		}

		void dmsHelper.IPersistData.Delete()
		{
			CPassThroughQuery cPassThroughQuery = new CPassThroughQuery();
			cPassThroughQuery.SQL = string.Concat(" DELETE FROM tblClientCache WHERE CacheItemID = ", this.mlCacheItemID.ToString());
			this.moPersistCtx.ExecuteNonQuery(cPassThroughQuery);
			// The status becomes osDeleted even when no row matched the ID.
			this.meObjectStatus = ObjectStatus.osDeleted;
		}

		void dmsHelper.IPersistData.Insert(bool pbValidate)
		{
			// A failed validation returns with no error and no change of state; Validate always
			// returns true.
			if (pbValidate && !((IPersistData)this).Validate())
			{
				return;
			}
			CAutoValueGenerator cAutoValueGenerator = new CAutoValueGenerator();
			string nextID = cAutoValueGenerator.GetNextID(this.moPersistCtx, 48);
			// Both dates are written as DateTime.FromOADate(0), the OLE Automation zero date,
			// rather than the current time, and the object keeps that same value.
			DateTime fromOADate = DateTime.FromOADate(0);
			string str = " INSERT INTO tblClientCache (CacheItemID,ItemType,ItemID,ItemKey,ItemValue,CreatedDate,ModifiedDate) VALUES (";
			str = string.Concat(new object[] { str, nextID, ",", this.moPersistCtx.Adaptor().DBStringW(this.msItemType, false, 255), ",", this.moPersistCtx.Adaptor().DBStringW(this.msItemID, false, 255), ",", this.moPersistCtx.Adaptor().DBStringW(this.msItemKey, false, 255), ",", this.moPersistCtx.Adaptor().DBStringW(this.msItemValue, true, 255), ",", this.moPersistCtx.Adaptor().DBDateTime(fromOADate), "," });
			str = string.Concat(new object[] { str, this.moPersistCtx.Adaptor().DBDateTime(fromOADate), ")" });
			CPassThroughQuery cPassThroughQuery = new CPassThroughQuery();
			cPassThroughQuery.SQL = str;
			// The new ID, dates and osSaved status are stored only when the INSERT affects a row;
			// otherwise the item stays osNew with ID 0.
			if (this.moPersistCtx.ExecuteNonQuery(cPassThroughQuery) > 0)
			{
				this.mlCacheItemID = Convert.ToInt32(nextID);
				this.mtCreateDate = fromOADate;
				this.mtModifiedDate = fromOADate;
				this.meObjectStatus = ObjectStatus.osSaved;
				((IPersistData)this).ResetDirty();
			}
		}

		void dmsHelper.IPersistData.Load(IArguments poArgument)
		{
			// The argument must be a CLoadFromDataset; any other type makes the cast yield null,
			// and the Fields access then throws NullReferenceException.
			CLoadFromDataset cLoadFromDataset = poArgument as CLoadFromDataset;
			DataRow fields = cLoadFromDataset.Fields;
			this.mlCacheItemID = Convert.ToInt32(fields["CacheItemID"]);
			this.msItemType = Convert.ToString(fields["ItemType"]);
			this.msItemID = Convert.ToString(fields["ItemID"]);
			this.msItemKey = Convert.ToString(fields["ItemKey"]);
			this.msItemValue = Convert.ToString(fields["ItemValue"]);
			this.mtCreateDate = Convert.ToDateTime(fields["CreatedDate"]);
			this.mtModifiedDate = Convert.ToDateTime(fields["ModifiedDate"]);
			((IPersistData)this).ResetDirty();
			this.mbCacheInfo = cLoadFromDataset.Cache;
			this.msObjectSpaceID = cLoadFromDataset.ObjectSpaceID;
			this.meObjectStatus = ObjectStatus.osSaved;
		}

		void dmsHelper.IPersistData.ResetDirty()
		{
			this.meEditFlag = CCacheItem.CacheItemObjEditFlags.efNoChange;
		}

		void dmsHelper.IPersistData.Update(bool pbValidate)
		{
			if (pbValidate && !((IPersistData)this).Validate())
			{
				return;
			}
			CPassThroughQuery cPassThroughQuery = null;
			DateTime fromOADate = DateTime.FromOADate(0);
			string str = string.Concat(" UPDATE tblClientCache SET ModifiedDate = ", this.moPersistCtx.Adaptor().DBDateTime(fromOADate));
			// Without the dirty bit only ModifiedDate is set, so Update on an unchanged item still
			// writes the row. Example: after Load, setting ItemKey = "k" makes the next Update
			// rewrite all four string columns.
			if ((this.meEditFlag & CCacheItem.CacheItemObjEditFlags.efIsDirty) == CCacheItem.CacheItemObjEditFlags.efIsDirty)
			{
				str = string.Concat(new object[] { str, ",ItemType = ", this.moPersistCtx.Adaptor().DBStringW(this.msItemType, false, 255), ",ItemID = ", this.moPersistCtx.Adaptor().DBStringW(this.msItemID, false, 255), ",ItemKey = ", this.moPersistCtx.Adaptor().DBStringW(this.msItemKey, false, 255), ",ItemValue = ", this.moPersistCtx.Adaptor().DBStringW(this.msItemValue, true, 255) });
			}
			str = string.Concat(str, " WHERE CacheItemID = ", this.mlCacheItemID.ToString());
			cPassThroughQuery = new CPassThroughQuery();
			cPassThroughQuery.SQL = str;
			// Date, status and the dirty flag change only when a row was affected; an unknown ID
			// leaves the object dirty.
			if (this.moPersistCtx.ExecuteNonQuery(cPassThroughQuery) > 0)
			{
				this.mtModifiedDate = fromOADate;
				this.meObjectStatus = ObjectStatus.osSaved;
				((IPersistData)this).ResetDirty();
			}
		}

		bool dmsHelper.IPersistData.Validate()
		{
			return true;
		}

		[Flags]
		private enum CacheItemObjEditFlags
		{
			efNoChange = 0,
			efIsDirty = 1
		}

		[Flags]
		private enum CacheItemObjValidateFlags
		{
			vfNotSet = 0
		}
	}
}
