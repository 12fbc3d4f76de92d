/*
 * Links one tblDocument row to a parent data list entry, holding both ends as entity proxies along
 * with a list order. A new record gets its ends from SetDataListItem and SetRelatedDocument.
 * Insert then writes the parent columns, the list order and any parent expiry date onto the
 * document row, but only when that row is neither on hold nor marked for deletion. Load rebuilds
 * an existing link from a dataset row, Update rewrites only the list order, and Delete clears the
 * parent columns. Edits set a dirty flag, which a successful Insert or Update clears.
 */
using System;
using dmsHelper;

namespace renvevex
{
	public class CRelatedDocument : IPersistData
	{
		/// <summary>
		/// Every database call below goes through this context, so it must be assigned through
		/// IPersistData.PersistContext before Load, Insert, Update, Delete or Validate.
		/// </summary>
		private IPersistContext moPersistCtx;
		/// <summary>
		/// Starts as osNew. Load and a successful Insert set osExisted, and a successful Delete
		/// sets osDeleted. Both setters act only while it is osNew.
		/// </summary>
		private ObjectStatus meObjectStatus;
		private EditObjFlags meEditFlag;
		private int mlListOrder;
		/// <summary>
		/// DocumentID of the linked document. It is zero until Load or Insert, returns to zero
		/// after Delete, and is the key Update and Delete use.
		/// </summary>
		private int mlOID;
		private CEntityProxy moDataListItem;
		private CEntityProxy moDocument;
		private string msObjectSpaceID = string.Empty;

		public CRelatedDocument()
		{
			//initial
			mlOID = 0;
			meObjectStatus = ObjectStatus.osNew;
		}

		public int OID
		{
			get {return mlOID;}
		}

		public int ListOrder
		{
			get{return mlListOrder;}
			// The dirty flag is set even when the assigned value equals the old one.
			set{mlListOrder = value;meEditFlag |= EditObjFlags.efIsDirty;}
		}

		public IEntity DataListItem
		{
			get{return moDataListItem;}
		}

		public IEntity RelatedDocument
		{
			get{return moDocument;}
		}

		public void SetDataListItem(IEntity poDataListItem)
		{
			IPersistData oData;

			// Once a record is loaded or saved its ends are fixed, and the call returns without
			// any error.
			if (meObjectStatus != ObjectStatus.osNew)
			{
				return;
			}	

			// Only type codes from 1000 through 1999 count as data list entries; for example 1500
			// passes and 2000 is refused.
			if (poDataListItem.EntityTypeCode >= 1000 && poDataListItem.EntityTypeCode < 2000)
			{
				//Fine
			}
			else
			{
				throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}

			// A proxy is kept by reference. Any other entity must already be persisted, and it is
			// copied into a proxy of this record.
			if (poDataListItem is CEntityProxy)
			{
				moDataListItem = (CEntityProxy)poDataListItem;
			}
			else if (poDataListItem != null)
			{
				oData = (IPersistData)poDataListItem;
				if (oData.Status == ObjectStatus.osNew ||
					oData.Status == ObjectStatus.osDeleted)
				{
					// Unsaved or deleted entities are reported as error 12297, and no parent is
					// stored.
					modErrorHandling.RaiseError(modErrorNumbers.ERR_ENTITY_NOT_REGISTERED, "CRelatedDocument:SetDataListItem");
					return;
				}

				if (moDataListItem == null)
				{
					// An existing proxy is reused, so a second call overwrites the earlier parent
					// values.
					moDataListItem = new CEntityProxy();
				}

				CLoadFromIEntity args = new CLoadFromIEntity();
				args.Entity = poDataListItem;
				((ISerializable)moDataListItem).Deserialize(args);
			}
			else
			{
				throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}

			meEditFlag |= EditObjFlags.efIsDirty;
		}

		public void SetRelatedDocument(IEntity poDocument)
		{
			IPersistData oData;
			EntityTypeCodeEnum eEntityTypeCode;

			if (meObjectStatus != ObjectStatus.osNew)
			{
				return;
			}	
			
			// For a proxy the base type code is tested, so types derived from Document or
			// Attachment are accepted. Full entities are recognised by implementing IDocument
			// instead.
			if (poDocument is CEntityProxy)
			{
				eEntityTypeCode = (EntityTypeCodeEnum)moddmsHelper.GetBaseEntityTypeCode(poDocument.EntityTypeCode);
				if (eEntityTypeCode != EntityTypeCodeEnum.Document && eEntityTypeCode != EntityTypeCodeEnum.Attachment)
				{
					throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
				}

				moDocument = (CEntityProxy)poDocument;
			}
			else if (poDocument is IDocument)
			{
				oData = (IPersistData)poDocument;
				if (oData.Status == ObjectStatus.osNew ||
					oData.Status == ObjectStatus.osDeleted)
				{
					// As with the parent, an unsaved or deleted document gives error 12297 and
					// nothing is stored.
					modErrorHandling.RaiseError(modErrorNumbers.ERR_ENTITY_NOT_REGISTERED, "CRelatedDocument:SetRelatedDocument");
					return;
				}

				if (moDocument == null)
				{
					moDocument = new CEntityProxy();
				}

				CLoadFromIEntity args = new CLoadFromIEntity();
				args.Entity = poDocument;
				((ISerializable)moDocument).Deserialize(args);
			}
			else
			{
				throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}

			meEditFlag |= EditObjFlags.efIsDirty;
		}


		#region IPersistData Members

		string IPersistData.ID
		{
			get{return mlOID.ToString();}
		}

		int IPersistData.IsDirty
		{
			get
			{
				if ((meEditFlag & EditObjFlags.efIsDirty) == EditObjFlags.efIsDirty)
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
			set{moPersistCtx = value;}
			get{return moPersistCtx;}
		}

		dmsHelper.ObjectStatus IPersistData.Status
		{
			get{return meObjectStatus;}
		}

		void IPersistData.ResetDirty()
		{
			meEditFlag = EditObjFlags.efNoChange;
		}

		/// <summary>
		/// Only CLoadFromDataset arguments are handled; any other argument leaves the record
		/// unchanged. One row feeds both this link and a full CDocument, which is then copied into
		/// the document proxy.
		/// </summary>
		void IPersistData.Load(IArguments poArgument)
		{
			if (poArgument is CLoadFromDataset)
			{
				System.Data.DataRow Rs = ((CLoadFromDataset)poArgument).Fields;

				mlOID = Convert.ToInt32(Rs["DocumentID"]);
				// A null ListOrder column is read as 0.
				if (Rs["ListOrder"] == System.DBNull.Value)
				{
					mlListOrder = 0;
				}
				else
				{
					mlListOrder = System.Convert.ToInt32(Rs["ListOrder"]);
				}

				IPersistData oDocument = new CDocument();
				// The CDocument must share this context before it loads from the same row.
				oDocument.PersistContext = moPersistCtx;
				oDocument.Load(poArgument);

				if (moDocument == null)
				{
					moDocument = new CEntityProxy();
				}
				CLoadFromIEntity args = new CLoadFromIEntity();
				args.Entity = (IEntity)oDocument;
				((ISerializable)moDocument).Deserialize(args);

				if (moDataListItem == null)
				{
					moDataListItem = new CEntityProxy();
				}
				moDataListItem.EntityID = Convert.ToInt32(Rs["ParentDataEntityObjectID"]);
				moDataListItem.EntityIDName = Convert.ToString(Rs["ParentDataEntityObjectIDName"]);
				moDataListItem.EntityTypeCode = Convert.ToInt32(Rs["ParentDataEntityTypeCode"]);
				moDataListItem.EntityTypeCodeName = Convert.ToString(Rs["ParentDataEntityTypeCodeName"]);
				// The row holds no parent version, so the parent proxy is set to version 0.0.
				moDataListItem.MajorVersion = 0;
				moDataListItem.MinorVersion = 0;

				meObjectStatus = ObjectStatus.osExisted;
			}
		}

		void IPersistData.Delete()
		{
			CPassThroughQuery oQuery = new CPassThroughQuery();

			// Unlinking keeps the document row. It sets ListOrder to 0, nulls the parent columns
			// and stamps ModifiedDate.
			oQuery.SQL = "UPDATE tblDocument SET ListOrder = 0," + 
				"ParentDataEntityObjectID = NULL," + 
				"ParentDataEntityObjectIDName = NULL," +
				"ParentDataEntityTypeCode = NULL," +
				"ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) + 
				" WHERE DocumentID = " + mlOID.ToString();

			moPersistCtx.BeginTrans();
			// When no row matches, error 8458 is raised. On success the OID becomes zero, so this
			// record no longer addresses a row.
			if (moPersistCtx.ExecuteNonQuery(oQuery) > 0)
			{
				meObjectStatus = ObjectStatus.osDeleted;
				mlOID = 0;
			}
			else
			{
				moPersistCtx.EndTrans(TransactionEnum.Rollback);
				modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_REMOVE_RELATE_DOCUMENT_LINK, "CRelatedDocument:IPersistData_Delete ");
				return;
			}
			moPersistCtx.EndTrans();
		}

		void IPersistData.Insert(bool pbValidate)
		{
			// The transaction opens before validation so that a failed check can roll it back.
			moPersistCtx.BeginTrans();
			if (pbValidate)
			{
				if (!((IPersistData)this).Validate())
				{
					moPersistCtx.EndTrans(TransactionEnum.Rollback);
					return;
				}
			}

			DateTime dDate = modDateTime.UTCNow();

			CPassThroughQuery updqry = new CPassThroughQuery();
			updqry.SQL = " UPDATE tblDocument SET ";
			updqry.SQL += " ParentDataEntityObjectID = " + moDataListItem.EntityID.ToString();
			updqry.SQL += ",ParentDataEntityObjectIDName = " + moPersistCtx.Adaptor().DBStringW(moDataListItem.EntityIDName, false, 255);
			updqry.SQL += ",ParentDataEntityTypeCode = " + moDataListItem.EntityTypeCode.ToString();
			updqry.SQL += ",ListOrder = " + mlListOrder.ToString();
			updqry.SQL += ",ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(dDate);
			
			// The parent is fetched as a full CDataListItem so its expiry date and vital flag can
			// be read. The cast requires the parent proxy to resolve to that type.
			CDataListItem oDataListItem = (CDataListItem)moDataListItem.GetEntity((IDB)moPersistCtx);

			// ExpiryDate is written only when the parent has one; otherwise the document keeps its
			// current value.
			if (oDataListItem.ExpiryDateSet)
			{
				updqry.SQL += ",ExpiryDate = " + moPersistCtx.Adaptor().DBDateTime(oDataListItem.ExpiryDate);
			}
			updqry.SQL += " WHERE DocumentID = " + moDocument.EntityID.ToString();
			// These conditions let the UPDATE itself refuse held or deletion-marked documents.
			// Zero affected rows then leads to the checks in the else branch.
			updqry.SQL += " AND OnHold = " + moPersistCtx.Adaptor().DBBool(false);
			updqry.SQL += " AND MarkForDeletion = " + moPersistCtx.Adaptor().DBBool(false);
			
			if (moPersistCtx.ExecuteNonQuery(updqry) > 0)
			{
				//Set the IsVital flag if it was not set before
				if (oDataListItem.IsVital == true)
				{
                    // IsVital is only raised from false to true, so linking to a non-vital parent
                    // never clears it.
                    updqry.SQL = " UPDATE tblDocument SET IsVital = " + moPersistCtx.Adaptor().DBBool(true) +
						" WHERE DocumentID = " + moDocument.EntityID.ToString() +
						" AND IsVital = " + moPersistCtx.Adaptor().DBBool(false);

					moPersistCtx.ExecuteNonQuery(updqry);
				}
					
				// The link's identity is the document row, so the OID takes the document's ID.
				mlOID = moDocument.EntityID;
				meObjectStatus = ObjectStatus.osExisted;
				((IPersistData)this).ResetDirty();
			}
			else
			{
				// The document is loaded to find out which condition blocked the update: a hold
				// gives error 8457 and a deletion mark gives 8628. If neither is set, no error is
				// raised and the transaction is ended.
				IDocument oDocument = (IDocument)moDocument.GetEntity((CDB)moPersistCtx);

				if (oDocument.OnHold)
				{
					moPersistCtx.EndTrans(TransactionEnum.Rollback);
					modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_RELATE_TO_DOCUMENT_ONHOLD, "CRelatedDocument:IPersistData_Insert ");
					return;
				}
				else if (oDocument.IsMarkedForDeletion)
				{
					moPersistCtx.EndTrans(TransactionEnum.Rollback);
					modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_RELATE_TO_DOCUMENT_MARKEDFORDELETION, "CRelatedDocument:IPersistData_Insert ");
					return;
				}
			}

			moPersistCtx.EndTrans();
		}

		void IPersistData.Update(bool pbValidate)
		{			
			CPassThroughQuery oQuery;

			moPersistCtx.BeginTrans();
			if (pbValidate)
			{
				if (!((IPersistData)this).Validate())
				{
					moPersistCtx.EndTrans(TransactionEnum.Rollback);
					return;
				}
			}

			oQuery = new CPassThroughQuery();

			DateTime dDate = modDateTime.UTCNow();

			// Only ListOrder and ModifiedDate change. The row is keyed by mlOID, so Load or Insert
			// must have run first.
			oQuery.SQL = " UPDATE tblDocument SET ";
			oQuery.SQL += "ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(dDate);
			oQuery.SQL += ",ListOrder = " + mlListOrder.ToString();

			oQuery.SQL += " WHERE DocumentID = " + mlOID.ToString();

			// The dirty flag is cleared only when a row was actually updated.
			if (moPersistCtx.ExecuteNonQuery(oQuery) > 0)
			{
				((IPersistData)this).ResetDirty();
			}
			
			moPersistCtx.EndTrans();
		}

		bool IPersistData.Validate()
		{
			// Checks run only for new records; existing ones always pass. They run in this order:
			// document proxy present, document exists, parent proxy present, parent type allows
			// associated documents, parent exists, document not yet linked. Each failure raises
			// its own error and returns false.
			if (meObjectStatus == ObjectStatus.osNew)
			{
				CEntity oEntity;
				//Check if a document proxy exists.
				if (moDocument == null)
				{
					modErrorHandling.RaiseError(modErrorNumbers.ERR_RELATED_DOCUMENT_NOTSET, "CRelatedDocument:IPersistData_Validate");
					return false;
				}

				//Check if the entity object exists
				if (moddmsHelper.CheckIfEntityExists((IDB)moPersistCtx, moDocument.EntityID.ToString(), moddmsHelper.GetBaseEntityTypeCode( moDocument.EntityTypeCode)) == false)
				{
					modErrorHandling.RaiseError(modErrorNumbers.ERR_REALTED_DOCUMENT_DOES_NOT_EXIST, "CRelatedDocument:IPersistData_Validate");
					return false;
				}

				if (moDataListItem == null)
				{
					//Data list item proxy is null
					modErrorHandling.RaiseError(modErrorNumbers.ERR_DATAENTITY_ENTITY_NOTSET, "CRelatedDocument:IPersistData_Validate");
					return false;
				}

				// The schema entity for the parent's type code must carry the lmAssociatedDocument
				// link mask; otherwise error 8223 is raised, naming that entity.
				oEntity = ((IDB)moPersistCtx).Schema.Entities.GetEntityByTypeCode(moDataListItem.EntityTypeCode);
				if (oEntity.IsLinked (AssociatedEntityLinkMaskEnum.lmAssociatedDocument) == false)
				{
					modErrorHandling.RaiseError(modErrorNumbers.ERR_DOC_ENTITY_RELATION_NOT_DEFINED, "CRelatedDocument:IPersistData_Validate", oEntity.Name);
					return false;
				}
			
				if (moddmsHelper.CheckIfEntityExists((IDB)moPersistCtx, moDataListItem.EntityID.ToString(), moDataListItem.EntityTypeCode) == false)
				{
					//The referenced parent item does not exist.
					modErrorHandling.RaiseError(modErrorNumbers.ERR_DATAENTITY_DOES_NOT_EXIST, "CRelatedDocument:IPersistData_Validate");
					return false;
				}

				CPassThroughQuery oQuery = new CPassThroughQuery();
				// A row is found only while the document has no parent. The default of "0" makes a
				// missing row and an already linked document both read as 0, which raises error
				// 8456.
				oQuery.SQL = " SELECT 1 FROM tblDocument WHERE DocumentID = " + 
					moDocument.EntityID.ToString() + " AND ParentDataEntityObjectID IS NULL";
		
				if (Convert.ToInt32(moPersistCtx.ExecuteScalar(oQuery,"0")) == 0)
				{
					modErrorHandling.RaiseError(modErrorNumbers.ERR_DOCUMENT_ALREADY_RELATED_TO_ANOTHER_ENTITY, "CRelatedDocument:IPersistData_Validate");
					return false;
				}
			}
			return true;
		}

		#endregion

		#region Private Enums

		/// <summary>
		/// efIsDirty is the only bit; efNoChange is the cleared state.
		/// </summary>
		[Flags()] 
			private enum EditObjFlags
		{
			efNoChange	= 0,    // ----
			efIsDirty	= 0x1   // ==I=
		};
#endregion

	}
}
