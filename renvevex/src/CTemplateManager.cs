/*
 * Retrieves, saves and deletes file templates in a master database, using the same pattern as the
 * tag manager: a lazily loaded CFileTemplates collection for lookups, and the template's own
 * persist methods for writes. Each method takes the master database as an argument instead of
 * keeping it in a field.
 */
using System;
using dmsHelper;

namespace renvevex
{
    public class CTemplateManager
    {
        public CFileTemplates BulkRetriveFileTemplate(CMasterDB poMasterDB, IQuery poQuery)
        {
            CFileTemplates loFileTemplates = new CFileTemplates();
            ((IObjectRepository)loFileTemplates).Init(poMasterDB, DependencyTypeEnum.dptNone, 0, true, "");
            ((IObjectRepository)loFileTemplates).Filter = poQuery;
            return loFileTemplates;
        }

        /// <summary>
        /// Returns the first template with that ID, or null when none exists.
        /// </summary>
        public CFileTemplate RetriveFileTemplate(CMasterDB poMasterDB, int plFileTemplateID)
        {
            CFileTemplate loFileTemplate = null;
            CFileTemplates loFileTemplates = new CFileTemplates();
            ((IObjectRepository)loFileTemplates).Init(poMasterDB, DependencyTypeEnum.dptNone, 0, true, "");
            ((IObjectRepository)loFileTemplates).Filter = moddmsHelper.QueryByIDEx(poMasterDB, plFileTemplateID.ToString(), "tblFileTemplates", "FileTemplateID");
            if (loFileTemplates.Count > 0)
                loFileTemplate = loFileTemplates.Item(0);

            return loFileTemplate;
        }

        /// <summary>
        /// Only new templates get the master database as their context before Insert. Loaded
        /// templates update through the context they already carry, and any other status is left
        /// unwritten.
        /// </summary>
        public int SaveFileTemplate(CMasterDB poMasterDB, CFileTemplate poFileTemplate)
        {
            IPersistData loFileTemplateObject = poFileTemplate;
            if (loFileTemplateObject.Status == ObjectStatus.osNew)
            {
                loFileTemplateObject.PersistContext = poMasterDB;
                loFileTemplateObject.Insert(true);
            }
            else if (loFileTemplateObject.Status == ObjectStatus.osLoaded)
            {
                loFileTemplateObject.Update(true);
            }

            return Convert.ToInt32(loFileTemplateObject.ID);
        }

        /// <summary>
        /// Throws for a non-file-template type code, or for an IEntity that is neither a proxy nor
        /// a CFileTemplate. Returns whether the template reports osDeleted afterwards.
        /// </summary>
        public bool DeleteFileTemplate(CMasterDB poMasterDB, IEntity poFileTemplate)
        {
            IPersistData loFileTemplateObject = null;

            if (poFileTemplate.EntityTypeCode != (int)EntityTypeCodeEnum.tFileTemplate)
            {
                throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
            }

            if (poFileTemplate is CEntityProxy)
            {
                loFileTemplateObject = (IPersistData)((CEntityProxy)poFileTemplate).GetEntity(poMasterDB);
            }
            else if (poFileTemplate is CFileTemplate)
            {
                loFileTemplateObject = (IPersistData)poFileTemplate;
            }
            else
            {
                throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
            }

            loFileTemplateObject.Delete();
            return loFileTemplateObject.Status == ObjectStatus.osDeleted;
        }
    }
}
