/*
 * Holds one schedule trigger's timing settings and writes them to tblSchedule through an
 * IPersistContext. Property setters record changes in an edit-flag set. Update skips the write
 * when nothing is flagged dirty, and both Insert and Update clear the flags after their SQL runs.
 * Load either fills the object from a joined data row for a collection or applies a small
 * single-field change passed as an argument object. Validate checks that one repetition interval
 * fits inside the repetition duration, and Delete removes the schedule and its job metadata row in
 * one transaction. The persist context must be assigned before Insert, Update or Delete.
 */
using System;
using dmsHelper;

namespace renvevex
{
	public class CSchedule : ITrigger, IPersistData, IEntity
	{
		/// <summary>
		/// Change bits kept in meEditFlag. Only efIsDirty is tested by IsDirty, and ResetDirty
		/// clears every bit at once.
		/// </summary>
		[Flags()]
		private enum ScheduleObjEditFlags : int
		{
			efNoChange = 0,
			efIsDirty = 1,
			etScheduleTypeChanged = 2,
			efJobMetadataIDChanged = 3
		}


		/// <summary>
		/// Database context used for every query and for formatting values. It is null until a
		/// caller assigns IPersistData.PersistContext, so persistence calls need it set first.
		/// </summary>
		private IPersistContext moPersistCtx;
		/// <summary>
		/// Cache setting copied from the load argument when the object is filled from a data row.
		/// </summary>
		private bool mbCacheInfo;
		/// <summary>
		/// Object space copied from the load argument together with the cache setting.
		/// </summary>
		private string msObjectSpaceID = string.Empty;
        /// <summary>
        /// Set to osPersisted after a data-row load, insert or update, and to osDeleted after
        /// Delete. Read through IPersistData.Status.
        /// </summary>
        private ObjectStatus meObjectStatus;
        private string msName = string.Empty;


		private CSchedule.ScheduleObjEditFlags meEditFlag;

        private int miOID;
		private CEnumValue moScheduleType;
		private bool mbIsSystemDefined;
		private bool mbIsActive;
		private int miOccurenceInterval;
		private int miDaysOfOccurence;
		/// <summary>
		/// The OLE Automation zero date serves as the unset value for all schedule dates and times.
		/// Load also puts it back into the end date when the schedule doesn't expire.
		/// </summary>
		private System.DateTime mtScheduleStartDate = System.DateTime.FromOADate(0);
		private System.DateTime mtScheduleEndDate = System.DateTime.FromOADate(0);
		private bool mbScheduleExpires;
		private int miRepetationInterval;
		private CEnumValue moRepetationIntervalType;
		private System.DateTime mtRepetationStartTime = System.DateTime.FromOADate(0);
		private System.DateTime mtRepetationEndTime = System.DateTime.FromOADate(0);
		/// <summary>
		/// Length of the repetition window in seconds. The end time is always derived as the start
		/// time plus this many seconds.
		/// </summary>
		private int miRepetationDuration;
		private System.DateTime mtCreatedDate = System.DateTime.FromOADate(0);
		private System.DateTime mtModifiedDate = System.DateTime.FromOADate(0);
		/// <summary>
		/// Key of the tblJobMetadata row this schedule belongs to. It is 0 when the loaded row
		/// holds null.
		/// </summary>
		private int miJobMetadataID;

        /// <summary>
        /// Starts unsaved with OID 0, both enum values at 0 with no label, active, clean and with
        /// no persist context.
        /// </summary>
        public CSchedule ()
        {
            miOID = 0;
            msName = string.Empty;
            moScheduleType = new CEnumValue();
            moScheduleType.Value = 0;
            moScheduleType.Label = null;
            moRepetationIntervalType = new CEnumValue();
            moRepetationIntervalType.Value = 0;
            moRepetationIntervalType.Label = null;
            meEditFlag = CSchedule.ScheduleObjEditFlags.efNoChange;
            mbIsActive = true;
            moPersistCtx = null;
		}
		public int OID
		{
			get
			{
                return miOID;
            }
		}

		public string Name
		{
			get
			{
                return msName;
			}
			set
			{
                msName = value;
                meEditFlag = meEditFlag | ScheduleObjEditFlags.efIsDirty;
            }
        }

		/// <summary>
		/// Returned by reference, so changing its Value directly sets no edit flag. SetScheduleType
		/// is the route that marks the object dirty.
		/// </summary>
		public CEnumValue ScheduleType
		{
			get
			{
				return moScheduleType;
            }
        }

		public System.DateTime CreatedDate
		{
			get
			{
				return mtCreatedDate;
			}
        }

		public System.DateTime ModifiedDate
		{
			get
			{
				return mtModifiedDate;
			}
        }

		public bool IsActive
		{
			get
			{
                return mbIsActive;
			}
			set
			{
                mbIsActive = value;
                meEditFlag = meEditFlag | ScheduleObjEditFlags.efIsDirty;
            }
        }

		public bool IsSystemDefined
		{
			get
			{
                return mbIsSystemDefined;
			}
			set
			{
                mbIsSystemDefined = value;
                meEditFlag = meEditFlag | ScheduleObjEditFlags.efIsDirty;
            }
        }

		public int OccurenceInterval
		{
			get
			{
                return miOccurenceInterval;
			}
			set
			{
                miOccurenceInterval = value;
                meEditFlag = meEditFlag | ScheduleObjEditFlags.efIsDirty;
            }
        }

		public int DaysOfOccurence
		{
			get
			{
                return miDaysOfOccurence;
			}
			set
			{
                miDaysOfOccurence = value;
                meEditFlag = meEditFlag | ScheduleObjEditFlags.efIsDirty;
            }
        }

		public System.DateTime ScheduleStartDate
		{
			get
			{
                return mtScheduleStartDate;
			}
			set
			{
                mtScheduleStartDate = value;
                meEditFlag = meEditFlag | ScheduleObjEditFlags.efIsDirty;
            }
        }

		public System.DateTime ScheduleEndDate
		{
			get
			{
                return mtScheduleEndDate;
			}
			set
			{
                mtScheduleEndDate = value;
                meEditFlag = meEditFlag | ScheduleObjEditFlags.efIsDirty;
            }
        }

		public bool ScheduleExpires
		{
			get
			{
                return mbScheduleExpires;
			}
			set
			{
                mbScheduleExpires = value;
                meEditFlag = meEditFlag | ScheduleObjEditFlags.efIsDirty;
            }
        }

		public int RepetationInterval
		{
			get
			{
                return miRepetationInterval;
			}
			set
			{
                miRepetationInterval = value;
				meEditFlag = meEditFlag | ScheduleObjEditFlags.efIsDirty;
            }
        }

		/// <summary>
		/// Returned by reference like ScheduleType. Change it through SetRepetationIntervalType so
		/// that the change is flagged.
		/// </summary>
		public CEnumValue RepetationIntervalType
		{
			get
			{
				return moRepetationIntervalType;
			}
		}

		public System.DateTime RepetationStartTime
		{
			get
			{
                return mtRepetationStartTime;
			}
			set
			{
				mtRepetationStartTime = value;
                meEditFlag = meEditFlag | ScheduleObjEditFlags.efIsDirty;
            }
        }

		/// <summary>
		/// Computed on every read from the start time plus RepetationDuration seconds. For example,
		/// a start of 08:00 with a duration of 5400 gives 09:30. There is no setter.
		/// </summary>
		public System.DateTime RepetationEndTime
		{
			get
			{
				return mtRepetationStartTime.AddSeconds(miRepetationDuration);
			}
		}

		public int RepetationDuration
		{
			get
			{
				return miRepetationDuration;
			}
			set
			{
                miRepetationDuration = value;
				meEditFlag = meEditFlag | ScheduleObjEditFlags.efIsDirty;
            }
        }

		int IEntity.EntityID
		{
			get
			{
				return miOID;
			}
		}
		string IEntity.EntityIDName
		{
			get
			{
				return string.Empty;
			}
		}
		/// <summary>
		/// The same code is passed to CAutoValueGenerator when Insert asks for a new ScheduleID.
		/// </summary>
		int IEntity.EntityTypeCode
		{
			get
			{
				return 60;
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

		string IPersistData.ID
		{
			get
			{
				return miOID.ToString();
			}
		}
		/// <summary>
		/// Returns -1 when the efIsDirty bit is set and 0 otherwise. Update compares the result
		/// against 0 to decide whether to write.
		/// </summary>
		int IPersistData.IsDirty
		{
			get
			{

				if (((meEditFlag & CSchedule.ScheduleObjEditFlags.efIsDirty) == CSchedule.ScheduleObjEditFlags.efIsDirty))
				{
					return -1;
				}
				else
				{
					return 0;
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
		ObjectStatus IPersistData.Status
		{
			get
			{
				return meObjectStatus;
			}
		}
		/// <summary>
		/// Clears all edit flags, not only the dirty bit. Called after a successful Insert or
		/// Update.
		/// </summary>
		void IPersistData.ResetDirty()
		{
			meEditFlag = CSchedule.ScheduleObjEditFlags.efNoChange;
		}
		/// <summary>
		/// Refuses system-defined schedules by raising error 8530. Otherwise it deletes the job
		/// metadata row first, then the schedule row, and commits both in one transaction before
		/// marking the object deleted. The in-memory values are left as they were.
		/// </summary>
		void IPersistData.Delete()
		{
            if (mbIsSystemDefined == true)
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_DELETE_SYS_SCHEDULE, "CSchedule:Delete ");
				return;
			}
            CPassThroughQuery oQuery = new CPassThroughQuery();

            moPersistCtx.BeginTrans();
			oQuery.SQL = "DELETE FROM tblJobMetadata WHERE JobMetadataID = " + miJobMetadataID.ToString();
            moPersistCtx.ExecuteNonQuery(oQuery);
			oQuery.SQL = "DELETE FROM tblSchedule WHERE ScheduleID = " + miOID.ToString();
            moPersistCtx.ExecuteNonQuery(oQuery);
            moPersistCtx.EndTrans(TransactionEnum.teCommit);
			meObjectStatus = ObjectStatus.osDeleted;
		}
		/// <summary>
		/// Validation runs only when pbValidate is true; if it fails, nothing is written and OID
		/// stays unchanged. The new key is taken before the INSERT, and only after the statement
		/// runs are OID, both dates and the status updated and the flags cleared. The dirty flag is
		/// not consulted here.
		/// </summary>
		void IPersistData.Insert(bool pbValidate)
		{
			if (pbValidate == true)
			{
				if (((IPersistData) this).Validate() == false)
				{
					return;
				}
			}
            // One UTC timestamp serves as both CreatedDate and ModifiedDate, so the two are equal
            // on a new row.
            System.DateTime createDate = modDateTime.UTCNow();
            CAutoValueGenerator oVg = new CAutoValueGenerator();
            string sOID = oVg.GetNextID(moPersistCtx, 60);
            // The column order here must match the order of the values appended below, one value
            // per column from ScheduleID to JobMetadataID.
            string sQuery = " INSERT INTO tblSchedule (ScheduleID,Name,CreatedDate,ModifiedDate,IsSystemDefined,IsActive,ScheduleType,OccurenceInterval,DaysOfOccurence,ScheduleStartDate,ScheduleEndDate,ScheduleExpires,RepetationInterval,RepetationIntervalType," + "RepetationStartTime,RepetationEndTime,RepetationDuration,JobMetadataID) VALUES (";

            sQuery = sQuery + sOID;

            sQuery = sQuery + "," + moPersistCtx.Adaptor().DBStringW(msName, false, 255); //Name
            sQuery = sQuery + "," + moPersistCtx.Adaptor().DBDateTime(createDate); //CreatedDate
            sQuery = sQuery + "," + moPersistCtx.Adaptor().DBDateTime(createDate); //ModifiedDate
            sQuery = sQuery + "," + moPersistCtx.Adaptor().DBBool(mbIsSystemDefined); //IsSystemDefined
            sQuery = sQuery + "," + moPersistCtx.Adaptor().DBBool(mbIsActive); //IsActive
            sQuery = sQuery + "," + moScheduleType.Value.ToString(); //ScheduleType
            sQuery = sQuery + "," + miOccurenceInterval.ToString(); //OccurenceInterval
            sQuery = sQuery + "," + miDaysOfOccurence.ToString(); //DaysOfOccurence
            sQuery = sQuery + "," + moPersistCtx.Adaptor().DBDateTime(mtScheduleStartDate); //ScheduleStartDate
            sQuery = sQuery + "," + moPersistCtx.Adaptor().DBDateTime(mtScheduleEndDate); //ScheduleEndDate
            sQuery = sQuery + "," + moPersistCtx.Adaptor().DBBool(mbScheduleExpires); //ScheduleExpires
            sQuery = sQuery + "," + miRepetationInterval.ToString(); //RepetationInterval
            sQuery = sQuery + "," + moRepetationIntervalType.Value.ToString(); //RepetationIntervalType
            sQuery = sQuery + "," + moPersistCtx.Adaptor().DBTime(mtRepetationStartTime); //RepetationStartTime
            // The end time is recomputed as start plus duration rather than taken from a field, so
            // the stored column always agrees with RepetationDuration.
            sQuery = sQuery + "," + moPersistCtx.Adaptor().DBTime(mtRepetationStartTime.AddSeconds(miRepetationDuration)); //RepetationEndTime
            sQuery = sQuery + "," + miRepetationDuration.ToString(); //RepetationDuration
            sQuery = sQuery + "," + miJobMetadataID.ToString(); //JobMetadataID
            sQuery = sQuery + ")";
            CPassThroughQuery oQuery = new CPassThroughQuery();
			oQuery.SQL = sQuery;
            moPersistCtx.ExecuteNonQuery(oQuery);

            // The generated key becomes the object's OID only once the row exists.
            miOID = Convert.ToInt32(sOID);
            mtCreatedDate = createDate;
            mtModifiedDate = createDate;
            meObjectStatus = ObjectStatus.osPersisted;
            ((IPersistData) this).ResetDirty();
		}
		/// <summary>
		/// Dispatches on the argument's runtime type. Any other argument type leaves the object
		/// unchanged.
		/// </summary>
		void IPersistData.Load(IArguments poArgument)
		{
			// Full load from a row of a joined result, as handed in by the collections. Column
			// names such as ScheduleName and ScheduleCreatedDate differ from those in tblSchedule.
			// Edit flags are left as they were.
			if (poArgument is CLoadFromDataset)
			{
				CLoadFromDataset loLoadInfo = (CLoadFromDataset) poArgument;

				System.Data.DataRow loRow; //a data row object that is used to read the db fields
				loRow = loLoadInfo.Fields;
                miOID = Convert.ToInt32(loRow["ScheduleID"]);
                // Concatenating an empty string turns a DBNull value into an empty string before
                // conversion, so null names and labels load as empty.
                msName = loRow["ScheduleName"] + "";
                mbIsActive = Convert.ToBoolean(loRow["ScheduleIsActive"]);
                mbIsSystemDefined = Convert.ToBoolean(loRow["ScheduleIsSystemDefined"]);
                moScheduleType.Value = Convert.ToInt32(loRow["ScheduleType"]);
                moScheduleType.Label = loRow["ScheduleTypeName"] + "";
                miOccurenceInterval = Convert.ToInt32(loRow["OccurenceInterval"]);
                miDaysOfOccurence = Convert.ToInt32(loRow["DaysOfOccurence"]);
                mtScheduleStartDate = Convert.ToDateTime(loRow["ScheduleStartDate"]);
                mbScheduleExpires = Convert.ToBoolean(loRow["ScheduleExpires"]);
                // When the schedule doesn't expire, the stored end date is ignored and the unset
                // zero date is used instead.
                if (mbScheduleExpires == false)
                {
                    mtScheduleEndDate = System.DateTime.FromOADate(0);
                }
                else
                {
                    mtScheduleEndDate = Convert.ToDateTime(loRow["ScheduleEndDate"]);
                }

                miRepetationInterval = Convert.ToInt32(loRow["RepetationInterval"]);
                moRepetationIntervalType.Value = Convert.ToInt32(loRow["RepetationIntervalType"]);
                moRepetationIntervalType.Label = loRow["RepetationIntervalTypeName"] + "";
                mtCreatedDate = Convert.ToDateTime(loRow["ScheduleCreatedDate"]);
                mtModifiedDate = Convert.ToDateTime(loRow["ScheduleModifiedDate"]);
                miRepetationDuration = Convert.ToInt32(loRow["RepetationDuration"]);
                mtRepetationStartTime = Convert.ToDateTime(loRow["RepetationStartTime"]);
                // Kept consistent with the RepetationEndTime getter, which recomputes the same
                // sum.
                mtRepetationEndTime = mtRepetationStartTime.AddSeconds(miRepetationDuration);
                if (loRow["JobMetadataID"] == System.DBNull.Value)
                {
                    miJobMetadataID = 0;
                }
                else
                {
                    miJobMetadataID = Convert.ToInt32(loRow["JobMetadataID"]);
                }
                mbCacheInfo = loLoadInfo.Cache;
                msObjectSpaceID = loLoadInfo.ObjectSpaceID;
                meObjectStatus = ObjectStatus.osPersisted;
			}
			else if (poArgument is CLoadIDArg)
			{
				// Only the job metadata link is taken from this argument. It is flagged so that a
				// later Update writes it.
				CLoadIDArg loArg = (CLoadIDArg) poArgument;
				miJobMetadataID = Convert.ToInt32(loArg.ID);
				 meEditFlag =  meEditFlag | ScheduleObjEditFlags.efIsDirty | ScheduleObjEditFlags.efJobMetadataIDChanged;
			}
            else if (poArgument is CLoadUpdateDisposalPolicyObj)
            {
                CLoadUpdateDisposalPolicyObj loUpdate = (CLoadUpdateDisposalPolicyObj)poArgument;
                // Only trigger type 2 applies here. It binds the object to an existing ScheduleID
                // and marks it persisted without reading any other columns.
                if (loUpdate.TriggerType == 2)
                {
                    miOID = loUpdate.TriggerID;
                    meObjectStatus = ObjectStatus.osPersisted;
                }
            }
            else if (poArgument is CLoadPublishArgs)
            {
                // The publishing state maps onto IsActive without setting the dirty bit.
                CLoadPublishArgs loArgs = (CLoadPublishArgs)poArgument;

                mbIsActive = loArgs.IsPublished;
            }
		}
		/// <summary>
		/// Does nothing when the object isn't dirty, then validates if asked. It rewrites the
		/// listed columns of the row keyed by OID with a new UTC ModifiedDate, then stores that
		/// date, marks the object persisted and clears the flags.
		/// </summary>
		void IPersistData.Update(bool pbValidate)
		{
			if (((IPersistData) this).IsDirty == 0)
			{
				return;
			}
			if (pbValidate == true)
			{
				if (((IPersistData) this).Validate() == false)
				{
					return;
				}
			}
			System.DateTime newModifiedDate = modDateTime.UTCNow();
			string sQuery = " UPDATE tblSchedule SET ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(newModifiedDate);
			 //ModifiedDate


			sQuery = sQuery + ",Name = " + moPersistCtx.Adaptor().DBStringW(msName, false, 255); //Name
			sQuery = sQuery + ",IsSystemDefined = " + moPersistCtx.Adaptor().DBBool(mbIsSystemDefined); //IsSystemDefined
			sQuery = sQuery + ",IsActive = " + moPersistCtx.Adaptor().DBBool(mbIsActive); //IsActive
			sQuery = sQuery + ",ScheduleType = " + moScheduleType.Value.ToString(); //ScheduleType
			sQuery = sQuery + ",OccurenceInterval = " + miOccurenceInterval.ToString(); //OccurenceInterval
			sQuery = sQuery + ",DaysOfOccurence = " + miDaysOfOccurence.ToString(); //DaysOfOccurence
			sQuery = sQuery + ",ScheduleStartDate = " + moPersistCtx.Adaptor().DBDateTime(mtScheduleStartDate); //ScheduleStartDate
			sQuery = sQuery + ",ScheduleEndDate = " + moPersistCtx.Adaptor().DBDateTime(mtScheduleEndDate); //ScheduleEndDate
			sQuery = sQuery + ",ScheduleExpires = " + moPersistCtx.Adaptor().DBBool(mbScheduleExpires); //ScheduleExpires
			sQuery = sQuery + ",RepetationInterval = " + miRepetationInterval.ToString(); //RepetationInterval
			sQuery = sQuery + ",RepetationIntervalType = " + moRepetationIntervalType.Value.ToString(); //RepetationIntervalType
			sQuery = sQuery + ",RepetationStartTime = " + moPersistCtx.Adaptor().DBTime(mtRepetationStartTime); //RepetationStartTime
			sQuery = sQuery + ",RepetationEndTime = " + moPersistCtx.Adaptor().DBTime(mtRepetationStartTime.AddSeconds(miRepetationDuration)); //RepetationEndTime
			sQuery = sQuery + ",RepetationDuration = " + miRepetationDuration.ToString(); //RepetationDuration
			sQuery = sQuery + ",JobMetadataID = " + miJobMetadataID.ToString(); //JobMetadataID

			sQuery = sQuery + " WHERE ScheduleID = " + miOID.ToString(); // PK

            CPassThroughQuery oQuery = new CPassThroughQuery();
			oQuery.SQL = sQuery;
            moPersistCtx.ExecuteNonQuery(oQuery);
			mtModifiedDate = newModifiedDate;
			meObjectStatus = ObjectStatus.osPersisted;
			((IPersistData) this).ResetDirty();
		}
		/// <summary>
		/// Checks only the repetition settings, and only when the window has positive length,
		/// meaning the start is earlier than start plus duration. The interval is converted to
		/// seconds by its type and must not exceed the duration. For example, an interval of 2
		/// hours gives 7200 seconds, so with a duration of 3600 error 8598 is raised and false
		/// returned. An unknown interval type counts as 0 and passes. Every other case returns
		/// true.
		/// </summary>
		bool IPersistData.Validate()
		{
			var abValidate = false;
			int liTotalIntervals = 0;
			if (RepetationStartTime < RepetationEndTime)
			{
				switch ((IntervalTypeEnum) RepetationIntervalType.Value)
				{
					case IntervalTypeEnum.ritHours:
						liTotalIntervals = RepetationInterval * 60 * 60;
						break;
					case IntervalTypeEnum.ritMinutes:
						liTotalIntervals = RepetationInterval * 60;
						break;
					case IntervalTypeEnum.ritSeconds:
						liTotalIntervals = RepetationInterval;
						break;
					default:
						liTotalIntervals = 0;
						break;

				}
				if (liTotalIntervals > RepetationDuration)
				{
					modErrorHandling.RaiseError(modErrorNumbers.ERR_INVALID_DAILY_FREQUENCY_INTERVAL, "CSchedule:IPersistData_Validate");
					return abValidate;
				}
			}
			return true;
        }

        //ITrigger
        string ITrigger.Name
        {
            get
            {
                return msName;
            }
        }
        int ITrigger.OID
        {
            get
            {
                return miOID;
            }
        }
        int ITrigger.SubType
        {
            get
            {
                return moScheduleType.Value;
            }
        }
        /// <summary>
        /// Always reports a schedule-based trigger; SubType carries the schedule type value.
        /// </summary>
        TriggerBaseTypeEnum ITrigger.TriggerType
        {
            get
            {
                return TriggerBaseTypeEnum.tScheduleBased;
            }
        }

        /// <summary>
        /// Does nothing when the value is unchanged. Otherwise it clears the label, which came from
        /// the loaded row and no longer matches, and sets both the dirty and schedule-type-changed
        /// bits.
        /// </summary>
        public void SetScheduleType(ScheduleTypeEnum eScheduleType)
        {
            if ((int)eScheduleType == moScheduleType.Value)
                return;

            moScheduleType.Value = (int)eScheduleType;
            moScheduleType.Label = "";
            meEditFlag = meEditFlag | ScheduleObjEditFlags.efIsDirty | ScheduleObjEditFlags.etScheduleTypeChanged;
        }

        /// <summary>
        /// Flags the object even when the value is the same, setting the same bits as
        /// SetScheduleType.
        /// </summary>
        public void SetRepetationIntervalType(IntervalTypeEnum eRepetationIntervalType)
        {
            moRepetationIntervalType.Value = (int)eRepetationIntervalType;
            moRepetationIntervalType.Label = "";
            meEditFlag = meEditFlag | ScheduleObjEditFlags.efIsDirty | ScheduleObjEditFlags.etScheduleTypeChanged;
        }
	}
}
