/*
 * Three argument holders passed through the IArguments interface for schema work: one describes a
 * field in a table (type, size, attributes), one an index on an entity field, one just a table
 * name. They only hold what the caller sets, and their string members start empty, so an unset
 * name reads as an empty string rather than null.
 */
using dmsHelper;

namespace renvevex
{
	internal class CFieldInfoArg : IArguments
	{
		private	string	msTableName = string.Empty;
		private	string	msFieldName = string.Empty;
		private	DBMainFieldTypeEnum	meFieldType;		
		/// <summary>
		/// Zero unless the caller sets attributes.
		/// </summary>
		private	int	miAttributes = 0;
		private	int	miFieldSize;
				
		#region IArguments Members

		public string TableName
		{
			get
			{
				return msTableName;
			}
			set
			{
				msTableName = value;
			}
		}

		public string FieldName
		{
			get
			{
				return msFieldName;
			}
			set
			{
				msFieldName = value;
			}
		}

		public DBMainFieldTypeEnum FieldType
		{
			get
			{
				return meFieldType;
			}
			set
			{
				meFieldType = value;
			}
		}

		public int Attributes
		{
			get
			{
				return miAttributes;
			}
			set
			{
				miAttributes = value;
			}
		}

		public int FieldSize
		{
			get
			{
				return miFieldSize;
			}
			set
			{
				miFieldSize = value;
			}
		}		
		#endregion
	}

	internal class CEntityIndexArg : IArguments
	{
		private	string	msEntityName = string.Empty;
		private	string	msFieldName = string.Empty;
		private	string	msIndexName= string.Empty;
		/// <summary>
		/// IsUnique and IsPrimaryKey are strings, not booleans, starting empty; the caller's text
		/// is returned unchanged.
		/// </summary>
		private	string	msIsUnique= string.Empty;
		private	string	msIsPrimaryKey= string.Empty;
		/// <summary>
		/// False unless the caller sets it.
		/// </summary>
		private	bool mbSortDescending = false;
		#region IArguments Members

		public string EntityName
		{
			get
			{
				return msEntityName;
			}
			set
			{
				msEntityName = value;
			}
		}

		public string FieldName
		{
			get
			{
				return msFieldName;
			}
			set
			{
				msFieldName = value;
			}
		}

		public string IndexName
		{
			get
			{
				return msIndexName;
			}
			set
			{
				msIndexName = value;
			}
		}

		public string IsUnique
		{
			get
			{
				return msIsUnique;
			}
			set
			{
				msIsUnique = value;
			}
		}

		public string IsPrimaryKey
		{
			get
			{
				return msIsPrimaryKey;
			}
			set
			{
				msIsPrimaryKey = value;
			}
		}

		public bool SortDescending
		{
			get
			{
				return mbSortDescending;
			}
			set
			{
				mbSortDescending = value;
			}
		}

		#endregion
	}

	internal class CTableInfoArg : IArguments
	{
		private	string	msTableName = string.Empty;

		#region IArguments Members

		public string TableName
		{
			get
			{
				return this.msTableName;
			}
			set
			{
				this.msTableName = value;
			}
		}

		#endregion
	}
}
