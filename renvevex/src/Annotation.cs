/*
 * Holds one annotation placed on a page of a document image, namely its type, page, text, position
 * and stacking kept as strings in a property bag, an optional stamp, and ownership and audit
 * proxies, and writes it to tblAnnotation through a persist context. Setters OR bits into an
 * edit-flag set; IsDirty reads those bits, Update uses them to pick the columns it writes, and
 * ResetDirty clears them after a successful write. Insert, Update and Delete each open a
 * transaction, may validate, add an access-check condition where one applies, and move the object
 * from new to active to deleted. CAnnotations runs its filter query on first use, caches the rows,
 * and either builds a fresh CAnnotation per Item call or reloads one shared instance row by row
 * while enumerating. Init must supply the persist context before any loading.
 */
using System;
using System.Collections;
using System.Data;
using System.Reflection;

namespace renvevex
{
   /// <summary>
   /// Status runs osNew → osActive (after Insert or Load) → osDeleted (after Delete); several
   /// members behave differently by status, and the persist context must be set through
   /// IPersistData.PersistContext before Image, Insert, Update or Delete are used.
   /// </summary>
   public class CAnnotation : dmsHelper.IPersistData, IEntity, IDisposable 
   {
      #region Private data member

      /// <summary>
      /// Every database call goes through this context; it is never created here, only assigned
      /// through the IPersistData.PersistContext setter.
      /// </summary>
      dmsHelper.IPersistContext moPersistCtx;
      /// <summary>
      /// Set only by Load, copied from the load argument along with the object space ID below.
      /// </summary>
      bool mbCacheInfo;
      dmsHelper.ObjectStatus meObjectStatus;
      string msObjectSpaceID = string.Empty;

      /// <summary>
      /// Bit set built up by setters: efIsDirty marks any change, while efTextChanged and
      /// efStampChanged also decide which text and stamp columns Insert and Update write.
      /// </summary>
      CAnnotation.AnnoObjEditFlags meEditFlag;
      /// <summary>
      /// vfValidateEntity is raised by BindToDocImage so that Validate checks the bound document
      /// image still exists in the database.
      /// </summary>
      CAnnotation.AnnoObjValidateFlags meValidateFlag;

      /// <summary>
      /// Zero until Insert stores the generated ID or Load reads AnnotationID.
      /// </summary>
      int miOID;
      CEntityProxy moDocImage = null;
      AnnotationTypeEnum meAnnotationType;
      int miPageNumber;

      string msText = string.Empty;
      CPropertyBag mobjProperties = null;
      /// <summary>
      /// FileID of the stamp image row in tblSystemDirectory, taken from the stamp's SDID or read
      /// from ImageFileIDMask; ResetDirty sets it back to 0.
      /// </summary>
      int miFileIDMask = 0;
      /// <summary>
      /// OID of the assigned stamp; Validate rejects a stamp-type annotation while this is 0.
      /// </summary>
      int miStampIDMask = 0;
      /// <summary>
      /// Cached stamp image: set by the Stamp setter, fetched lazily by Image, and released by
      /// Dispose.
      /// </summary>
      CImage moImage = null;

      /// <summary>
      /// The four principal proxies start with ID 1 from the constructor; Insert overwrites them
      /// from the context's user and group, and Load from the row.
      /// </summary>
      CSecurityObjectProxy moModifiedBy = null;
      CSecurityObjectProxy moOwner = null;
      CSecurityObjectProxy moOwningGroup = null;
      CSecurityObjectProxy moCreator = null;

      // security label
      CEntityProxy moSecurityLabel = null;

      /// <summary>
      /// FromOADate(0) is the OLE Automation base date; both dates keep it until Insert or Load
      /// sets them.
      /// </summary>
      DateTime mtCreatedDate = DateTime.FromOADate(0);
      DateTime mtModifiedDate = DateTime.FromOADate(0);
      #endregion

      #region Class autoflags

      /// <summary>
      /// Values are single bits so they can be combined with | and tested with &amp;, e.g. a Text
      /// set gives efIsDirty|efTextChanged = 0x3.
      /// </summary>
      enum AnnoObjEditFlags : int
      {
         efNoChange = 0,
         efIsDirty = 0x1,
         efTextChanged = 0x2,
         efStampChanged = 0x4,
         efOwnerChanged = 0x8
      }

      /// <summary>
      /// Only one bit is used; ResetDirty returns it to vfNotSet.
      /// </summary>
      enum AnnoObjValidateFlags : int
      {
         vfNotSet = 0x0,
         vfValidateEntity = 0x1
      }
      #endregion

      #region Constructor
      /// <summary>
      /// Seeds Left, Top and zorder as "0" so the numeric getters can parse them before anything is
      /// assigned; a fresh object is osNew with ID 1 principal placeholders.
      /// </summary>
      public CAnnotation()
      {
         this.mobjProperties = new CPropertyBag();
         this.mobjProperties.SetValue("Left", "0", 0);
         this.mobjProperties.SetValue("Top", "0", 0);
         this.mobjProperties.SetValue("zorder", "0", 0);

         this.miOID = 0;
         this.meObjectStatus = dmsHelper.ObjectStatus.osNew;

         this.moOwner = new CSecurityObjectProxy();
         this.moOwningGroup = new CSecurityObjectProxy();
         this.moCreator = new CSecurityObjectProxy();
         this.moModifiedBy = new CSecurityObjectProxy();

         this.moOwner.ID = 1;
         this.moOwner.PrincipalType = SecurityPrincipalTypeEnum.User;

         this.moOwningGroup.ID = 1;
         this.moOwningGroup.PrincipalType = SecurityPrincipalTypeEnum.Group;

         this.moCreator.ID = 1;
         this.moCreator.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;

         this.moModifiedBy.ID = 1;
         this.moModifiedBy.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;

         this.miStampIDMask = 0;
         this.miFileIDMask = 0;
      }

      #endregion

      public int OID
      {
         get
         {
            return this.miOID;
         }
      }

      public CEntityProxy DocImage
      {
         get
         {
            return this.moDocImage;
         }
      }

      /// <summary>
      /// The setter silently does nothing once the object is no longer new, so the type of a saved
      /// annotation is fixed; Update never writes this column either.
      /// </summary>
      public AnnotationTypeEnum AnnotationType
      {
         get
         {
            return this.meAnnotationType;
         }
         set
         {
            if (this.meObjectStatus == dmsHelper.ObjectStatus.osNew)
            {
               this.meAnnotationType = value;
               this.meEditFlag = this.meEditFlag | AnnoObjEditFlags.efIsDirty;
            }
         }
      }

      /// <summary>
      /// No range check; any integer is stored and written to PageNumber.
      /// </summary>
      public int PageNumber
      {
         get
         {
            return this.miPageNumber;
         }
         set
         {
            this.miPageNumber = value;
            this.meEditFlag = this.meEditFlag | AnnoObjEditFlags.efIsDirty;
         }
      }

      /// <summary>
      /// Setting Text raises efTextChanged, which stops a later Stamp assignment from replacing
      /// this text with the stamp label and makes Update write AnnotatedText.
      /// </summary>
      public string Text
      {
         get
         {
            return this.msText;
         }
         set
         {
            this.msText = value;
            this.meEditFlag = this.meEditFlag | AnnoObjEditFlags.efIsDirty | AnnoObjEditFlags.efTextChanged;
         }
      }

      public CPropertyBag Properties
      {
         get
         {
            return this.mobjProperties;
         }
      }

      public double Left
      {
         get
         {
            return Convert.ToDouble(this.mobjProperties.GetValue("Left"));
         }
         set
         {
            this.mobjProperties.SetValue("Left", value.ToString(), 0);
            this.meEditFlag = this.meEditFlag | AnnoObjEditFlags.efIsDirty;
         }
      }

      public double Top
      {
         get
         {
            return Convert.ToDouble(this.mobjProperties.GetValue("Top"));
         }
         set
         {
            this.mobjProperties.SetValue("Top", value.ToString(), 0);
            this.meEditFlag = this.meEditFlag | AnnoObjEditFlags.efIsDirty;
         }
      }

      /// <summary>
      /// For a saved annotation with no cached image, a new CImage is created and cached before the
      /// blob is read by FileID, so later calls return that same instance without querying again; a
      /// new annotation only has an image if Stamp was set.
      /// </summary>
      public CImage Image
      {
         get
         {
            CPassThroughQuery oQuery = null;

            if (this.moImage == null && this.meObjectStatus != dmsHelper.ObjectStatus.osNew)
            {
               this.moImage = new CImage();

               oQuery = new CPassThroughQuery();
               oQuery.SQL = "SELECT Data FROM tblSystemDirectory WHERE FileID = " + this.miFileIDMask.ToString();
               this.moPersistCtx.RetriveBlob(oQuery, this.moImage, dmsHelper.BlobTypeEnum.enDisk);
            }

            return this.moImage;
         }
      }

      /// <summary>
      /// Write-only: copies the stamp's image, OID and SDID, and records stampid and stamptype in
      /// the property bag so they travel in the serialized Properties column; a null stamp throws
      /// on value.Image.
      /// </summary>
      public CStamp Stamp
      {
         set
         {
            this.moImage = value.Image;

            this.miStampIDMask = value.OID;
            this.miFileIDMask = value.SDID;
            this.mobjProperties.SetValue("stampid", value.OID.ToString(), 0);
            this.mobjProperties.SetValue("stamptype", ((int)value.StampType).ToString(), 0);

            // don't set the text when text has been changed by calling Text
            if ((this.meEditFlag & AnnoObjEditFlags.efTextChanged) != AnnoObjEditFlags.efTextChanged)
            {
               this.msText = value.StampLabel;
            }
            this.meEditFlag = this.meEditFlag | AnnoObjEditFlags.efIsDirty | AnnoObjEditFlags.efStampChanged;
         }
      }

      /// <summary>
      /// Parsed with Convert.ToInt32 from the bag string, so a non-integer value stored there would
      /// throw here and in Insert and Update.
      /// </summary>
      public int Zorder
      {
         get
         {
            return Convert.ToInt32(this.mobjProperties.GetValue("zorder"));
         }
         set
         {
            this.mobjProperties.SetValue("zorder", value.ToString(), 0);
            this.meEditFlag = this.meEditFlag | AnnoObjEditFlags.efIsDirty;
         }
      }

      public CSecurityObjectProxy Owner
      {
         get
         {
            return this.moOwner;
         }
      }

      public CSecurityObjectProxy Creator
      {
         get
         {
            return this.moCreator;
         }
      }

      public CSecurityObjectProxy ModifiedBy
      {
         get
         {
            return this.moModifiedBy;
         }
      }

      public CSecurityObjectProxy OwningGroup
      {
         get
         {
            return this.moOwningGroup;
         }
      }

      public CEntityProxy SecurityLabel
      {
         get
         {
            return this.moSecurityLabel;
         }
      }

      public DateTime CreatedDate
      {
         get
         {
            return this.mtCreatedDate;
         }
      }

      public DateTime ModifiedDate
      {
         get
         {
            return this.mtModifiedDate;
         }
      }

      /// <summary>
      /// Binding is accepted only while no document image is bound or the annotation is still new;
      /// otherwise the call is ignored. A proxy is stored as the same instance, a CDocImage is
      /// copied into a proxy, and anything else, including null, throws error string 13.
      /// </summary>
      public void BindToDocImage(IEntity poDocImage)
      {
         CLoadFromIEntity oLoadArgument = null;

         if (this.moDocImage == null || this.meObjectStatus == dmsHelper.ObjectStatus.osNew)
         {
            if (poDocImage is CEntityProxy)
            {
               this.moDocImage = (CEntityProxy)poDocImage;
            }
            else if (poDocImage is CDocImage)
            {
               // A new annotation being rebound reuses its existing proxy and refills it instead
               // of allocating another.
               if (this.moDocImage == null)
               {
                  this.moDocImage = new CEntityProxy();
               }
               CEntityProxy oDocImage = this.moDocImage;
               oLoadArgument = new CLoadFromIEntity();
               oLoadArgument.Entity = poDocImage;
               ((dmsHelper.ISerializable)oDocImage).Deserialize(oLoadArgument);
            }
            else
            {
               throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
            }

            this.meEditFlag = this.meEditFlag | AnnoObjEditFlags.efIsDirty;
            // Marks the binding for an existence check in Validate, which runs only when Insert or
            // Update is called with validation on.
            this.meValidateFlag = this.meValidateFlag | AnnoObjValidateFlags.vfValidateEntity;
         }
      }

      #region IEntity Members

      int IEntity.EntityID
      {
         get
         {
            return this.miOID;
         }
      }

      /// <summary>
      /// The annotation text serves as the display name of this entity.
      /// </summary>
      string IEntity.EntityIDName
      {
         get
         {
            return this.msText;
         }
      }

      int IEntity.EntityTypeCode
      {
         get
         {
            return (int)MosesEntityCodeEnum.ec19_Annotation;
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
      #endregion

      #region IPersistData Members

      string dmsHelper.IPersistData.ID
      {
         get
         {
            return this.miOID.ToString();
         }
      }

      /// <summary>
      /// Returns -1 for dirty and 0 for clean; a change made directly through Properties is caught
      /// by asking each property block, even when no setter raised efIsDirty.
      /// </summary>
      int dmsHelper.IPersistData.IsDirty
      {
         get
         {
            int lRetVal = 0;

            if ((this.meEditFlag & AnnoObjEditFlags.efIsDirty) == AnnoObjEditFlags.efIsDirty)
            {
               lRetVal = -1;
            }
            else
            {
               // ckeck the properties
               foreach (dmsHelper.IPersistData oPropBlock in this.mobjProperties)
               {
                  if (oPropBlock.IsDirty == -1)
                  {
                     lRetVal = -1;
                     break;
                  }
               }
            }

            return lRetVal;
         }
      }

      dmsHelper.IPersistContext dmsHelper.IPersistData.PersistContext
      {
         get
         {
            return this.moPersistCtx;
         }
         set
         {
            this.moPersistCtx = value;
         }
      }

      dmsHelper.ObjectStatus dmsHelper.IPersistData.Status
      {
         get
         {
            return this.meObjectStatus;
         }
      }

      /// <summary>
      /// Called after a successful Insert or Update; clears both flag sets and the dirty state of
      /// every property block, so IsDirty returns 0 until the next change.
      /// </summary>
      void dmsHelper.IPersistData.ResetDirty()
      {
         this.meEditFlag = AnnoObjEditFlags.efNoChange;
         this.meValidateFlag = AnnoObjValidateFlags.vfNotSet;

         // signal that we need to update the image next time it is retrieved.
         this.moImage = null;

         // re-set property bag
         foreach (dmsHelper.IPersistData oPropBlock in this.mobjProperties)
         {
            oPropBlock.ResetDirty();
         }
      }

      /// <summary>
      /// Order: quit unless new and dirty, begin a transaction, validate (rolling back on failure),
      /// get an ID, build and run the INSERT, then on success copy the context's identity into the
      /// proxies and become active. A document image must be bound first, since its EntityID is
      /// read unconditionally.
      /// </summary>
      void dmsHelper.IPersistData.Insert(bool pbValidate)
      {
         string sNextID = String.Empty;
         CAutoValueGenerator oAutoValue = null;
         string sSQL = String.Empty;
         CPassThroughQuery oQuery = null;
         IXMLSerializer oXMLSerialize = null;
         DateTime tNow;

         if (this.meObjectStatus != dmsHelper.ObjectStatus.osNew)
         {
            return;
         }

         if (((dmsHelper.IPersistData)this).IsDirty == 0)
         {
            return;
         }

         this.moPersistCtx.BeginTrans();

         if (pbValidate)
         {
            if (!((dmsHelper.IPersistData)this).Validate())
            {
               this.moPersistCtx.EndTrans(dmsHelper.TransactionEnum.etRollback);
               return;
            }
         }

         // get ID
         oAutoValue = new CAutoValueGenerator();
         // The generated ID arrives as a string, is placed verbatim in the SQL and is converted to
         // int only after the insert succeeds.
         sNextID = oAutoValue.GetNextID(this.moPersistCtx, MosesEntityCodeEnum.ec19_Annotation);

         tNow = modDateTime.UTCNow();

         // insert into the annotation table
         oQuery = new CPassThroughQuery();
         sSQL = " INSERT INTO tblAnnotation (AnnotationID,DocVersionID,AnnotationType,AnnotatedText,X,Y,PageNumber,Zorder,ImageFileIDMask,StampIDMask,Properties,CreatedDate,ModifiedDate,OwnerID,OwningGroupID,CreatorID,ModifiedByUserID,SecurityLabelID) VALUES (";
         sSQL = sSQL + sNextID;
         sSQL = sSQL + "," + this.moDocImage.EntityID.ToString();
         sSQL = sSQL + "," + ((int)this.meAnnotationType).ToString();
         // Text, coordinates and dates go through the context adaptor's formatting helpers instead
         // of plain ToString, so their SQL form follows the adaptor.
         sSQL = sSQL + "," + this.moPersistCtx.Adaptor().DBStringW(this.msText, false, 255);
         sSQL = sSQL + "," + this.moPersistCtx.Adaptor().DBNumber(this.mobjProperties.GetValue("Left"));
         sSQL = sSQL + "," + this.moPersistCtx.Adaptor().DBNumber(this.mobjProperties.GetValue("Top"));
         sSQL = sSQL + "," + this.miPageNumber.ToString();
         sSQL = sSQL + "," + Convert.ToInt32(this.mobjProperties.GetValue("zorder")).ToString();

         // Stamp columns are filled only when Stamp was assigned; otherwise both are NULL, which
         // Load reads back as 0.
         if ((this.meEditFlag & AnnoObjEditFlags.efStampChanged) == AnnoObjEditFlags.efStampChanged)
         {
            sSQL = sSQL + "," + this.miFileIDMask.ToString();
            sSQL = sSQL + "," + this.miStampIDMask.ToString();
         }
         else
         {
            sSQL = sSQL + ",NULL,NULL";
         }

         // The whole bag, including Left, Top, zorder and any stampid and stamptype, is serialized
         // into Properties, so the position is stored both in X/Y/Zorder and inside that column.
         oXMLSerialize = this.mobjProperties;
         sSQL = sSQL + "," + this.moPersistCtx.Adaptor().DBStringW(oXMLSerialize.Serialize(), true, 255);
         oXMLSerialize = null;
         sSQL = sSQL + "," + this.moPersistCtx.Adaptor().DBDateTime(tNow);
         sSQL = sSQL + "," + this.moPersistCtx.Adaptor().DBDateTime(tNow);
         // The owner is the context user and the owning group its primary group, while creator and
         // modifier use the audit user ID; SecurityLabelID is always NULL on insert.
         sSQL = sSQL + "," + this.moPersistCtx.UserID.ToString();
         sSQL = sSQL + "," + this.moPersistCtx.PrimaryGroupID.ToString();
         sSQL = sSQL + "," + this.moPersistCtx.UserAuditID.ToString();
         sSQL = sSQL + "," + this.moPersistCtx.UserAuditID.ToString();
         sSQL = sSQL + ",NULL";

         sSQL = sSQL + ")";

         oQuery.SQL = sSQL;
         // When no row is inserted, the object stays new with ID 0 and its flags untouched, and
         // the transaction is still ended below.
         if (this.moPersistCtx.ExecuteNonQuery(oQuery) > 0)
         {
            this.miOID = Convert.ToInt32(sNextID);
            // The proxies are normally created by the constructor; these checks only rebuild any
            // that are missing before filling them from the context.
            if (this.moOwner == null)
            {
               this.moOwner = new CSecurityObjectProxy();
            }
            if (this.moCreator == null)
            {
               this.moCreator = new CSecurityObjectProxy();
            }
            if (this.moOwningGroup == null)
            {
               this.moOwningGroup = new CSecurityObjectProxy();
            }
            if (this.moModifiedBy == null)
            {
               this.moModifiedBy = new CSecurityObjectProxy();
            }
            this.moOwner.ID = this.moPersistCtx.UserID;
            this.moOwner.PrincipalType = SecurityPrincipalTypeEnum.User;
            this.moOwner.Name = this.moPersistCtx.UserName;

            this.moCreator.ID = this.moPersistCtx.UserAuditID;
            this.moCreator.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;
            this.moCreator.Name = this.moPersistCtx.UserName;

            this.moModifiedBy.ID = this.moPersistCtx.UserAuditID;
            this.moModifiedBy.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;
            this.moModifiedBy.Name = this.moPersistCtx.UserName;

            this.moOwningGroup.ID = this.moPersistCtx.PrimaryGroupID;
            this.moOwningGroup.PrincipalType = SecurityPrincipalTypeEnum.Group;
            this.moOwningGroup.Name = this.moPersistCtx.PrimaryGroupName;

            this.mtCreatedDate = tNow;
            this.mtModifiedDate = tNow;

            // Becoming active makes a repeated Insert return early and lets Delete run.
            this.meObjectStatus = dmsHelper.ObjectStatus.osActive;

            ((dmsHelper.IPersistData)this).ResetDirty();
         }

         this.moPersistCtx.EndTrans();
      }

      /// <summary>
      /// Runs only on an active annotation. The DELETE is limited by an access-check condition for
      /// the current user, so a missing row and a denied user both affect zero rows and raise error
      /// 4173, leaving the status active.
      /// </summary>
      void dmsHelper.IPersistData.Delete()
      {
         string sSQL = String.Empty;
         CPassThroughQuery oQuery = null;
         CUserAccount oUserAccount;

         if (this.meObjectStatus != dmsHelper.ObjectStatus.osActive)
         {
            return;
         }

         this.moPersistCtx.BeginTrans();

         // delete annotation record
         oQuery = new CPassThroughQuery();
         oQuery.SQL = " DELETE FROM tblAnnotation WHERE AnnotationID = " + this.miOID.ToString();

         oUserAccount = ((IDB)this.moPersistCtx).Session.WhoAmI;
         // AccessCheckCondition turns the user, primary group, OU and user groups, the entity's
         // privilege access level and the DeleteIt privilege into a SQL condition; an empty result
         // adds no restriction.
         sSQL = this.moPersistCtx.Adaptor().AccessCheckCondition(oUserAccount.UserID, oUserAccount.PrimaryGroup.ID, oUserAccount.OUGroups.GetString(), oUserAccount.UserGroups.GetString(), (int)((IDB)this.moPersistCtx).Schema.Entities.GetEntityByTypeCode((int)MosesEntityCodeEnum.ec19_Annotation).UserPrivileges.GetPrivilegeByGroup(39).AccessLevel, (int)AccessPrivilegeEnum.DeleteIt, "tblAnnotation", "AnnotationID", (int)MosesEntityCodeEnum.ec19_Annotation);
         if (sSQL.Length != 0)
         {
            oQuery.SQL = oQuery.SQL + " AND (" + sSQL + ")";
         }

         if (this.moPersistCtx.ExecuteNonQuery(oQuery) > 0)
         {
            // delete label ACE
            oQuery.SQL = " DELETE FROM tblExtLabelAce WHERE EntityObjectID = " + this.miOID.ToString() + " AND BaseEntityTypeCode = " + ((int)MosesEntityCodeEnum.ec19_Annotation).ToString();
            this.moPersistCtx.ExecuteNonQuery(oQuery);

            this.meObjectStatus = dmsHelper.ObjectStatus.osDeleted;
         }
         else
         {
            this.moPersistCtx.EndTrans(dmsHelper.TransactionEnum.etRollback);
            modErrorHandling.RaiseError(modErrorNumbers.ERR_PERMISSION_DENIED_DELETE_ANNOTATION, "CAnnotation:IPersistData_Delete");
            return;
         }

         this.moPersistCtx.EndTrans();
      }

      /// <summary>
      /// Only a CLoadFromDataset argument is handled; any other argument leaves the object
      /// unchanged. The row must hold every column read below, including the joined *IDName
      /// columns.
      /// </summary>
      void dmsHelper.IPersistData.Load(dmsHelper.IArguments poArgument)
      {
         CLoadFromDataset oLoadArgument = null;
         DataRow drFields = null;

         if (poArgument is CLoadFromDataset)
         {
            oLoadArgument = poArgument as CLoadFromDataset;

            // re-initialize
            this.miStampIDMask = 0;
            // Clearing the stamp IDs and cached image first means the next Image call refetches
            // for the row now being loaded.
            this.miFileIDMask = 0;
            this.moImage = null;

            drFields = oLoadArgument.Fields;

            // begin initialize values
            this.miOID = Convert.ToInt32(drFields["AnnotationID"]);

            this.mtCreatedDate = Convert.ToDateTime(drFields["CreatedDate"]);
            this.mtModifiedDate = Convert.ToDateTime(drFields["ModifiedDate"]);

            // don't want to nuke the old proxy, which can already have interesting properties
            if (this.moDocImage == null)
            {
               // The proxy is built only when absent, so an object reloaded from another row, as
               // the shared instance in CAnnotations is, keeps the earlier DocVersionID.
               this.moDocImage = new CEntityProxy();
               this.moDocImage.EntityID = Convert.ToInt32(drFields["DocVersionID"]);
               // A DBNull value is not null, so ?? does not apply to it; Convert.ToString turns
               // DBNull into an empty string.
               this.moDocImage.EntityIDName = Convert.ToString(drFields["DocVersionIDName"] ?? "", System.Globalization.CultureInfo.InvariantCulture);
               this.moDocImage.EntityTypeCode = (int)MosesEntityCodeEnum.ec06_DocumentImage;
            }

            this.meAnnotationType = (AnnotationTypeEnum)(Convert.ToInt32(drFields["AnnotationType"]));
            this.miPageNumber = Convert.ToInt32(drFields["PageNumber"]);
            this.msText = Convert.ToString(drFields["AnnotatedText"] ?? "", System.Globalization.CultureInfo.InvariantCulture);

            // Column values are written into the bag first and the Properties XML is deserialized
            // afterwards.
            this.mobjProperties.SetValue("Left", Convert.ToString(drFields["X"]), 0);
            this.mobjProperties.SetValue("Top", Convert.ToString(drFields["Y"]), 0);
            this.mobjProperties.SetValue("zorder", Convert.ToString(drFields["Zorder"]), 0);

            // NULL stamp columns map to 0, the same value that means no stamp in Validate.
            if (drFields["ImageFileIDMask"] != System.DBNull.Value)
            {
               this.miFileIDMask = Convert.ToInt32(drFields["ImageFileIDMask"]);
            }
            else
            {
               this.miFileIDMask = 0;
            }

            if (drFields["StampIDMask"] != System.DBNull.Value)
            {
               this.miStampIDMask = Convert.ToInt32(drFields["StampIDMask"]);
            }
            else
            {
               this.miStampIDMask = 0;
            }

            ((IXMLSerializer)this.mobjProperties).Deserialize(Convert.ToString(drFields["Properties"] ?? "", System.Globalization.CultureInfo.InvariantCulture).Trim());

            if (this.moOwner == null)
            {
               this.moOwner = new CSecurityObjectProxy();
               this.moOwner.PrincipalType = SecurityPrincipalTypeEnum.User;
            }
            this.moOwner.ID = Convert.ToInt32(drFields["OwnerID"]);
            this.moOwner.Name = Convert.ToString(drFields["OwnerIDName"] ?? "", System.Globalization.CultureInfo.InvariantCulture);

            if (this.moCreator == null)
            {
               this.moCreator = new CSecurityObjectProxy();
               this.moCreator.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;
            }
            this.moCreator.ID = Convert.ToInt32(drFields["CreatorId"]);
            this.moCreator.Name = Convert.ToString(drFields["CreatorIDName"] ?? "", System.Globalization.CultureInfo.InvariantCulture);

            if (this.moOwningGroup == null)
            {
               this.moOwningGroup = new CSecurityObjectProxy();
               this.moOwningGroup.PrincipalType = SecurityPrincipalTypeEnum.Group;
            }
            this.moOwningGroup.ID = Convert.ToInt32(drFields["OwningGroupID"]);
            this.moOwningGroup.Name = Convert.ToString(drFields["OwningGroupIDName"] ?? "", System.Globalization.CultureInfo.InvariantCulture);

            if (this.moModifiedBy == null)
            {
               this.moModifiedBy = new CSecurityObjectProxy();
               this.moModifiedBy.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;
            }
            this.moModifiedBy.ID = Convert.ToInt32(drFields["ModifiedByUserID"]);
            this.moModifiedBy.Name = Convert.ToString(drFields["ModifiedByUserIDName"] ?? "", System.Globalization.CultureInfo.InvariantCulture);

            // A NULL label drops any label proxy left from a previous load; a non-null one reuses
            // the existing proxy.
            if (drFields["SecurityLabelID"] != System.DBNull.Value)
            {
               if (this.moSecurityLabel == null)
               {
                  this.moSecurityLabel = new CEntityProxy();
                  this.moSecurityLabel.EntityTypeCode = (int)MosesEntityCodeEnum.ec30_Label;
               }
               this.moSecurityLabel.EntityID = Convert.ToInt32(drFields["SecurityLabelID"]);
               this.moSecurityLabel.EntityIDName = Convert.ToString(drFields["SecurityLabelIDName"] ?? "", System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
               this.moSecurityLabel = null;
            }

            this.mbCacheInfo = oLoadArgument.Cache;
            this.msObjectSpaceID = oLoadArgument.ObjectSpaceID;
            this.meObjectStatus = dmsHelper.ObjectStatus.osActive;
         }
      }

      /// <summary>
      /// Runs whenever dirty, with no status check. It always writes modified date and user, X, Y,
      /// Zorder, PageNumber and Properties; owner, stamp and text columns only when their flags are
      /// set. DocVersionID and AnnotationType are never updated.
      /// </summary>
      void dmsHelper.IPersistData.Update(bool pbValidate)
      {
         string sSQL = String.Empty;
         string sAccessSQL = String.Empty;
         CPassThroughQuery oQuery = null;
         DateTime tNow;

         if (((dmsHelper.IPersistData)this).IsDirty == 0)
         {
            return;
         }

         this.moPersistCtx.BeginTrans();

         if (pbValidate)
         {
            if (!((dmsHelper.IPersistData)this).Validate())
            {
               this.moPersistCtx.EndTrans(dmsHelper.TransactionEnum.etRollback);
               return;
            }
         }

         sSQL = String.Empty;

         tNow = modDateTime.UTCNow();

         // now update the object's own table
         oQuery = new CPassThroughQuery();
         sSQL = " UPDATE tblAnnotation SET ModifiedDate = " + this.moPersistCtx.Adaptor().DBDateTime(tNow);
         sSQL = sSQL + ",ModifiedByUserID = " + this.moPersistCtx.UserAuditID.ToString();
         sSQL = sSQL + ",X = " + this.moPersistCtx.Adaptor().DBNumber(this.mobjProperties.GetValue("Left"));
         sSQL = sSQL + ",Y = " + this.moPersistCtx.Adaptor().DBNumber(this.mobjProperties.GetValue("Top"));
         sSQL = sSQL + ",Zorder = " + Convert.ToInt32(this.mobjProperties.GetValue("zorder")).ToString();
         sSQL = sSQL + ",PageNumber = " + this.miPageNumber.ToString();

         // Owner columns are written only when efOwnerChanged is set; otherwise ownership is left
         // as stored.
         if ((this.meEditFlag & AnnoObjEditFlags.efOwnerChanged) == AnnoObjEditFlags.efOwnerChanged)
         {
            sSQL = sSQL + ",OwnerID = " + this.moOwner.ID.ToString();
            sSQL = sSQL + ",OwningGroupID = " + this.moOwningGroup.ID.ToString();
         }
         // A stamp change rewrites AnnotatedText too, because the Stamp setter may have copied the
         // stamp label into the text.
         if ((this.meEditFlag & AnnoObjEditFlags.efStampChanged) == AnnoObjEditFlags.efStampChanged)
         {
            sSQL = sSQL + ",ImageFileIDMask = " + this.miFileIDMask.ToString();
            sSQL = sSQL + ",StampIDMask = " + this.miStampIDMask.ToString();
            sSQL = sSQL + ",AnnotatedText = " + this.moPersistCtx.Adaptor().DBStringW(this.msText, false, 255);
         }
         else if ((this.meEditFlag & AnnoObjEditFlags.efTextChanged) == AnnoObjEditFlags.efTextChanged)
         {
            sSQL = sSQL + ",AnnotatedText = " + this.moPersistCtx.Adaptor().DBStringW(this.msText, false, 255);
         }

         sSQL = sSQL + ",Properties = " + this.moPersistCtx.Adaptor().DBStringW(((IXMLSerializer)this.mobjProperties).Serialize(), true, 255);

         sSQL = sSQL + " WHERE AnnotationID = " + this.miOID.ToString();

         // access control
         CUserAccount oUserAccount = ((IDB)this.moPersistCtx).Session.WhoAmI;
         // Same access-check construction as Delete, but for the ModifyIt privilege; zero rows
         // affected, whether from a missing row or denied access, raises 4174 below.
         sAccessSQL = this.moPersistCtx.Adaptor().AccessCheckCondition(oUserAccount.UserID, oUserAccount.PrimaryGroup.ID, oUserAccount.OUGroups.GetString(), oUserAccount.UserGroups.GetString(), (int)((IDB)this.moPersistCtx).Schema.Entities.GetEntityByTypeCode((int)MosesEntityCodeEnum.ec19_Annotation).UserPrivileges.GetPrivilegeByGroup(38).AccessLevel, (int)AccessPrivilegeEnum.ModifyIt, "tblAnnotation", "AnnotationID", (int)MosesEntityCodeEnum.ec19_Annotation);
         if (sAccessSQL.Length != 0)
         {
            sSQL = sSQL + " AND (" + sAccessSQL + ")";
         }

         oQuery.SQL = sSQL;
         // Only the local modified date and modifier change on success; the creation fields keep
         // their loaded values.
         if (this.moPersistCtx.ExecuteNonQuery(oQuery) > 0)
         {
            // reset the modify date
            this.mtModifiedDate = tNow;
            this.moModifiedBy.ID = this.moPersistCtx.UserAuditID;
            this.moModifiedBy.Name = this.moPersistCtx.UserName;
            ((dmsHelper.IPersistData)this).ResetDirty();
         }
         else
         {
            this.moPersistCtx.EndTrans(dmsHelper.TransactionEnum.etRollback);
            modErrorHandling.RaiseError(modErrorNumbers.ERR_PERMISSION_DENIED_MODIFY_ANNOTATION, "CAnnotation:IPersistData_Update");
            return;
         }

         this.moPersistCtx.EndTrans();
      }

      /// <summary>
      /// Reports failure both by raising an error and by returning false. The type check runs only
      /// on new objects, the existence check only after BindToDocImage, and the stamp rule on every
      /// call; e.g. a new atStamp annotation with no Stamp assigned raises 8384.
      /// </summary>
      bool dmsHelper.IPersistData.Validate()
      {
         if (this.meObjectStatus == dmsHelper.ObjectStatus.osNew)
         {
            if (this.meAnnotationType == AnnotationTypeEnum.atUndefined)
            {
               modErrorHandling.RaiseError(modErrorNumbers.ERR_ANNOTATION_TYPE_NOTSET, "CAnnotation:IPersistData_Validate");
               return false;
            }
         }

         if ((this.meValidateFlag & AnnoObjValidateFlags.vfValidateEntity) == AnnoObjValidateFlags.vfValidateEntity)
         {
            // validate entity to make sure it exists
            if (!moddmsHelper.CheckIfEntityExists((IDB)this.moPersistCtx, this.moDocImage.EntityID.ToString(), (int)MosesEntityCodeEnum.ec06_DocumentImage))
            {
               modErrorHandling.RaiseError(modErrorNumbers.ERR_DOCUMENT_DOES_NOT_EXIST, "CAnnotation:IPersistData_Validate");
               return false;
            }
         }

         // precondition: should always be stamp if annotation type is stamp
         if (this.meAnnotationType == AnnotationTypeEnum.atStamp && this.miStampIDMask == 0)
         {
            modErrorHandling.RaiseError(modErrorNumbers.ERR_STAMP_NOTSET, "CAnnotation:IPersistData_Validate");
            return false;
         }
         return true;
      }

      #endregion

      #region IDisposable Members

      /// <summary>
      /// Only the cached image is released; the persist context and proxies are left as they are.
      /// </summary>
      public void Dispose()
      {
         if (this.moImage != null)
         {
            this.moImage.Dispose();
            this.moImage = null;
         }
      }

      #endregion
   }

   /// <summary>
   /// Makes Item the default member, so callers can index the collection without naming Item.
   /// </summary>
   [DefaultMemberAttribute("Item")]
   public class CAnnotations : IEntityIterator, dmsHelper.IObjectRepository, IEnumerator, IEnumerable
   {
      #region Private members
      string msObjectSpaceID = string.Empty;
      dmsHelper.IPersistContext moPersistCtx;
      /// <summary>
      /// Stored by Init alongside the reference ID; the loaded rows come only from the Filter
      /// query.
      /// </summary>
      dmsHelper.DependencyTypeEnum meDependencyType;
      int mlReferenceID;
      bool mbCacheObject;

      dmsHelper.IQuery moQuery = null;
      /// <summary>
      /// One shared annotation reloaded for each row during enumeration, so an object taken from
      /// Current changes on the next MoveNext.
      /// </summary>
      dmsHelper.IPersistData moAnnotation = null;
      /// <summary>
      /// Load argument reused by MoveNext; Init sets its cache flag and object space ID once.
      /// </summary>
      CLoadFromDataset moLoadArgument = null;

      int mObjCount;
      bool mbDatasetLoaded;

      /// <summary>
      /// Index of the next row MoveNext will load; -1 means exhausted or empty.
      /// </summary>
      int miIndex;
      DataTable mrsAnnotations = null;

      #endregion
      #region Construction/Destruction
      /// <summary>
      /// The collection is unusable for loading until Init supplies a persist context and Filter a
      /// query.
      /// </summary>
      public CAnnotations()
      {
         this.moLoadArgument = new CLoadFromDataset();
         this.moAnnotation = new CAnnotation();

         this.mObjCount = 0;
         this.mbDatasetLoaded = false;
         this.miIndex = 0;
      }
      #endregion

      #region Methods

      /// <summary>
      /// Loads the rows on first use, then checks the cached table.
      /// </summary>
      public bool Exist(int piIndexKey)
      {
         if (!this.mbDatasetLoaded)
         {
            this.Load();
         }
         return (moddmsHelper.CheckIfObjectExists(piIndexKey, this.mrsAnnotations, ErrorModeEnum.IgnoreAndContinue));
      }

      public bool Exist(string psIndexKey)
      {
         if (!this.mbDatasetLoaded)
         {
            this.Load();
         }
         // Matches the key against AnnotationID, unlike Item(int), which takes a row position.
         return (moddmsHelper.CheckIfObjectExists("AnnotationID = %0", psIndexKey, this.mrsAnnotations, ErrorModeEnum.IgnoreAndContinue));
      }

      /// <summary>
      /// The key is a zero-based row position, not an AnnotationID: with 3 rows, Item(2) returns
      /// the third and Item(3) returns null, while a negative key passes the bounds check and fails
      /// on Rows. Each call builds a new independent CAnnotation.
      /// </summary>
      public CAnnotation Item(int piIndexKey)
      {
         CLoadFromDataset oLoadArgument = null;
         CAnnotation oReturn = null;
         DataRow drRetrieved = null;

         if (!this.mbDatasetLoaded)
         {
            this.Load();
         }

         if (this.mrsAnnotations == null)
         {
            return null;
         }

         if (this.mrsAnnotations.Rows.Count < piIndexKey + 1)
         {
            return null;
         }

         drRetrieved = this.mrsAnnotations.Rows[piIndexKey];

         oLoadArgument = new CLoadFromDataset();
         oReturn = new CAnnotation();
         ((dmsHelper.IPersistData)oReturn).PersistContext = this.moPersistCtx;
         oLoadArgument.Cache = this.mbCacheObject;
         oLoadArgument.ObjectSpaceID = this.msObjectSpaceID;
         oLoadArgument.Fields = drRetrieved;

         ((dmsHelper.IPersistData)oReturn).Load(oLoadArgument);

         return oReturn;
      }

      /// <summary>
      /// Finds the row whose AnnotationID equals the key through DataTable.Select, inserting the
      /// key into the filter expression as given; no match returns null.
      /// </summary>
      public CAnnotation Item(string psIndexKey)
      {
         DataRow[] oResults;
         dmsHelper.IPersistData oReturn = null;
         CLoadFromDataset oLoadArgument = null;

         if (!this.mbDatasetLoaded)
         {
            this.Load();
         }

         if (this.mrsAnnotations != null)
         {
            if (this.mrsAnnotations.Rows.Count > 0)
            {
               oResults = this.mrsAnnotations.Select("AnnotationID = '" + psIndexKey.Replace("'", "''") + "'");
               if (oResults != null && oResults.Length > 0)
               {
                  oLoadArgument = new CLoadFromDataset();
                  oReturn = new CAnnotation();
                  oReturn.PersistContext = this.moPersistCtx;
                  oLoadArgument.Cache = this.mbCacheObject;
                  oLoadArgument.ObjectSpaceID = this.msObjectSpaceID;
                  oLoadArgument.Fields = oResults[0];
                  oReturn.Load(oLoadArgument);
               }
            }

         }

         return (CAnnotation)oReturn;
      }
      #endregion

      #region Properties

      /// <summary>
      /// Row count of the cached result, or 0 when no rows could be loaded.
      /// </summary>
      public int Count
      {
         get
         {
            if (!this.mbDatasetLoaded)
            {
               this.Load();
            }
            return this.mObjCount;
         }
      }

      /// <summary>
      /// Returns this object as its own enumerator after a reset, so nested or concurrent loops
      /// over one collection share a single position and one shared annotation.
      /// </summary>
      public IEnumerator GetEnumerator()
      {
         if (!this.mbDatasetLoaded)
         {
            this.Load();
         }
         ((IEnumerator)this).Reset();
         return this;
      }
      #endregion

      #region IObjectRepository Implementation

      /// <summary>
      /// Assigning a query only marks the cache stale; the query runs on the next access that calls
      /// Load.
      /// </summary>
      dmsHelper.IQuery dmsHelper.IObjectRepository.Filter
      {
         get { return this.moQuery; }
         set
         {
            if (this.moQuery != null)
            {
               this.moQuery = null;
            }
            this.moQuery = value;
            this.mbDatasetLoaded = false;
         }
      }

      /// <summary>
      /// Must be called before loading, since both the rows query and the shared annotation use
      /// this context.
      /// </summary>
      void dmsHelper.IObjectRepository.Init(dmsHelper.IPersistContext poPersistContext, dmsHelper.DependencyTypeEnum peDependencyType, int plReferenceID, bool CacheObject, string psObjectSpaceID)
      {
         this.moPersistCtx = poPersistContext;
         this.moAnnotation.PersistContext = this.moPersistCtx;
         this.meDependencyType = peDependencyType;
         this.mlReferenceID = plReferenceID;
         this.mbCacheObject = CacheObject;
         this.msObjectSpaceID = psObjectSpaceID;
         this.moLoadArgument.Cache = this.mbCacheObject;
         this.moLoadArgument.ObjectSpaceID = this.msObjectSpaceID;
      }

      #endregion

      #region IEnumerator Implementation

      /// <summary>
      /// Returns the shared annotation, or null once exhausted; right after Reset it still holds
      /// whatever row was loaded last.
      /// </summary>
      object System.Collections.IEnumerator.Current
      {
         get
         {
            if (this.miIndex == -1)
            {
               return null;
            }
            return this.moAnnotation;
         }
      }

      /// <summary>
      /// Loads row miIndex into the shared annotation, then advances. With 2 rows: Reset sets 0;
      /// MoveNext loads row 0 (index 1), then row 1 (index 2); the third call fails the check 2
      /// &gt;= 3, sets -1 and returns false.
      /// </summary>
      bool System.Collections.IEnumerator.MoveNext()
      {
         if (this.miIndex == -1)
         {
            return false;
         }

         if (this.mrsAnnotations != null && this.mrsAnnotations.Rows.Count >= this.miIndex + 1)
         {
            dmsHelper.IPersistData oLoadObj = this.moAnnotation;
            this.moLoadArgument.Fields = this.mrsAnnotations.Rows[this.miIndex];
            oLoadObj.Load(this.moLoadArgument);

            this.miIndex = this.miIndex + 1;
         }
         else
         {
            this.miIndex = -1;
         }
         if (this.miIndex == -1)
         {
            return false;
         }
         return true;
      }

      /// <summary>
      /// Loads lazily, then points at the first row, or at -1 when there are no rows.
      /// </summary>
      void System.Collections.IEnumerator.Reset()
      {
         if (!this.mbDatasetLoaded)
         {
            this.Load();
         }
         if (this.mrsAnnotations != null && this.mrsAnnotations.Rows.Count > 0)
         {
            this.miIndex = 0;
         }
         else
         {
            this.miIndex = -1;
         }
      }
      #endregion

      #region IEntityIterator Members

      int IEntityIterator.Count
      {
         get
         {
            return this.Count;
         }
      }

      IEntity IEntityIterator.CurrentItem()
      {
         return (IEntity)this.moAnnotation;
      }

      bool IEntityIterator.IsDone()
      {
         if (this.miIndex == -1)
         {
            return true;
         }

         return false;
      }

      /// <summary>
      /// Unlike IEnumerator.Reset, this also loads the first row, so CurrentItem is valid right
      /// after it and IsDone is true at once for an empty result.
      /// </summary>
      void IEntityIterator.Reset()
      {
         ((IEnumerator)this).Reset();
         ((IEnumerator)this).MoveNext();
      }

      void IEntityIterator.GetNext()
      {
         ((IEnumerator)this).MoveNext();
      }

      /// <summary>
      /// Since miIndex already points past the current row, adding count-1 and loading moves the
      /// current position forward by count: from row 0 (index 1), Skip(2) sets index 2 and loads
      /// row 2. Zero or negative counts do nothing.
      /// </summary>
      void IEntityIterator.Skip(int piSkipCount)
      {
         if (piSkipCount > 0 && this.miIndex != -1)
         {
            this.miIndex = this.miIndex + piSkipCount - 1;
            ((IEnumerator)this).MoveNext();
         }
      }

      #endregion

      
      #region Private/Implementation
      /// <summary>
      /// With no filter the previous table, if any, is kept; with no table the loaded flag stays
      /// false, so every later access retries. The return value is always true.
      /// </summary>
      private bool Load()
      {
         if (this.moQuery != null)
         {
            this.mrsAnnotations = this.moPersistCtx.Execute(this.moQuery);
         }
         if (this.mrsAnnotations != null)
         {
            this.mObjCount = this.mrsAnnotations.Rows.Count;
            this.mbDatasetLoaded = true;
         }
         else
         {
            this.mbDatasetLoaded = false;
            this.mObjCount = 0;
         }
         return true;
      }
      #endregion
   }
}
