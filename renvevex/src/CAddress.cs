/*
 * Keeps one user's postal address in memory and writes it to tblAddress through the persistence
 * context it is given. Property setters trim input and raise a dirty flag, and Insert and Update
 * do nothing unless that flag is set. When they do run, they wrap their SQL in a transaction, then
 * clear the flag and mark the object as on file. Load either records keys or, for a replica,
 * copies every field, the edit mask and both dates from a data row. It then sets a replica flag so
 * the next Insert or Update reuses the replica's ID and dates, and that write clears the flag.
 */
using System;
using System.Data;
using dmsHelper;
namespace renvevex
{
	/// <summary>
	/// The address table stores the addresses for all users in the system. It is a seperate table because in many cases there
	/// are multiple addresses per user (work,home).
	/// </summary>
	public class CAddress : IPersistData
	{
		/// <summary>
		/// Supplied through IPersistData.PersistContext; Insert and Update use it for transactions,
		/// SQL formatting and execution, so it must be set before either is called.
		/// </summary>
		private IPersistContext moPersistCtx;
		/// <summary>
		/// Starts as osNone and becomes osOnFile after an ID or replica load or a completed write.
		/// </summary>
		private ObjectStatus meObjectStatus;
		/// <summary>
		/// Bit flags; only efIsDirty is tested, and IsDirty reports -1 when it is set.
		/// </summary>
		private AdsObjEditFlags meEditFlag;

		private int mlOID;
		private int mlUserID;
		private string msObjectSpaceID = "";
		private string msStreet1 = "";
		private string msStreet2 = "";
		private string msStreet3 = "";
		private string msCity = "";
		private string msState = "";
		private string msZipCode = "";
		private string msCountry = "";
		private int mlAddressNumber;
		/// <summary>
		/// OLE Automation date zero serves as the not-yet-set value until an insert, update or
		/// replica load supplies a real date.
		/// </summary>
		private DateTime mtCreatedDate = DateTime.FromOADate(0);
		private DateTime mtModifiedDate = DateTime.FromOADate(0);
		/// <summary>
		/// True only between a replica load and the next Insert or Update, which read it to keep
		/// the replica's ID and dates and then clear it.
		/// </summary>
		private bool mbIsReplica;

		/// <summary>Constructor</summary>
		public CAddress()
		{
			meObjectStatus = ObjectStatus.osNone;
		}

		/// <summary>First line of the address.</summary>
		public string Street1
		{
			get { return msStreet1; }
			set
			{
				// Trimming here means stored values never carry leading or trailing spaces; a null
				// value throws before the dirty flag is set.
				msStreet1 = value.Trim();
				meEditFlag |= AdsObjEditFlags.efIsDirty;
			}
		}
		/// <summary>Second line of the address.</summary>
		public string Street2
		{
			get { return msStreet2; }
			set
			{
				msStreet2 = value.Trim();
				meEditFlag |= AdsObjEditFlags.efIsDirty;
			}
		}
		/// <summary>Third line of the address.</summary>
		public string Street3
		{
			get { return msStreet3; }
			set
			{
				msStreet3 = value.Trim();
				meEditFlag |= AdsObjEditFlags.efIsDirty;
			}
		}
		/// <summary>The city.</summary>
		public string City
		{
			get { return msCity; }
			set
			{
				msCity = value.Trim();
				meEditFlag |= AdsObjEditFlags.efIsDirty;
			}
		}
		/// <summary>The State/Province.</summary>
		public string State
		{
			get { return msState; }
			set
			{
				msState = value.Trim();
				meEditFlag |= AdsObjEditFlags.efIsDirty;
			}
		}
		/// <summary>The zip/postcode.</summary>
		public string ZipCode
		{
			get { return msZipCode; }
			set
			{
				msZipCode = value.Trim();
				meEditFlag |= AdsObjEditFlags.efIsDirty;
			}
		}
		/// <summary>The Country.</summary>
		public string Country
		{
			get { return msCountry; }
			set
			{
				msCountry = value.Trim();
				meEditFlag |= AdsObjEditFlags.efIsDirty;
			}
		}
		/// <summary>The ID of the address.</summary>
		public int OID
		{
			get { return mlOID; }
		}

		string IPersistData.ID
		{
			get { return mlOID.ToString(); }
		}
		int IPersistData.IsDirty
		{
			get
			{
				// Returns -1 rather than 1 for dirty, so callers must compare against 0, as Insert
				// and Update do.
				int retVal = 0;
				if ((meEditFlag & AdsObjEditFlags.efIsDirty) == AdsObjEditFlags.efIsDirty)
					retVal = -1;
				else
					retVal = 0;

				return retVal;
			}
		}
		IPersistContext IPersistData.PersistContext
		{
			get { return moPersistCtx; }
			set { moPersistCtx = value; }
		}
		ObjectStatus IPersistData.Status
		{
			get { return meObjectStatus; }
		}
		void IPersistData.Load(IArguments poArgument)
		{
			CLoadIDArg loParamArg = null;
			CLoadUserAddressArg loUserArg = null;
			CLoadFromReplica loReplicaArg = null;
			// Cleared on every load so an earlier replica load does not carry into an ID or
			// user-address load.
			mbIsReplica = false;

			DataRow loRow = null;
			if (poArgument is CLoadIDArg)
			{
				loParamArg = poArgument as CLoadIDArg;
				// Only the key and status are set here; the address fields keep their current
				// values.
				mlOID = Convert.ToInt32(loParamArg.ID);
				meObjectStatus = ObjectStatus.osOnFile;
			}
			else if (poArgument is CLoadUserAddressArg)
			{
				loUserArg = poArgument as CLoadUserAddressArg;
				// Records the user and address number only; the OID and the status are left as
				// they were.
				mlUserID = loUserArg.UserID;
				mlAddressNumber = loUserArg.AddressNumber;
			}
			else if (poArgument is CLoadFromReplica)
			{
				loReplicaArg = poArgument as CLoadFromReplica;
				loRow = loReplicaArg.Fields;

				// Each text column falls back to an empty string when the row value is null, and
				// values are stored untrimmed and without setting the dirty flag, unlike the
				// property setters.
				msStreet1 = Convert.ToString(loRow["Line1"] == null ? "" : loRow["Line1"]);
				msStreet2 = Convert.ToString(loRow["Line2"] == null ? "" : loRow["Line2"]);
				msStreet3 = Convert.ToString(loRow["Line3"] == null ? "" : loRow["Line3"]);
				msCity = Convert.ToString(loRow["City"] == null ? "": loRow["City"]);
				msState = Convert.ToString(loRow["State"] == null ? "": loRow["State"]);
				msZipCode = Convert.ToString(loRow["ZipCode"] == null ? "" : loRow["ZipCode"]);
				msCountry = Convert.ToString(loRow["Country"] == null ? "": loRow["Country"]);
				mlOID = Convert.ToInt32(loRow["AddressID"]);
				mlUserID = Convert.ToInt32(loRow["UserID"]);
				mlAddressNumber = Convert.ToInt32(loRow["AddressNumber"]);
				mtCreatedDate = Convert.ToDateTime(loRow["CreatedDate"]);
				mtModifiedDate = Convert.ToDateTime(loRow["ModifiedDate"]);
				// The caller's edit mask decides dirtiness directly; if it lacks the efIsDirty
				// bit, a later Insert or Update returns at once.
				meEditFlag = (AdsObjEditFlags) loReplicaArg.EditMask;
				mbIsReplica = true;
				meObjectStatus = ObjectStatus.osOnFile;
			}
		}
		void IPersistData.ResetDirty()
		{
			meEditFlag = AdsObjEditFlags.efNoChange;
		}
		void IPersistData.Update(bool pbValidate)
		{
			// A clean object is skipped entirely, so no transaction is opened and the modified
			// date is unchanged.
			if (((IPersistData)this).IsDirty == 0)
				return;
			
			moPersistCtx.BeginTrans();
			
			if (pbValidate && ((IPersistData)this).Validate() == false)
			{
				moPersistCtx.EndTrans(TransactionEnum.enCommit);
				return;
			}

			CPassThroughQuery loQuery = null;
			DateTime ltModifiedDate = DateTime.FromOADate(0);
			loQuery = new CPassThroughQuery();

			// A local write stamps the current UTC time; a replica write keeps the modified date
			// loaded from the replica row.
			if(! mbIsReplica)
				ltModifiedDate = modDateTime.UTCNow();
			else
				ltModifiedDate = mtModifiedDate;

			loQuery.SQL = "UPDATE tblAddress SET ";
			// Values are embedded as literals formatted by the adaptor; every text column is
			// passed with false and 255, whereas the insert passes ZipCode with true and 50.
			loQuery.SQL += "ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(ltModifiedDate);
			loQuery.SQL += ",Line1 = " + moPersistCtx.Adaptor().DBStringW(msStreet1, false, 255);
			loQuery.SQL += ",Line2 = " + moPersistCtx.Adaptor().DBStringW(msStreet2, false, 255);
			loQuery.SQL += ",Line3 = " + moPersistCtx.Adaptor().DBStringW(msStreet3, false, 255);
			loQuery.SQL += ",City = " + moPersistCtx.Adaptor().DBStringW(msCity, false, 255);
			loQuery.SQL += ",State = " + moPersistCtx.Adaptor().DBStringW(msState, false, 255);
			loQuery.SQL += ",ZipCode = " + moPersistCtx.Adaptor().DBStringW(msZipCode, false, 255);
			loQuery.SQL += ",Country = " + moPersistCtx.Adaptor().DBStringW(msCountry, false, 255);
			// Only AddressID selects the row; UserID, AddressNumber and CreatedDate are never
			// changed by an update.
			loQuery.SQL += " WHERE AddressID = " + mlOID.ToString(); 
			try
			{
				moPersistCtx.ExecuteNonQuery(loQuery);
			}
			catch
			{
				moPersistCtx.EndTrans(TransactionEnum.Rollback);
				throw;
			}
			
			// After the statement, a local write stores the new date, while a replica write clears
			// the replica flag so later writes are treated as local.
			if(! mbIsReplica)
				mtModifiedDate = ltModifiedDate;
			else
				mbIsReplica = false; //resets this flag

			moPersistCtx.EndTrans(TransactionEnum.enCommit);

			((IPersistData)this).ResetDirty();
			meObjectStatus = ObjectStatus.osOnFile;
			return;
		}
		void IPersistData.Delete()
		{
			return;
		}
		void IPersistData.Insert(bool pbValidate)
		{
			if (((IPersistData)this).IsDirty == 0)
				return;
			
			moPersistCtx.BeginTrans();

			if (pbValidate && ((IPersistData)this).Validate() == false)
			{
				moPersistCtx.EndTrans(TransactionEnum.enCommit);
				return;
			}

			DateTime ltDateCreated = DateTime.FromOADate(0);
			string lsNextID = "";

			// A new local row gets the next value from CAutoValueGenerator for 36 and the current
			// UTC time; a replica row reuses its loaded OID and creation date.
			if(! mbIsReplica)
			{
				CAutoValueGenerator loAGen = new CAutoValueGenerator();
				try
				{
					lsNextID = loAGen.GetNextID(moPersistCtx, 36);
				}
				catch
				{
					moPersistCtx.EndTrans(TransactionEnum.Rollback);
					throw;
				}
				ltDateCreated = modDateTime.UTCNow();
			}
			else
			{
				lsNextID = mlOID.ToString();
				ltDateCreated = mtCreatedDate;
			}


			CPassThroughQuery loQuery = new CPassThroughQuery();
			loQuery.SQL = "INSERT INTO tblAddress (AddressID,UserID,Line1,Line2,Line3,City,State,ZipCode,Country,AddressNumber,CreatedDate,ModifiedDate) VALUES (";
			loQuery.SQL += lsNextID;
			loQuery.SQL += "," + mlUserID.ToString();
			loQuery.SQL += "," + moPersistCtx.Adaptor().DBStringW(msStreet1, false, 255);
			loQuery.SQL += "," + moPersistCtx.Adaptor().DBStringW(msStreet2, false, 255);
			loQuery.SQL += "," + moPersistCtx.Adaptor().DBStringW(msStreet3, false, 255);
			loQuery.SQL += "," + moPersistCtx.Adaptor().DBStringW(msCity, false, 255);
			loQuery.SQL += "," + moPersistCtx.Adaptor().DBStringW(msState, false, 255);
			loQuery.SQL += "," + moPersistCtx.Adaptor().DBStringW(msZipCode, true, 50);
			loQuery.SQL += "," + moPersistCtx.Adaptor().DBStringW(msCountry, false, 255);
			loQuery.SQL += "," + mlAddressNumber.ToString(); 
			loQuery.SQL += "," + moPersistCtx.Adaptor().DBDateTime(ltDateCreated);
			// The creation date fills both CreatedDate and ModifiedDate, so a new row starts with
			// equal dates.
			loQuery.SQL += "," + moPersistCtx.Adaptor().DBDateTime(ltDateCreated);
			loQuery.SQL += ")";

			try
			{
				moPersistCtx.ExecuteNonQuery(loQuery);
			}
			catch
			{
				moPersistCtx.EndTrans(TransactionEnum.Rollback);
				throw;
			}
			
			if(! mbIsReplica)
			{
				// The generated ID is parsed back to an int and kept as the OID, so a later Update
				// targets the row just inserted.
				mlOID = Convert.ToInt32(lsNextID);
				mtCreatedDate = ltDateCreated;
				mtModifiedDate = ltDateCreated;
			}
			else
				mbIsReplica = false; //resets this flag

			moPersistCtx.EndTrans(TransactionEnum.enCommit);

			((IPersistData)this).ResetDirty();
			meObjectStatus = ObjectStatus.osOnFile;
			return;
		}
		bool IPersistData.Validate()
		{
			return true;
		}

		private enum AdsObjEditFlags
		{
			efNoChange = 0,
			efIsDirty = 1
		}
	} //end of class CAddress
} //end of namespace renvevex
