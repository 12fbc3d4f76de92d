/*
 * Represents one row of tblSpecialGroups, loaded either from a live query row or from a replica
 * row, and able only to update itself, since insert and delete always report errors. Setting Name
 * or Description raises bit flags that drive Update: nothing is written when the dirty bit is
 * clear, and the name column is written and checked for duplicates only when the name bit is set.
 * A live update stamps the current UTC time and records a replication log entry carrying the
 * flags. A replica update keeps the loaded ModifiedDate and writes the columns named by the
 * replica's edit mask. The persist context must be assigned before Update or Validate runs.
 */
using System;
using System.Data;
using dmsHelper;

namespace renvevex
{
	/// <summary>Object that represents a special group in the database.</summary>
	/// <remarks>Group that differs from normal groups in terms of data stored in it. Checker, Preparer and Viewer are considered special groups.</remarks>
	public class CSpecialGroup : IPersistData, ISecurityPrincipal, IEntity
	{
		#region Member variables

		/// <summary>Flags that track the changes made to the data members.</summary>
		/// <remarks>Contains the values on what should be updated during Update call.</remarks>
		[Flags()]
		private enum SGObjEditFlags
		{
			/// <summary>No change.</summary>
			efNoChange = 0x0000,
			/// <summary>The data member is dirty.</summary>
			efIsDirty = 0x0001,
			/// <summary>Name of the special group is setted.</summary>
			efSGNameChanged = 0x0002
		}

		/// <summary>Connectivity with the DBMS.</summary>
		private IPersistContext moPersistCtx;

		/// <summary>Determines if the class caches its information in the SessionContext object.</summary>
		private bool mbCacheInfo;

		/// <summary>The current status of the object.</summary>
		private ObjectStatus meObjectStatus;

		/// <summary>Flag that monitors the work that has been done to the class data.</summary>
		private SGObjEditFlags meEditFlag;

		/// <summary>Determines if the data came from the Live database or the replica database.</summary>
		private bool mbIsReplica;

		/// <summary>The primary key for the class.</summary>
		private int miOID;

		/// <summary>The object ID of the space that this class will be part of.</summary>
		private string msObjectSpaceID = String.Empty;

		/// <summary>The name of the special group.</summary>
		private string msName = String.Empty;

		/// <summary>The description of the special group.</summary>
		private string msDescription = String.Empty;

		/// <summary>Time when this special group was created.</summary>
		private DateTime mtCreatedDate = DateTime.FromOADate(0.0);

		/// <summary>Time when this special group was last modified.</summary>
		private DateTime mtModifiedDate = DateTime.FromOADate(0.0);
		#endregion
	
		#region Constructor

		/// <summary>Initializes an instance of the <c>CSpecialGroup</c> class.</summary>
		/// <remarks>Other than created the default instance, the constructor won't do anything else.</remarks>
		public CSpecialGroup()
		{
		}
		#endregion
	
		#region Properties

		/// <summary>The primary key for this class coming from the SpecialGroupID field in the tblSpecialGroups table.</summary>
		public int OID
		{
			get	{ return (miOID); }
		}

		/// <summary>The name of the special group.</summary>
		public string Name
		{
			get
			{
				return(msName);
			}
			set
			{
				msName = value;
				// Changing the name sets both the dirty bit and the name bit, so the next Update
				// writes the name and Validate checks it against the other groups.
				meEditFlag |= SGObjEditFlags.efIsDirty | SGObjEditFlags.efSGNameChanged;
			}
		}

		/// <summary>A user-defined description of the special group.</summary>
		public string Description
		{
			get
			{
				return(msDescription);
			}
			set
			{
				msDescription = value;
				// Only the dirty bit is set, so a description-only change skips the duplicate-name
				// check.
				meEditFlag |= SGObjEditFlags.efIsDirty;
			}
		}

		/// <summary>The date and time in UTC that the special group was created.</summary>
		public System.DateTime CreatedDate
		{
			get	{ return (mtCreatedDate); }
		}
		
		/// <summary>The date and time in UTC that the special group was last modified.</summary>
		public System.DateTime ModifiedDate
		{
			get	{ return (mtModifiedDate); }
		}
		#endregion
	
		#region Methods

		#region IEntity Members

		int IEntity.EntityID
		{
			get { return (miOID); }
		}
		
		string IEntity.EntityIDName
		{
			get { return (msName); }
		}
		
		int IEntity.EntityTypeCode
		{
			// The same type code 43 is passed to the replication log in Update.
			get { return (43); }
		}
		
		string IEntity.EntityTypeName
		{
			get { return (string.Empty); }
		}

		int IEntity.MajorVersion
		{
			get { return 0; }
		}

		int IEntity.MinorVersion
		{
			get { return 0; }
		}
		#endregion
		#region IPersistData Members

		/// <summary>Returns the object's ID as a string.</summary>
		string IPersistData.ID
		{
			get { return(miOID.ToString()); }
		}

		/// <summary>Determines if the object is dirty.</summary>
		/// <example>Any change to the variable msName will lead to IsDirty becoming -1.</example>
		int IPersistData.IsDirty
		{
			get
			{
				// Returns -1 when the dirty bit is set and 0 otherwise; Update relies on 0 to skip
				// all work.
				if ((meEditFlag & SGObjEditFlags.efIsDirty) != SGObjEditFlags.efIsDirty)
				{
					return (0);
				}
				return (-1);
			}
		}

		/// <summary>Load the object by passing into it the dataset obtained through a query.</summary>
		/// <param name="poArgument">The object arguments containing the dataset.</param>
		void IPersistData.Load(IArguments poArgument)
		{
			if (poArgument is CLoadFromDataset)
			{
				CLoadFromDataset loLoadArgument = (CLoadFromDataset)poArgument;
				System.Data.DataRow loRow = loLoadArgument.Fields;

				miOID = Convert.ToInt32(loRow["SpecialGroupID"]);
				// A NULL column arrives as DBNull, whose ToString gives an empty string, so name
				// and description hold a string, never null, after a load.
				msName = loRow["SpecialGroupName"] != null ? loRow["SpecialGroupName"].ToString() : "";
				msDescription = loRow["Description"] != null ? loRow["Description"].ToString() : "";
				mtCreatedDate = Convert.ToDateTime(loRow["CreatedDate"]);
				mtModifiedDate = Convert.ToDateTime(loRow["ModifiedDate"]);
				// A live-row load leaves the edit flags as they were, so changes set before a
				// reload still count as dirty.
				mbCacheInfo = loLoadArgument.Cache;
				msObjectSpaceID = loLoadArgument.ObjectSpaceID;

				meObjectStatus = ObjectStatus.Loaded;
				mbIsReplica = false;
			}
			else if (poArgument is CLoadFromReplica)
			{
				CLoadFromReplica loLoadArgument = (CLoadFromReplica)poArgument;
				System.Data.DataRow loRow = loLoadArgument.Fields;

				miOID = Convert.ToInt32(loRow["SpecialGroupID"]);
				msName = loRow["SpecialGroupName"] != null ? loRow["SpecialGroupName"].ToString() : "";
				msDescription = loRow["Description"] != null ? loRow["Description"].ToString() : "";
				mtCreatedDate = Convert.ToDateTime(loRow["CreatedDate"]);
				mtModifiedDate = Convert.ToDateTime(loRow["ModifiedDate"]);
				// A replica row brings its own edit mask, so the following Update writes the same
				// columns the source changed. The replica mark makes Update keep the source's
				// ModifiedDate.
				meEditFlag = (SGObjEditFlags)loLoadArgument.EditMask;
								
				meObjectStatus = ObjectStatus.Loaded;
				mbIsReplica = true;
			}
		}

		/// <summary>Clears the change flags of the object.</summary>
		void IPersistData.ResetDirty()
		{
			meEditFlag = SGObjEditFlags.efNoChange;
		}

		/// <summary>Deletes the object, the delete functionality is not yet supported so returns an error.</summary>
		void IPersistData.Delete()
		{
			//This is not yet supported
			modErrorHandling.RaiseError(modErrorNumbers.ERR_DELETE_SPECIALGROUP, "CSpecialGroup:Delete ");
		}

		/// <summary>Inserts the information of the object in the database. This functionality is not available. Returns an error.</summary>
		/// <param name="pbValidate">Determines if the object we are about to insert is valid.</param>
		void IPersistData.Insert(bool pbValidate)
		{
			//This function is no longer available
			modErrorHandling.RaiseError(modErrorNumbers.ERR_INSERT_SPECIALGROUP, "CSpecialGroup:Insert ");
		}

		/// <summary>Saves the object with its new changes by updating them in the database.</summary>
		/// <param name="pbValidate">Determines if the parameters are valid or not.</param>
		void IPersistData.Update(bool pbValidate)
		{
			DateTime ltNow = DateTime.FromOADate(0.0);

			// When nothing is dirty, no transaction is opened and nothing is written.
			if (((IPersistData)this).IsDirty == 0)
			{
				return;
			}
			moPersistCtx.BeginTrans();
			if (pbValidate)
			{
				// Validation runs inside the transaction; a failure aborts it and returns with the
				// flags still set.
				if (!((IPersistData)this).Validate())
				{
					moPersistCtx.EndTrans(TransactionEnum.Abort);
					return;
				}
			}
			// A live update stamps the current UTC time, while a replica update reuses the loaded
			// ModifiedDate so both sides keep the same timestamp.
			if (!mbIsReplica)
				ltNow = modDateTime.UTCNow();
			else
				ltNow = mtModifiedDate;

			CPassThroughQuery lozQuery = new CPassThroughQuery();
			// ModifiedDate and Description are always written, even when only the name changed;
			// the name is added only when its bit is set.
			lozQuery.SQL = "UPDATE tblSpecialGroups SET ";
			lozQuery.SQL += "ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(ltNow);
			lozQuery.SQL += ",Description = " + moPersistCtx.Adaptor().DBStringW(msDescription, false, 255);
			if ((meEditFlag & SGObjEditFlags.efSGNameChanged) == SGObjEditFlags.efSGNameChanged)
			{
				lozQuery.SQL += ",SpecialGroupName = " + moPersistCtx.Adaptor().DBStringW(msName, false, 255);
			}
			lozQuery.SQL += " WHERE SpecialGroupID = " + miOID;
			moPersistCtx.ExecuteNonQuery(lozQuery);

			if(!mbIsReplica)
			{
				// Only live updates are logged for replication, with the entity code, the ID,
				// action code 2, the time written and the current flag mask. The replica path
				// instead clears the replica mark, so later edits count as live.
				modAuditTrail.UpdateReplicationLog(moPersistCtx, 43, miOID.ToString(),
					2, ltNow, (int)meEditFlag);
				
				mtModifiedDate = ltNow;
			}
			else
				mbIsReplica = false;

			// The commit comes before the flags are cleared, so a failure before this point leaves
			// the object dirty.
			moPersistCtx.EndTrans(TransactionEnum.Commit);
			((IPersistData)this).ResetDirty();
			meObjectStatus = ObjectStatus.Loaded;
		}
		/// <summary>Determines if the object is already valid or not.</summary>
		/// <returns>
		///   <c>True</c> if the values are valid, <c>False</c> if not.</returns>
		bool IPersistData.Validate()
		{
			// An empty or null name reports error 8339 and fails.
			if (string.IsNullOrEmpty(msName))
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_SPECIALGROUP_NAME_NOT_PROVIDED, "CSpecialGroup:Validate ");
				return(false);
			}
			else
			{
				// The duplicate check runs only after a name change and excludes this group's own
				// ID, so keeping the current name passes. If group 5 is renamed to a name held by
				// group 7, the count is 1 and error 8340 is raised.
				if ((meEditFlag & SGObjEditFlags.efSGNameChanged) == SGObjEditFlags.efSGNameChanged)
				{
					CPassThroughQuery lozQuery = new CPassThroughQuery();
					lozQuery.SQL = "SELECT COUNT(*) FROM tblSpecialGroups WHERE SpecialGroupName = " +
						moPersistCtx.Adaptor().DBStringW(msName, false, 255) + " AND SpecialGroupID <> " + miOID;
                    if (Convert.ToInt32(moPersistCtx.ExecuteScalar(lozQuery, "0")) > 0)
                    {
                        modErrorHandling.RaiseError(modErrorNumbers.ERR_DUPLICATE_SPECIALGROUP, "CSpecialGroup:Validate ", msName);
                        return(false);
                    }
				}
			}
			return(true);
		}

		/// <summary>The datapersist context used by the object.</summary>
		IPersistContext IPersistData.PersistContext
		{
			get { return (moPersistCtx); }
			set { moPersistCtx = value; }
		}

		/// <summary>The object's current load status.</summary>
		ObjectStatus IPersistData.Status
		{
			get { return(meObjectStatus); }
		}
		#endregion
		#region ISecurityPrincipal Members

		int ISecurityPrincipal.ID
		{
			get	{ return (miOID); }
		}
		
		string ISecurityPrincipal.Name
		{
			get	{ return (msName); }
		}
		
		SecurityPrincipalTypeEnum ISecurityPrincipal.PrincipalType
		{
			get { return (SecurityPrincipalTypeEnum.SpecialGroup); }
		}

		#endregion
		#endregion
	}
}
