/*
 * Simple IQuery carrying caller-set SQL, an entity type code and a row cap, with 500 as the
 * default cap. It always reports full-privilege search mode.
 */
using dmsHelper;
namespace renvevex
{
	public class CStatusQuery : IQuery
	{
		private string msSQL = string.Empty;
		private int mlMaxRows;
		private int mlEntityTypeCode;
		
		public CStatusQuery()
		{
			
				mlMaxRows = 500;
		}
		public string SQL
		{
			get
			{
				return msSQL;
			}
			set
			{
				msSQL = value;
			}
		}
		public int MaxRows
		{
			get
			{
				return mlMaxRows;
			}
			set
			{
				mlMaxRows = value;
				// Zero restores the default cap of 500; negative values are kept as given.
				if (mlMaxRows == 0)
				{
					mlMaxRows = 500;
				}
			}
		}
		public int EntityTypeCode
		{
			get
			{
				return mlEntityTypeCode;
			}
			set
			{
				mlEntityTypeCode = value;
			}
		}
		int IQuery.EntityTypeCode
		{
			get
			{
				return mlEntityTypeCode;
			}
		}
		int IQuery.MaxRows
		{
			get
			{
				return mlMaxRows;
			}
		}
		public int SearchMode
		{
			get
			{
				return (int) SearchModeEnum.eFullPrivilege;
			}
		}
	}
}
