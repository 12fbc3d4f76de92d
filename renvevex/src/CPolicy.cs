/*
 * Represents one configuration policy row with its ID, label, description, category, typed value
 * and numeric bounds. Load fills it from a DataRow, either as a dataset load that clears edit
 * flags or as a replica that keeps its edit mask and modified date. It then builds an integer,
 * double or yes/no field with limits, plus a value handler tied to the shared edit monitor. Label
 * and Description edits set local flags and value edits mark the monitor; Update reads both to
 * decide whether to write, validates inside a transaction and saves the changes.
 */
using System;
using System.Data;
using dmsHelper;
using Renrato.Dms.CalloutBase;

namespace renvevex
{
	public class CPolicy : IPersistData, IEntity
	{
		#region " Enumerations "

		/// <summary>
		/// etLabelChanged decides whether Update writes PolicyText; efIsDirty alone only triggers a
		/// write of the description and the value.
		/// </summary>
		[Flags()]
		private enum PolicyObjEditFlags
		{
			efNoChange = 0,
			efIsDirty = 1,
			etLabelChanged = 2
		}

		/// <summary>
		/// vfValidateLabel, set by the Label setter, makes Validate reject an empty label.
		/// </summary>
		[Flags()]
		private enum PolicyObjValidateFlags
		{
			vfNotSet = 0,
			vfValidateValue = 1,
			vfValidateLabel = 2
		}
		#endregion

		private string msObjectSpaceID = string.Empty;
		private	IPersistContext moPersistCtx;

		private ObjectStatus meObjectStatus;
		private PolicyObjEditFlags meEditFlag;
		private PolicyObjValidateFlags meValidateFlag;

		private int mlOID;
		private string msLabel = string.Empty;
		private string msDescription = string.Empty;
		private PolicyCategoryEnum mePolicyCategory;
		/// <summary>
		/// Null until Load runs, and it stays null for value types other than integer, double and
		/// yes/no.
		/// </summary>
		private IFieldValue moPolicyValue;
		private IField moField;
		/// <summary>
		/// Handed to the value handler during Load, so edits made through PolicyValue mark this
		/// monitor dirty, which IsDirty and Validate read.
		/// </summary>
		private CEditMonitor moEditMonitor;

		private DBFieldTypeEnum mlValueDataType;
		private string msDefaultValue = string.Empty;
		private string msPolicyValue = string.Empty;
		/// <summary>
		/// -1 stands for no bound: Load stores it for a database null and then resets the field's
		/// limit instead of setting it.
		/// </summary>
		private double mdMinValue;
		private double mdMaxValue;

		private DateTime mtCreatedDate = DateTime.FromOADate(0);
		private DateTime mtModifiedDate = DateTime.FromOADate(0);
		/// <summary>
		/// Set by a replica load. Update then keeps the loaded modified date instead of taking the
		/// current UTC time, and clears the flag after one write.
		/// </summary>
		private bool mbIsReplica;

		public CPolicy()
		{
			moEditMonitor = new CEditMonitor();
		}

		public int OID
		{
			get
			{
				return mlOID;
			}
		}

		public string Label
		{
			get
			{
				return msLabel;
			}
			set
			{
				// Input is trimmed, so "  Max  " is stored as "Max". The label is marked both for
				// the UPDATE and for the empty-label check.
				msLabel = value.Trim();
				meEditFlag = meEditFlag | PolicyObjEditFlags.efIsDirty | PolicyObjEditFlags.etLabelChanged;
				meValidateFlag |= PolicyObjValidateFlags.vfValidateLabel;
			}
		}

		public string Description
		{
			get
			{
				return msDescription;
			}
			set
			{
				msDescription = value;
				meEditFlag |= PolicyObjEditFlags.efIsDirty;
			}
		}

		public PolicyCategoryEnum PolicyCategory
		{
			get
			{
				return mePolicyCategory;
			}
		}

		public IFieldValue PolicyValue
		{
			get
			{
				return moPolicyValue;
			}
		}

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
				return msLabel;
			}
		}

		int IEntity.EntityTypeCode
		{
			get
			{
				return 38;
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

		#region " IPersistData Implementations "
		string IPersistData.ID
		{
			get
			{
				return mlOID.ToString();
			}
		}

		int IPersistData.IsDirty
		{
			get
			{
				// Returns -1 for dirty and 0 for clean. A change made through the value handler
				// counts even when no local flag is set.
				int piIsDirty = 0;
				if ((meEditFlag & PolicyObjEditFlags.efIsDirty) == PolicyObjEditFlags.efIsDirty)
				{
					piIsDirty = -1;
				}
				else
				{
					piIsDirty = (moEditMonitor.IsDirty) ? -1 : 0;
				}
				return piIsDirty;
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
				moPersistCtx=value;
			}
		}

		ObjectStatus IPersistData.Status
		{
			get
			{
				return meObjectStatus;
			}
		}

		void IPersistData.ResetDirty()
		{
			meEditFlag = PolicyObjEditFlags.efNoChange;
			meValidateFlag = PolicyObjValidateFlags.vfNotSet;
			moEditMonitor.ResetDirtyFlag();
		}
		#endregion

		#region " IPersitData Implementation"
		void IPersistData.Delete()
		{
		}
		
		void IPersistData.Insert(bool pbValidate)
		{
		}
		
		/// <summary>
		/// Constructs this object based on the CLoadFromDataset or CLoadFromReplica
		/// </summary>
		void IPersistData.Load(IArguments poArgument)
		{
			ISerializable valueHandler = null;
			if (poArgument is CLoadFromDataset)
			{
				DataRow rsPolicy = ((CLoadFromDataset)poArgument).Fields;
				mlOID = Convert.ToInt32(rsPolicy["PolicyID"]);
				msLabel = rsPolicy["PolicyText"] == null ? "" : rsPolicy["PolicyText"].ToString();
				msDescription = rsPolicy["PolicyDescription"] == null ? "" : rsPolicy["PolicyDescription"].ToString();
				mePolicyCategory = (PolicyCategoryEnum)Convert.ToInt32(rsPolicy["PoliCatID"]);
				mlValueDataType = (DBFieldTypeEnum)Convert.ToInt32(rsPolicy["PolicyType"]);
				msDefaultValue = rsPolicy["PolicyDefaultValue"] == null ? "" : rsPolicy["PolicyDefaultValue"].ToString();
				msPolicyValue = rsPolicy["PolicyValue"] == null ? "" : rsPolicy["PolicyValue"].ToString();
				
				if (rsPolicy["MinValue"] == DBNull.Value)
				{
					mdMinValue = -1;
				}
				else
				{
					mdMinValue = Convert.ToDouble(rsPolicy["MinValue"]);
				}
				
				if (rsPolicy["MaxValue"] == DBNull.Value)
				{
					mdMaxValue = -1;
				}
				else
				{
					mdMaxValue = Convert.ToDouble(rsPolicy["MaxValue"]);
				}
				
				mtCreatedDate = Convert.ToDateTime(rsPolicy["CreatedDate"]);
				mtModifiedDate = Convert.ToDateTime(rsPolicy["ModifiedDate"]);
				// A dataset load starts clean, so nothing is written until the object is edited.
				meObjectStatus = ObjectStatus.osExisting;
				((IPersistData) this).ResetDirty();
				mbIsReplica = false;
			}
			else if (poArgument is CLoadFromReplica)
			{
				CLoadFromReplica loadRepObj = (CLoadFromReplica) poArgument;
				DataRow rsPolicy = loadRepObj.Fields;
				mlOID = Convert.ToInt32(rsPolicy["PolicyID"]);
				msLabel = rsPolicy["PolicyText"] == null ? "" : rsPolicy["PolicyText"].ToString();
				msDescription = rsPolicy["PolicyDescription"] == null ? "" : rsPolicy["PolicyDescription"].ToString();
				mePolicyCategory = (PolicyCategoryEnum)Convert.ToInt32(rsPolicy["PoliCatID"]);
				mlValueDataType = (DBFieldTypeEnum)Convert.ToInt32(rsPolicy["PolicyType"]);
				msDefaultValue = rsPolicy["PolicyDefaultValue"] == null ? "" : rsPolicy["PolicyDefaultValue"].ToString();
				msPolicyValue = rsPolicy["PolicyValue"] == null ? "" : rsPolicy["PolicyValue"].ToString();
				
				if (rsPolicy["MinValue"] == DBNull.Value)
				{
					mdMinValue = -1;
				}
				else
				{
					mdMinValue = Convert.ToDouble(rsPolicy["MinValue"]);
				}
				
				if (rsPolicy["MaxValue"] == DBNull.Value)
				{
					mdMaxValue = -1;
				}
				else
				{
					mdMaxValue = Convert.ToDouble(rsPolicy["MaxValue"]);
				}

				mtCreatedDate = Convert.ToDateTime(rsPolicy["CreatedDate"]);
				mtModifiedDate = Convert.ToDateTime(rsPolicy["ModifiedDate"]);
				// The replica keeps the edit mask it arrived with and skips ResetDirty, so its
				// pending changes stay dirty for Update.
				meEditFlag = (PolicyObjEditFlags) loadRepObj.EditMask;
				meObjectStatus = ObjectStatus.osExisting;
				mbIsReplica = true;

				loadRepObj = null;
			}

			if (poArgument is CLoadFromDataset || poArgument is CLoadFromReplica)
			{
				moPolicyValue = null;
				moField = null;
				CLoadAttributeArgs loadValue = new CLoadAttributeArgs();

				// Cleared here so that a change left over from an earlier load does not carry into
				// the new value.
				moEditMonitor.ResetDirtyFlag();

				if (mlValueDataType == DBFieldTypeEnum.ftInteger)
				{
					CFieldInteger oField = new CFieldInteger();
					oField.FieldName = msLabel;

					if (mdMinValue != -1)
					{
						oField.MinValue = Convert.ToInt32(mdMinValue);
					}
					else
					{
						oField.ResetMinValue();
					}

					if (mdMaxValue != -1)
					{
						oField.MaxValue = Convert.ToInt32(mdMaxValue);
					}
					else
					{
						oField.ResetMaxValue();
					}

					moField = oField;
					oField = null;

					valueHandler = new CIntegerValue();

					if (msPolicyValue.Length > 0)
					{
						// A stored 0 is loaded as a null value, the counterpart of Update writing
						// "0" for an empty value. An empty string never assigns Value.
						if (Convert.ToInt32(msPolicyValue) == 0)
						{
							loadValue.Value = null;
						}
						else
						{
							loadValue.Value = Convert.ToInt32(msPolicyValue);
						}
					}
				}
				else if (mlValueDataType == DBFieldTypeEnum.ftDouble)
				{
					CFieldDouble oField = new CFieldDouble();
					oField.FieldName = msLabel;
					if (mdMinValue != -1)
					{
						oField.MinValue = mdMinValue;
					}
					else
					{
						oField.ResetMinValue();
					}
					if (mdMaxValue != -1)
					{
						oField.MaxValue = mdMaxValue;
					}
					else
					{
						oField.ResetMaxValue();
					}
					moField = oField;
					valueHandler = new CDoubleValue();

					if (msPolicyValue.Length > 0)
					{
						if (double.Parse(msPolicyValue) == 0)
						{
							loadValue.Value = null;
						}
						else
						{
							loadValue.Value = double.Parse(msPolicyValue);
						}
					}
				}
				else if (mlValueDataType == DBFieldTypeEnum.ftYesNo)
				{
					CFieldYesNo oField = new CFieldYesNo();
					oField.FieldName = msLabel;
					oField.SetBitMask(false, "0");
					oField.SetBitMask(true, "1");
					moField = oField;
					valueHandler = new CYesNoValue();

					if (msPolicyValue.Length > 0)
					{
						bool Value = false;
						// Accepts both true/false text and numbers: "True" parses directly, while
						// "1" fails bool.TryParse and goes through int.Parse to become true.
						loadValue.Value = (bool.TryParse(msPolicyValue, out Value)) ? Value : Convert.ToBoolean(int.Parse(msPolicyValue));
					}
				}

				if (moField != null)
				{
					// Initialization with the metadata and the monitor comes first; the loaded
					// value is then applied to the initialized handler.
					CLoadAttributeInitArgs argObj = new CLoadAttributeInitArgs();
					argObj.AttributeMetadata = moField;
					argObj.EditMonitor = moEditMonitor;
					valueHandler.Deserialize(argObj);
					valueHandler.Deserialize(loadValue);

					moPolicyValue = (IFieldValue)valueHandler;
				}
			}
		}
		
		void IPersistData.Update(bool pbValidate)
		{
			DateTime dtModifiedDate = DateTime.FromOADate(0);
			// Nothing is written, and no transaction is opened, when neither the local flags nor
			// the edit monitor report changes.
			if (((IPersistData)this).IsDirty == 0)
			{
				return;
			}

			moPersistCtx.BeginTrans();

			// Validation runs inside the transaction, which is rolled back when validation fails,
			// leaving the object dirty.
			if (pbValidate && ! ((IPersistData) this).Validate())
			{
				moPersistCtx.EndTrans(TransactionEnum.Rollback);
				return;
			}

			CPassThroughQuery UpdatePolicyQry = new CPassThroughQuery();
			if (! mbIsReplica)
			{
				dtModifiedDate = modDateTime.UTCNow();
			}
			else
			{
				dtModifiedDate = mtModifiedDate;
			}

			UpdatePolicyQry.SQL = "UPDATE tblPolicy SET ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(dtModifiedDate);
			UpdatePolicyQry.SQL = UpdatePolicyQry.SQL + ",PolicyDescription = " + moPersistCtx.Adaptor().DBStringW(msDescription, false, 255);
			if ((meEditFlag & PolicyObjEditFlags.etLabelChanged) == PolicyObjEditFlags.etLabelChanged)
			{
				// PolicyText is written only when the Label setter has run since the last reset.
				UpdatePolicyQry.SQL = UpdatePolicyQry.SQL + ",PolicyText = " + moPersistCtx.Adaptor().DBStringW(this.Label, false, 255);
			}
			string PolicyValue = (moPolicyValue != null) ? moPolicyValue.ToString : msPolicyValue;
			// An empty or null value is stored as "0", which Load turns back into a null value.
			PolicyValue = (!string.IsNullOrEmpty(PolicyValue)) ? PolicyValue : "0";
			UpdatePolicyQry.SQL = UpdatePolicyQry.SQL + ",PolicyValue = " + moPersistCtx.Adaptor().DBStringW(PolicyValue, false, 255);

			UpdatePolicyQry.SQL = UpdatePolicyQry.SQL + " WHERE PolicyID = " + mlOID;

			moPersistCtx.ExecuteNonQuery(UpdatePolicyQry);
			// A replica write keeps its own modified date and then becomes an ordinary object for
			// later updates.
			if (!mbIsReplica)
			{
				mtModifiedDate = dtModifiedDate;
			}
			else
			{
				mbIsReplica = false;
			}
			moPersistCtx.EndTrans(TransactionEnum.Commit);

			// Flags are cleared only after the commit, so the next Update finds nothing to write
			// until a new edit is made.
			meObjectStatus = ObjectStatus.osExisting;
			((IPersistData)this).ResetDirty();
		}

		/// <summary>
		/// Raises error 8394 when the label was edited to empty. Otherwise, the result is the
		/// column validator's verdict on the field and its value, which runs when the edit monitor
		/// is dirty.
		/// </summary>
		bool IPersistData.Validate()
		{
			bool pbValidate = true;
			// Check required fields
			if ((meValidateFlag & PolicyObjValidateFlags.vfValidateLabel) == PolicyObjValidateFlags.vfValidateLabel)
			{
				if (string.IsNullOrEmpty(msLabel))
				{
					modErrorHandling.RaiseError(modErrorNumbers.ERR_POLICY_LABEL_NOT_SET, "CPolicy:IPersistData_Validate");
					return false;
				}
			}

			// Validate field value
			if (moEditMonitor.IsDirty)
			{
				CColumnValueValidator oValidator = new CColumnValueValidator();
				pbValidate = oValidator.Validate(moPersistCtx, moField, moPolicyValue);
			}
			return pbValidate;
		}
		#endregion
	}
}
