/*
 * Holds one user account in memory and moves it to and from the tblUsers table through the
 * IPersistContext stored in moPersistCtx. Callers must assign that context before calling Load,
 * Insert, Update or Delete, or reading MemberOf or Roles. Property setters record each kind of
 * change as a bit in meEditFlag; Update reads those bits to choose which columns, group links and
 * name copies to rewrite, and ResetDirty clears them after a commit. Load fills the fields from a
 * joined data row, or from a replica row that brings its own edit mask, and mbIsReplica then makes
 * the next save reuse the incoming ID and timestamps and skip hashing, address saving and its own
 * replication log entry. Group, role and extended property collections are fetched on first read
 * and dropped on every row load.
 */
using System;
using System.Data;
using dmsHelper;

namespace renvevex
{
	public class CUser : IEntity, ISecurityPrincipal, IPersistData
	{
		/// <summary>
		/// Address numbers that SaveAddress passes in CLoadUserAddressArg.AddressNumber to tell the
		/// two per-user address rows apart: 1 for the mailing address, 2 for the other one.
		/// </summary>
		const int MAILING_ADDRESS = 1;

		const int OTHER_ADDRESS = 2;

		/// <summary>
		/// Used for every query; MemberOf and Roles also cast it to CMasterDB and IDB, and Validate
		/// casts it to CMasterDB, so the object assigned here must support those types as well.
		/// </summary>
		IPersistContext moPersistCtx;

		bool mbCacheInfo;

		/// <summary>
		/// NotExists from construction until a row load, Insert, Update or reactivation sets
		/// Exists; Delete sets Deleted only after its transaction commits.
		/// </summary>
		ObjectStatus meObjectStatus;

		/// <summary>
		/// Bits are combined with |, so several kinds of change can be pending at once; for
		/// example, setting Name and then EmailID leaves 0x1 | 0x2 | 0x4 = 0x7. The value is cast
		/// to int for the replication log, and a replica's EditMask is cast back into this type, so
		/// the bit values must stay fixed.
		/// </summary>
		[Flags]
		private enum UserObjEditFlags
		{
			efNoChange = 0,
			efIsDirty = 0x00000001,
			efUserNameChanged = 0x00000002,
			efEmailAddrChanged = 0x00000004,
			efPrimaryGroupChanged = 0x00000008,
			etChangePassword = 0x00000010
		}

		/// <summary>
		/// Pending-change bits. Every setter adds efIsDirty; the other bits are added only by
		/// setters whose columns Update writes conditionally or whose change needs extra database
		/// work.
		/// </summary>
		UserObjEditFlags meEditFlag;

		/// <summary>
		/// True only between a CLoadFromReplica load and the next Insert, Update or Delete, each of
		/// which ends with it false.
		/// </summary>
		bool mbIsReplica;
		int mlLogonAttempts;
		int mlEncryptionType;
		int mlOID;

		string msObjectSpaceID = string.Empty;

		bool mbMustChangePassword;
		bool mbCannotChangePassword;
		bool mbPasswordNeverExpires;

		AccessTypeEnum meAccessType;

		/// <summary>
		/// An OLE Automation date of 0.0 serves as the unset value for these dates until Load or
		/// Insert assigns real ones.
		/// </summary>
		DateTime mdPasswordLastModified = DateTime.FromOADate(0.0);
		/// <summary>
		/// Holds the password text as loaded or set. Insert passes it through HashText unless the
		/// object is a replica, and Update writes it as held.
		/// </summary>
		string msPassword = string.Empty;
		string msName = string.Empty;
		string msTitle = string.Empty;
		string msFirstName = string.Empty;
		string msLastName = string.Empty;
		string msFullName = string.Empty;
		string msEmailID = string.Empty;

		/// <summary>
		/// After a row load this is a CSecurityObjectProxy carrying only ID, principal type and
		/// name. The setter accepts any principal whose PrincipalType is Group, and Validate casts
		/// a value that is not a proxy to CGroup.
		/// </summary>
		ISecurityPrincipal moPrimaryGroup;

		DateTime mtCreatedDate = DateTime.FromOADate(0.0);
		DateTime mtModifiedDate = DateTime.FromOADate(0.0);

		bool mbIsSystemDefined;
		bool mbDeactivated;
		bool mbLocked;

		UserTypeEnum meUserType;
		string msDomainUserSID = string.Empty;
		UserAuthenticationModeEnum meUserAuthenticationMode;

		string msPhoneNumber= string.Empty;
		string msFaxNumber= string.Empty;
		string msMobileNumber= string.Empty;
		/// <summary>
		/// Serialized form of ExtendedProperties. It is deserialized on first access and
		/// reserialized by Insert and Update only if that property bag was created.
		/// </summary>
		string msExtendedData= string.Empty;

		/// <summary>
		/// Created in the constructor and later replaced only by new instances, so IsDirty and
		/// SaveAddress always get an address object to work on.
		/// </summary>
		CAddress moMailingAddress;
		CAddress moOtherAddress;

		CGroups moGroups;
		CRoles moRoles;
		CPropertyBag mcolExtendedProperties;

		/// <summary>
		/// Starts as an unsaved user with OID 0, application authentication, plain user type and
		/// atDefault access. Validate rejects atDefault, so AccessType must be set, or a row
		/// loaded, before a validated save.
		/// </summary>
		public CUser()
		{
			mlOID = 0;
			mlEncryptionType = 1;
			meAccessType = AccessTypeEnum.atDefault;
			meUserType = UserTypeEnum.utUser;
			meUserAuthenticationMode = UserAuthenticationModeEnum.uaApplication;
			msDomainUserSID = string.Empty;
			meObjectStatus = ObjectStatus.NotExists;
			moMailingAddress = new CAddress();
			moOtherAddress = new CAddress();
		}

		public bool Deactivated
		{
			get { return mbDeactivated; }
		}

		public bool Locked
		{
			get { return mbLocked; }
		}

		public int OID
		{
			get { return mlOID; }
		}

		/// <summary>
		/// Trims the value and marks the name as changed. That bit makes Validate check uniqueness,
		/// and makes Update rewrite UserName and UserFullName and copy the display name into
		/// tblUserAudit and tblSecurityLabelAce. A null value throws from Trim before any flag is
		/// set.
		/// </summary>
		public string Name
		{
			get { return msName; }
			set
			{
				msName = value.Trim();

				meEditFlag = meEditFlag | UserObjEditFlags.efIsDirty | UserObjEditFlags.efUserNameChanged;
			}
		}

		public UserAuthenticationModeEnum AuthenticationMode
		{
			get { return meUserAuthenticationMode; }
			set
			{
				meUserAuthenticationMode = value;
				meEditFlag |= UserObjEditFlags.efIsDirty;
			}
		}

		public string Title
		{
			get { return msTitle; }
			set
			{
				msTitle = value;
				meEditFlag |= UserObjEditFlags.efIsDirty;
			}
		}

		public string FirstName
		{
			get { return msFirstName; }
			set
			{
				msFirstName = value;
				meEditFlag |= UserObjEditFlags.efIsDirty;
			}
		}

		public string LastName
		{
			get { return msLastName; }
			set
			{
				msLastName = value;
				meEditFlag |= UserObjEditFlags.efIsDirty;
			}
		}

		/// <summary>
		/// Sets the same efUserNameChanged bit as Name, because Update writes UserName and
		/// UserFullName together and propagates the display name from them.
		/// </summary>
		public string FullName
		{
			get { return msFullName; }
			set
			{
				msFullName = value.Trim();
				meEditFlag = meEditFlag | UserObjEditFlags.efIsDirty | UserObjEditFlags.efUserNameChanged;
			}
		}

		public bool IsSystemDefined
		{
			get { return mbIsSystemDefined; }
		}

		public bool ChangePasswordForNextLogin
		{
			get { return mbMustChangePassword; }
			set
			{
				mbMustChangePassword = value;
				meEditFlag |= UserObjEditFlags.efIsDirty;
			}
		}

		/// <summary>
		/// Stored inverted in the CannotChangePassword column, so setting true stores false and the
		/// reverse.
		/// </summary>
		public bool CanChangePassword
		{
			get { return !mbCannotChangePassword; }
			set
			{
				mbCannotChangePassword = !value;
				meEditFlag |= UserObjEditFlags.efIsDirty;
			}
		}

		/// <summary>
		/// Also stored inverted, as PasswordNeverExpires: enforcing the age policy means a false
		/// column value.
		/// </summary>
		public bool EnforcePasswordAgePolicy
		{
			get { return !mbPasswordNeverExpires; }
			set
			{
				mbPasswordNeverExpires = !value;
				meEditFlag |= UserObjEditFlags.efIsDirty;
			}
		}

		public AccessTypeEnum AccessType
		{
			get { return meAccessType; }
			set
			{
				meAccessType = value;
				meEditFlag |= UserObjEditFlags.efIsDirty;
			}
		}

		/// <summary>
		/// Update includes UserEmailID in its SET list only when this bit is set; Insert always
		/// writes it.
		/// </summary>
		public string EmailID
		{
			get { return msEmailID; }
			set
			{
				msEmailID = value.Trim();
				meEditFlag = meEditFlag | UserObjEditFlags.efIsDirty | UserObjEditFlags.efEmailAddrChanged;
			}
		}

		/// <summary>
		/// Throws before touching any state when the principal is not a group, so the previous
		/// group and flags stay as they were. On success, efPrimaryGroupChanged makes Validate
		/// check that the group is active and makes Update move the primary flag among this user's
		/// tblGroupUserLink rows.
		/// </summary>
		public ISecurityPrincipal PrimaryGroup
		{
			get { return moPrimaryGroup; }
			set
			{
				if (value.PrincipalType != SecurityPrincipalTypeEnum.Group)
				{
					throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
				}
				moPrimaryGroup = value;
				meEditFlag = meEditFlag | UserObjEditFlags.efIsDirty | UserObjEditFlags.efPrimaryGroupChanged;
			}
		}

		/// <summary>
		/// On first read, builds a query over the group entity that is joined through a
		/// relationship linking groups to users and filtered to this user's primary key, then
		/// caches the result. Only a dataset or replica load resets the cache, so later membership
		/// changes show up only after a reload.
		/// </summary>
		public CGroups MemberOf
		{
			get
			{
				if (moGroups == null)
				{
					CUserManager oManager = new CUserManager();
					oManager.MasterDB = (CMasterDB)moPersistCtx;
					IDB iDB = (IDB)moPersistCtx;
					CQuery oQuery = new CQuery();

					CEntity oUserEntity = iDB.Schema.Entities.GetEntityByTypeCode((int)EntityTypeEnum.etUser);
					CEntity oGroupEntity = iDB.Schema.Entities.GetEntityByTypeCode((int)EntityTypeEnum.etAccessGroup);
					oQuery.EntityName = oGroupEntity.SchemaName;
					oQuery.MaxRows = -1;

					int lOID = 0;
					// Stops at the first relationship with the user entity at either end, so only
					// one relationship is used even if several qualify.
					foreach (CRelationship iRel in oGroupEntity.Relationship)
					{
						if (iRel.RelatedEntityName == oUserEntity.Name || iRel.PrimaryEntityName == oUserEntity.Name)
						{
							lOID = iRel.OID;
							break;
						}
					}
					// The relationship is looked up by its OID as text; for example, OID 42
					// becomes key "42". If nothing matched, the key is "0", and a null result
					// leaves the query with no join and no user filter.
					CRelationship oRel = oGroupEntity.Relationship.Item(lOID.ToString());
					if (oRel != null)
					{
						CJoinExpression oJoin = moddmsHelper.CreateJoin(oRel.PrimaryEntityName, oRel.PrimaryEntityAttributeName, oRel.RelatedEntityName, oRel.RelatedEntityAttributeName);
						oJoin.Criteria = new ConditionExpression();
						// Compares the user entity's primary key column with mlOID, so for a user
						// not yet inserted the filter value is 0.
						oJoin.Criteria.Conditions.Add(moddmsHelper.AddCondition(oUserEntity.Attributes.PrimaryKey.SchemaName, ConditionOperatorEnum.dcoEqualto, mlOID.ToString(), ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftIdentity));
						oQuery.Joins.Add(oJoin);
					}
					moGroups = oManager.BulkRetriveGroups(oQuery);
				}
				return moGroups;
			}
		}

		/// <summary>
		/// Uses the same lazy, cached query pattern as MemberOf, but over the role entity and
		/// BulkRetriveRoles; a row load resets it to null.
		/// </summary>
		public CRoles Roles
		{
			get
			{
				if (moRoles == null)
				{
					CUserManager oManager = new CUserManager();
					oManager.MasterDB = (CMasterDB)moPersistCtx;
					IDB iDB = (IDB)moPersistCtx;
					CEntity oUserEntity = iDB.Schema.Entities.GetEntityByTypeCode((int)EntityTypeEnum.etUser);
					CEntity oRoleEntity = iDB.Schema.Entities.GetEntityByTypeCode((int)EntityTypeEnum.etRole);

					CQuery oQuery = new CQuery();
					oQuery.EntityName = oRoleEntity.SchemaName;
					oQuery.MaxRows = -1;

					int lOID = 0;
					foreach (CRelationship iRel in oRoleEntity.Relationship)
					{
						if (iRel.RelatedEntityName == oUserEntity.Name || iRel.PrimaryEntityName == oUserEntity.Name)
						{
							lOID = iRel.OID;
							break;
						}
					}
					CRelationship oRel = oRoleEntity.Relationship.Item(lOID.ToString());
					if (oRel != null)
					{
						CJoinExpression oJoin = moddmsHelper.CreateJoin(oRel.PrimaryEntityName, oRel.PrimaryEntityAttributeName, oRel.RelatedEntityName, oRel.RelatedEntityAttributeName);
						oJoin.Criteria = new ConditionExpression();
						oJoin.Criteria.Conditions.Add(moddmsHelper.AddCondition(oUserEntity.Attributes.PrimaryKey.SchemaName, ConditionOperatorEnum.dcoEqualto, mlOID.ToString(), ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftIdentity));
						oQuery.Joins.Add(oJoin);
					}
					moRoles = oManager.BulkRetriveRoles(oQuery);
				}
				return moRoles;
			}
		}

		/// <summary>
		/// Deserializes msExtendedData into a new bag on first read and keeps that instance, so
		/// edits to the bag are picked up when Insert or Update reserializes it. Reading or editing
		/// the bag sets no edit bit, so a change made only there does not by itself make Update
		/// write anything.
		/// </summary>
		public CPropertyBag ExtendedProperties
		{
			get
			{
				if (mcolExtendedProperties == null)
				{
					IXMLSerializer oSerializer = new CPropertyBag();
					oSerializer.Deserialize(msExtendedData);
					mcolExtendedProperties = (CPropertyBag)oSerializer;
				}
				return mcolExtendedProperties;
			}
		}

		public DateTime CreatedDate
		{
			get { return mtCreatedDate; }
		}

		public DateTime ModifiedDate
		{
			get { return mtModifiedDate; }
		}

		public string PhoneNumber
		{
			get { return msPhoneNumber; }
			set
			{
				msPhoneNumber = value.Trim();
				meEditFlag |= UserObjEditFlags.efIsDirty;
			}
		}

		public string FaxNumber
		{
			get { return msFaxNumber; }
			set
			{
				msFaxNumber = value.Trim();
				meEditFlag |= UserObjEditFlags.efIsDirty;
			}
		}

		public string MobileNumber
		{
			get { return msMobileNumber; }
			set
			{
				msMobileNumber = value.Trim();
				meEditFlag |= UserObjEditFlags.efIsDirty;
			}
		}

		/// <summary>
		/// Returns the live instance. Edits to it are seen through IsDirty and saved by Update even
		/// when no user field changed.
		/// </summary>
		public CAddress MailingAddress
		{
			get { return moMailingAddress; }
		}

		public CAddress OtherAddress
		{
			get { return moOtherAddress; }
		}

		public string DomainUserSID
		{
			get { return msDomainUserSID; }
			set
			{
				msDomainUserSID = value;
				meEditFlag |= UserObjEditFlags.efIsDirty;
			}
		}

		#region "IEntity Implementation"

		int IEntity.EntityID
		{
			get { return mlOID; }
		}

		string IEntity.EntityIDName
		{
			get { return msName; }
		}

		int IEntity.EntityTypeCode
		{
			get { return (int)EntityTypeEnum.etUser; }
		}

		string IEntity.EntityTypeName
		{
			get { return string.Empty; }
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

		#region "IPersistData Implementation"

		/// <summary>
		/// Is "0" until a row load or a non-replica Insert assigns an OID.
		/// </summary>
		string IPersistData.ID
		{
			get { return mlOID.ToString(); }
		}

		/// <summary>
		/// Returns -1 when this object's efIsDirty bit is set. Otherwise it returns the mailing
		/// address's IsDirty value, or, if that is 0, the other address's. Update treats 0 as
		/// nothing to save, so an address-only edit still opens a transaction and reaches
		/// SaveAddress.
		/// </summary>
		int IPersistData.IsDirty
		{
			get
			{
				int iResult = 0;
				if ((meEditFlag & UserObjEditFlags.efIsDirty) == UserObjEditFlags.efIsDirty)
				{
					iResult = -1;
				}
				else
				{
					if (moMailingAddress != null)
					{
						iResult = ((IPersistData)moMailingAddress).IsDirty;
					}
					if (iResult == 0 && moOtherAddress != null)
					{
						iResult = ((IPersistData)moOtherAddress).IsDirty;
					}
				}
				return iResult;
			}
		}

		IPersistContext IPersistData.PersistContext
		{
			set { moPersistCtx = value; }
			get { return moPersistCtx; }
		}

		ObjectStatus IPersistData.Status
		{
			get { return meObjectStatus; }
		}

		 /// <summary>
		 /// Chooses its behaviour from the argument's runtime type; an argument of any other type
		 /// leaves the object unchanged.
		 /// </summary>
		 void IPersistData.Load(IArguments poArgument)
		{
			if (poArgument is CLoadFromDataset)
			{
				// Drops the cached collections so that MemberOf, Roles and ExtendedProperties are
				// rebuilt for the newly loaded row rather than the previous one.
				moGroups = null;
				moRoles = null;
				mcolExtendedProperties = null;
				CLoadFromDataset oArg = (CLoadFromDataset)poArgument;
				DataRow oRow = oArg.Fields;

				// Appending "" to a text column turns DBNull into an empty string before
				// conversion. The numeric, boolean and date columns read here and below have no
				// such step, so the row must hold values in them.
				mlOID = Convert.ToInt32(oRow["UserID"]);
				msName = oRow["UserName"] + "";
				msFullName = oRow["UserFullName"] + "";
				msTitle = oRow["Title"] + "";
				msFirstName = oRow["FirstName"] + "";
				msLastName = oRow["LastName"] + "";
				meUserType = (UserTypeEnum)Convert.ToInt32(oRow["UserType"]);
				meUserAuthenticationMode = (UserAuthenticationModeEnum)Convert.ToInt32(oRow["AuthenticationMode"]);
				msEmailID = oRow["UserEmailID"] + "";
				msExtendedData = oRow["ExtendedData"] + "";
				msPassword = oRow["UserPassword"] + "";
				mbLocked = Convert.ToBoolean(oRow["IsLocked"]);
				mbDeactivated = Convert.ToBoolean(oRow["Deactivated"]);
				mbIsSystemDefined = Convert.ToBoolean(oRow["IsSystemDefined"]);
				msPhoneNumber = oRow["PhoneNumber"] + "";
				msFaxNumber = oRow["Fax"] + "";
				msMobileNumber = oRow["MobileNumber"] + "";
				msDomainUserSID = oRow["DomainUserSID"] + "";

				// Address columns come from the same row with Ads1_ and Ads2_ prefixes. A non-null
				// ID copies the fields, then runs the address's own Load with that ID, and finally
				// calls ResetDirty so the address reports no pending change to IsDirty.
				if (oRow["Ads1_ID"] != DBNull.Value)
				{
					moMailingAddress.Street1 = oRow["Ads1_Street1"] + "";
					moMailingAddress.Street2 = oRow["Ads1_Street2"] + "";
					moMailingAddress.Street3 = oRow["Ads1_Street3"] + "";
					moMailingAddress.City = oRow["Ads1_City"] + "";
					moMailingAddress.State = oRow["Ads1_State"] + "";
					moMailingAddress.ZipCode = oRow["Ads1_ZipCode"] + "";
					moMailingAddress.Country = oRow["Ads1_Country"] + "";
					IPersistData oPerData = (IPersistData)moMailingAddress;
					CLoadIDArg oLoadArg = new CLoadIDArg();
					oLoadArg.ID = Convert.ToString(oRow["Ads1_ID"]);
					oPerData.PersistContext = moPersistCtx;
					oPerData.Load(oLoadArg);
					oPerData.ResetDirty();
				}
				else
				{
					// Without an address row, a fresh CAddress replaces any address left over from
					// an earlier load and receives the same context.
					moMailingAddress = null;
					moMailingAddress = new CAddress();
					((IPersistData)moMailingAddress).PersistContext = moPersistCtx;
				}

				if (oRow["Ads2_ID"] != DBNull.Value)
				{
					moOtherAddress.Street1 = oRow["Ads2_Street1"] + "";
					moOtherAddress.Street2 = oRow["Ads2_Street2"] + "";
					moOtherAddress.Street3 = oRow["Ads2_Street3"] + "";
					moOtherAddress.City = oRow["Ads2_City"] + "";
					moOtherAddress.State = oRow["Ads2_State"] + "";
					moOtherAddress.ZipCode = oRow["Ads2_ZipCode"] + "";
					moOtherAddress.Country = oRow["Ads2_Country"] + "";
					IPersistData oPerData = (IPersistData)moOtherAddress;
					CLoadIDArg oLoadArg = new CLoadIDArg();
					oLoadArg.ID = Convert.ToString(oRow["Ads2_ID"]);
					oPerData.PersistContext = moPersistCtx;
					oPerData.Load(oLoadArg);
					oPerData.ResetDirty();
				}
				else
				{
					moOtherAddress = null;
					moOtherAddress = new CAddress();
					((IPersistData)moOtherAddress).PersistContext = moPersistCtx;
				}

				mdPasswordLastModified = Convert.ToDateTime(oRow["PasswordLastModified"]);
				mlLogonAttempts = Convert.ToInt32(oRow["LogonAttempts"]);
				mlEncryptionType = Convert.ToInt32(oRow["EncryptionType"]);
				mtCreatedDate = Convert.ToDateTime(oRow["CreatedDate"]);
				mtModifiedDate = Convert.ToDateTime(oRow["ModifiedDate"]);
				// Reuses an existing proxy, overwriting its ID, type and name. A null
				// PrimaryGroupID clears the group, which Validate then reports as missing.
				if (oRow["PrimaryGroupID"] != DBNull.Value)
				{
					if (moPrimaryGroup == null)
					{
						moPrimaryGroup = new CSecurityObjectProxy();
					}
					CSecurityObjectProxy oSecObjProxy = (CSecurityObjectProxy)moPrimaryGroup;
					oSecObjProxy.ID = Convert.ToInt32(oRow["PrimaryGroupID"]);
					oSecObjProxy.PrincipalType = SecurityPrincipalTypeEnum.Group;
					oSecObjProxy.Name = oRow["PrimaryGroupIDName"] + "";
				}
				else
				{
					moPrimaryGroup = null;
				}
				mbMustChangePassword = Convert.ToBoolean(oRow["MustChangePassword"]);
				mbCannotChangePassword = Convert.ToBoolean(oRow["CannotChangePassword"]);
				mbPasswordNeverExpires = Convert.ToBoolean(oRow["PasswordNeverExpires"]);
				// Only the two known mask values change meAccessType; any other value keeps the
				// previous one, and a null mask means full access.
				if (oRow["AccessTypeMask"] != DBNull.Value)
				{
					switch (Convert.ToInt32(oRow["AccessTypeMask"]))
					{
						case (int)AccessTypeEnum.atFullAccess:
							meAccessType = AccessTypeEnum.atFullAccess;
							break;
						case (int)AccessTypeEnum.atViewOnly:
							meAccessType = AccessTypeEnum.atViewOnly;
							break;
					}
				}
				else
				{
					meAccessType = AccessTypeEnum.atFullAccess;
				}

				// Marks the object as stored and not a replica, so the next save takes fresh
				// timestamps, hashes on Insert and writes replication log entries.
				mbCacheInfo = oArg.Cache;
				msObjectSpaceID = oArg.ObjectSpaceID;
				meObjectStatus = ObjectStatus.Exists;
				mbIsReplica = false;
			}
			else if (poArgument is CLoadFromReplica)
			{
				// Mirrors the dataset branch, but reads no address columns, no UserType and no
				// group name. The existing addresses keep their data and only receive the context,
				// and the proxy name is set empty, so a Validate error about a deactivated group
				// names it by ID.
				moGroups = null;
				moRoles = null;
				mcolExtendedProperties = null;
				CLoadFromReplica oArg = (CLoadFromReplica)poArgument;
				DataRow oRow = oArg.Fields;

				mlOID = Convert.ToInt32(oRow["UserID"]);
				msName = oRow["UserName"] + "";
				msFullName = oRow["UserFullName"] + "";
				msTitle = oRow["Title"] + "";
				msFirstName = oRow["FirstName"] + "";
				msLastName = oRow["LastName"] + "";
				msEmailID = oRow["UserEmailID"] + "";
				msExtendedData = oRow["ExtendedData"] + "";
				msPassword = oRow["UserPassword"] + "";
				mbLocked = Convert.ToBoolean(oRow["IsLocked"]);
				mbDeactivated = Convert.ToBoolean(oRow["Deactivated"]);
				mbIsSystemDefined = Convert.ToBoolean(oRow["IsSystemDefined"]);

				msPhoneNumber = oRow["PhoneNumber"] + "";
				msFaxNumber = oRow["Fax"] + "";
				msMobileNumber = oRow["MobileNumber"] + "";
				msDomainUserSID = oRow["DomainUserSID"] + "";
					((IPersistData)moMailingAddress).PersistContext = moPersistCtx;
					((IPersistData)moOtherAddress).PersistContext = moPersistCtx;

				mdPasswordLastModified = Convert.ToDateTime(oRow["PasswordLastModified"]);
				mlLogonAttempts = Convert.ToInt32(oRow["LogonAttempts"]);
				mlEncryptionType = Convert.ToInt32(oRow["EncryptionType"]);
				meUserAuthenticationMode = (UserAuthenticationModeEnum)Convert.ToInt32(oRow["AuthenticationMode"]);
				mtCreatedDate = Convert.ToDateTime(oRow["CreatedDate"]);
				mtModifiedDate = Convert.ToDateTime(oRow["ModifiedDate"]);
				if (oRow["PrimaryGroupID"] != DBNull.Value)
				{
					if (moPrimaryGroup == null)
					{
						moPrimaryGroup = new CSecurityObjectProxy();
					}
					CSecurityObjectProxy oSecObjProxy = (CSecurityObjectProxy)moPrimaryGroup;
					oSecObjProxy.ID = Convert.ToInt32(oRow["PrimaryGroupID"]);
					oSecObjProxy.PrincipalType = SecurityPrincipalTypeEnum.Group;
					oSecObjProxy.Name = string.Empty;
				}
				else
				{
					moPrimaryGroup = null;
				}
				mbMustChangePassword = Convert.ToBoolean(oRow["MustChangePassword"]);
				mbCannotChangePassword = Convert.ToBoolean(oRow["CannotChangePassword"]);
				mbPasswordNeverExpires = Convert.ToBoolean(oRow["PasswordNeverExpires"]);
				if (oRow["AccessTypeMask"] != DBNull.Value)
				{
					switch (Convert.ToInt32(oRow["AccessTypeMask"]))
					{
						case (int)AccessTypeEnum.atFullAccess:
							meAccessType = AccessTypeEnum.atFullAccess;
							break;
						case (int)AccessTypeEnum.atViewOnly:
							meAccessType = AccessTypeEnum.atViewOnly;
							break;
					}
				}
				else
				{
					meAccessType = AccessTypeEnum.atFullAccess;
				}

				// The replica's mask replaces the local bits, so Update writes the same
				// conditional columns that changed at the source. The mask needs efIsDirty for
				// Update to write the user row at all.
				meEditFlag = (UserObjEditFlags)oArg.EditMask;
				mbIsReplica = true;
				meObjectStatus = ObjectStatus.Exists;
			}
			else if (poArgument is CLoadUserAccountStatusArg)
			{
				// Applies only the lock state; unlocking also resets the logon attempt count to 0.
				// No edit bit is set, and Update's SET list holds neither IsLocked nor
				// LogonAttempts, so the change stays in memory.
				CLoadUserAccountStatusArg oArg = (CLoadUserAccountStatusArg)poArgument;
				mbLocked = oArg.Locked;
				if (!mbLocked)
				{
					mlLogonAttempts = 0;
				}
			}
			else if (poArgument is CLoadReactivateArgs)
			{
				// Clears the deactivated flag and sets efPrimaryGroupChanged as well as efIsDirty.
				// The next Update therefore writes Deactivated as false, checks that the primary
				// group is active, and relinks it as primary.
				meObjectStatus = ObjectStatus.Exists;
				this.mbDeactivated = false;

				meEditFlag = meEditFlag | UserObjEditFlags.efIsDirty | UserObjEditFlags.efPrimaryGroupChanged;
			}
		}

		/// <summary>
		/// Clears only meEditFlag; each address keeps its own dirty state.
		/// </summary>
		void IPersistData.ResetDirty()
		{
			meEditFlag = UserObjEditFlags.efNoChange;
		}

		/// <summary>
		/// A system-defined user raises a read-only error and nothing is changed. Otherwise, in one
		/// transaction, this removes the user's role links, group links, reminders and label ACE
		/// rows, keeps the tblUsers row but marks it locked and deactivated with a new
		/// ModifiedDate, and then commits.
		/// </summary>
		void IPersistData.Delete()
		{
			if (mbIsSystemDefined)
			{
				modErrorHandling.RaiseError((int)DMSErrCodeEnum.dmsErrCode_ReadOnlyObject, "CUser:Delete ");
				return;
			}

			moPersistCtx.BeginTrans();

			CPassThroughQuery oQuery = new CPassThroughQuery();
			oQuery.SQL = "DELETE FROM tblUserRoleLink WHERE UserID = " + mlOID.ToString();
			moPersistCtx.ExecuteNonQuery(oQuery);

			oQuery.SQL = "DELETE FROM tblGroupUserLink WHERE UserID = " + mlOID.ToString();
			moPersistCtx.ExecuteNonQuery(oQuery);

			oQuery.SQL = "DELETE FROM tblReminder WHERE UserID = " + mlOID.ToString();

			moPersistCtx.ExecuteNonQuery(oQuery);

			oQuery.SQL = "DELETE FROM tblSecurityLabelAce WHERE PrincipalID = " + mlOID.ToString() + " AND PrincipalType = " + (int)SecurityPrincipalTypeEnum.User;
			moPersistCtx.ExecuteNonQuery(oQuery);

			oQuery.SQL = "DELETE FROM tblExtLabelAce WHERE PrincipalID = " + mlOID.ToString() + " AND PrincipalType = " + (int)SecurityPrincipalTypeEnum.User;
			moPersistCtx.ExecuteNonQuery(oQuery);

			DateTime oModDate = modDateTime.UTCNow();
			oQuery.SQL = "UPDATE tblUsers SET IsLocked = " + moPersistCtx.Adaptor().DBBool(true) + ",Deactivated = " + moPersistCtx.Adaptor().DBBool(true) + ",ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(oModDate) + " WHERE UserID = " + mlOID.ToString();
			moPersistCtx.ExecuteNonQuery(oQuery);

			// Only a non-replica delete writes an eaObjectDeleted log entry, carrying the current
			// edit bits; either way the replica flag ends false.
			if (mbIsReplica)
			{
				mbIsReplica = false;
			}
			else
			{
				modAuditTrail.UpdateReplicationLog(moPersistCtx, (int)EntityTypeEnum.etUser, mlOID.ToString(), (int)ObjectActionEnum.eaObjectDeleted, modDateTime.UTCNow(), (int)meEditFlag);
			}

			moPersistCtx.EndTrans(TransactionEnum.dmsCommit);
			meObjectStatus = ObjectStatus.Deleted;
		}

		/// <summary>
		/// Validation runs inside the transaction, and a failure rolls back and returns with no row
		/// written. A local insert takes a new ID from CAutoValueGenerator and the current UTC
		/// time; a replica reuses its loaded OID and CreatedDate.
		/// </summary>
		void IPersistData.Insert(bool pbValidate)
		{
			moPersistCtx.BeginTrans();
			if (pbValidate && ((IPersistData)this).Validate() == false)
			{
				moPersistCtx.EndTrans(TransactionEnum.dmsRollback);
				return;
			}
			string sNextID = string.Empty;
			DateTime tNow = DateTime.FromOADate(0.0);
			CPassThroughQuery oPassThroughQuery = new CPassThroughQuery();
			if (mbIsReplica == false)
			{
				CAutoValueGenerator oGenerator = new CAutoValueGenerator();
				sNextID = oGenerator.GetNextID(moPersistCtx, (int)EntityTypeEnum.etUser);
				tNow = modDateTime.UTCNow();
			}
			else
			{
				sNextID = mlOID.ToString();
				tNow = mtCreatedDate;
			}
			// The 28 column names here must stay in the same order as the 28 values appended
			// below, each value followed by a comma except the last.
			oPassThroughQuery.SQL = "INSERT INTO tblUsers " + 
				"(UserID,UserName,Title,FirstName,LastName," +
				"UserFullName,UserPassword,PhoneNumber,Fax,MobileNumber," +
				"IsLocked,Deactivated,MustChangePassword,CannotChangePassword,PasswordNeverExpires," + 
				"IsSystemDefined,PasswordLastModified,LogonAttempts,EncryptionType,AccessTypeMask," + 
				"UserEmailID,PrimaryGroupID,ExtendedData,CreatedDate,ModifiedDate,UserType,AuthenticationMode,DomainUserSID) VALUES (";
			oPassThroughQuery.SQL = oPassThroughQuery.SQL + sNextID + ",";

			oPassThroughQuery.SQL = oPassThroughQuery.SQL + moPersistCtx.Adaptor().DBStringW(msName, false, 255) + ",";

			oPassThroughQuery.SQL = oPassThroughQuery.SQL + moPersistCtx.Adaptor().DBStringW(msTitle, false, 255) + ",";
			oPassThroughQuery.SQL = oPassThroughQuery.SQL + moPersistCtx.Adaptor().DBStringW(msFirstName, false, 255) + ",";
			oPassThroughQuery.SQL = oPassThroughQuery.SQL + moPersistCtx.Adaptor().DBStringW(msLastName, false, 255) + ",";
			oPassThroughQuery.SQL = oPassThroughQuery.SQL + moPersistCtx.Adaptor().DBStringW(msFullName, false, 255) + ",";
			// A local insert stores HashText of the entered password. A replica copies the loaded
			// stored value unchanged, so the text is not passed through HashText a second time.
			if (mbIsReplica == false)
			{
				oPassThroughQuery.SQL = oPassThroughQuery.SQL + moPersistCtx.Adaptor().DBStringW(modEncryptDecryptDocument.HashText(msPassword), false, 255) + ",";
			}
			else
			{
				oPassThroughQuery.SQL = oPassThroughQuery.SQL + moPersistCtx.Adaptor().DBStringW(msPassword, false, 255) + ",";
			}
			oPassThroughQuery.SQL = oPassThroughQuery.SQL + moPersistCtx.Adaptor().DBStringW(msPhoneNumber, false, 50) + ",";
			oPassThroughQuery.SQL = oPassThroughQuery.SQL + moPersistCtx.Adaptor().DBStringW(msFaxNumber, false, 50) + ",";
			oPassThroughQuery.SQL = oPassThroughQuery.SQL + moPersistCtx.Adaptor().DBStringW(msMobileNumber, false, 50) + ",";
			oPassThroughQuery.SQL = oPassThroughQuery.SQL + moPersistCtx.Adaptor().DBBool(mbLocked) + ",";
			oPassThroughQuery.SQL = oPassThroughQuery.SQL + moPersistCtx.Adaptor().DBBool(mbDeactivated) + ",";
			oPassThroughQuery.SQL = oPassThroughQuery.SQL + moPersistCtx.Adaptor().DBBool(mbMustChangePassword) + ",";
			oPassThroughQuery.SQL = oPassThroughQuery.SQL + moPersistCtx.Adaptor().DBBool(mbCannotChangePassword) + ",";
			oPassThroughQuery.SQL = oPassThroughQuery.SQL + moPersistCtx.Adaptor().DBBool(mbPasswordNeverExpires) + ",";
			oPassThroughQuery.SQL = oPassThroughQuery.SQL + moPersistCtx.Adaptor().DBBool(mbIsSystemDefined) + ",";
			// PasswordLastModified receives the insert time, not mdPasswordLastModified.
			oPassThroughQuery.SQL = oPassThroughQuery.SQL + moPersistCtx.Adaptor().DBDateTime(tNow) + ",";
			oPassThroughQuery.SQL = oPassThroughQuery.SQL + mlLogonAttempts.ToString() + ",";
			oPassThroughQuery.SQL = oPassThroughQuery.SQL + mlEncryptionType.ToString() + ",";
			oPassThroughQuery.SQL = oPassThroughQuery.SQL + ((int)meAccessType).ToString() + ",";
			oPassThroughQuery.SQL = oPassThroughQuery.SQL + moPersistCtx.Adaptor().DBStringW(msEmailID, false, 255) + ",";
			// Requires moPrimaryGroup to be set; Validate enforces that only when pbValidate is
			// true.
			oPassThroughQuery.SQL = oPassThroughQuery.SQL + this.moPrimaryGroup.ID.ToString() + ",";
			// Without a property bag the column is written as NULL. Otherwise the bag is
			// serialized, the result is kept in msExtendedData, and that text is written.
			if (mcolExtendedProperties == null)
			{
				oPassThroughQuery.SQL = oPassThroughQuery.SQL + "NULL";
			}
			else
			{
				IXMLSerializer oSerializer = (IXMLSerializer)mcolExtendedProperties;
				msExtendedData = oSerializer.Serialize();
				oPassThroughQuery.SQL = oPassThroughQuery.SQL + moPersistCtx.Adaptor().DBStringW(msExtendedData, true, 255);
			}
			oPassThroughQuery.SQL = oPassThroughQuery.SQL + "," + moPersistCtx.Adaptor().DBDateTime(tNow);
			oPassThroughQuery.SQL = oPassThroughQuery.SQL + "," + moPersistCtx.Adaptor().DBDateTime(tNow);
			oPassThroughQuery.SQL = oPassThroughQuery.SQL + "," + ((int)meUserType).ToString();
			oPassThroughQuery.SQL = oPassThroughQuery.SQL + "," + ((int)meUserAuthenticationMode).ToString();
			// A null or empty SID is stored as SQL NULL rather than as an empty string; Update
			// follows the same rule.
			if (string.IsNullOrEmpty(msDomainUserSID))
			{
				oPassThroughQuery.SQL = oPassThroughQuery.SQL + "," + "NULL";
			}
			else
			{
				oPassThroughQuery.SQL = oPassThroughQuery.SQL + "," + moPersistCtx.Adaptor().DBStringW(msDomainUserSID, false, 255);
			}
			oPassThroughQuery.SQL = oPassThroughQuery.SQL + ")";

			moPersistCtx.ExecuteNonQuery(oPassThroughQuery);
			// Once the user row exists, a local insert adopts the new ID, logs the creation, adds
			// a tblGroupUserLink row flagged primary for moPrimaryGroup and logs it, and then
			// saves both addresses. A replica insert does none of these steps.
			if (mbIsReplica == false)
			{
				// Must be set before SaveAddress, which passes mlOID to the address as its UserID.
				mlOID = Convert.ToInt32(sNextID);

				mtCreatedDate = tNow;

				mtModifiedDate = tNow;

				modAuditTrail.UpdateReplicationLog(moPersistCtx, (int)EntityTypeEnum.etUser, mlOID.ToString(), (int)ObjectActionEnum.eaObjectCreated, tNow, (int)meEditFlag);

				CAutoValueGenerator oGenerator = new CAutoValueGenerator();
				sNextID = oGenerator.GetNextID(moPersistCtx, (int)EntityTypeEnum.etUserGroupLink);
				oPassThroughQuery.SQL = "INSERT INTO tblGroupUserLink " + 
					"(GroupUserLinkID,GroupID,UserID,PrimaryGroupLink,CreatedDate,ModifiedDate) VALUES (";
				oPassThroughQuery.SQL = oPassThroughQuery.SQL + sNextID + ",";
				oPassThroughQuery.SQL = oPassThroughQuery.SQL + moPrimaryGroup.ID.ToString() + ",";
				oPassThroughQuery.SQL = oPassThroughQuery.SQL + mlOID.ToString() + ",";
				oPassThroughQuery.SQL = oPassThroughQuery.SQL + moPersistCtx.Adaptor().DBBool(true) + ",";
				oPassThroughQuery.SQL = oPassThroughQuery.SQL + moPersistCtx.Adaptor().DBDateTime(tNow) + ",";
				oPassThroughQuery.SQL = oPassThroughQuery.SQL + moPersistCtx.Adaptor().DBDateTime(tNow) + ")";
				moPersistCtx.ExecuteNonQuery(oPassThroughQuery);

				modAuditTrail.UpdateReplicationLog(moPersistCtx, (int)EntityTypeEnum.etUserGroupLink, sNextID, (int)ObjectActionEnum.eaObjectCreated, tNow, 0);

				SaveAddress(moMailingAddress, MAILING_ADDRESS);
				SaveAddress(moOtherAddress, OTHER_ADDRESS);
			}
			// The edit flags, the replica flag and the status change only after the commit, so an
			// exception thrown by any earlier statement leaves them as they were.
			moPersistCtx.EndTrans(TransactionEnum.dmsCommit);

			mbIsReplica = false;
			((IPersistData)this).ResetDirty();
			meObjectStatus = ObjectStatus.Exists;
		}

		/// <summary>
		/// Returns at once when neither the user nor its addresses report a change. The tblUsers
		/// statement and its follow-up writes run only when efIsDirty is set; an address-only
		/// change goes straight to SaveAddress. Validation runs inside the transaction, and a
		/// failure rolls back.
		/// </summary>
		void IPersistData.Update(bool pbValidate)
		{			
			if (((IPersistData)this).IsDirty == 0)
			{
				return;
			}

			DateTime oUTCTimestamp = DateTime.FromOADate(0.0);
			string sValue = string.Empty, sFullName = string.Empty;
			moPersistCtx.BeginTrans();

			if ((meEditFlag & UserObjEditFlags.efIsDirty) == UserObjEditFlags.efIsDirty)
			{
				if (pbValidate && ((IPersistData)this).Validate() == false)
				{
					moPersistCtx.EndTrans(TransactionEnum.dmsRollback);
					return;
				}

				CPassThroughQuery oPassThroughQuery = new CPassThroughQuery();

				// A local update stamps the current UTC time; a replica keeps the ModifiedDate
				// it was loaded with.
				if (mbIsReplica == false)
				{
					oUTCTimestamp = modDateTime.UTCNow();
				}
				else
				{
					oUTCTimestamp = mtModifiedDate;
				}

				// The unconditional columns are always rewritten from memory. UserEmailID,
				// UserName with UserFullName, and PrimaryGroupID are added only when their edit
				// bits are set.
				oPassThroughQuery.SQL = "UPDATE " + "tblUsers " + "SET ";
				oPassThroughQuery.SQL = oPassThroughQuery.SQL + " ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(oUTCTimestamp);
				oPassThroughQuery.SQL = oPassThroughQuery.SQL + ",Deactivated = " + moPersistCtx.Adaptor().DBBool(mbDeactivated);
				oPassThroughQuery.SQL = oPassThroughQuery.SQL + ",Title = " + moPersistCtx.Adaptor().DBStringW(msTitle, false, 255);
				oPassThroughQuery.SQL = oPassThroughQuery.SQL + ",FirstName = " + moPersistCtx.Adaptor().DBStringW(msFirstName, false, 255);
				oPassThroughQuery.SQL = oPassThroughQuery.SQL + ",LastName = " + moPersistCtx.Adaptor().DBStringW(msLastName, false, 255);
				oPassThroughQuery.SQL = oPassThroughQuery.SQL + ",MustChangePassword = " + moPersistCtx.Adaptor().DBBool(mbMustChangePassword);
				oPassThroughQuery.SQL = oPassThroughQuery.SQL + ",CannotChangePassword = " + moPersistCtx.Adaptor().DBBool(mbCannotChangePassword);
				oPassThroughQuery.SQL = oPassThroughQuery.SQL + ",PasswordNeverExpires = " + moPersistCtx.Adaptor().DBBool(mbPasswordNeverExpires);
				oPassThroughQuery.SQL = oPassThroughQuery.SQL + ",AccessTypeMask = " + ((int)meAccessType).ToString();
				oPassThroughQuery.SQL = oPassThroughQuery.SQL + ",PhoneNumber = " + moPersistCtx.Adaptor().DBStringW(msPhoneNumber, false, 50);
				oPassThroughQuery.SQL = oPassThroughQuery.SQL + ",Fax = " + moPersistCtx.Adaptor().DBStringW(msFaxNumber, false, 50);
				oPassThroughQuery.SQL = oPassThroughQuery.SQL + ",MobileNumber = " + moPersistCtx.Adaptor().DBStringW(msMobileNumber, false, 50);
				// Written as held, with no HashText call, so msPassword must already be in its
				// stored form here.
				oPassThroughQuery.SQL = oPassThroughQuery.SQL + ",UserPassword = " + moPersistCtx.Adaptor().DBStringW(msPassword, false, 255);
				oPassThroughQuery.SQL = oPassThroughQuery.SQL + ",UserType = " + ((int)meUserType).ToString();
				oPassThroughQuery.SQL = oPassThroughQuery.SQL + ",AuthenticationMode = " + ((int)meUserAuthenticationMode).ToString();

                if (string.IsNullOrEmpty(msDomainUserSID))
                    oPassThroughQuery.SQL = oPassThroughQuery.SQL + ",DomainUserSID = " + "NULL";
                else
                    oPassThroughQuery.SQL = oPassThroughQuery.SQL + ",DomainUserSID = " + moPersistCtx.Adaptor().DBStringW(msDomainUserSID, false, 255);

				// ExtendedData is written only if ExtendedProperties was read, creating the bag;
				// otherwise the column keeps its value.
				if (mcolExtendedProperties != null)
				{
					IXMLSerializer oSerializer = (IXMLSerializer)mcolExtendedProperties;
					msExtendedData = oSerializer.Serialize();
					oPassThroughQuery.SQL = oPassThroughQuery.SQL + ",ExtendedData = " + moPersistCtx.Adaptor().DBStringW(msExtendedData, true, 255);
				}

				if ((meEditFlag & UserObjEditFlags.efEmailAddrChanged) == UserObjEditFlags.efEmailAddrChanged)
				{
					oPassThroughQuery.SQL = oPassThroughQuery.SQL + ",UserEmailID = " + moPersistCtx.Adaptor().DBStringW(msEmailID, false, 255);
				}

				if ((meEditFlag & UserObjEditFlags.efUserNameChanged) == UserObjEditFlags.efUserNameChanged)
				{
					oPassThroughQuery.SQL = oPassThroughQuery.SQL + ",UserName = " + moPersistCtx.Adaptor().DBStringW(msName, false, 255);
					oPassThroughQuery.SQL = oPassThroughQuery.SQL + ",UserFullName = " + moPersistCtx.Adaptor().DBStringW(msFullName, false, 255);
				}

				// moPrimaryGroup must be set here; Validate checks that only when pbValidate is
				// true.
				if ((meEditFlag & UserObjEditFlags.efPrimaryGroupChanged) == UserObjEditFlags.efPrimaryGroupChanged)
				{
					oPassThroughQuery.SQL = oPassThroughQuery.SQL + ",PrimaryGroupID = " + moPrimaryGroup.ID.ToString();
				}

				//User OID
				oPassThroughQuery.SQL = oPassThroughQuery.SQL + " WHERE UserID = " + mlOID.ToString();

				moPersistCtx.ExecuteNonQuery(oPassThroughQuery);

				// The user change is logged with the whole edit mask as an int; replica updates
				// write no entry for the user row.
				if (mbIsReplica == false)
				{
					modAuditTrail.UpdateReplicationLog(moPersistCtx, (int)EntityTypeEnum.etUser, mlOID.ToString(), (int)ObjectActionEnum.eaObjectModified, oUTCTimestamp, (int)meEditFlag);
				}

				// To move the primary group, every link of this user is first set to non-primary,
				// and then the link to the new group, if one exists, is set to primary and logged.
				// For example, a user in groups 5 and 9 whose primary group changes from 5 to 9
				// ends with link 5 false and link 9 true. If no link to the new group exists, a
				// local update inserts one as primary, and a replica update inserts nothing.
				if ((meEditFlag & UserObjEditFlags.efPrimaryGroupChanged) == UserObjEditFlags.efPrimaryGroupChanged)
				{
					oPassThroughQuery.SQL = "UPDATE " + "tblGroupUserLink " + 
						"SET PrimaryGroupLink = " + moPersistCtx.Adaptor().DBBool(false) + "," + 
						"ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(oUTCTimestamp) + " " + 
						" WHERE UserID = " + mlOID.ToString();

					moPersistCtx.ExecuteNonQuery(oPassThroughQuery);

					// A result of 0 is treated as meaning the user has no link row to the new
					// group.
					oPassThroughQuery.SQL = "SELECT GroupUserLinkID FROM tblGroupUserLink WHERE GroupID = " + this.moPrimaryGroup.ID.ToString() + " AND UserID = " + this.mlOID.ToString();
					sValue = moPersistCtx.ExecuteScalar(oPassThroughQuery, "0");
					if (Convert.ToInt32(sValue) != 0)
					{
						oPassThroughQuery.SQL = "UPDATE " + "tblGroupUserLink " + 
							"SET PrimaryGroupLink = " + moPersistCtx.Adaptor().DBBool(true) + "," + 
							"ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(oUTCTimestamp) + " " + 
							" WHERE GroupUserLinkID = " + sValue;

						moPersistCtx.ExecuteNonQuery(oPassThroughQuery);

						modAuditTrail.UpdateReplicationLog(moPersistCtx, (int)EntityTypeEnum.etUserGroupLink, sValue, (int)ObjectActionEnum.eaObjectModified, oUTCTimestamp, 0);
					}
					else
					{
						if (mbIsReplica == false)
						{
							CAutoValueGenerator oGenerator = new CAutoValueGenerator();
							sValue = oGenerator.GetNextID(moPersistCtx, (int)EntityTypeEnum.etUserGroupLink);
							oPassThroughQuery.SQL = "INSERT INTO tblGroupUserLink " + 
								"(GroupUserLinkID,GroupID,UserID,PrimaryGroupLink,CreatedDate,ModifiedDate) VALUES (";
							oPassThroughQuery.SQL = oPassThroughQuery.SQL + sValue + ",";
							oPassThroughQuery.SQL = oPassThroughQuery.SQL + moPrimaryGroup.ID.ToString() + ",";
							oPassThroughQuery.SQL = oPassThroughQuery.SQL + mlOID.ToString() + ",";
							oPassThroughQuery.SQL = oPassThroughQuery.SQL + moPersistCtx.Adaptor().DBBool(true) + ",";
							oPassThroughQuery.SQL = oPassThroughQuery.SQL + moPersistCtx.Adaptor().DBDateTime(oUTCTimestamp) + "," ;
							oPassThroughQuery.SQL = oPassThroughQuery.SQL + moPersistCtx.Adaptor().DBDateTime(oUTCTimestamp) + ")";
							moPersistCtx.ExecuteNonQuery(oPassThroughQuery);

							modAuditTrail.UpdateReplicationLog(moPersistCtx, (int)EntityTypeEnum.etUserGroupLink, sValue, (int)ObjectActionEnum.eaObjectCreated, oUTCTimestamp, 0);
						}
					}
				}

				// After a rename, the display name, which is FullName or Name when FullName is
				// empty, is copied into the user's active tblUserAudit rows as 50-character text
				// and into the user's tblSecurityLabelAce rows. For example, Name "clerk1" with an
				// empty FullName writes "clerk1" to both tables.
				if ((meEditFlag & UserObjEditFlags.efUserNameChanged) == UserObjEditFlags.efUserNameChanged)
				{
					if (string.IsNullOrEmpty(msFullName))
					{
						sFullName = msName;
					}
					else
					{
						sFullName = msFullName;
					}
					oPassThroughQuery.SQL = " UPDATE tblUserAudit " + 
						"SET UserFullName = " + moPersistCtx.Adaptor().DBStringW(sFullName, false, 50) + "," + 
						"ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(oUTCTimestamp) + " " + 
						"WHERE UserID = " + mlOID.ToString() + " " + 
						"AND IsActive = " + moPersistCtx.Adaptor().DBBool(true);
					moPersistCtx.ExecuteNonQuery(oPassThroughQuery);

					oPassThroughQuery.SQL = " UPDATE tblSecurityLabelAce " + 
						"SET PrincipalIDName = " + moPersistCtx.Adaptor().DBStringW(sFullName, false, 255) + "," + 
						"ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(oUTCTimestamp) + " " + 
						"WHERE PrincipalID = " + mlOID.ToString() + " " + 
						"AND PrincipalType = " + ((int)SecurityPrincipalTypeEnum.User).ToString();
					moPersistCtx.ExecuteNonQuery(oPassThroughQuery);
				}

				// Advances only when the user row itself was written; an address-only save leaves
				// it unchanged.
				mtModifiedDate = oUTCTimestamp;
			}

			// Local updates save both addresses whether or not any user field changed; SaveAddress
			// inserts or updates each one.
			if (mbIsReplica == false)
			{
				SaveAddress(moMailingAddress, MAILING_ADDRESS);
				SaveAddress(moOtherAddress, OTHER_ADDRESS);
			}
			moPersistCtx.EndTrans(TransactionEnum.dmsCommit);

			mbIsReplica = false;
			((IPersistData)this).ResetDirty();
			meObjectStatus = ObjectStatus.Exists;
		}

		/// <summary>
		/// Checks, in order, for a non-empty name, a primary group, an access type other than
		/// atDefault, a unique name when the name changed, and an active primary group when the
		/// group changed. The first failure raises its error code and returns false, and names or
		/// groups that have not changed are not checked against the database.
		/// </summary>
		bool IPersistData.Validate()
		{
			int lCount = 0;

			if (string.IsNullOrEmpty(msName))
			{
				modErrorHandling.RaiseError((int)DMSErrCodeEnum.dmsErrCode_UserNameCannotBeEmpty, "CUser:Validate ");
				return false;
			}
			if (moPrimaryGroup == null)
			{
				modErrorHandling.RaiseError((int)DMSErrCodeEnum.dmsErrCode_PrimaryGroupCannotBeEmpty, "CUser:Validate ");
				return false;
			}
			if (meAccessType == AccessTypeEnum.atDefault)
			{
				modErrorHandling.RaiseError((int)DMSErrCodeEnum.dmsErrCode_AccessTypeCannotBeEmpty, "CUser:Validate ");
				return false;
			}

			if ((meEditFlag & UserObjEditFlags.efUserNameChanged) == UserObjEditFlags.efUserNameChanged)
			{
				CPassThroughQuery oQuery = new CPassThroughQuery();
				// Excludes this user's own row by ID, so saving an unchanged name again passes;
				// for a new user the OID is 0, so any existing row with the same name counts.
				oQuery.SQL = "SELECT 1 FROM tblUsers WHERE UserName = " + moPersistCtx.Adaptor().DBStringW(msName, false, 255) + " AND UserID <> " + mlOID.ToString();
				lCount = Convert.ToInt32(moPersistCtx.ExecuteScalar(oQuery, "0"));
				if (lCount > 0)
				{
					modErrorHandling.RaiseError((int)DMSErrCodeEnum.dmsErrCode_ObjectNameInUse, "CUser:Validate ", msName);
					return false;
				}
			}

			if ((meEditFlag & UserObjEditFlags.efPrimaryGroupChanged) == UserObjEditFlags.efPrimaryGroupChanged)
			{
				int iIsNotDeactivated = 0;

				// A proxy from Load is resolved to the full group through the master database
				// before Deactivated is read; any other value is cast directly to CGroup.
				// iIsNotDeactivated ends as 1 for an active group and 0 for a deactivated one.
				if (moPrimaryGroup is CSecurityObjectProxy)
				{
					if (((CGroup)((CSecurityObjectProxy)moPrimaryGroup).GetPrincipal((CMasterDB)moPersistCtx)).Deactivated)
						iIsNotDeactivated = 0;
					else
						iIsNotDeactivated = 1;
				}
				else
				{
					if (((CGroup)moPrimaryGroup).Deactivated)
						iIsNotDeactivated = 0;
					else
						iIsNotDeactivated = 1;
				}

				if (iIsNotDeactivated == 0)
				{
					// The error detail names the group by ID when the name is empty, as it is for
					// a proxy loaded from a replica, and by name otherwise; both forms keep the
					// "ID:" prefix.
					if (string.IsNullOrEmpty(moPrimaryGroup.Name))
                    {
                        modErrorHandling.RaiseError((int)DMSErrCodeEnum.dmsErrCode_CannotAssignDeactivatedGroup, "CUser:Validate ", "ID:" + moPrimaryGroup.ID.ToString());
                    }
					else
                    {
                        modErrorHandling.RaiseError((int)DMSErrCodeEnum.dmsErrCode_CannotAssignDeactivatedGroup, "CUser:Validate ", "ID:" + moPrimaryGroup.Name);
                    }

					return false;
				}
			}
			return true;

		}

		#endregion

		#region "ISecurityPrincipal Members"

		int ISecurityPrincipal.ID
		{
			get { return mlOID; }
		}

		string ISecurityPrincipal.Name
		{
			get { return msName; }
		}

		/// <summary>
		/// Always User, so passing a CUser to another user's PrimaryGroup setter is refused.
		/// </summary>
		SecurityPrincipalTypeEnum ISecurityPrincipal.PrincipalType
		{
			get { return SecurityPrincipalTypeEnum.User; }
		}

		#endregion

		#region "Private Methods"

		/// <summary>
		/// Gives the address this user's context. An address with status NotExists is first loaded
		/// with a CLoadUserAddressArg carrying this user's ID and the address number, and is then
		/// inserted; any other address is updated. Both calls pass pbValidate as true.
		/// </summary>
		void SaveAddress(CAddress poAddress, int plAddressNumber)
		{
			IPersistData iData = (IPersistData)poAddress;
			iData.PersistContext = moPersistCtx;

			if (iData.Status == ObjectStatus.NotExists)
			{
				CLoadUserAddressArg oArg = new CLoadUserAddressArg();
				oArg.UserID = mlOID;
				oArg.AddressNumber = plAddressNumber;
				iData.Load(oArg);
				iData.Insert(true);
			}
			else
			{
				iData.Update(true);
			}
		}

		#endregion
	}
}
