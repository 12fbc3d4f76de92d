/*
 * Stores, deletes and loads job queue entries, their metadata and schedules through a shared
 * CMasterDB, and works out when a schedule should next run. The save and delete methods pick
 * between the persistence calls by the object's status, and the delete and status methods first
 * resolve a CEntityProxy into the real entity. The job update methods write single columns with
 * direct SQL instead of saving the whole object. NextOccurence turns a schedule into the runs of
 * its next due day. Occurences calls it over and over to list every run in a date range. The
 * MasterDB property must be set before any other member is used.
 */
using System;
using System.Data;
using dmsHelper;

namespace renvevex
{
	/// <summary>
	/// Every member works against moMasterDB, which is cast to IPersistContext, IDB or CMasterDB,
	/// so one master database instance serves as connection, persistence context and schema source.
	/// </summary>
	public class CSchedular
	{
		/// <summary>
		/// Set only through the MasterDB property; the constructor leaves it null, so calls made
		/// before the property is assigned have no context to work with.
		/// </summary>
		private CMasterDB moMasterDB;
		/// <summary>
		/// Entity metadata for the job queue type, looked up from the schema whenever a non-null
		/// database is assigned.
		/// </summary>
		private CEntity moJobQueueMetadata;

        /// <summary>
        /// Both fields start null; the caller supplies the database afterwards through MasterDB.
        /// </summary>
        public CSchedular()
        {
            this.moMasterDB = null;
            this.moJobQueueMetadata = null;
        }

        /// <summary>
        /// Assigning null keeps the previously cached moJobQueueMetadata, because the lookup runs
        /// only for a non-null value.
        /// </summary>
        public CMasterDB MasterDB
        {
            set
            {
                moMasterDB = value;
                if (moMasterDB != null)
                {
                    moJobQueueMetadata = moMasterDB.Schema.Entities.GetEntityByTypeCode((int)DMSEntityType.etJobQueue);
                }
            }
            get
            {
                return moMasterDB;
            }
        }
		#region Job
		/// <summary>
		/// New jobs get the persistence context attached before Insert; existing jobs go straight
		/// to Update and rely on the context they were loaded or first saved with. Returns the ID
		/// after the write, so a new job comes back with the ID the insert gave it.
		/// </summary>
		public int SaveJob(CJob poJob)
		{
			CAuthorizationManager loAuthManager = new CAuthorizationManager();
			IPersistData loPersist = (IPersistData)poJob;

			if(loPersist.Status == ObjectStatus.cnStatusNew)
			{
				loPersist.PersistContext = (IPersistContext)moMasterDB;
				loPersist.Insert(true);
			}
			else
			{
				loPersist.Update(true);
			}

			return System.Convert.ToInt32(loPersist.ID);
		}
		/// <summary>
		/// Accepts either a proxy, which is loaded from the database first, or a CJob. Any other
		/// entity, or one whose type code is not the job queue, throws the exception built from
		/// modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH). Returns true only when Delete left the object in the
		/// deleted status.
		/// </summary>
		public bool DeleteJob(IEntity poJob, string psReason)
		{

			bool lbReturn = false;
			IPersistData loPersist = null;

			if (poJob.EntityTypeCode != (long) DMSEntityType.etJobQueue)
			{
				throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			if (poJob is CEntityProxy)
			{
				loPersist = (IPersistData) ((CEntityProxy) poJob).GetEntity(moMasterDB);
			}
			else if( poJob is CJob )
			{
				loPersist = (IPersistData)poJob;
			}
			else 
			{
					throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
                }
            int llEntityID = Convert.ToInt32(loPersist.ID);
			loPersist.PersistContext = (IPersistContext)moMasterDB;
			loPersist.Delete();
			if(loPersist.Status == ObjectStatus.cnStatusDeleted)
			{
				lbReturn = true;
			}
			return lbReturn;
		}

		/// <summary>
		/// Returns a job repository tied to the master database, with the caller's query as its
		/// filter; RetriveJob uses the same setup with an ID query.
		/// </summary>
		public CJobQueue BulkRetriveJobs(IQuery poQuery)
		{
			CJobQueue loJobQueue = new CJobQueue();
			((IObjectRepository)loJobQueue).Init((IPersistContext)moMasterDB, DependencyTypeEnum.DependencyTypeNone, 0, true, "");
			((IObjectRepository)loJobQueue).Filter = poQuery;
			return loJobQueue;
		}

		/// <summary>
		/// Filters tblJobQueue on JobQueueID and takes the first item, so an unknown ID gives null
		/// rather than an exception.
		/// </summary>
		public CJob RetriveJob(int plJobQueueID)
		{
			CJob loReturn = null;

			CJobQueue loJobQueue = new CJobQueue();
			((IObjectRepository)loJobQueue).Init((IPersistContext)moMasterDB, DependencyTypeEnum.DependencyTypeNone, 0, true, "");
			((IObjectRepository)loJobQueue).Filter = (IQuery)moddmsHelper.QueryByIDEx((IDB)moMasterDB, plJobQueueID.ToString(), "tblJobQueue", "JobQueueID");

			if(loJobQueue.Count > 0)
			{
				loReturn = loJobQueue.Item(0);
			}
			else
			{
				loReturn = null;
			}

			return loReturn;
		}

		#endregion

		#region JobMetadata
		/// <summary>
		/// Same insert-or-update rule as SaveJob: only a new object gets the persistence context
		/// attached before the write.
		/// </summary>
		public int SaveJobMetadata(CJobMetadata poJobMetadata)
		{
			IPersistData loPersist = (IPersistData)poJobMetadata;

			if(loPersist.Status == ObjectStatus.cnStatusNew)
			{
				loPersist.PersistContext = (IPersistContext)moMasterDB;
				loPersist.Insert(true);
			}
			else
			{
				loPersist.Update(true);
			}

			return System.Convert.ToInt32(loPersist.ID);
		}

		/// <summary>
		/// Mirrors DeleteJob but demands the job queue metadata type code and a CJobMetadata or
		/// proxy.
		/// </summary>
		public bool DeleteJobMetadata(IEntity poJobMetadata, string psReason)
		{

			bool lbReturn = false;
			IPersistData loPersist = null;
            if (poJobMetadata.EntityTypeCode != (long)DMSEntityType.etJobQueueMetadata )
			{
                throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
            }
            if ( poJobMetadata is CEntityProxy)
			{
                loPersist = (IPersistData) ((CEntityProxy) poJobMetadata ).GetEntity(moMasterDB);
			}
			else if( poJobMetadata is CJobMetadata )
			{
                loPersist = (IPersistData)poJobMetadata;
			}
			else 
			{
					throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
                }
            int llEntityID = Convert.ToInt32(loPersist.ID);
			loPersist.PersistContext = (IPersistContext)moMasterDB;
			loPersist.Delete();
			if(loPersist.Status == ObjectStatus.cnStatusDeleted)
			{
				lbReturn = true;
			}
			return lbReturn;
		}

		/// <summary>
		/// Returns a metadata repository bound to the master database with the caller's filter
		/// applied.
		/// </summary>
		public CJobMetadataItems BulkRetriveJobMetadata(IQuery poQuery)
		{
			CJobMetadataItems loCJobMetadataItems = new CJobMetadataItems();
			((IObjectRepository)loCJobMetadataItems).Init( (IPersistContext)moMasterDB, DependencyTypeEnum.DependencyTypeNone, 0, true, "" );
			((IObjectRepository)loCJobMetadataItems).Filter = poQuery;
			return loCJobMetadataItems;
		}

        /// <summary>
        /// Looks the row up by JobMetadataID in tblJobMetadata; no match returns null.
        /// </summary>
        public CJobMetadata  RetriveJobMetadata(int plJobMetadataID)
		{
            CJobMetadata  loReturn = null;

			CJobMetadataItems loCJobMetadataItems = new CJobMetadataItems();
			((IObjectRepository)loCJobMetadataItems).Init( (IPersistContext)moMasterDB, DependencyTypeEnum.DependencyTypeNone, 0, true, "" );
			((IObjectRepository)loCJobMetadataItems).Filter = (IQuery)moddmsHelper.QueryByIDEx((IDB)moMasterDB,plJobMetadataID.ToString(), "tblJobMetadata", "JobMetadataID");

			if(loCJobMetadataItems.Count > 0)
			{
				loReturn = loCJobMetadataItems.Item(0);
			}
			else
			{
				loReturn = null;
			}

			return loReturn;
		}

		#endregion

		#region Schedule
		/// <summary>
		/// Insert for new schedules, Update otherwise; returns the schedule's ID as an int.
		/// </summary>
		public int SaveSchedule(CSchedule poSchedule)
		{
			IPersistData loPersist = (IPersistData)poSchedule;

			if(loPersist.Status == ObjectStatus.cnStatusNew)
			{
				loPersist.PersistContext = (IPersistContext)moMasterDB;
				loPersist.Insert(true);
			}
			else
			{
				loPersist.Update(true);
			}

			return System.Convert.ToInt32(loPersist.ID);
		}

		/// <summary>
		/// Mirrors DeleteJob for schedules, which must carry the job schedule type code.
		/// </summary>
		public bool DeleteSchedule(IEntity poSchedule, string psReason)
		{

			bool lbReturn = false;
			IPersistData loPersist = null;
			if (poSchedule.EntityTypeCode != (long) DMSEntityType.etJobSchedule)
			{
                throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			if (poSchedule is CEntityProxy)
			{
                loPersist = (IPersistData) ((CEntityProxy) poSchedule ).GetEntity(moMasterDB);
			}
			else if( poSchedule is CSchedule )
			{
                loPersist = (IPersistData)poSchedule;
			}
			else 
			{
					throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
                }
            int llEntityID = Convert.ToInt32(loPersist.ID);
			loPersist.PersistContext = (IPersistContext)moMasterDB;
			loPersist.Delete();
			if(loPersist.Status == ObjectStatus.cnStatusDeleted)
			{
				lbReturn = true;
			}
			return lbReturn;
		}

		/// <summary>
		/// Returns a schedule repository bound to the master database with the caller's filter
		/// applied.
		/// </summary>
		public CSchedules  BulkRetriveSchedule(IQuery poQuery)
		{
            CSchedules  loSchedule = new CSchedules ();
			((IObjectRepository)loSchedule).Init( (IPersistContext)moMasterDB, DependencyTypeEnum.DependencyTypeNone, 0, true, "" );
			((IObjectRepository)loSchedule).Filter = poQuery;
			return loSchedule;
		}

        /// <summary>
        /// Looks the schedule up by ScheduleID in tblSchedule and returns the first match or null.
        /// </summary>
        public CSchedule  RetriveSchedule(int plScheduleID)
		{
            CSchedule  loReturn = null;

            CSchedules  loSchedule = new CSchedules ();
			((IObjectRepository)loSchedule).Init( (IPersistContext)moMasterDB, DependencyTypeEnum.DependencyTypeNone, 0, true, "" );
			((IObjectRepository)loSchedule).Filter = (IQuery)moddmsHelper.QueryByIDEx((IDB)moMasterDB, plScheduleID.ToString(), "tblSchedule", "ScheduleID");

			if(loSchedule.Count > 0)
			{
				loReturn = loSchedule.Item(0);
			}
			else
			{
				loReturn = null;
			}

			return loReturn;
		}

		#endregion

		#region Custom

		/// <summary>
		/// Writes the status column directly with an UPDATE keyed on the job's OID. The in-memory
		/// job is not saved. Always returns true once the statement has run.
		/// </summary>
		public bool SetJobStatus(IEntity poJob, JobStatusEnum peJobStatus)
		{
            CJob loTmpJob = null;
			IPersistContext loConnection = moMasterDB;

			if (poJob.EntityTypeCode != (long) DMSEntityType.etJobQueue)
			{
                throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			if (poJob is CEntityProxy)
			{
                loTmpJob = (CJob)((CEntityProxy)poJob).GetEntity((IDB)loConnection);
			}
			else if( poJob is CJob )
			{
                loTmpJob = (CJob)poJob;
			}
			else 
			{
					throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
                }
            CPassThroughQuery loQuery = new CPassThroughQuery();
			// An error status also adds one to FailureCount and clears LastErrorDetails;
			// SetJobErrorDetails is the call that records an error together with its text.
			if (peJobStatus == JobStatusEnum.jsError)
			{
				loQuery.SQL = "UPDATE tblJobQueue SET FailureCount = FailureCount + 1, LastErrorDetails = NULL, JobStatus = " + (int)peJobStatus + ", ModifiedDate = " + loConnection.Adaptor().DBDateTime(modDateTime.UTCNow()) + " WHERE JobQueueID = " + loTmpJob.OID;
			}
			else
			{
				// Every update also stamps ModifiedDate with the current UTC time, formatted by
				// the adaptor's DBDateTime.
				loQuery.SQL = "UPDATE tblJobQueue SET JobStatus = " + (int)peJobStatus + ", ModifiedDate = " + loConnection.Adaptor().DBDateTime(modDateTime.UTCNow()) + " WHERE JobQueueID = " + loTmpJob.OID;
			}
			loConnection.ExecuteNonQuery((IQuery)loQuery);
			return true;
		}

		/// <summary>
		/// Stores both the numeric state and its label; the label goes into the SQL through the
		/// adaptor's DBStringW.
		/// </summary>
		public bool SetJobState(IEntity poJob, int plJobStateValue, string psJobStateLabel)
		{
            CJob loTmpJob = null;
			IPersistContext loConnection = moMasterDB;

			if (poJob.EntityTypeCode != (long) DMSEntityType.etJobQueue)
			{
                throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			if (poJob is CEntityProxy)
			{
                loTmpJob = (CJob)((CEntityProxy)poJob).GetEntity((IDB)loConnection);
			}
			else if( poJob is CJob )
			{
                loTmpJob = (CJob)poJob;
			}
			else 
			{
					throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
                }
            CPassThroughQuery loQuery = new CPassThroughQuery();
			loQuery.SQL = "UPDATE tblJobQueue SET JobState = " + plJobStateValue + ",JobStateName = " + loConnection.Adaptor().DBStringW(psJobStateLabel, false, 255) + ", ModifiedDate = " + loConnection.Adaptor().DBDateTime(modDateTime.UTCNow()) + " WHERE JobQueueID = " + loTmpJob.OID;

			loConnection.ExecuteNonQuery((IQuery)loQuery);
			return true;
		}

		/// <summary>
		/// Only Priority and ModifiedDate change; status and failure count are left as they are.
		/// </summary>
		public bool SetJobPriority(IEntity poJob, JobPriorityEnum peJobPriority)
		{
            CJob loTmpJob = null;
			IPersistContext loConnection = moMasterDB;

			if (poJob.EntityTypeCode != (long) DMSEntityType.etJobQueue)
			{
                throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			if (poJob is CEntityProxy)
			{
                loTmpJob = (CJob)((CEntityProxy)poJob).GetEntity((IDB)loConnection);
			}
			else if( poJob is CJob )
			{
                loTmpJob = (CJob)poJob;
			}
			else 
			{
					throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
                }
            CPassThroughQuery loQuery = new CPassThroughQuery();
			loQuery.SQL = "UPDATE tblJobQueue SET Priority = " + (int)peJobPriority + ", ModifiedDate = " + loConnection.Adaptor().DBDateTime(modDateTime.UTCNow()) + " WHERE JobQueueID = " + loTmpJob.OID;
			loConnection.ExecuteNonQuery((IQuery)loQuery);
			return true;
		}

		/// <summary>
		/// Sets the error status, adds one to FailureCount and stores the error text, all in one
		/// UPDATE.
		/// </summary>
		public bool SetJobErrorDetails(IEntity poJob, string psErrorDetails)
		{
            CJob loTmpJob = null;
			IPersistContext loConnection = moMasterDB;

			if (poJob.EntityTypeCode != (long) DMSEntityType.etJobQueue)
			{
                throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			if (poJob is CEntityProxy)
			{
                loTmpJob = (CJob)((CEntityProxy)poJob).GetEntity((IDB)loConnection);
			}
			else if( poJob is CJob )
			{
                loTmpJob = (CJob)poJob;
			}
			else 
			{
					throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
                }
            CPassThroughQuery loQuery = new CPassThroughQuery();
			loQuery.SQL = "UPDATE tblJobQueue SET JobStatus = " + (int)JobStatusEnum.jsError + ", FailureCount = FailureCount + 1, LastErrorDetails = " + loConnection.Adaptor().DBStringW(psErrorDetails, true, 255) + ", ModifiedDate = " + loConnection.Adaptor().DBDateTime(modDateTime.UTCNow()) + " WHERE JobQueueID = " + loTmpJob.OID;
			loConnection.ExecuteNonQuery((IQuery)loQuery);
			return true;
		}

        /// <summary>
        /// Checks tblJobQueue for a job created from this schedule at exactly the event's date and
        /// time. StartDate must match exactly, so a row a second off counts as no match.
        /// </summary>
        public bool OccurenceExist(IEntity poSchedule, CCalanderEvent poCalanderEvent)
		{
            if (poSchedule.EntityTypeCode != (long) DMSEntityType.etJobSchedule)
			{
                throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
            CPassThroughQuery loQuery = new CPassThroughQuery();
			IPersistContext loConnection = moMasterDB;
            loQuery.SQL = "SELECT 1 FROM tblJobQueue WHERE EXISTS (SELECT JobQueueID FROM tblJobQueue WHERE ScheduleIDMask = " + poSchedule.EntityID + " AND StartDate = " + loConnection.Adaptor().DBDateTime(poCalanderEvent.EventDate) + ")";
			// Only a scalar of "1" counts as a match; any other result, including the "0" passed
			// as the second argument, yields false.
			return (loConnection.ExecuteScalar((IQuery)loQuery, "0") == "1");
		}

        /// <summary>
        /// Returns the runs of the first due day on or after ptStartDate. Each schedule type first
        /// moves ltAdjBeginDate to that day's date. The shared tail then adds the repetitions
        /// within the day. If that yields nothing, the method may call itself from the following
        /// day.
        /// </summary>
        public CCalanderEvents  NextOccurence(IEntity poSchedule, DateTime ptStartDate)
		{
            CCalanderEvents  loReturn = null;
			bool lbExducive = false;
			int lnStartIndex = 0;
			int lnOccurenceOffSet = 0;
			int lnElaspeTime = 0;
			CSchedule loSchedule = null;
			int lnPowBackup = 0;
			int lnDayOffsetTemp = 0;
			int lnDayOffset = 0;
			int lnWeekPowBackup = 0;
			int lnMonthDayPattern = 0;
			// DateTime.FromOADate(0), the OLE Automation base date, serves as the "no date yet"
			// value that later comparisons test for.
			DateTime ltNextAdjStartDate = DateTime.FromOADate(0);
			int lnNoOfMonths = 0;
			DateTime ltAdjustToFirstWeekDate = DateTime.FromOADate(0);
			DateTime ltAdjStartDate = DateTime.FromOADate(0);
			DateTime ltAdjBeginDate = DateTime.FromOADate(0);
			DateTime ltCurrentDayTemp = DateTime.FromOADate(0);
			IPersistContext loConnection = this.moMasterDB;

            if (poSchedule.EntityTypeCode != (long) DMSEntityType.etJobSchedule)
			{
                throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
            }
            if ( poSchedule is CEntityProxy)
			{
                loSchedule = (CSchedule) ((CEntityProxy) poSchedule).GetEntity((CMasterDB)loConnection);
			}
			else if( poSchedule is CSchedule )
			{
                loSchedule = (CSchedule)poSchedule;
			}
			else 
			{
					throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
            }
            // An inactive schedule gives an empty list rather than an exception.
            loReturn = new CCalanderEvents();

			if(!loSchedule.IsActive)
				return loReturn;

			int lnDay = 0, lnDayByDOW = 0;
			int lnDayBitPattern = 0;
			int lnFifthWeekDays = 0;
			int lnWeekCount = 0;
			int lnFirstDay = 0;
            DateTime ltLastOccurenceDate = new DateTime();

			// For the weekly and monthly types, a zero DaysOfOccurence or a schedule already past
			// its end date skips the date calculation. ltAdjBeginDate then keeps the base date.
			ScheduleTypeEnum lnScheduleType = (ScheduleTypeEnum)loSchedule.ScheduleType.Value;

			// Check whether initial calculation have to be done based on the schedule type
			if (lnScheduleType == ScheduleTypeEnum.stOneTime)
			{
				//If start time is not before the provided one then return the occurence without any calculations
				if(loSchedule.ScheduleStartDate >= ptStartDate)
				{
					// A one-time schedule yields at most its own start date and never reaches the
					// repetition or UTC-now checks below.
					CCalanderEvent loCalanderEvent = new CCalanderEvent();
					loCalanderEvent.EventDate = loSchedule.ScheduleStartDate;
					loReturn.Add(loCalanderEvent);
				}
				return loReturn;
			}

			// When ptStartDate is at or past ScheduleEndDate on an expiring schedule, no date is
			// worked out here.
			if (lnScheduleType == ScheduleTypeEnum.stDaily)
			{
				// If the schedule is not having expiry date or if the eneding date is greater than the starting date requested, calculation can proceed
				if(!loSchedule.ScheduleExpires || ptStartDate < loSchedule.ScheduleEndDate)
				{

					//In case of daily occurences the query is quite striaght forward
					lnElaspeTime = 0;
					// As for the weekly type, runs before the requested time are not wanted.
					ltAdjStartDate = ptStartDate;
					//Check whether the start date of the schedule is less than the requested date then only find the different in days otherwise assume the different as 0 days.
					if (loSchedule.ScheduleStartDate < ptStartDate)
					{
						// Whole days only, because the cast to int drops the fraction; 7.25 days
						// counts as 7.
						lnElaspeTime = (int)(ptStartDate.Subtract (loSchedule.ScheduleStartDate).TotalDays);
					}
					// Example: start 1 Jan 00:00, interval 3, request 8 Jan 06:00. Elapsed is 7,
					// and 7 % 3 = 1, so the offset is 3 - 1 + 7 = 9 and the date is 10 Jan. An
					// OccurenceInterval of 0 makes the modulo throw DivideByZeroException.
					if(lnElaspeTime % loSchedule.OccurenceInterval == 0)
					{
						//If the different in days falls on a occurence day then work with the same offset
						lnOccurenceOffSet = lnElaspeTime;
					}
					else
					{
						//If the different in days does not falls on a occurence day then add extra days needed to make a occurence
						lnOccurenceOffSet = loSchedule.OccurenceInterval - (lnElaspeTime % loSchedule.OccurenceInterval);
						lnOccurenceOffSet = lnOccurenceOffSet + lnElaspeTime;
					}
					// The offset is counted from the schedule's own start, so every run keeps the
					// start's time of day.
					ltAdjBeginDate = loSchedule.ScheduleStartDate.AddDays(lnOccurenceOffSet);
				}
			}
			else if (lnScheduleType == ScheduleTypeEnum.stWeekly)
			{
				if((!loSchedule.ScheduleExpires ||ptStartDate < loSchedule.ScheduleEndDate) && loSchedule.DaysOfOccurence != 0)
				{
					//In case of weekly occurences the query is quite striaght forward
					lnElaspeTime = 0;
					//Check whether the start date of the schedule is less than the requested date then only find the different in days otherwise assume the different as 0 days.
					if (loSchedule.ScheduleStartDate >= ptStartDate)
					{
						// ltAdjStartDate is the later of the schedule start and the requested
						// date; runs before it are not wanted.
						ltAdjStartDate = loSchedule.ScheduleStartDate;
					}
					else
					{
						ltAdjStartDate = ptStartDate;
					}
					// Both lines measure from the same anchor, the schedule start moved back by
					// (DayOfWeek - 1) weeks. Subtracting lnStartIndex therefore leaves the whole
					// weeks from the schedule start to ltAdjStartDate. Example: a Wednesday start
					// gives an anchor two weeks earlier and lnStartIndex 2; a date 10 days after
					// the start gives 24 / 7 = 3, and 3 - 2 = 1 week.
					lnStartIndex = (int)(loSchedule.ScheduleStartDate.Subtract(System.Threading.Thread.CurrentThread.CurrentCulture.Calendar.AddWeeks(loSchedule.ScheduleStartDate, -1 * (int)loSchedule.ScheduleStartDate.DayOfWeek + 1)).TotalDays) / 7;
					lnElaspeTime = (int)(ltAdjStartDate.Subtract(System.Threading.Thread.CurrentThread.CurrentCulture.Calendar.AddWeeks(loSchedule.ScheduleStartDate, -1 * (int)loSchedule.ScheduleStartDate.DayOfWeek + 1)).TotalDays) / 7 - lnStartIndex;

					// A week that is a multiple of OccurenceInterval from the start is an active
					// week, so it is searched for a selected day on or after ltAdjStartDate.
					if(lnElaspeTime % loSchedule.OccurenceInterval == 0)
					{
						//If the different in days falls on a occurence day then work with the same offset
						lnOccurenceOffSet = lnElaspeTime;
						// Moves to the active week and then back to its Monday (DayOfWeek Monday
						// is 1), where the day scan below begins.
						ltAdjBeginDate = System.Threading.Thread.CurrentThread.CurrentCulture.Calendar.AddWeeks(loSchedule.ScheduleStartDate, lnOccurenceOffSet);
						ltAdjBeginDate = System.Threading.Thread.CurrentThread.CurrentCulture.Calendar.AddDays(ltAdjBeginDate, -1 * (int)ltAdjBeginDate.DayOfWeek + 1);
						lnDay = 0;
						lnWeekPowBackup = 0;
						// Each ternary gives -1 (all bits set) or 0, so the AND is non-zero only
						// when DaysOfOccurence is non-zero, ltAdjStartDate is not a Sunday, and it
						// lies after both the schedule start and the week's Monday. Then the scan
						// starts at ltAdjStartDate's own day.
						if((loSchedule.DaysOfOccurence & ((int)Math.Pow(2, (int)ltAdjStartDate.DayOfWeek) - 1 != 0 ? -1 : 0) & (ltAdjStartDate > loSchedule.ScheduleStartDate ? -1 : 0) & (ltAdjStartDate > ltAdjBeginDate ? -1 : 0)) != 0)
						{
							lnDay = (int)ltAdjStartDate.DayOfWeek - 1;
							lnWeekPowBackup = lnDay;
							ltAdjBeginDate = ltAdjBeginDate.AddDays(lnWeekPowBackup);
							lnWeekPowBackup = 0;
						}
						// Bit k of DaysOfOccurence stands for the weekday passed elsewhere as
						// (DayOfWeek)(k + 1). lnWeekPowBackup collects the days walked since the
						// date was last moved, so ltAdjBeginDate jumps only onto selected days.
						lnDayBitPattern = (int)Math.Pow(2, lnDay);
						// Stops at the first selected day that is not before ltAdjStartDate, or
						// after index 6.
						while(!((ltAdjStartDate <= ltAdjBeginDate) && (loSchedule.DaysOfOccurence & lnDayBitPattern) != 0) && lnDay < 7)
						{
							lnDay = lnDay + 1;
							lnWeekPowBackup = lnWeekPowBackup + 1;
							lnDayBitPattern = (int)Math.Pow(2, lnDay);
							if(lnDay < 7 && ((loSchedule.DaysOfOccurence & lnDayBitPattern) == lnDayBitPattern))
							{
								ltAdjBeginDate = ltAdjBeginDate.AddDays(lnWeekPowBackup);
								lnWeekPowBackup = 0;
							}
						}
						// When the scan ended on an unselected bit, no selected day remains in
						// this week, and the next active week is used instead.
						lbExducive = (loSchedule.DaysOfOccurence & lnDayBitPattern) == 0;
					}
					else
					{
						// The requested week is not an active week, so the search goes straight to
						// the next one.
						lbExducive = true;
					}
					// Example: interval 2 and elapsed 1 give an offset of 2 - 1 + 1 = 2 weeks.
					// Elapsed 2 with no day left in its week gives 2 - 0 + 2 = 4 weeks.
					if(lbExducive)
					{
						//If the different in days does not falls on a occurence day then add extra days needed to make a occurence
						lnOccurenceOffSet = loSchedule.OccurenceInterval - (lnElaspeTime % loSchedule.OccurenceInterval);
						lnOccurenceOffSet = lnOccurenceOffSet + lnElaspeTime;
						ltAdjBeginDate = System.Threading.Thread.CurrentThread.CurrentCulture.Calendar.AddWeeks(loSchedule.ScheduleStartDate, lnOccurenceOffSet);
						ltAdjBeginDate = ltAdjBeginDate.AddDays(-1 * (int)ltAdjBeginDate.DayOfWeek + 1);
						lnDay = 0;
						lnWeekPowBackup = 0;
						// Same start-day test and scan as the active-week case, applied to the
						// next active week.
						if((loSchedule.DaysOfOccurence & ((int)Math.Pow(2, (int)ltAdjStartDate.DayOfWeek) - 1 != 0 ? -1 : 0) & (ltAdjStartDate > loSchedule.ScheduleStartDate ? -1 : 0) & (ltAdjStartDate > ltAdjBeginDate ? -1 : 0)) != 0)
						{
							lnDay = (int)ltAdjStartDate.DayOfWeek - 1;
							lnWeekPowBackup = lnDay;
							ltAdjBeginDate = ltAdjBeginDate.AddDays(lnWeekPowBackup);
							lnWeekPowBackup = 0;
						}
						lnDayBitPattern = (int)Math.Pow(2, lnDay);
						while(!((ltAdjStartDate <= ltAdjBeginDate) && (loSchedule.DaysOfOccurence & lnDayBitPattern) != 0) && lnDay < 7)
						{
							lnDay = lnDay + 1;
							lnWeekPowBackup = lnWeekPowBackup + 1;
							lnDayBitPattern = (int)Math.Pow(2, lnDay);
							if(lnDay < 7 && ((loSchedule.DaysOfOccurence & lnDayBitPattern) == lnDayBitPattern))
							{
								ltAdjBeginDate = ltAdjBeginDate.AddDays(lnWeekPowBackup);
								lnWeekPowBackup = 0;
							}
						}
					}
				}
			}
			else if(lnScheduleType == ScheduleTypeEnum.MonthlyByDay)
			{
				// Same test as the weekly case: an expired schedule or an empty day pattern skips
				// the calculation.
				if((!loSchedule.ScheduleExpires||ptStartDate < loSchedule.ScheduleEndDate) && loSchedule.DaysOfOccurence != 0)
				{
					//In case of Montly by day occurences the query is quite striaght forward
					lnElaspeTime = 0;
					//Check whether the start date of the schedule is less than the requested date then only find the different in days otherwise assume the different as 0 days.
					if (loSchedule.ScheduleStartDate >= ptStartDate)
					{
						ltAdjStartDate = loSchedule.ScheduleStartDate;
					}
					else
					{
						ltAdjStartDate = ptStartDate;
					}
					// Months are counted between first-of-month dates, so the day of the month
					// does not affect the count.
					ltAdjBeginDate = new DateTime((loSchedule.ScheduleStartDate.Year), loSchedule.ScheduleStartDate.Month, 1);        
					ltNextAdjStartDate = new DateTime(ltAdjStartDate.Year, ltAdjStartDate.Month, 1);
					// Example: schedule start March 2023, ltAdjStartDate January 2024, giving 1 -
					// 3 + 12 * 1 = 10 months. With interval 3, 10 % 3 = 1, so the next active
					// month is 12 months on, March 2024.
					lnNoOfMonths = ltNextAdjStartDate.Month - ltAdjBeginDate.Month + 12 * (ltNextAdjStartDate.Year - ltAdjBeginDate.Year);
					if(lnNoOfMonths % loSchedule.OccurenceInterval == 0)
					{
						//If the different in months falls on a occurence months then work with the same offset
						lnOccurenceOffSet = lnNoOfMonths;
						ltNextAdjStartDate = new DateTime(loSchedule.ScheduleStartDate.Year, loSchedule.ScheduleStartDate.Month, 1);
						ltAdjBeginDate = ltNextAdjStartDate.AddMonths(lnOccurenceOffSet);
						lnDay = 0;
						lnWeekPowBackup = 0;
						// Bit n - 1 selects day n of the month. The sign bit (int.MinValue) adds
						// the bit for the month's last day, which is bit 29 in a 30-day month.
						if((loSchedule.DaysOfOccurence & int.MinValue) == 0)
						{
							lnMonthDayPattern = loSchedule.DaysOfOccurence;
						}
						else
						{
							lnMonthDayPattern = loSchedule.DaysOfOccurence | (int)Math.Pow(2, (modDateTime.DaysInMonth(ltAdjBeginDate) - 1));
						}
						// As in the weekly case, the all-bits masks let the scan begin at
						// ltAdjStartDate's day only when it lies after both the schedule start and
						// the month's first day.
						if((loSchedule.DaysOfOccurence & ((int)Math.Pow(2, ltAdjStartDate.Day) - 1 != 0 ? -1 : 0) & (ltAdjStartDate > loSchedule.ScheduleStartDate ? -1 : 0) & (ltAdjStartDate > ltAdjBeginDate ? -1 : 0)) != 0)
						{
							lnDay = ltAdjStartDate.Day - 1;
							lnWeekPowBackup = lnDay;
							ltAdjBeginDate = ltAdjBeginDate.AddDays(lnWeekPowBackup);
							lnWeekPowBackup = 0;
						}
						lnDayBitPattern = (int)Math.Pow(2, lnDay);
						// Unlike the weekly scan, this one needs ltAdjBeginDate to be strictly
						// after ltAdjStartDate, and it is bounded by the month's length instead of
						// 7.
						while(!((ltAdjStartDate < ltAdjBeginDate) && (lnMonthDayPattern & lnDayBitPattern) != 0) && lnDay < modDateTime.DaysInMonth(ltAdjBeginDate))
						{
							lnDay = lnDay + 1;
							lnWeekPowBackup = lnWeekPowBackup + 1;
							if(lnDay < modDateTime.DaysInMonth(ltAdjBeginDate))
							{
								lnDayBitPattern = (int)Math.Pow(2, lnDay);
								if((lnMonthDayPattern & lnDayBitPattern) == lnDayBitPattern)
								{
									ltAdjBeginDate = ltAdjBeginDate.AddDays(lnWeekPowBackup);
									lnWeekPowBackup = 0;
								}
							}
						}
						// No further selected day in this month, either because the last bit
						// looked at is unselected or because the scan reached the month's end.
						lbExducive = (lnMonthDayPattern & lnDayBitPattern) == 0 || lnDay >= modDateTime.DaysInMonth(ltAdjBeginDate);
					}
					else
					{
						lbExducive = true;
					}
					// Example: 10 months elapsed with interval 3 gives 3 - 1 + 10 = 12 months. An
					// active month with no day left moves a full interval ahead.
					if(lbExducive)
					{
						//If the different in days does not falls on a occurence day then add extra days needed to make a occurence
						lnOccurenceOffSet = loSchedule.OccurenceInterval - (lnNoOfMonths % loSchedule.OccurenceInterval);
						lnOccurenceOffSet = lnOccurenceOffSet + lnNoOfMonths;
						ltNextAdjStartDate = new DateTime(loSchedule.ScheduleStartDate.Year, loSchedule.ScheduleStartDate.Month, 1);
						ltAdjBeginDate = ltNextAdjStartDate.AddMonths(lnOccurenceOffSet);
						lnDay = 0;
						lnWeekPowBackup = 0;
						if((loSchedule.DaysOfOccurence & int.MinValue) == 0)
						{
							lnMonthDayPattern = loSchedule.DaysOfOccurence;
						}
						else
						{
							lnMonthDayPattern = loSchedule.DaysOfOccurence | (int)Math.Pow(2, (modDateTime.DaysInMonth(ltAdjBeginDate) - 1));
						}
						if((loSchedule.DaysOfOccurence & ((int)Math.Pow(2, ltAdjStartDate.Day) - 1 != 0 ? -1 : 0) & (ltAdjStartDate > loSchedule.ScheduleStartDate ? -1 : 0) & (ltAdjStartDate > ltAdjBeginDate ? -1 : 0)) != 0)
						{
							lnDay = ltAdjStartDate.Day - 1;
							lnWeekPowBackup = lnDay;
							ltAdjBeginDate = ltAdjBeginDate.AddDays(lnWeekPowBackup);
							lnWeekPowBackup = 0;
						}
						lnDayBitPattern = (int)Math.Pow(2, lnDay);
						while(!((ltAdjStartDate < ltAdjBeginDate) && (lnMonthDayPattern & lnDayBitPattern) != 0) && lnDay < modDateTime.DaysInMonth(ltAdjBeginDate))
						{
							lnDay = lnDay + 1;
							lnWeekPowBackup = lnWeekPowBackup + 1;
							if(lnDay < modDateTime.DaysInMonth(ltAdjBeginDate))
							{
								lnDayBitPattern = (int)Math.Pow(2, lnDay);
								if((lnMonthDayPattern & lnDayBitPattern) == lnDayBitPattern)
								{
									ltAdjBeginDate = ltAdjBeginDate.AddDays(lnWeekPowBackup);
									lnWeekPowBackup = 0;
								}
							}
						}
					}
				}
			}
			else if(lnScheduleType == ScheduleTypeEnum.MonthlyByDOW)
			{
				// For this type, bits 0 to 6 pick weekdays and bits 8 to 11 pick the first to
				// fourth week. Bit 12 picks the final week.
				if(!loSchedule.ScheduleExpires || ptStartDate < loSchedule.ScheduleEndDate)
				{
					if(loSchedule.DaysOfOccurence != 0)
					{
						//In case of monthly by day of week occurences the query is quite striaght forward
						lnElaspeTime = 0;
						//Check whether the start date of the schedule is less than the requested date then only find the different in days otherwise assume the different as 0 days.
						if (loSchedule.ScheduleStartDate >= ptStartDate)
						{
							ltAdjStartDate = loSchedule.ScheduleStartDate;
						}
						else
						{
							ltAdjStartDate = ptStartDate;
						}
						// The month count works as in the by-day case and decides whether
						// ltAdjStartDate's month is an active one.
						ltAdjBeginDate = new DateTime((loSchedule.ScheduleStartDate.Year), loSchedule.ScheduleStartDate.Month, 1);        
						ltNextAdjStartDate = new DateTime(ltAdjStartDate.Year, ltAdjStartDate.Month, 1);
						lnNoOfMonths = ltNextAdjStartDate.Month - ltAdjBeginDate.Month + 12 * (ltNextAdjStartDate.Year - ltAdjBeginDate.Year);
						// Reset to the base date so that nothing from an earlier pass reads as a
						// found run.
						ltAdjustToFirstWeekDate = DateTime.FromOADate(0);
						if(lnNoOfMonths % loSchedule.OccurenceInterval == 0)
						{
							//If the different in months falls on a occurence months then work with the same offset
							lnOccurenceOffSet = lnNoOfMonths;
							ltNextAdjStartDate = new DateTime(loSchedule.ScheduleStartDate.Year, loSchedule.ScheduleStartDate.Month, 1);
							ltAdjBeginDate = ltNextAdjStartDate.AddMonths(lnOccurenceOffSet);
							// lnFirstDay is the index, in this type's weekday bits, of the month's
							// first day, so each scan starts at that weekday.
							lnFirstDay = (int)ltAdjBeginDate.DayOfWeek - 1;
							lnFifthWeekDays = 0;
							lnDayBitPattern = loSchedule.DaysOfOccurence;
							lnDayOffsetTemp = 8;
							lnDayOffset = 0;
							lnDay = 0;
							// The final-week bit is 2 to the power (8 + 4), that is bit 12. When
							// it is set, lnFifthWeekDays records the selected weekdays that occur
							// five times this month, and five week ordinals are scanned instead of
							// four.
							lnDayByDOW = (int)Math.Pow(2, (lnDayOffsetTemp + 4));
							if((lnDayBitPattern & lnDayByDOW) != 0)
							{
								for(; lnDay < 7; lnDay++)
								{
									lnDayByDOW = (int)Math.Pow(2, (lnDay));
									if(((lnDayBitPattern & lnDayByDOW) != 0) && (modDateTime.CountDOWInMonth(ltAdjBeginDate, (DayOfWeek)(lnDay + 1)) > 4))
									{
										lnFifthWeekDays = lnFifthWeekDays | lnDayByDOW;
									}
								}
								lnWeekCount = 5;
							}
							else
							{
								lnWeekCount = 4;
							}
							lnDay = lnFirstDay;
							ltCurrentDayTemp = DateTime.FromOADate(0);
							// ltCurrentDayTemp starts at the base date, which is earlier than any
							// real start, so the loop runs until a run after ltAdjStartDate is
							// found or the ordinals run out. Week ordinal i is tested against bit
							// i + 8.
							for(lnPowBackup = 0; ltAdjStartDate >= ltCurrentDayTemp && lnPowBackup < lnWeekCount; lnPowBackup++)
							{
								lnDayByDOW = Convert.ToInt32(Math.Pow(2, (lnPowBackup + lnDayOffsetTemp)));
								if((lnDayBitPattern & lnDayByDOW) != 0)
								{
									lnDayOffset = 0;
									lnDay = lnFirstDay;
									// For the final week, a weekday with five occurrences uses its
									// fifth date and any other selected weekday its fourth. The
									// result is the earliest such date not before ltAdjStartDate.
									if(lnPowBackup == 4)
									{
										ltAdjustToFirstWeekDate = DateTime.FromOADate(0);
										// The whole week is scanned here, unlike the early-exit
										// loop used for the first four weeks, because the earliest
										// candidate has to be picked.
										for(; lnDayOffset < 7; lnDayOffset++)
										{
											lnDayByDOW = (int)Math.Pow(2, lnDay);
											if((lnFifthWeekDays & lnDayByDOW) != 0)
											{
												ltAdjustToFirstWeekDate = modDateTime.NthDOWOfMonth(ltAdjBeginDate, (DayOfWeek)(lnDay + 1), lnPowBackup + 1);
											}
											else if((lnDayBitPattern & lnDayByDOW) != 0)
											{
												ltAdjustToFirstWeekDate = modDateTime.NthDOWOfMonth(ltAdjBeginDate, (DayOfWeek)(lnDay + 1), lnPowBackup);
											}
											if(ltAdjStartDate <= ltAdjustToFirstWeekDate)
											{
												if(ltCurrentDayTemp == DateTime.FromOADate(0) || ltAdjustToFirstWeekDate < ltCurrentDayTemp)
												{
													ltCurrentDayTemp = ltAdjustToFirstWeekDate;
												}
											}
											lnDay = lnDay + 1;
											lnDay %= 6;
										}
									}
									else
									{
										// For weeks one to four, weekdays are tried from the
										// month's first weekday. The loop stops once the nth
										// occurrence of a selected weekday passes ltAdjStartDate.
										while(ltAdjStartDate >= ltCurrentDayTemp && lnDayOffset < 7)
										{
											lnDayByDOW = (int)Math.Pow(2, lnDay);
											if((lnDayBitPattern & lnDayByDOW) != 0)
											{
												ltCurrentDayTemp = modDateTime.NthDOWOfMonth(ltAdjBeginDate, (DayOfWeek)(lnDay + 1), lnPowBackup + 1);
											}
											lnDay = lnDay + 1;
											lnDay %= 6;
											lnDayOffset = lnDayOffset + 1;
										}
									}
								}
							}
							// A found date becomes the day to run. If none was found, the next
							// active month is tried.
							if(ltCurrentDayTemp != DateTime.FromOADate(0))
							{
								ltAdjBeginDate = ltCurrentDayTemp;
								lbExducive = false;
							}
							else
							{
								lbExducive = true;
							}
						}
						else
						{
							lbExducive = true;
						}
						// Example: with 4 months elapsed and interval 3, the offset is 3 - 1 + 4 =
						// 6 months from the schedule's first month.
						if(lbExducive)
						{
							//If the different in days does not falls on a occurence day then add 
							//extra days needed to make a occurence
							lnDayOffset = loSchedule.OccurenceInterval - (lnNoOfMonths % loSchedule.OccurenceInterval);
							lnDayOffset = lnDayOffset + lnNoOfMonths;
							ltNextAdjStartDate = new DateTime(loSchedule.ScheduleStartDate.Year, loSchedule.ScheduleStartDate.Month, 1);
							ltAdjBeginDate = ltNextAdjStartDate.AddMonths(lnDayOffset);
							// Setting ltAdjStartDate to the month's first day lets the first
							// matching weekday of the new month qualify.
							ltAdjStartDate = ltAdjBeginDate;
							lnFirstDay = (int)ltAdjBeginDate.DayOfWeek - 1;
							lnFifthWeekDays = 0;
							lnDayBitPattern = loSchedule.DaysOfOccurence;
							lnDayOffsetTemp = 8;
							lnDayOffset = 0;
							lnDay = 0;
							lnDayByDOW = (int)Math.Pow(2, (lnDayOffsetTemp + 4));
							if((lnDayBitPattern & lnDayByDOW) != 0)
							{
								for(; lnDay < 7; lnDay++)
								{
									lnDayByDOW = (int)Math.Pow(2, (lnDay));
									if(((lnDayBitPattern & lnDayByDOW) != 0) && (modDateTime.CountDOWInMonth(ltAdjBeginDate, (DayOfWeek)(lnDay + 1)) > 4))
									{
										lnFifthWeekDays = lnFifthWeekDays | lnDayByDOW;
									}
								}
								lnWeekCount = 5;
							}
							else
							{
								lnWeekCount = 4;
							}
							lnDay = lnFirstDay;
							ltCurrentDayTemp = DateTime.FromOADate(0);
							for(lnPowBackup = 0; ltAdjStartDate >= ltCurrentDayTemp && lnPowBackup < lnWeekCount; lnPowBackup++)
							{
								lnDayByDOW = Convert.ToInt32(Math.Pow(2, (lnPowBackup + lnDayOffsetTemp)));
								if((lnDayBitPattern & lnDayByDOW) != 0)
								{
									lnDayOffset = 0;
									lnDay = lnFirstDay;
									if(lnPowBackup == 4)
									{
										ltAdjustToFirstWeekDate = DateTime.FromOADate(0);
										for(; lnDayOffset < 7; lnDayOffset++)
										{
											lnDayByDOW = (int)Math.Pow(2, lnDay);
											if((lnFifthWeekDays & lnDayByDOW) != 0)
											{
												ltAdjustToFirstWeekDate = modDateTime.NthDOWOfMonth(ltAdjBeginDate, (DayOfWeek)(lnDay + 1), lnPowBackup + 1);
											}
											else if((lnDayBitPattern & lnDayByDOW) != 0)
											{
												ltAdjustToFirstWeekDate = modDateTime.NthDOWOfMonth(ltAdjBeginDate, (DayOfWeek)(lnDay + 1), lnPowBackup);
											}
											if(ltAdjStartDate <= ltAdjustToFirstWeekDate)
											{
												if(ltCurrentDayTemp == DateTime.FromOADate(0) || ltAdjustToFirstWeekDate < ltCurrentDayTemp)
												{
													ltCurrentDayTemp = ltAdjustToFirstWeekDate;
												}
											}
											lnDay = lnDay + 1;
											lnDay %= 6;
										}
									}
									else
									{
										while(ltAdjStartDate >= ltCurrentDayTemp && lnDayOffset < 7)
										{
											lnDayByDOW = (int)Math.Pow(2, lnDay);
											if((lnDayBitPattern & lnDayByDOW) != 0)
											{
												ltCurrentDayTemp = modDateTime.NthDOWOfMonth(ltAdjBeginDate, (DayOfWeek)(lnDay + 1), lnPowBackup + 1);
											}
											lnDay = lnDay + 1;
											lnDay %= 6;
											lnDayOffset = lnDayOffset + 1;
										}
									}
								}
							}
							// If this month also yields no date, ltAdjBeginDate becomes the base
							// date.
							ltAdjBeginDate = ltCurrentDayTemp;
						}
					}
				}
			}
			// End of calculations based on schedule type
			//checking for the corners of the day
			
			ltAdjustToFirstWeekDate = ltAdjBeginDate.AddDays(loSchedule.RepetationStartTime.ToOADate());
			// ltAdjustToFirstWeekDate now holds the day's first run: the date plus
			// RepetationStartTime's OLE Automation value taken as days. The last allowed run is
			// RepetationDuration seconds later, capped at ScheduleEndDate for an expiring
			// schedule.
			ltLastOccurenceDate = ltAdjustToFirstWeekDate.AddSeconds(loSchedule.RepetationDuration);
			if (loSchedule.ScheduleExpires &&  ltLastOccurenceDate > loSchedule.ScheduleEndDate)
			{
				ltLastOccurenceDate = loSchedule.ScheduleEndDate;
			}
			// Now looking at the repeatation with in a day
			ltAdjBeginDate = ltAdjBeginDate.AddDays(loSchedule.RepetationStartTime.ToOADate());
			// lnStartIndex is reused as the repetition step in seconds, and lnElaspeTime as the
			// seconds covered so far.
			lnStartIndex = 0;
			lnElaspeTime = 0;
            // Repetitions are produced only when the day's first run is not before ltAdjStartDate,
            // the requested time (or the schedule's start) for the daily and weekly types.
            if ((int) (ltAdjStartDate - ltAdjBeginDate).TotalSeconds <= 0)
			{
                // Hours become 3600 seconds per unit and minutes 60; an interval of 2 hours gives
                // a step of 7200.
                IntervalTypeEnum lnIntervalType = (IntervalTypeEnum)loSchedule.RepetationIntervalType.Value;

				if(lnIntervalType == IntervalTypeEnum.ritHours)
				{
					lnStartIndex = loSchedule.RepetationInterval * 60 * 60;
				}
				else if(lnIntervalType == IntervalTypeEnum.ritMinutes)
				{
					lnStartIndex = loSchedule.RepetationInterval * 60;
				}
				else if(lnIntervalType == IntervalTypeEnum.ritSeconds)
				{
					lnStartIndex = loSchedule.RepetationInterval;
				}
				lnElaspeTime = 0;
				// The first run is kept only if it is not past the last allowed run and is still
				// later than the current UTC time; past runs are dropped.
				if((ltLastOccurenceDate - ltAdjBeginDate).TotalSeconds >= 0 && (modDateTime.UTCNow() - ltAdjBeginDate).TotalSeconds < 0)
				{
					CCalanderEvent loCalanderEvent = new CCalanderEvent();
					loCalanderEvent.EventDate = ltAdjBeginDate;
					loReturn.Add(loCalanderEvent);
				}
				// Example: first run 08:00, interval 30 minutes, duration 7200 seconds. The runs
				// are 08:00, 08:30, 09:00, 09:30 and 10:00. At 10:00 the elapsed time equals the
				// duration, so the loop ends. A duration of 0 gives only the first run.
				while(loSchedule.RepetationDuration > 0 && loSchedule.RepetationDuration > lnElaspeTime)
				{
					ltAdjBeginDate = ltAdjBeginDate.AddSeconds(lnStartIndex);
					lnElaspeTime = lnElaspeTime + lnStartIndex;
					// Going past the last allowed run, or past the end date cap, ends the day's
					// runs.
					if((ltLastOccurenceDate - ltAdjBeginDate).TotalSeconds < 0)
					{
						break;
					}
					// Runs must still be in the future and before the day's first run plus one
					// day, which keeps repetitions from spilling into the next day.
					if ((modDateTime.UTCNow() - ltAdjBeginDate).TotalSeconds < 0 && (ltAdjBeginDate <  ltAdjustToFirstWeekDate.AddDays(1)))
					{
						CCalanderEvent loCalanderEvent = new CCalanderEvent();
						loCalanderEvent.EventDate = ltAdjBeginDate;
						loReturn.Add(loCalanderEvent);
					}
				}
			}

			// An empty result makes the method call itself from the day after ltAdjBeginDate. It
			// does so when the schedule never expires or when its end date lies after
			// ltAdjBeginDate, and each call moves the search forward.
			if (loReturn.Count == 0)
			{
				if(!loSchedule.ScheduleExpires					|| (int)(loSchedule.ScheduleEndDate - ltAdjBeginDate).TotalSeconds > 0)
				{
					loReturn = NextOccurence(poSchedule, ltAdjBeginDate.AddDays(1));
				}
			}
			return loReturn;
		}

        /// <summary>
        /// Collects runs from ptStartDate up to, but not including, ptEndDate by feeding each
        /// batch's latest date back into NextOccurence. Apart from one-time schedules, only runs
        /// later than the current UTC time can appear, because NextOccurence drops earlier ones.
        /// </summary>
        public CCalanderEvents  Occurences(IEntity poSchedule, DateTime ptStartDate, DateTime ptEndDate)
		{
            CCalanderEvents  loReturn = null;

            CSchedule  loTempCSchedule = null;
			DateTime ltLastDateChecked = new DateTime();
			DateTime ltPreviousDateChecked = new DateTime();
			IPersistContext loConnection = this.moMasterDB;

            if (poSchedule.EntityTypeCode != (long) DMSEntityType.etJobSchedule)
			{
                throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			if (poSchedule is CEntityProxy)
			{
                loTempCSchedule = (CSchedule)((CEntityProxy)poSchedule).GetEntity((IDB)loConnection);
            }
            else if( poSchedule is CSchedule )
			{
                loTempCSchedule = (CSchedule)poSchedule;
			}
			else 
			{
					throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
                }
            // A proxy was loaded above, so the loop passes the loaded schedule to NextOccurence
            // and avoids a reload on every call.
            loReturn = new CCalanderEvents();
			// Comparing to the start date based by skiping invalid occurence between the selected periods

			// One second before the start, so that every pass can ask from just after the latest
			// run and a run at ptStartDate itself is still found.
			ltLastDateChecked = ptStartDate.AddSeconds(-1);
			// Each pass asks for the next run day starting from the latest date seen so far.
			while (true)
			{
				ltPreviousDateChecked = ltLastDateChecked;
				foreach(CCalanderEvent ltTmpCDate in NextOccurence(loTempCSchedule, ltLastDateChecked.AddSeconds(1)))
				{
					// Runs before ptEndDate are kept, and the latest one moves the search point
					// forward for the next pass.
					if (ltTmpCDate.EventDate <  ptEndDate)
					{
						loReturn.Add(ltTmpCDate);
						if (ltLastDateChecked < ltTmpCDate.EventDate)
						{
							ltLastDateChecked = ltTmpCDate.EventDate;
						}
					}
					else
					{
						// A run at or after ptEndDate is not kept, but it moves the search point
						// so that the end check below stops the loop.
						ltLastDateChecked = ltTmpCDate.EventDate;
					}
				}
				//if last date is greater then the assigned date, terminate the process
				if (ltLastDateChecked >= ptEndDate)
				{
					// The range is covered once the search point reaches ptEndDate.
					break;
				}
				//no further occurence could be found, terminate the process
				if (ltLastDateChecked == ltPreviousDateChecked)
				{
					// A pass that did not move the search point found nothing new, so the loop
					// stops.
					break;
				}
			}
			return loReturn;
		}

		#endregion
	}
}
