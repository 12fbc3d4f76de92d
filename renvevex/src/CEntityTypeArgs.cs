/*
 * Carries an entity type code, its EntityTypeEnum kind and whether the type is custom wherever
 * IArguments is expected; new instances default to a custom data-draft entity with type code 0.
 */
using dmsHelper;

namespace renvevex
{
	internal class CEntityTypeArgs : IArguments
	{
		private int miEntityTypeCode;
		private bool mbIsCustomEntity = true;
		private EntityTypeEnum meEntityType = EntityTypeEnum.etDataDraftEntity;

		public EntityTypeEnum EntityType
		{
			get{ return meEntityType;}
			set{ meEntityType = value; }
		}

		public int EntityTypeCode
		{
			get{ return miEntityTypeCode;}
			set{ miEntityTypeCode = value; }
		}
		
		public bool IsCustomEntity
		{
			get{ return mbIsCustomEntity;}
			set{ mbIsCustomEntity = value; }
		}
	}
}
