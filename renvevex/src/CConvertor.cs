/*
 * Rewrites a saved query so it searches drafts, the archive, or items marked for deletion, but
 * only for entity types that support it. In every other case the query passed in is returned
 * unchanged.
 */
using System;
using dmsHelper;

namespace renvevex
{
	/// <summary>
	/// Summary description for CConvertor.
	/// </summary>
public class CConvertor
	{
		public CQuery ToDraftQuery(IDB poDB, CQuery poQuery)
		{
			CEntity loEntity = poDB.Schema.Entities.GetEntityBySchemaName(poQuery.EntityName);
			if (loEntity == null)
			{
				return poQuery;
			}

			if (loEntity.EntityType != EntityTypeEnum.etDocTypeEntity && loEntity.EntityType != EntityTypeEnum.etDocumentEntity)
			{
				loEntity = null;
				return poQuery;
			}

			// The draft entity is found under the negated type code, e.g. a code of 12 looks up
			// -12. With no such entity the query is returned as it was.
			CEntity loDraftEntity = poDB.Schema.Entities.GetEntityByTypeCode((-1)*loEntity.EntityTypeCode);
			if (loDraftEntity == null)
			{
				return poQuery;
			}

			// Only names wrapped in double quotes in the serialized XML are swapped. The result is
			// a new CQuery, so the caller's query is not changed.
			string lsDraftQuery = ((IXMLSerializer)poQuery).Serialize();
			lsDraftQuery = lsDraftQuery.Replace("\"" + poQuery.EntityName + "\"", "\"" + loDraftEntity.SchemaName + "\"");
			lsDraftQuery = lsDraftQuery.Replace("\"" + loEntity.Name + "\"", "\"" + loDraftEntity.Name + "\"");

			CQuery loDraftQuery = new CQuery();
			((IXMLSerializer)loDraftQuery).Deserialize(lsDraftQuery);

			return loDraftQuery;
		}

		public CQuery ToArchiveQuery(IDB poDB, CQuery poQuery)
		{
			CEntity loEntity = poDB.Schema.Entities.GetEntityBySchemaName(poQuery.EntityName);
			if (loEntity == null)
			{
				return poQuery;
			}

			if (loEntity.EntityType != EntityTypeEnum.etProcessEntity && loEntity.EntityType != EntityTypeEnum.etDocTypeEntity && loEntity.EntityType != EntityTypeEnum.etDocumentEntity)
			{
				loEntity = null;
				return poQuery;
			}
			// Unlike ToDraftQuery, this changes the query passed in and returns that same object.
			poQuery.SearchMode = SearchModeEnum.sArchive;
			return poQuery;
		}

		public CQuery ToMarkedForDeletionQuery(IDB poDB, CQuery poQuery)
		{
			CEntity loEntity = poDB.Schema.Entities.GetEntityBySchemaName(poQuery.EntityName);
			if (loEntity == null)
			{
				return poQuery;
			}

			if (loEntity.EntityType != EntityTypeEnum.etProcessEntity && loEntity.EntityType != EntityTypeEnum.etDocTypeEntity && loEntity.EntityType != EntityTypeEnum.etDocumentEntity)
			{
				loEntity = null;
				return poQuery;
			}
			poQuery.SearchMode = SearchModeEnum.sMarkedForDeletion;
			return poQuery;
		}
	}
}
