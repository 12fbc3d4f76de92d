/*
 * Represents a category of activity templates: it loads from one data row, records edits and
 * writes them back through the activity-category data provider. Deserialize fills the name and
 * display name, takes the edit mode and data handler, and clears the change flags. The setters
 * mark the object dirty and keep the name it had before its first rename. Serialize validates,
 * then adds or updates, keying a renamed row by its old name. ActivityTemplates loads the
 * category's templates on first use, and only after a data handler is set and the object is no
 * longer new.
 */
using System;
using WkfHelper;

namespace Wkfdesigner {
    public class CActivityCategory : ISerializable {

        private  string msName = string.Empty;
        /// <summary>
        /// The name held before the first rename since the last reset; Serialize passes it to
        /// Update to find the stored row when the name has changed.
        /// </summary>
        private  string msOldName = string.Empty;
        private  string msDisplayName = string.Empty;
        /// <summary>
        /// Set by Deserialize and Serialize; ActivityTemplates loads nothing until this is set.
        /// </summary>
        private  IWkfDataHandler moDataHandler;
        private  CActivityTemplateCollection mcolActivityTemplates;
        private  wkfEditModeEnum meEditMode;
        private  bool mbIsDirty;
        private  bool mbNameChanged;
      
        /// <summary>
        /// A fresh category is new, so Serialize will Add it and ActivityTemplates returns null
        /// until it has been saved or loaded.
        /// </summary>
        public CActivityCategory() {
            meEditMode = wkfEditModeEnum.emNew;
        }


        /// <summary>
        /// Clearing msOldName lets the next Name assignment capture the then-current name as the
        /// old one.
        /// </summary>
        private void ResetDirty() {
            mbIsDirty = false;
            mbNameChanged = false;
            msOldName = "";
        }

       public CActivityTemplateCollection ActivityTemplates()
        {
           
            // Loaded once and cached: new objects or objects without a handler get null, and later
            // renames do not trigger a reload.
            if ((mcolActivityTemplates == null) && (this.meEditMode != wkfEditModeEnum.emNew) && (moDataHandler != null))
            {
                mcolActivityTemplates = new CActivityTemplateCollection();
                CActivityTemplateCollection loTemp = mcolActivityTemplates;
                IActivityTemplateDP loDataProvider = (IActivityTemplateDP)moDataHandler.GetDataSource(DataSourceEnum.dsActivityTemplate);
                CLoadFromList loArgument = new CLoadFromList();
                // Templates are fetched by the current category name.
                loArgument.List = loDataProvider.GetTemplateByCategory(msName );
                ((ISerializable)loTemp).Deserialize(moDataHandler, loArgument);
                loArgument = null;
                loDataProvider = null;
            }
            return mcolActivityTemplates;
        }
        /// <summary>
        /// Only CLoadFromDataset arguments are handled; any other argument leaves the object
        /// unchanged. Missing name or displayname values become empty strings.
        /// </summary>
        public void Deserialize(IWkfDataHandler poProvider, IArgument poArgument) {

            if (poArgument is CLoadFromDataset) {
                CLoadFromDataset loArgument = (CLoadFromDataset)poArgument;
                IListItem loList = loArgument.ListItem;
                msName = (loList.GetValue("name") == null ? "" : loList.GetValue("name").ToString());
                msDisplayName = (loList.GetValue("displayname") == null ? "" : loList.GetValue("displayname").ToString());
                meEditMode = loArgument.EditMode;
                loArgument = null;
                moDataHandler = poProvider;
                this.ResetDirty();
            }
        }

        /// <summary>
        /// Stores the handler first so ActivityTemplates can work after a save; a clean object
        /// skips the provider, yet the flags are still reset when requested.
        /// </summary>
        public void Serialize(IWkfDataHandler poProvider, bool pbResetDirtyFlag)
        {
            moDataHandler = poProvider;
            if (((ISerializable)this).IsDirty == true)
            {
                IActivityCategoryDP loActivityCatelogDP = (IActivityCategoryDP)moDataHandler.GetDataSource(DataSourceEnum.dsActivityCategory);

                if (Validate(poProvider, loActivityCatelogDP) == true)
                {
                    if (meEditMode == wkfEditModeEnum.emNew)
                    {
                        loActivityCatelogDP.Add(msName, msDisplayName);
                        // Switching to edit mode makes the next save an Update instead of a second
                        // Add.
                        meEditMode = wkfEditModeEnum.emEdit;
                    }
                    else
                    {
                        // Example: loaded as "A", renamed to "B" then "C"; msOldName stays "A", so
                        // Update("A", "C", display name) targets the stored row.
                        if (mbNameChanged == true)
                            loActivityCatelogDP.Update(msOldName, msName, msDisplayName);
                        else
                            loActivityCatelogDP.Update(msName, msName, msDisplayName);
                    }
                }
                loActivityCatelogDP = null;
            }

            if (pbResetDirtyFlag == true)
                this.ResetDirty();
        }

        /// <summary>
        /// Returns false after raising error 8200 for an empty name, or error 8198 when the name is
        /// already taken. The uniqueness check runs only for new categories or for a real rename,
        /// so assigning the same name again skips it.
        /// </summary>
        private bool Validate(IWkfDataHandler poProvider, IActivityCategoryDP poActivityCatelogDP)
        {
            bool llRetVal = false;

            if (String.IsNullOrEmpty(msName ))
            {
                Renrato.Common.modErrorHandling.RaiseError(8200, "CActivityCategory:Validate");
                return llRetVal;
            }

            if ((meEditMode == wkfEditModeEnum.emNew || (mbNameChanged == true && msName != msOldName)) && poActivityCatelogDP.NameExist(msName))
            {
                Renrato.Common.modErrorHandling.RaiseError(8198, "CActivityCategory:Validate", msName);
                return llRetVal;
            }

            return true;
        }

        public string Name {
            get { return msName; }
            set {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                    Renrato.Common.modErrorHandling.RaiseError(8192, "CActivityCategory:Name");
                // Only the first rename since the last reset records the old name, so a chain of
                // renames still points back at the stored row.
                if (mbNameChanged == false) msOldName = msName;
                // The value is trimmed, so " A " is stored and compared as "A".
                msName = value.Trim();
                mbIsDirty = true;
                mbNameChanged = true;
            }
        }

        public string DisplayName
        {
            get { return msDisplayName; }
            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                    Renrato.Common.modErrorHandling.RaiseError(8192, "CActivityCategory:DisplayName");
                msDisplayName = value;
                mbIsDirty = true;
            }
        }

        public bool IsDirty
        {
            get { return ((ISerializable)this).IsDirty; }
        }

        public wkfEditModeEnum EditMode {
            get { return meEditMode; }
        }

        /// <summary>
        /// Reflects only this object's own fields; changes inside the template collection do not
        /// count.
        /// </summary>
        bool ISerializable.IsDirty {
            get { return mbIsDirty; }
        }
    }
}
