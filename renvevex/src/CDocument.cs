/*
 * A document as callers see it: IDocument, IEntity and IPersistData over the document row that
 * CDocObject keeps and persists. A generic document has the type code etcDocument; CDocType adds
 * the columns of a document type. BindToFile makes a new current version (CDocImage) of a
 * registered file; BindToDataEntity ties the document to its parent data entity.
 */
using System;

using dmsHelper;

namespace renvevex
{
    public class CDocument : IDocument, IEntity, IPersistData
    {
        internal CDocObject moDocBase;
        private bool mbDocTypeChanged;

        public CDocument()
        {
            moDocBase = new CDocObject();
            moDocBase.DocumentTypeCode.Value = (int)EntityTypeCodeEnum.etcDocument;
        }

        #region "IDocument"

        public int OID { get { return moDocBase.OID; } }
        public CDocImage CurrentVersion { get { return moDocBase.CurrentVersion; } }
        public string DocumentTitle { get { return moDocBase.DocumentTitle; } set { moDocBase.DocumentTitle = value; } }
        public CEnumValue DocumentState { get { return moDocBase.DocumentState; } }
        public CEnumValue DocumentTypeCode { get { return moDocBase.DocumentTypeCode; } }
        public CComments Comments { get { return moDocBase.Comments; } }
        public CTags Tags { get { return moDocBase.Tags; } }
        public CSecurityObjectProxy LockHolder { get { return moDocBase.LockHolder; } }
        public DateTime CreatedDate { get { return moDocBase.CreatedDate; } }
        public DateTime ModifiedDate { get { return moDocBase.ModifiedDate; } }
        public CSecurityObjectProxy ModifiedBy { get { return moDocBase.ModifiedBy; } }
        public CSecurityObjectProxy Creator { get { return moDocBase.Creator; } }
        public CSecurityObjectProxy Owner { get { return moDocBase.Owner; } }
        public CSecurityObjectProxy OwningGroup { get { return moDocBase.OwningGroup; } }
        public CEntityProxy SecurityLabel { get { return moDocBase.SecurityLabel as CEntityProxy; } }
        public DateTime LastLockedOn { get { return moDocBase.LastLockedOn; } }
        public int MajorVersion { get { return moDocBase.MajorVersion; } }
        public int MinorVersion { get { return moDocBase.MinorVersion; } }
        public CEntityProxy DataEntity { get { return moDocBase.DataEntity as CEntityProxy; } }
        public CDocImageList Versions { get { return moDocBase.Versions; } }
        public bool OnHold { get { return moDocBase.OnHold; } }
        public int VersionLimit { get { return moDocBase.VersionLimit; } set { moDocBase.VersionLimit = value; } }
        public int Position { get { return moDocBase.Position; } set { moDocBase.Position = value; } }
        public DateTime ExpiryDate { get { return moDocBase.ExpiryDate; } set { moDocBase.ExpiryDate = value; } }
        public bool ExpiryDateSet { get { return moDocBase.ExpiryDateSet; } }
        public CEntityLinkList LinkedFrom { get { return moDocBase.LinkedFrom; } }
        public CEntityLinkList LinkedTo { get { return moDocBase.LinkedTo; } }
        public bool IsInWorkflow { get { return moDocBase.IsInWorkflow; } }
        public bool DocTypeChanged { get { return mbDocTypeChanged; } }
        public CEntityProxy DraftOf { get { return moDocBase.DraftOf as CEntityProxy; } }
        public bool IsDraft { get { return moDocBase.IsDraft; } set { moDocBase.IsDraft = value; } }
        public bool IsVital { get { return moDocBase.IsVital; } }
        public CEntityProxy RecordSeries { get { return moDocBase.RecordSeries as CEntityProxy; } }
        public int InheritedMask { get { return moDocBase.InheritedMask; } }
        public bool IsMarkedForDeletion { get { return moDocBase.IsMarkedForDeletion; } }

        /// <summary>
        /// Makes the file the current version of this (new) document.
        /// </summary>
        public void BindToFile(CFile poFile)
        {
            CDocImage loImage = new CDocImage();
            loImage.PersistContext = ((IPersistData)moDocBase).PersistContext;
            loImage.BindToDocument(this);
            loImage.File = poFile;
            moDocBase.CurrentVersion = loImage;
        }

        public void BindToDataEntity(IEntity poDataEntity)
        {
            moDocBase.DataEntity = poDataEntity;
        }

        #endregion

        /// <summary>
        /// Gives the document another type code; a saved document is retyped by the manager.
        /// </summary>
        internal void SetDocumentTypeCode(int plDocTypeCode)
        {
            if (moDocBase.DocumentTypeCode.Value != plDocTypeCode)
            {
                moDocBase.DocumentTypeCode.Value = plDocTypeCode;
                mbDocTypeChanged = true;
            }
        }

        #region "IEntity"

        int IEntity.EntityID { get { return moDocBase.OID; } }
        string IEntity.EntityIDName { get { return moDocBase.DocumentTitle; } }
        /// <summary>
        /// Drafts answer with the negated type code (-2 for a generic draft), as the draft
        /// entities of the schema are numbered; the stored DocTypeCode stays positive.
        /// </summary>
        int IEntity.EntityTypeCode
        {
            get { return moDocBase.IsDraft ? -Math.Abs(moDocBase.DocumentTypeCode.Value) : moDocBase.DocumentTypeCode.Value; }
        }
        string IEntity.EntityTypeName { get { return moDocBase.DocumentTypeCode.Label; } }
        int IEntity.MajorVersion { get { return moDocBase.MajorVersion; } }
        int IEntity.MinorVersion { get { return moDocBase.MinorVersion; } }

        #endregion

        #region "IPersistData"

        string IPersistData.ID { get { return ((IPersistData)moDocBase).ID; } }
        int IPersistData.IsDirty { get { return ((IPersistData)moDocBase).IsDirty; } }
        ObjectStatus IPersistData.Status { get { return ((IPersistData)moDocBase).Status; } }

        IPersistContext IPersistData.PersistContext
        {
            get { return ((IPersistData)moDocBase).PersistContext; }
            set { ((IPersistData)moDocBase).PersistContext = value; }
        }

        /// <summary>
        /// A CLoadDocBase hands over another document's row object; every other argument goes to
        /// the row object.
        /// </summary>
        void IPersistData.Load(IArguments poArgument)
        {
            if (poArgument is CLoadDocBase)
            {
                moDocBase = ((CLoadDocBase)poArgument).DocBase;
                return;
            }
            ((IPersistData)moDocBase).Load(poArgument);
            if (poArgument is CLoadFromDataset)
            {
                mbDocTypeChanged = false;
            }
        }

        void IPersistData.ResetDirty()
        {
            ((IPersistData)moDocBase).ResetDirty();
            mbDocTypeChanged = false;
        }

        void IPersistData.Insert(bool pbValidate) { ((IPersistData)moDocBase).Insert(pbValidate); }
        void IPersistData.Update(bool pbValidate) { ((IPersistData)moDocBase).Update(pbValidate); }
        void IPersistData.Delete() { ((IPersistData)moDocBase).Delete(); }
        bool IPersistData.Validate() { return ((IPersistData)moDocBase).Validate(); }

        #endregion
    }
}
