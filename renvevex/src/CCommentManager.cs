/*
 * Adds, edits, deletes and fetches comments attached to documents and other entities, working
 * through the CDB set in the DB property. Delete and Save first reduce the commented item's type
 * to a base type. Documents and document types are then checked in tblDocument, and any other
 * entity in its own schema table, keyed by its primary key. The item must be off hold, not in any
 * of the three refused states, and not marked for deletion, or an error is raised and nothing is
 * written. Each permitted or refused change goes to the audit trail. Documents use a numbered
 * event, and other entities use their logical name plus a suffix, but only when the entity is
 * audited.
 */
using dmsHelper;
using System;

namespace renvevex
{
	/// <summary>
	/// Summary description for CCommentManager.
	/// </summary>
	public class CCommentManager
	{
		private CDB moDB;
		/// <summary>
		/// Must be set before any other member is used, since every query, schema lookup and audit
		/// call goes through this object.
		/// </summary>
		public CDB DB
		{
			get
			{
				return moDB;
			}
			set
			{
				moDB = value;
			}
		}

		/// <summary>
		/// Delete a comment.
		/// </summary>
		/// <param name="poComment">comment.</param>
		/// <returns>return Delete status</returns>
		public bool Delete(IEntity poComment)
		{
			DocumentStateEnum meStatus;
			CEntity loEntity = null;
			IPersistData loComment = null;
			bool lbDeleted = false;

			// Only comment entities may be deleted. Any other type code, and any object that is
			// neither a proxy nor a CComment, throws with message 13.
			if (poComment.EntityTypeCode != (int)EntityTypeCodeEnum.etComment)
			{
				throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			
			// A proxy is turned into the full comment through moDB, so its author and parent
			// entity can be read below.
			if (poComment is CEntityProxy)
			{
				loComment = (IPersistData)((CEntityProxy)poComment).GetEntity(moDB);
			}
			else if (poComment is CComment)
			{
				loComment = (IPersistData)poComment;
			}
			else
			{
				throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}

			CComment loCommentObject = (CComment)loComment;

			CAuthorizationManager loAuthManager = new CAuthorizationManager();
			// The parent's type code is reduced to a base type. This decides below whether
			// tblDocument or the entity's own table is queried, and which audit event is written.
			EntityTypeCodeEnum meBaseEntityTypeCode = (EntityTypeCodeEnum) moddmsHelper.GetBaseEntityTypeCode(loCommentObject.Entity.EntityTypeCode);

			// Deleting is allowed to the comment's author, or to anyone for whom AllowAccess with
			// pDeleteComments returns nonzero. A refusal is audited as permission denied before
			// error 4124 is raised and false is returned.
			if (loCommentObject.CommentBy.ID != moDB.Session.WhoAmI.AuditID && loAuthManager.AllowAccess(moDB.Session.WhoAmI, PrivilegeGroupEnum.pDeleteComments) == 0)
			{
				
				if ( meBaseEntityTypeCode == EntityTypeCodeEnum.etDocument || meBaseEntityTypeCode == EntityTypeCodeEnum.etDocType)
				{
					modAuditTrail.AuditEvent(moDB,5064.ToString(), EventGroupEnum.egModify,(int)meBaseEntityTypeCode, loCommentObject.Entity.EntityID, EventResultEnum.erPermissionDenied,"",
						loCommentObject.Entity.MajorVersion,loCommentObject.Entity.MinorVersion);
				}
				else
				{
					// Other entities are audited only when their schema entry has IsAudited set,
					// under a name built from the logical name, e.g. a logical name Invoice gives
					// Invoice_deletecomment.
					loEntity = moDB.Schema.Entities.GetEntityByTypeCode(loCommentObject.Entity.EntityTypeCode);
					if (loEntity.IsAudited)
					{
						modAuditTrail.AuditEvent(moDB,loEntity.LogicalName + "_deletecomment", EventGroupEnum.egModify, loEntity.EntityTypeCode, loCommentObject.Entity.EntityID,EventResultEnum.erPermissionDenied,"",loCommentObject.Entity.MajorVersion,loCommentObject.Entity.MinorVersion);
					}
				}

				modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_DELETE_COMMENT, "CCommentManager:Delete");
				return lbDeleted;
			}

			CPassThroughQuery loPassThruQuery = new CPassThroughQuery();
			IPersistContext loCtx = moDB ;
			if (meBaseEntityTypeCode == EntityTypeCodeEnum.etDocument || meBaseEntityTypeCode == EntityTypeCodeEnum.etDocType)
			{
				// The OnHold filter makes an item on hold return no row, so ExecuteScalar falls
				// back to the default "0". A missing item gives the same result, and both become
				// the enum value 0 after the cast.
				loPassThruQuery.SQL = " SELECT DocState FROM tblDocument WHERE DocumentID = " + Convert.ToString(loCommentObject.Entity.EntityID) + " AND OnHold = " + loCtx.Adaptor().DBBool(false);
				meStatus = (DocumentStateEnum)Convert.ToInt32(loCtx.ExecuteScalar(loPassThruQuery, "0"));

				// Each refused state raises its own error code and returns false before anything
				// is deleted.
				if (meStatus == DocumentStateEnum.csUnknown)
				{
					modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_DELETE_COMMENT_DOC_ONHOLD, "CCommentManager:Delete ");
					return lbDeleted;
				}
				else if (meStatus == DocumentStateEnum.csArchived)
				{
					modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_DELETE_COMMENT_DOC_ARCHIVED, "CCommentManager:Delete ");
					return lbDeleted;
				}
				else if (meStatus == DocumentStateEnum.csRecord)
				{
					modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_DELETE_COMMENT_DOC_RECORD, "CCommentManager:Delete ");
					return lbDeleted;
				}

				// This query returns the ID only when the document is not marked for deletion, so
				// a result of 0 means it is marked or missing.
				loPassThruQuery.SQL = " SELECT DocumentID FROM tblDocument WHERE DocumentID = " + Convert.ToString(loCommentObject.Entity.EntityID) +" AND MarkForDeletion = " + loCtx.Adaptor().DBBool(false);
				if (Convert.ToInt32(loCtx.ExecuteScalar(loPassThruQuery, "0")) == 0)
				{
					modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_DELETE_COMMENT_DOC_MARKEDFORDELETION, "CCommentManager:Delete ");
					return lbDeleted;
				}
			}
			else
			{
				loEntity = moDB.Schema.Entities.GetEntityByTypeCode(loCommentObject.Entity.EntityTypeCode);

				// Table and key column come from the schema entry for the parent's type code, and
				// StackStatus takes the place of DocState here.
				loPassThruQuery.SQL = " SELECT StackStatus FROM " + loEntity.SchemaName + "  WHERE " + loEntity.Attributes.PrimaryKey.SchemaName	+ " = " + Convert.ToString(loCommentObject.Entity.EntityID) +
					" AND OnHold = " + loCtx.Adaptor().DBBool(false);
				meStatus = (DocumentStateEnum)Convert.ToInt32(loCtx.ExecuteScalar(loPassThruQuery, "0"));

				if (meStatus == DocumentStateEnum.csUnknown)
				{
					// The entity's display name is passed as the message argument so the error
					// names the kind of item refused.
					modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_DELETE_COMMENT_DATALISTITEM_ONHOLD, "CCommentManager:Delete ", new String[] { loEntity.Name});
					return lbDeleted;
				}
				else if (meStatus == DocumentStateEnum.csArchived)
				{
					modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_DELETE_COMMENT_DATALISTITEM_ARCHIVED, "CCommentManager:Delete ", new String[] { loEntity.Name});
					return lbDeleted;
				}
				else if (meStatus == DocumentStateEnum.csRecord)
				{
					modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_DELETE_COMMENT_DATALISTITEM_RECORD, "CCommentManager:Delete ", new String[] { loEntity.Name});
					return lbDeleted;
				}

				loPassThruQuery.SQL = " SELECT " + loEntity.Attributes.PrimaryKey.SchemaName + " FROM " + loEntity.SchemaName + "  WHERE " + loEntity.Attributes.PrimaryKey.SchemaName	+ " = " + Convert.ToString(loCommentObject.Entity.EntityID) +
									  " AND MarkForDeletion = " + loCtx.Adaptor().DBBool(false);
				if (Convert.ToInt32(loCtx.ExecuteScalar(loPassThruQuery, "0")) == 0)
				{
					modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_DELETE_COMMENT_DATALISTITEM_MARKEDFORDELETION, "CCommentManager:Delete ", new String[] { loEntity.Name});
					return lbDeleted;
				}
			}

			// Success is judged by the status Delete leaves on the object. Only sDeleted counts,
			// and only then is the success audit written and true returned.
			loComment.Delete();
			if (loComment.Status == ObjectStatus.sDeleted)
			{
				if (meBaseEntityTypeCode == EntityTypeCodeEnum.etDocument || meBaseEntityTypeCode == EntityTypeCodeEnum.etDocType)
				{
					modAuditTrail.AuditEvent(moDB,5064.ToString(), EventGroupEnum.egDelete,(int)meBaseEntityTypeCode, loCommentObject.Entity.EntityID, EventResultEnum.erSuccess,"",
						loCommentObject.Entity.MajorVersion,loCommentObject.Entity.MinorVersion);
				}
				else
				{
					loEntity = moDB.Schema.Entities.GetEntityByTypeCode(loCommentObject.Entity.EntityTypeCode);
					if (loEntity.IsAudited)
					{
						modAuditTrail.AuditEvent(moDB,loEntity.LogicalName + "_deletecomment", EventGroupEnum.egModify, loEntity.EntityTypeCode, loCommentObject.Entity.EntityID,EventResultEnum.erSuccess,"",loCommentObject.Entity.MajorVersion,loCommentObject.Entity.MinorVersion);
					}
				}
				lbDeleted = true;
			}
			return lbDeleted;
		}

		/// <summary>
		/// Inserts a comment whose status is sNoModifications, or updates one whose status is
		/// sModified, after the same hold, state and deletion checks as Delete. It returns the
		/// comment's ID, and any refusal returns 0. Each refusal picks one of two error codes, the
		/// first for a new comment and the second for an edit.
		/// </summary>
		public int Save(CComment poComment)
		{
			CEntity loEntity = null;
			DocumentStateEnum meStatus;

			IPersistData loComment = (IPersistData) poComment;

			EntityTypeCodeEnum meBaseEntityTypeCode = (EntityTypeCodeEnum) moddmsHelper.GetBaseEntityTypeCode(poComment.Entity.EntityTypeCode); 
			CPassThroughQuery loPassThruQuery = new CPassThroughQuery();
			IPersistContext loCtx = moDB ;

			if (meBaseEntityTypeCode == EntityTypeCodeEnum.etDocument || meBaseEntityTypeCode == EntityTypeCodeEnum.etDocType)
			{
				loPassThruQuery.SQL	= " SELECT DocState FROM tblDocument WHERE DocumentID = " + Convert.ToString(poComment.Entity.EntityID) + " AND OnHold = " + loCtx.Adaptor().DBBool(false);
				meStatus = (DocumentStateEnum)Convert.ToInt32(loCtx.ExecuteScalar(loPassThruQuery, "0"));

				if (meStatus == DocumentStateEnum.csUnknown)
				{
					// sNoModifications marks a comment not yet stored, so it selects the
					// add-comment error. Any other status selects the edit-comment error.
					if (loComment.Status == ObjectStatus.sNoModifications)
					{
						modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_ADDCOMMENT_DOCUMENT_ONHOLD, "CCommentManager:Save ");
					}
					else
					{
						modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_MODIFYCOMMENT_DOCUMENT_ONHOLD, "CCommentManager:Save ");
					}
					return 0;
				}
				else if (meStatus == DocumentStateEnum.csArchived)
				{
					if (loComment.Status == ObjectStatus.sNoModifications)
					{
						modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_ADDCOMMENT_DOCUMENT_ARCHIVED, "CCommentManager:Save ");
					}
					else
					{
						modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_MODIFYCOMMENT_DOCUMENT_ARCHIVED, "CCommentManager:Save ");
					}
					return 0;
				}
				else if (meStatus == DocumentStateEnum.csRecord)
				{
					if (loComment.Status == ObjectStatus.sNoModifications)
					{
						modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_ADDCOMMENT_DOCUMENT_RECORD, "CCommentManager:Save ");
					}
					else
					{
						modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_MODIFYCOMMENT_DOCUMENT_RECORD, "CCommentManager:Save ");
					}
					return 0;
				}

				loPassThruQuery.SQL	= " SELECT DocumentID FROM tblDocument WHERE DocumentID = " + Convert.ToString(poComment.Entity.EntityID) +" AND MarkForDeletion = " + loCtx.Adaptor().DBBool(false);
				if (Convert.ToInt32(loCtx.ExecuteScalar(loPassThruQuery, "0")) == 0)
				{
					if (loComment.Status == ObjectStatus.sNoModifications)
					{
						modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_ADDCOMMENT_DOCUMENT_MARKEDFORDELETION, "CCommentManager:Save ");
					}
					else
					{
						modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_MODIFYCOMMENT_DOCUMENT_MARKEDFORDELETION, "CCommentManager:Save ");
					}
					return 0;
				}
			}
			else
			{
				// The loEntity found here is reused when the insert is audited below, so this
				// lookup must stay ahead of the insert branch.
				loEntity = moDB.Schema.Entities.GetEntityByTypeCode(poComment.Entity.EntityTypeCode);

				loPassThruQuery.SQL = " SELECT StackStatus FROM " + loEntity.SchemaName + "  WHERE " + loEntity.Attributes.PrimaryKey.SchemaName	+ " = " + Convert.ToString(poComment.Entity.EntityID) +
					" AND OnHold = " + loCtx.Adaptor().DBBool(false);
				meStatus = (DocumentStateEnum)Convert.ToInt32(loCtx.ExecuteScalar(loPassThruQuery, "0"));

				if (meStatus == DocumentStateEnum.csUnknown)
				{
					if (loComment.Status == ObjectStatus.sNoModifications)
					{
						modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_ADDCOMMENT_DATALISTITEM_ONHOLD, "CCommentManager:Save ", new String[] {loEntity.Name});
					}
					else
					{
						modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_MODIFYCOMMENT_DATALISTITEM_ONHOLD, "CCommentManager:Save ", new String[] {loEntity.Name});
					}
					return 0;
				}
				else if (meStatus == DocumentStateEnum.csArchived)
				{
					if (loComment.Status == ObjectStatus.sNoModifications)
					{
						modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_ADDCOMMENT_DATALISTITEM_ARCHIVED, "CCommentManager:Save ", new String[] {loEntity.Name});
					}
					else
					{
						modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_MODIFYCOMMENT_DATALISTITEM_ARCHIVED, "CCommentManager:Save ", new String[] {loEntity.Name});
					}
					return 0;
				}
				else if (meStatus == DocumentStateEnum.csRecord)
				{
					if (loComment.Status == ObjectStatus.sNoModifications)
					{
						modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_ADDCOMMENT_DATALISTITEM_RECORD, "CCommentManager:Save ", new String[] {loEntity.Name});
					}
					else
					{
						modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_MODIFYCOMMENT_DATALISTITEM_RECORD, "CCommentManager:Save ", new String[] {loEntity.Name});
					}
					return 0;
				}

				loPassThruQuery.SQL = " SELECT " + loEntity.Attributes.PrimaryKey.SchemaName + " FROM " + loEntity.SchemaName + "  WHERE " + loEntity.Attributes.PrimaryKey.SchemaName	+ " = " + Convert.ToString(poComment.Entity.EntityID) +
					" AND MarkForDeletion = " + loCtx.Adaptor().DBBool(false);
				if (Convert.ToInt32(loCtx.ExecuteScalar(loPassThruQuery, "0")) == 0)
				{
					if (loComment.Status == ObjectStatus.sNoModifications)
					{
						modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_ADDCOMMENT_DATALISTITEM_MARKEDFORDELETION, "CCommentManager:Save ", new String[] {loEntity.Name});
					}
					else
					{
						modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_MODIFYCOMMENT_DATALISTITEM_MARKEDFORDELETION, "CCommentManager:Save ", new String[] {loEntity.Name});
					}
					return 0;
				}
			}

			// All checks above must have passed to get here. A status that is neither
			// sNoModifications nor sModified writes nothing and still returns the object's current
			// ID.
			if (loComment.Status == ObjectStatus.sNoModifications)
			{
				// The context is set before Insert so the new row is written through moDB.
				loComment.PersistContext = moDB;
				loComment.Insert(true);
				if (meBaseEntityTypeCode == EntityTypeCodeEnum.etDocument || meBaseEntityTypeCode == EntityTypeCodeEnum.etDocType)
				{
					modAuditTrail.AuditEvent(moDB,5062.ToString(), EventGroupEnum.egModify,(int)meBaseEntityTypeCode,poComment.Entity.EntityID, EventResultEnum.erSuccess,"",
						poComment.Entity.MajorVersion,poComment.Entity.MinorVersion);
				}
				else
				{
					if (loEntity.IsAudited)
					{
						// For audited entities the comment text is stored as the event detail,
						// while the document add event above passes an empty detail.
						modAuditTrail.AuditEvent(moDB,loEntity.LogicalName + "_addcomment", EventGroupEnum.egAdd, loEntity.EntityTypeCode, poComment.Entity.EntityID,EventResultEnum.erSuccess, poComment.Comment ,poComment.Entity.MajorVersion,poComment.Entity.MinorVersion);
					}
				}

			}
			else 
			{
				if (loComment.Status == ObjectStatus.sModified)
				{

					// Only the author may edit. Unlike Delete, no privilege lets another user
					// change someone else's comment.
					if (moDB.Session.WhoAmI.AuditID == poComment.CommentBy.ID)
					{
						loComment.Update(true);

						if (meBaseEntityTypeCode == EntityTypeCodeEnum.etDocument || meBaseEntityTypeCode == EntityTypeCodeEnum.etDocType)
						{
							modAuditTrail.AuditEvent(moDB,5063.ToString(), EventGroupEnum.egModify,(int)meBaseEntityTypeCode, poComment.Entity.EntityID, EventResultEnum.erSuccess, poComment.Comment,
								poComment.Entity.MajorVersion,poComment.Entity.MinorVersion);
						}
						else
						{
							loEntity = moDB.Schema.Entities.GetEntityByTypeCode(poComment.Entity.EntityTypeCode);
							if (loEntity.IsAudited)
							{
								modAuditTrail.AuditEvent(moDB,loEntity.LogicalName + "_modifycomment", EventGroupEnum.egModify, loEntity.EntityTypeCode, poComment.Entity.EntityID,EventResultEnum.erSuccess, poComment.Comment ,poComment.Entity.MajorVersion,poComment.Entity.MinorVersion);
							}
						}
					}
					else
					{
						// A refused edit is audited as permission denied with no comment text,
						// then error 4125 is raised and 0 returned.
						if (meBaseEntityTypeCode == EntityTypeCodeEnum.etDocument || meBaseEntityTypeCode == EntityTypeCodeEnum.etDocType)
						{
							modAuditTrail.AuditEvent(moDB,5063.ToString(), EventGroupEnum.egModify,(int)meBaseEntityTypeCode, poComment.Entity.EntityID, EventResultEnum.erPermissionDenied,"",
								poComment.Entity.MajorVersion,poComment.Entity.MinorVersion);
						}
						else
						{
							loEntity = moDB.Schema.Entities.GetEntityByTypeCode(poComment.Entity.EntityTypeCode);
							if (loEntity.IsAudited)
							{
								modAuditTrail.AuditEvent(moDB,loEntity.LogicalName + "_modifycomment", EventGroupEnum.egModify, loEntity.EntityTypeCode, poComment.Entity.EntityID,EventResultEnum.erPermissionDenied,"",poComment.Entity.MajorVersion,poComment.Entity.MinorVersion);
							}
						}
						modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_MODIFY_COMMENT, "CCommentManager:Save");
						return 0;
					}
					
				}
			}
			// After an insert this is the ID that Insert left on the object.
			return Convert.ToInt32(loComment.ID);
		}

		/// <summary>
		/// Returns a collection bound to the query without running it. The query runs through moDB
		/// on the first Count, Item, Exist or enumeration.
		/// </summary>
		public CComments BulkRetrive(IQuery poQuery)
		{
			CComments loComments = new CComments();
			((IObjectRepository)loComments).Init(moDB, DependencyTypeEnum.RetriveDependents, 0, true, "");
			((IObjectRepository)loComments).Filter = poQuery;
			return loComments;
		}
		
		/// <summary>
		/// Filters tblComment by CommentID and returns the first match, or null when no row has
		/// that ID. Reading Count is what runs the query.
		/// </summary>
		public CComment Retrive(int plCommentID)
		{
			CComments			loComments = null;
			CComment			loComment = null;

			loComments = new CComments();
			((IObjectRepository)loComments).Init(moDB, DependencyTypeEnum.RetriveDependents, 0, true,"");
			((IObjectRepository)loComments).Filter = moddmsHelper.QueryByIDEx((IDB)moDB, plCommentID.ToString(), "tblComment", "CommentID");
 
			if (loComments.Count > 0)
			{
				loComment = loComments.Item(0);
			}
			return loComment;
		}
	}
}
