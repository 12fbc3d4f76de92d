/*
 * Pulls replicated security and user records from a master database into this one. Synchronize
 * reads this database's row in the master's tblDBList. Depending on how its creation date compares
 * with its last sync time, it either replays the master's tblReplicationLog (SynchronizeDB) or
 * copies rows by their creation and modification dates (SynchronizeNewDB). Both paths walk the
 * entities flagged IsReplicated in tblEntity and apply parent entities before child ones, through
 * objects built by CreateDMSObject. They then copy tblKeyGen counters and write the sync time back
 * to the master. Mount must supply both databases before any sync runs.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using dmsHelper;


namespace renvevex
{
	/// <summary>
	/// This class is used for synchronizing or replicating data from another iDMS database.
	/// The other or master database must be configured such that it allows data to be read
	/// from its iDMS schema and it must have a tblEntity table that is identical to that in
	/// this iDMS database. In addition,tblReplicationLog must be populated appropriately to 
	/// log all changes on the master database - the trigger that is used to populate the log
	/// must be enabled on all replicated tables (either manually or via a script). Finally, 
	/// you need a tblDBList table with a single row that represents the master database.  
	/// The DBGuid value of this row must match the GUID field in tblDBConnector for this 
	/// database.
	/// </summary>
	internal class CMasterDBReplicator
	{
		public CMasterDBReplicator()
		{
		}

		/// <summary>
		/// Master database that rows, counters and the log are read from; set only by Mount.
		/// </summary>
		private CMasterDB moSrcDB;
		/// <summary>
		/// Replica that rows and counters are written to; its DBConnector OID and GUID pick out its
		/// row in the master's tblDBList.
		/// </summary>
		private CDB moTrgDB;
		
		/// <summary>
		/// Must be called before Synchronize, which uses both fields without a null check.
		/// </summary>
		public void Mount(CMasterDB poSrcDB,CDB poTrgDB)
		{
			moSrcDB = poSrcDB;
			moTrgDB = poTrgDB;
		}
		
		/// <summary>
		/// Syncronize this database with the master database by reading all logged updates
		/// and applying them to this database.
		/// </summary>
		/// <returns>Timestamp marking the point up to which replication took place. This can
		/// be used directly when initializing a brand new database.</returns>
		public DateTime Synchronize()
		{
			DateTime	ltTrgLastSyncOn = DateTime.FromOADate(0);
			DateTime	ltSrcDeleteIn = DateTime.FromOADate(0);
			DateTime	ltDeleteMarked = DateTime.FromOADate(0);
			IPersistContext	loTrgCon = null,
				loSrcCon = null;

			try
			{
				loSrcCon = (IPersistContext)moSrcDB;
				loSrcCon.BeginTrans();
				CPassThroughQuery lqQuery = new CPassThroughQuery();
				// Returns a row only when this replica is flagged for sync and the master has
				// logged at least one change in or after the second of its last sync. Otherwise the else branch
				// returns the current UTC time and no rows are copied.
				lqQuery.SQL = " SELECT tblDBList.LastSynchronizedOn,tblDBList.CreatedDate "
					+ " FROM tblDBList " 
					+ " WHERE tblDBList.DBListID = " + moTrgDB.DBConnector.OID.ToString() 
					+ " AND tblDBList.SynchronizeWithMasterDB = " + loSrcCon.Adaptor().DBBool(true)
					+ " AND EXISTS (SELECT 1 FROM tblReplicationLog WHERE tblReplicationLog.LoggedOn >= tblDBList.LastSynchronizedOn) ";
				
				DataTable ldtbl = loSrcCon.Execute(lqQuery);

				if(ldtbl.Rows.Count > 0)
				{
					// Example: a CreatedDate earlier than LastSynchronizedOn gives a negative
					// difference and takes the date-based copy; an equal or later CreatedDate
					// replays the log.
					ltTrgLastSyncOn = Convert.ToDateTime(ldtbl.Rows[0]["LastSynchronizedOn"]);

					/*
					 * Check if database is new and needs the guid to be changed
					 * */
					if((Convert.ToDateTime(ldtbl.Rows[0]["CreatedDate"]) - ltTrgLastSyncOn).TotalSeconds  <  0) 
					{
						ltSrcDeleteIn = SynchronizeNewDB(ltTrgLastSyncOn);
					}
					else
					{
						ltSrcDeleteIn = SynchronizeDB(ltTrgLastSyncOn);
					}
				}
				else
				{
					ltSrcDeleteIn =  modDateTime.UTCNow(); //new target database
				}

				// Commits the outer source transaction opened above; both sync methods also open
				// and commit their own transactions on source and target.
				loSrcCon.EndTrans(TransactionEnum.CommitTransaction);
				return ltSrcDeleteIn;
			}
			finally
			{
				loSrcCon = null;
				loTrgCon = null;
			}
		}
			
		/// <summary>
		/// Replays the master's change log over the window from the last sync time up to now. The
		/// upper bound is captured once, so every query and the stored sync time share the same
		/// value.
		/// </summary>
		private DateTime SynchronizeDB(DateTime ptTrgLastSyncOn)
		{
			CPassThroughQuery	lqQuery = new CPassThroughQuery();
			DataTable			ldtbl = null;
			IPersistData		loPersist = null;
			int	liEntityID = 0;
			// Upper bound of the window; also the value stored on the master and returned as the
			// new sync time.
			DateTime ltSrcDeleteIn  = modDateTime.UTCNow();

			IPersistContext	loSrcCon = (IPersistContext)moSrcDB;
			IPersistContext	loTrgCon = (IPersistContext)moTrgDB;
			loSrcCon.BeginTrans();
			loTrgCon.BeginTrans();


			CQuery lqEntQuery = new CQuery();
			lqEntQuery.EntityName = "tblEntity";
			lqEntQuery.MaxRows = -1;
			lqEntQuery.Criteria = new ConditionExpression();
			// Only entities marked IsReplicated in tblEntity take part; the same list drives both
			// passes and the key counter copy.
			lqEntQuery.Criteria.Conditions.Add(moddmsHelper.AddCondition("IsReplicated",ConditionOperatorEnum.dcoEqualto,loSrcCon.Adaptor().DBBool(true),ConditionFieldValueTypeEnum.dcfvtConstant,DBFieldTypeEnum.ftYesNo));
			CDBEntityList loEntities  = moSrcDB.Schema.BulkRetriveEntity(lqEntQuery);

			
			///
			/// Processing of new or deleted records
			///
			foreach(CEntity loEntity in loEntities  )
			{
				// Parent entities run in a first pass so that rows child records refer to exist
				// before any child is applied.
				if(loEntity.IsChildEntity == false)
				{
					// The window runs from the previous sync time up to, but not including,
					// this one; dates are kept to the second, so a change logged in the second
					// of a sync is read at the next one, and only there. Changes are applied
					// in log order; e.g. a record created and later deleted is inserted before
					// it is removed.
					lqQuery.SQL = 
						" SELECT  " + loEntity.SchemaName + ".*,tblReplicationLog.EventType,tblReplicationLog.EditMask "
						+ " FROM tblReplicationLog "
						+ " INNER JOIN " + loEntity.SchemaName 
						+ " ON  tblReplicationLog.EntityID = " + loEntity.SchemaName + "." + loEntity.Attributes.PrimaryKey.SchemaName
						+ " AND tblReplicationLog.EntityTypeCode = " + loEntity.EntityTypeCode.ToString()
						+ " WHERE tblReplicationLog.LoggedOn >= " + loSrcCon.Adaptor().DBDateTime(ptTrgLastSyncOn) 
						+ " AND tblReplicationLog.LoggedOn < " + loSrcCon.Adaptor().DBDateTime(ltSrcDeleteIn)
						+ " ORDER BY tblReplicationLog.LoggedOn,tblReplicationLog.EventType ";
		
					ldtbl = loSrcCon.Execute(lqQuery);

					if(ldtbl != null)
					{
						// One persist object serves every row of this entity; Load refills it from
						// the joined row before each action is applied to the replica.
						loPersist = CreateDMSObject((EntityTypeCodeEnum)loEntity.EntityTypeCode);
						loPersist.PersistContext = moTrgDB;

						if(ldtbl.Rows.Count > 0)
						{
							foreach(DataRow lrow in ldtbl.Rows)
							{
								// Parent rows get fresh args each time and never set EditMask,
								// unlike the child pass below.
								CLoadFromReplica loArgs = new CLoadFromReplica();
								loArgs.PersistContext  = moTrgDB;
								loArgs.Fields = lrow;
								loPersist.Load(loArgs);
								int liEventType = Convert.ToInt32(lrow["EventType"]);

								switch(liEventType)
								{
									case 3: //delete
										loPersist.Delete();
										break;
									case 2: //Update
										loPersist.Update(false);
										break;
									case 1: //Create
										loPersist.Insert(false);
										break;
								}
							}
						}
					}
				}
			}

			//Child Entities
			foreach(CEntity loEntity in loEntities  )
			{
				// Second pass for child entities, with the same query shape and event ordering as
				// the parent pass.
				if(loEntity.IsChildEntity == true)
				{
					lqQuery.SQL = 
						" SELECT  " + loEntity.SchemaName + ".*,tblReplicationLog.EventType,tblReplicationLog.EditMask "
						+ " FROM tblReplicationLog "
						+ " INNER JOIN " + loEntity.SchemaName 
						+ " ON  tblReplicationLog.EntityID = " + loEntity.SchemaName + "." + loEntity.Attributes.PrimaryKey.SchemaName
						+ " AND tblReplicationLog.EntityTypeCode = " + loEntity.EntityTypeCode.ToString()
						+ " WHERE tblReplicationLog.LoggedOn >= " + loSrcCon.Adaptor().DBDateTime(ptTrgLastSyncOn) 
						+ " AND tblReplicationLog.LoggedOn < " + loSrcCon.Adaptor().DBDateTime(ltSrcDeleteIn)
						+ " ORDER BY tblReplicationLog.LoggedOn,tblReplicationLog.EventType ";
		
					ldtbl = loSrcCon.Execute(lqQuery);

					if(ldtbl != null)
					{
						loPersist = CreateDMSObject((EntityTypeCodeEnum)loEntity.EntityTypeCode);
						loPersist.PersistContext = moTrgDB;

						if(ldtbl.Rows.Count > 0)
						{
							CLoadFromReplica  loArgs = new CLoadFromReplica ();
							loArgs.PersistContext  = moTrgDB;

							foreach(DataRow lrow in ldtbl.Rows)
							{
								
								// Child rows carry the log's EditMask into the load; a NULL mask
								// becomes 0. The args object is shared across rows, so the mask is
								// set on every row.
								if(lrow["EditMask"] != System.DBNull.Value)
									loArgs.EditMask = Convert.ToInt32(lrow["EditMask"]);
								else
									loArgs.EditMask = 0;

								loArgs.Fields = lrow;
								loPersist.Load(loArgs);

								int liEventType = Convert.ToInt32(lrow["EventType"]);

								switch(liEventType)
								{
									case 3: //delete
										loPersist.Delete();
										break;
									case 2: //Update
										loPersist.Update(false);
										break;
									case 1: //Create
										loPersist.Insert(false);
										break;
								}
							}
						}
					}
				}
			}

			//
			// Update Key Gen
			// 
			foreach(CEntity loEntity in loEntities)
			{
				// Copies each replicated entity's last allocated key from the master to the
				// replica, so the replica's counter matches the master's.
				lqQuery.SQL = "SELECT LastAllocatedKey FROM tblKeyGen WHERE EntityTypeCode = " + loEntity.EntityTypeCode.ToString();

				// "-1" is passed as the fallback value; a result of -1 leaves the replica's
				// counter unchanged.
				liEntityID = Convert.ToInt32(loSrcCon.ExecuteScalar(lqQuery,"-1"));
				if(liEntityID != -1)
				{
					lqQuery.SQL = "UPDATE tblKeyGen SET LastAllocatedKey = " 
						+ liEntityID.ToString()
						+ " WHERE EntityTypeCode = " + loEntity.EntityTypeCode.ToString();
					loTrgCon.ExecuteNonQuery(lqQuery);
				}
			}

			// The new sync time is written on the master, in the tblDBList row whose DBGuid
			// matches this replica's GUID.
			lqQuery.SQL = " UPDATE tblDBList SET LastSynchronizedOn = "
				+ loSrcCon.Adaptor().DBDateTime(ltSrcDeleteIn)
				+ " WHERE tblDBList.DBGuid = " + loSrcCon.Adaptor().DBStringW(moTrgDB.GUID,false,255);
			
			loSrcCon.ExecuteNonQuery(lqQuery);
			// Both commits run only after every step above; an exception before this point skips
			// them.
			loTrgCon.EndTrans(TransactionEnum.CommitTransaction);
			loSrcCon.EndTrans(TransactionEnum.CommitTransaction);

			return ltSrcDeleteIn;
 
		}

		/// <summary>
		/// This function initializes a target database with the current definition and none of the data.
		/// </summary>
		public DateTime SynchronizeNewDB(DateTime ptTrgLastSyncOn)
		{
			// Copies rows by their own CreatedDate and ModifiedDate instead of the log, over the
			// window from the last sync time to now.
			DateTime	ltSrcDeleteIn  = modDateTime.UTCNow(),
						ltMinDate = DateTime.FromOADate(0);
			CPassThroughQuery	lqQuery = new CPassThroughQuery();
			DataTable			ldtbl = null;
			IPersistData		loPersist = null;
			int					liEntityID = 0;
			IPersistContext		loSrcCon = (IPersistContext)moSrcDB,
								loTrgCon = (IPersistContext)moTrgDB;

			loSrcCon.BeginTrans();
			loTrgCon.BeginTrans();


			/*
			 * If target database already has a last synch date, we don't need to synchronize anything. This is
			 * essential for users with more than one target/replica databases
			 * */
			if(ptTrgLastSyncOn == ltSrcDeleteIn)
			{
				// Returns early when the stored sync time equals the current time; nothing is
				// copied and no sync time is written.
				lqQuery = null;
				return ltSrcDeleteIn;
			}
			
			CQuery lqEntQuery = new CQuery();
			lqEntQuery.EntityName = "tblEntity";
			lqEntQuery.MaxRows = -1;
			lqEntQuery.Criteria = new ConditionExpression();
			lqEntQuery.Criteria.Conditions.Add(moddmsHelper.AddCondition("IsReplicated",ConditionOperatorEnum.dcoEqualto,loSrcCon.Adaptor().DBBool(true),ConditionFieldValueTypeEnum.dcfvtConstant,DBFieldTypeEnum.ftYesNo));
			CDBEntityList loEntities  = moSrcDB.Schema.BulkRetriveEntity(lqEntQuery);

			///
			/// CREATED VALUES
			///
			foreach(CEntity loEntity in loEntities)
			{
				if(loEntity.IsChildEntity == false)
				{
					// Rows created inside the window are inserted. Constant EventType 1 and
					// EditMask 0 columns give the rows the same shape as the log join in
					// SynchronizeDB.
					lqQuery.SQL = 
						" SELECT  " + loEntity.SchemaName + ".*," 
						+ 1 + " AS EventType,0 AS EditMask "
						+ " FROM " + loEntity.SchemaName
						+ " WHERE " + loEntity.SchemaName + ".CreatedDate >= " + loSrcCon.Adaptor().DBDateTime(ptTrgLastSyncOn) 
						+ " AND " + loEntity.SchemaName + ".CreatedDate < " + loSrcCon.Adaptor().DBDateTime(ltSrcDeleteIn);
		
					ldtbl = loSrcCon.Execute(lqQuery);

					if(ldtbl != null)
					{
						if(ldtbl.Rows.Count > 0)
						{
							// The persist object and args are built only when there are rows to
							// insert.
							loPersist = CreateDMSObject((EntityTypeCodeEnum)loEntity.EntityTypeCode);
							loPersist.PersistContext = moTrgDB;
							CLoadFromReplica loArgs = new CLoadFromReplica();
							loArgs.PersistContext  = moTrgDB;

							foreach(DataRow lrow in ldtbl.Rows)
							{
								loArgs.Fields = lrow;
								loPersist.Load(loArgs);
								loPersist.Insert(false);
							}
						}
					}

					/*
					 * Modified Rows
					 * */
					lqQuery.SQL = 
						" SELECT  " + loEntity.SchemaName + ".*," 
						+ 2 + " AS EventType,0 AS EditMask "
						+ " FROM " + loEntity.SchemaName
						+ " WHERE " + loEntity.SchemaName + ".CreatedDate < " + loSrcCon.Adaptor().DBDateTime(ptTrgLastSyncOn)
						+ " AND " + loEntity.SchemaName + ".ModifiedDate BETWEEN " + loSrcCon.Adaptor().DBDateTime(ptTrgLastSyncOn) 
						+ " AND " + loSrcCon.Adaptor().DBDateTime(ltSrcDeleteIn);
		
					// The query above picks rows whose CreatedDate is before the last sync time
					// and whose ModifiedDate falls in the window, e.g. a row created earlier
					// and edited after the sync.
					ldtbl = loSrcCon.Execute(lqQuery);

					if(ldtbl != null)
					{
						if(ldtbl.Rows.Count > 0)
						{
							loPersist = CreateDMSObject((EntityTypeCodeEnum)loEntity.EntityTypeCode);
							loPersist.PersistContext = moTrgDB;
							CLoadFromReplica loArgs = new CLoadFromReplica();
							loArgs.PersistContext  = moTrgDB;

							CPassThroughQuery lqQuery2 = new CPassThroughQuery();

							foreach(DataRow lrow in ldtbl.Rows)
							{
								// Each such row is deleted from the replica by primary key and
								// inserted afresh, replacing the whole row instead of calling
								// Update. The key value goes into the SQL as text.
								lqQuery2.SQL = " DELETE FROM " + loEntity.SchemaName
									+ " WHERE " + loEntity.SchemaName + "." + loEntity.Attributes.PrimaryKey.SchemaName 
									+ " = " + Convert.ToString(lrow[loEntity.Attributes.PrimaryKey.SchemaName]);
								
								loTrgCon.ExecuteNonQuery(lqQuery2);

								loArgs.Fields = lrow;
								loPersist.Load(loArgs);
								loPersist.Insert(false);
							}
						}
					}
				}
			}

			// child created
			foreach(CEntity loEntity in loEntities)
			{
				// Child entities follow the same create-then-modify steps, after all parent
				// entities are done.
				if(loEntity.IsChildEntity == true)
				{

					lqQuery.SQL = 
						" SELECT  " + loEntity.SchemaName + ".*,"
						+ 1 + " AS EventType,0 AS EditMask "
						+ " FROM " + loEntity.SchemaName
						+ " WHERE " + loEntity.SchemaName + ".CreatedDate >= " + loSrcCon.Adaptor().DBDateTime(ptTrgLastSyncOn) 
						+ " AND " + loEntity.SchemaName + ".CreatedDate < " + loSrcCon.Adaptor().DBDateTime(ltSrcDeleteIn);
		
					ldtbl = loSrcCon.Execute(lqQuery);

					if(ldtbl != null)
					{
						if(ldtbl.Rows.Count > 0)
						{
							loPersist = CreateDMSObject((EntityTypeCodeEnum)loEntity.EntityTypeCode);
							loPersist.PersistContext = moTrgDB;
							CLoadFromReplica loArgs = new CLoadFromReplica();
							loArgs.PersistContext  = moTrgDB;

							foreach(DataRow lrow in ldtbl.Rows)
							{
								loArgs.Fields = lrow;
								loPersist.Load(loArgs);
								loPersist.Insert(false);
							}
						}
					}
				
					
					///
					/// Modified values
					///
					lqQuery.SQL = 
						" SELECT  " + loEntity.SchemaName + ".*," 
						+ 2 + " AS EventType,0 AS EditMask "
						+ " FROM " + loEntity.SchemaName
						+ " WHERE " + loEntity.SchemaName + ".CreatedDate < " + loSrcCon.Adaptor().DBDateTime(ptTrgLastSyncOn)
						+ " AND " + loEntity.SchemaName + ".ModifiedDate BETWEEN " + loSrcCon.Adaptor().DBDateTime(ptTrgLastSyncOn) 
						+ " AND " + loSrcCon.Adaptor().DBDateTime(ltSrcDeleteIn);
		
					ldtbl = loSrcCon.Execute(lqQuery);

					if(ldtbl != null)
					{
						if(ldtbl.Rows.Count > 0)
						{
							loPersist = CreateDMSObject((EntityTypeCodeEnum)loEntity.EntityTypeCode);
							loPersist.PersistContext = moTrgDB;
							CLoadFromReplica loArgs = new CLoadFromReplica();
							loArgs.PersistContext  = moTrgDB;

							CPassThroughQuery lqQuery2 = new CPassThroughQuery();

							foreach(DataRow lrow in ldtbl.Rows)
							{
								lqQuery2.SQL = " DELETE FROM " + loEntity.SchemaName
									+ " WHERE " + loEntity.SchemaName + "." + loEntity.Attributes.PrimaryKey.SchemaName 
									+ " = " + Convert.ToString(lrow[loEntity.Attributes.PrimaryKey.SchemaName]);
								
								loTrgCon.ExecuteNonQuery(lqQuery2);

								loArgs.Fields = lrow;
								loPersist.Load(loArgs);
								loPersist.Insert(false);
							}
						}
					}
				}
			}

			//
			// Update Key Gen
			// 
			foreach(CEntity loEntity in loEntities)
			{
				// Key counters and the sync time are handled exactly as in SynchronizeDB.
				lqQuery.SQL = "SELECT LastAllocatedKey FROM tblKeyGen WHERE EntityTypeCode = " + loEntity.EntityTypeCode.ToString();

				liEntityID = Convert.ToInt32(loSrcCon.ExecuteScalar(lqQuery,"-1"));
				if(liEntityID != -1)
				{
					lqQuery.SQL = "UPDATE tblKeyGen SET LastAllocatedKey = " 
						+ liEntityID.ToString()
						+ " WHERE EntityTypeCode = " + loEntity.EntityTypeCode.ToString();
					loTrgCon.ExecuteNonQuery(lqQuery);
				}
			}

			lqQuery.SQL = " UPDATE tblDBList SET LastSynchronizedOn = "
				+ loSrcCon.Adaptor().DBDateTime(ltSrcDeleteIn)
				+ " WHERE tblDBList.DBGuid = " + loSrcCon.Adaptor().DBStringW(moTrgDB.GUID,false,255);
			
			loSrcCon.ExecuteNonQuery(lqQuery);
			// Target commits before source, matching the order in SynchronizeDB.
			loTrgCon.EndTrans(TransactionEnum.CommitTransaction);
			loSrcCon.EndTrans(TransactionEnum.CommitTransaction);

			return ltSrcDeleteIn;
		}

		/// <summary>
		/// Delete subsumed changes from replication log table; this will keep the size of the 
		/// log table at a manageable level.
		/// </summary>
		public void CompactReplicationLog()
		{
			///This functionality was added to assist any subsidiary databases to reclaim space.
			///As the client probably puts in a trigger to delete unused records from the tblreplicationlog
			///the client will have to implement a similar functionality on subordinate tables. As a result
			///The method has being left empty
		}
		
		/// <summary>
		/// Maps an entity type code to a new persist object of the matching record class; codes not
		/// listed return null.
		/// </summary>
		private IPersistData CreateDMSObject(EntityTypeCodeEnum plEntityTypeCode)
		{
			IPersistData	loPersist = null;

			switch(plEntityTypeCode)
			{
				case EntityTypeCodeEnum.ENT_SPECIAL_GROUP :
					loPersist = new CSpecialGroup();
					break;
				case EntityTypeCodeEnum.ENT_SECURITYLABEL :
					loPersist = new CSecurityLabel();
					break;
				case EntityTypeCodeEnum.ENT_USER :
					loPersist = new CUser();
					break;
				case EntityTypeCodeEnum.ENT_ADDRESS :
					loPersist = new CAddress();
					break;
				case EntityTypeCodeEnum.ENT_ROLE :
					loPersist = new CRole();
					break;
				case EntityTypeCodeEnum.ENT_GROUP:
					loPersist = new CGroup();
					break;
				case EntityTypeCodeEnum.ENT_USERAUDITIDENTITY:
					loPersist = new CUserAuditIdentity();
					break;
				case EntityTypeCodeEnum.ENT_ROLEPRIVILEGE:
					loPersist = new CRolePrivilege();
					break;
				case EntityTypeCodeEnum.ENT_SECUREENTITY:
					loPersist = new CSecureEntity();
					break;
				case EntityTypeCodeEnum.ENT_SECURITYLABELACE:
					loPersist = new CSecurityLabelAce();
					break;
				case EntityTypeCodeEnum.ENT_POLICY:
					loPersist = new CPolicy();
					break;
				case EntityTypeCodeEnum.ENT_USERGROUPLINK:
					loPersist = new CUserGroupLink();
					break;
				case EntityTypeCodeEnum.ENT_USERROLELINK:
					loPersist = new CUserRoleLink();
					break;
				case EntityTypeCodeEnum.ENT_ENTITYPRIVILEGELINK:
					loPersist = new CEntityPrivilegeLink();
					break;

				default:
					break;
			}
			return loPersist;
		}
	}
}
