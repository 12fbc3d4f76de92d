/*
 * Stores one enumerated label/value pair as a row of tblStringData, keyed by StringDataID and
 * grouped by EnumTypeName. A record starts temporary and becomes real once Load reads a dataset
 * row or Insert writes one. Every setter marks it dirty, and a successful Insert or Update clears
 * that. Insert, Update and Delete each run in their own transaction. Validation rejects a record
 * with no type name, or one that repeats the value or label of another non-deleted row of the same
 * type.
 */
using System;

using dmsHelper;
using System.Data;

namespace renvevex
{
	public class CElement : IPersistData , IEntity
	{
		private	IPersistContext				moPersistCtx;		
		private	ObjectStatus				meObjectStatus;
		private	EditObjFlags				meEditFlag;	
		private	int							mlValue;
		private	int							mlOID;
		private	bool						mbDeleted;
		private string						msObjectSpaceID = string.Empty;
		private string						msLabel = string.Empty;
		private string						msEnumTypeName = string.Empty;

		/// <summary>
		/// Bit flags: setters OR in efIsDirty, and ResetDirty clears every bit at once.
		/// </summary>
		private enum EditObjFlags
		{	
			efNoChange		= 0,
			efIsDirty		= 1 << 0	
		}
		public CElement()
		{
			meEditFlag = EditObjFlags.efNoChange;
			meObjectStatus = ObjectStatus.osTemporary;
			mlOID = 0;
		}
		#region Public Methods

		public	bool	MarkAsDeleted
		{
			get
			{
				return mbDeleted;
			}
			set
			{
				mbDeleted = value;
				meEditFlag = meEditFlag | EditObjFlags.efIsDirty;
			}
		}

		public	int	Value
		{
			get
			{
				return mlValue;
			}
			set
			{
				mlValue = value;
				meEditFlag = meEditFlag | EditObjFlags.efIsDirty;
			}
		}
		
		public	string	Label
		{
			get
			{
				return msLabel;
			}
			set
			{
				// Stored trimmed, so " Red " and "Red" compare equal in validation; a null value
				// throws from Trim.
				msLabel = value.Trim();
				meEditFlag = meEditFlag | EditObjFlags.efIsDirty;
			}
		}

		public	int	OID
		{
			get
			{
				return mlOID;
			}
		}

		public	string	EnumTypeName 
		{
			get
			{
				return msEnumTypeName;
			}
			set
			{
				// The type name can change only while the record is temporary; after Load or
				// Insert makes it real, assignments are ignored, and Update never writes this
				// column.
				if (meObjectStatus == ObjectStatus.osTemporary) 
				{
					msEnumTypeName = value.Trim();
					meEditFlag = meEditFlag | EditObjFlags.efIsDirty;
				}
			}
		}
		#endregion

		#region IEntity

		int IEntity.EntityID
		{
			get
			{
				return mlOID;
			}
		}


		string IEntity.EntityIDName
		{
			get
			{
				return msEnumTypeName;
			}
		}


		int IEntity.EntityTypeCode
		{
			get
			{
				return (int) EntityTypeCodeEnum.Element;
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

		#endregion

		#region IPersistData
		string	IPersistData.ID
		{
			get
			{
				return mlOID.ToString();
			}
		}

		/// <summary>
		/// Reports -1 when the dirty bit is set and 0 otherwise.
		/// </summary>
		int	IPersistData.IsDirty
		{
			get
			{
				if ((meEditFlag & EditObjFlags.efIsDirty) != EditObjFlags.efIsDirty)
				{
					return 0;
				}
				else
				{
					return -1;					
				}
			}
		}

		IPersistContext IPersistData.PersistContext
		{
			get
			{
				return moPersistCtx;
			}
			set
			{
				moPersistCtx = value;
			}
		}

		ObjectStatus	IPersistData.Status
		{
			get
			{
				return meObjectStatus;
			}
		}

		void  IPersistData.ResetDirty()
		{
			meEditFlag = EditObjFlags.efNoChange;
		}

		void	IPersistData.Load(IArguments poArgument)
		{
			CLoadFromDataset	loArgument;
			DataRow				loFields;
			
			// Arguments of any other type leave the record untouched.
			if (poArgument is CLoadFromDataset)
			{
				loArgument = (CLoadFromDataset)poArgument;
				loFields = loArgument.Fields;
				// Null values in the numeric and Deleted columns make Convert throw, because
				// DBNull cannot be converted to these types.
				this.mlOID = Convert.ToInt32(loFields["StringDataID"]);
				// A null column yields DBNull, whose ToString is empty, so null type names and
				// labels load as empty strings.
				this.msEnumTypeName = loFields["EnumTypeName"]?.ToString()??"";
				this.mlValue = Convert.ToInt32(loFields["DataValue"]);
				this.msLabel = loFields["DataLabel"]?.ToString()??"";
				this.mbDeleted = Convert.ToBoolean(loFields["Deleted"]);
				this.meObjectStatus = ObjectStatus.osReal;
			}
		}

		void  IPersistData.Delete()
		{
			CPassThroughQuery	loQuery;

			loQuery = new CPassThroughQuery();
			loQuery.SQL = "DELETE FROM tblStringData WHERE StringDataID = " + this.mlOID.ToString();
			this.moPersistCtx.BeginTrans();
			// Status and OID change only when a row was removed; the transaction is committed
			// either way.
			if (moPersistCtx.ExecuteNonQuery(loQuery) > 0)
			{
				meObjectStatus = ObjectStatus.osDeleted;
				mlOID = 0;
			}		
			this.moPersistCtx.EndTrans(TransactionEnum.teCommitTrans);
		}

		void	IPersistData.Insert(bool pbValidate)
		{				
			DateTime			loNow;
			CPassThroughQuery	loQuery;
			CAutoValueGenerator	loGenerator;
			int					lOID;

			// The transaction opens before validation, so its duplicate checks run inside it; a
			// failed check rolls back and leaves the record unchanged.
			this.moPersistCtx.BeginTrans();
			if (pbValidate && !((IPersistData)this).Validate())
			{
				this.moPersistCtx.EndTrans(TransactionEnum.teRollbackTrans);
				return;
			}			
			try
			{
			loNow = modDateTime.UTCNow();		
			loGenerator = new CAutoValueGenerator();
			// A new ID is drawn from the generator for the Element type code; CreatedDate and
			// ModifiedDate both get the same UTC instant.
			lOID = Convert.ToInt32(loGenerator.GetNextID(this.moPersistCtx , (int)EntityTypeCodeEnum.Element));						
			loQuery = new CPassThroughQuery();
			loQuery.SQL  = " INSERT INTO tblStringData (StringDataID,EnumTypeName,DataValue,DataLabel,Deleted,CreatedDate,ModifiedDate) VALUES (";
			loQuery.SQL += lOID.ToString();
			loQuery.SQL += "," + moPersistCtx.Adaptor().DBStringW(msEnumTypeName , false , 255);
			loQuery.SQL += "," +  mlValue.ToString();
			loQuery.SQL += "," + moPersistCtx.Adaptor().DBStringW(msLabel , false , 255);
			loQuery.SQL += "," + moPersistCtx.Adaptor().DBBool(mbDeleted);
			loQuery.SQL += "," + moPersistCtx.Adaptor().DBDateTime(loNow);
			loQuery.SQL += "," + moPersistCtx.Adaptor().DBDateTime(loNow);
			loQuery.SQL += ")";			
			
			// Only when a row was written does the record take the new ID, become real and clear
			// its dirty flag.
			if (moPersistCtx.ExecuteNonQuery(loQuery) > 0)
			{
				this.mlOID = lOID;
				meObjectStatus = ObjectStatus.osReal;
				((IPersistData)this).ResetDirty();
			}
			}
			catch
			{
				this.moPersistCtx.EndTrans(TransactionEnum.teRollbackTrans);
				throw;
			}
			this.moPersistCtx.EndTrans(TransactionEnum.teCommitTrans);
		}

		void	IPersistData.Update(bool pbValidate)
		{
			DateTime			loNow;
			CPassThroughQuery	loQuery;

			this.moPersistCtx.BeginTrans();
			if (pbValidate && !((IPersistData)this).Validate())
			{
				this.moPersistCtx.EndTrans(TransactionEnum.teRollbackTrans);
				return;
			}
			
			loNow = modDateTime.UTCNow();
			loQuery = new CPassThroughQuery();
			// Writes value, label, deleted flag and modified date for the row with this OID; the
			// type name and CreatedDate are left as they are.
			loQuery.SQL  = " UPDATE tblStringData SET ";
			loQuery.SQL += "ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(loNow);
			loQuery.SQL += ",DataValue = " + this.mlValue.ToString();
			loQuery.SQL += ",DataLabel = " + moPersistCtx.Adaptor().DBStringW(msLabel , false , 255);
			loQuery.SQL += ",Deleted = " + moPersistCtx.Adaptor().DBBool(mbDeleted);
			loQuery.SQL += " WHERE StringDataID = " + this.mlOID.ToString();

			if (moPersistCtx.ExecuteNonQuery(loQuery) > 0)
			{
				((IPersistData)this).ResetDirty();
			}
			this.moPersistCtx.EndTrans(TransactionEnum.teCommitTrans);
		}

		bool	IPersistData.Validate()
		{			
			CPassThroughQuery	loQuery;
			string				lsResult;

			// A missing type name fails before any query runs.
			if (string.IsNullOrEmpty(this.msEnumTypeName))
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_ENUMTYPENAME_NOT_SET,"CElement:Valiadate");
				return false;;
			}
				
			loQuery = new CPassThroughQuery();			
			// Excluding this record's own ID lets an update keep its value; a temporary record has
			// ID 0, so it is compared with all rows. Any result other than the default "0" counts
			// as a duplicate.
			loQuery.SQL = "SELECT 1 FROM tblStringData WHERE StringDataID <> " + this.mlOID.ToString()
				+ " AND EnumTypeName = " + this.moPersistCtx.Adaptor().DBStringW(msEnumTypeName , false , 255) 
				+ " AND DataValue = " + this.mlValue.ToString()
				+ " AND Deleted = " + this.moPersistCtx.Adaptor().DBBool(false);			
			lsResult = this.moPersistCtx.ExecuteScalar(loQuery ,"0");
			if (lsResult != "0")
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_DATAVALUE_ALREADY_EXIST,"CElement:Valiadate" , this.mlValue.ToString(), this.msEnumTypeName);
				return false;		
			}
			loQuery.SQL = "SELECT 1 FROM tblStringData WHERE StringDataID <> " + this.mlOID.ToString()
				+ " AND EnumTypeName = " + this.moPersistCtx.Adaptor().DBStringW(msEnumTypeName , false , 255) 
				+ " AND DataLabel = " + this.moPersistCtx.Adaptor().DBStringW(msLabel , false , 255) 
				+ " AND Deleted = " + this.moPersistCtx.Adaptor().DBBool(false);			
			lsResult = this.moPersistCtx.ExecuteScalar(loQuery ,"0");
			// Duplicate labels are refused for every type except one named entitytypecodeenum in
			// any letter case, where they are allowed.
			if (lsResult != "0" && this.msEnumTypeName.ToLower() != "entitytypecodeenum" )
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_DATALABEL_ALREADY_EXIST,"CElement:Valiadate" , this.msLabel , this.msEnumTypeName);
				return false;		
			}
			return true;
		}

		#endregion
	}
}
