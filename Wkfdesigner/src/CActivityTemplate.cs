/*
 * Holds one activity template (name, class ID, category and activity type) and reads and writes it
 * through a data handler. Deserialize fills the fields from a CLoadFromDataset list item and
 * records the handler and edit mode. It also drops the child collections, so that Properties and
 * Parameters reload lazily by class ID. Setters mark the object dirty, and the first ClassID
 * change keeps the previous ID. Serialize writes only when this object or a loaded child
 * collection is dirty and Validate passes; it adds or updates the row, then re-parents and saves
 * the loaded children under the current class ID.
 */
using System;
using Renrato.Common;
using WkfHelper;

namespace Wkfdesigner
{
	public class CActivityTemplate : ISerializable
	{
		public enum EnumObjectState
		{
			osNew = 1,
			osDeleted,
			osModified,
			emReadOnly,
			osEdit
		}

		public enum EnumTriggerType
		{
			tmManual = 0,
			tmAuto = 1
		}

		/// <summary>
		/// Error codes passed to modErrorHandling.RaiseError by the setters and by Validate.
		/// </summary>
		private const int gcErr_ReadOnlyError = 8192;
		private const int gcErr_ActivityTemplateNameRequired = 8202;
		private const int gcErr_ActivityTemplateClassIDExist = 8203;
		private const int gcErr_ActivityTemplateClassIDRequired = 8204;

		private IWkfDataHandler moDataHandler;
		private string msClassID = string.Empty;
		private string msName = string.Empty;
		private string msCategory = string.Empty;
		/// <summary>
		/// The class ID stored before the first ClassID change since the last ResetDirty; Update
		/// uses it as the key of the existing row.
		/// </summary>
		private string msOldClassID = string.Empty;
		private wkfActivityTypeEnum meActivityType;
		private CPropertiesCollection mColProperties;
		private CParameterCollection mcolParameters;
		private wkfEditModeEnum meEditMode;
		private bool mbIsDirty;
		/// <summary>
		/// 当classid改变后，保存的时候，要先更新模板，所以用这个标志确定这个变化。
		/// </summary>
		private bool mbClassIDChanged = false;

		public CActivityTemplate()
		{
			// A new template has no stored rows, so the lazy child loaders skip it and Serialize
			// calls Add rather than Update.
			this.meEditMode = wkfEditModeEnum.emNew;
			meActivityType = wkfActivityTypeEnum.atAtomic;
		}

		public CParameterCollection Parameters
		{
			get
			{
				// The collection is loaded only once, only for a template that is not new, and
				// only after Deserialize or Serialize has recorded a handler; otherwise the
				// current field is returned, which may be null.
				if ((this.mcolParameters == null) &&
					(this.meEditMode != wkfEditModeEnum.emNew) &&
					(this.moDataHandler != null))
				{
					this.mcolParameters = new CParameterCollection();

					IATParametersDP objParamDP = (IATParametersDP)this.moDataHandler.GetDataSource(DataSourceEnum.dsATParameter);
					CLoadFromList objArgument = new CLoadFromList();
					// The lookup uses the current msClassID, so after an unsaved ClassID change it
					// queries the new ID.
					objArgument.List = objParamDP.GetParameterForActivity(this.msClassID);
					((ISerializable)this.mcolParameters).Deserialize(this.moDataHandler, objArgument);
					objArgument = null;
					objParamDP = null;

				}
				return this.mcolParameters;
			}

		}

		public CPropertiesCollection Properties
		{
			get
			{
				if ((this.mColProperties == null) &&
					(this.meEditMode != wkfEditModeEnum.emNew) &&
					(this.moDataHandler != null))
				{
					this.mColProperties = new CPropertiesCollection();

					IATPropertiesDP objPropDP = (IATPropertiesDP)this.moDataHandler.GetDataSource(DataSourceEnum.dsATPropertyData);
					CLoadFromList objArgument = new CLoadFromList();
					objArgument.List = objPropDP.GetPropertyForActivity(this.msClassID);

					((ISerializable)this.mColProperties).Deserialize(this.moDataHandler, objArgument);
					objArgument = null;
					objPropDP = null;

				}
				return this.mColProperties;
			}

		}

		public string ClassID
		{
			get
			{
				return this.msClassID;
			}
			set
			{
				if (this.meEditMode == wkfEditModeEnum.emReadOnly)
				{
					modErrorHandling.RaiseError(gcErr_ReadOnlyError, "CActivityTemplate:ClassID");
				}
				// Only the first change since ResetDirty records the old ID, so A→B→C still
				// updates the row stored as A.
				if (!this.mbClassIDChanged)
				{
					this.msOldClassID = this.msClassID;
				}
				this.msClassID = value.Trim();
				this.mbIsDirty = true;
				this.mbClassIDChanged = true;
			}
		}

		public string Name
		{
			get
			{
				return this.msName;
			}
			set
			{
				if (this.meEditMode == wkfEditModeEnum.emReadOnly)
				{
					modErrorHandling.RaiseError(gcErr_ReadOnlyError, "CActivityTemplate:Name");
				}
				this.msName = value.Trim();
				this.mbIsDirty = true;
			}
		}
		public string Category
		{
			get
			{
				return this.msCategory;
			}
			set
			{
				if (this.meEditMode == wkfEditModeEnum.emReadOnly)
				{
					modErrorHandling.RaiseError(gcErr_ReadOnlyError, "CActivityTemplate:Category");
				}
				// Unlike Name and ClassID, Category is stored untrimmed.
				this.msCategory = value;
				this.mbIsDirty = true;
			}
		}

		public wkfActivityTypeEnum ActivityType
		{
			get { return meActivityType; }
			set 
			{
				if (this.meEditMode == wkfEditModeEnum.emReadOnly)
				{
					modErrorHandling.RaiseError(gcErr_ReadOnlyError, "CActivityTemplate:ActivityType");
				}
				meActivityType = value;
				this.mbIsDirty = true;
			}
		}

		public bool IsDirty
		{
			get
			{
				// Forwards to the explicit ISerializable.IsDirty, which also considers loaded
				// child collections.
				return ((ISerializable)this).IsDirty;
			}
		}

		#region ISerializable 实现

		bool ISerializable.IsDirty
		{
			get
			{
				// The object's own flag comes first; after that, the first loaded child collection
				// that is dirty makes the result true. Collections never loaded count as clean.
				bool bDirty = this.mbIsDirty;
				if (bDirty != true)
				{
					if (this.mColProperties != null)
					{
						if (this.mColProperties.IsDirty == true)
						{
							bDirty = true;
							return bDirty;	//不再检查其他子对象
						}
					}
					if (this.mcolParameters != null)
					{
						if (this.mcolParameters.IsDirty == true)
						{
							bDirty = true;
							return bDirty;	//不再检查其他子对象
						}
					}
				}
				return bDirty;
			}
		}

		public wkfEditModeEnum EditMode
		{
			get { return meEditMode; }
		}

		#endregion

		/// <summary>
		/// 验证当前的数据是否可以保存
		/// </summary>
		/// <param name="poProvider"></param>
		/// <param name="poActivityTemplateDP"></param>
		/// <returns></returns>
		private bool Validate(IWkfDataHandler poProvider, IActivityTemplateDP poActivityTemplateDP)
		{
			if (string.IsNullOrEmpty(this.msName))
			{
				modErrorHandling.RaiseError(gcErr_ActivityTemplateNameRequired, "CActivityTemplate:Validate");
				return false;
			}
			if (string.IsNullOrEmpty(this.msClassID))
			{
				modErrorHandling.RaiseError(gcErr_ActivityTemplateClassIDRequired, "CActivityTemplate:Validate");
				return false;
			}
			// The duplicate check runs for new templates, or when the ID really differs from the
			// stored one; changing A→B→A skips it because the ID ends equal to msOldClassID.
			if ((this.meEditMode == wkfEditModeEnum.emNew || (this.mbClassIDChanged && this.msClassID != this.msOldClassID)) &&
				poActivityTemplateDP.TemplateExist(this.msClassID)==true)
			{
				modErrorHandling.RaiseError(gcErr_ActivityTemplateClassIDExist, "CActivityTemplate:Validate", this.msName);
				return false;
			}
			return true;
		}
		/// <summary>
		/// Clears only this object's flags; child collections are reset by their own Serialize.
		/// </summary>
		private void ResetDirty()
		{
			this.mbIsDirty = false;
			this.mbClassIDChanged = false;
			this.msOldClassID = "";
		}

		public void Deserialize(IWkfDataHandler poProvider, IArgument poArgument)
		{
			if (poArgument is CLoadFromDataset)
			{
				CLoadFromDataset objArgument = (CLoadFromDataset)poArgument;
				IListItem objListItem = objArgument.ListItem;

				// Missing columns become empty strings; a type string matching none of the cases
				// leaves meActivityType as it was.
				this.msName = (objListItem.GetValue("name") ?? "").ToString();
				this.msClassID = (objListItem.GetValue("classid") ?? "").ToString();
				this.msCategory = (objListItem.GetValue("category") ?? "").ToString();
				switch (((string)objListItem.GetValue("type") ?? "").ToLower())
				{
					case "atomic":
						this.meActivityType = wkfActivityTypeEnum.atAtomic;
						break;
					case "composite":
						this.meActivityType = wkfActivityTypeEnum.atComposite;
						break;
					case "pattern":
						this.meActivityType = wkfActivityTypeEnum.atPattern;
						break;
				}

				this.meEditMode = objArgument.EditMode;
				objArgument = null;
				// Clearing the children makes the next Properties or Parameters access reload them
				// for the newly read class ID, dropping any loaded instances.
				this.mColProperties = null;
				this.mcolParameters = null;

				this.moDataHandler = poProvider;
				this.ResetDirty();
			}
		}

		public void Serialize(IWkfDataHandler poProvider, bool pbResetDirtyFlag)
		{
			IActivityTemplateDP objDP = null;
			string sType = string.Empty;
			CLoadParentInfo objLoadParentInfo = null;

			this.moDataHandler = poProvider;
			// When nothing is dirty no data source is touched, but the dirty flags are still reset
			// below if requested.
			if (((ISerializable)this).IsDirty == true)
			{
				objDP = (IActivityTemplateDP)poProvider.GetDataSource(DataSourceEnum.dsATDefinitionData);
				if (this.Validate(poProvider, objDP))
				{
					#region switch自动转换类型枚举

					// Reverse of the mapping in Deserialize, giving the type text stored with the
					// row.
					switch (this.meActivityType)
					{
						case wkfActivityTypeEnum.atAtomic:
							sType = "atomic";
							break;
						case wkfActivityTypeEnum.atComposite:
							sType = "composite";
							break;
						case wkfActivityTypeEnum.atPattern:
							sType = "pattern";
							break;
					}

					#endregion

					if (this.meEditMode == wkfEditModeEnum.emNew)
					{
						objDP.Add(this.msName, this.msClassID, this.msCategory, sType);
						// After the first Add, later saves take the Update branch.
						this.meEditMode = wkfEditModeEnum.emEdit;
					}
					else
					{
						if (this.mbClassIDChanged)
						{
							// The first argument locates the existing row; with a changed ID it is
							// the old one, so the row is renamed to msClassID.
							objDP.Update(this.msOldClassID, this.msName, this.msClassID, this.msCategory, sType);
						}
						else
						{
							objDP.Update(this.msClassID, this.msName, this.msClassID, this.msCategory, sType);
						}
					}
					// Each loaded child collection is given the current class ID before its own
					// Serialize, so its rows follow a changed template ID.
					objLoadParentInfo = new CLoadParentInfo();
					objLoadParentInfo.Parent = this.msClassID;
					if (this.mColProperties != null)
					{
						var pro = this.mColProperties;
						((ISerializable)pro).Deserialize(poProvider, objLoadParentInfo);
						((ISerializable)pro).Serialize(poProvider, pbResetDirtyFlag);
					}
					if (this.mcolParameters != null)
					{
						var pro = this.mcolParameters;
						((ISerializable)pro).Deserialize(poProvider, objLoadParentInfo);
						((ISerializable)pro).Serialize(poProvider, pbResetDirtyFlag);
					}

					objLoadParentInfo = null;
				}
				objDP = null;
			}
			// ResetDirty comes last so that the Update call above still sees mbClassIDChanged and
			// msOldClassID.
			if (pbResetDirtyFlag)
			{
				this.ResetDirty();
			}
		}

	}
}
