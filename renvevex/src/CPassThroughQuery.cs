/*
 * Carries a raw SQL statement, a row limit and an entity type code, and hands them to the
 * persistence layer through IQuery. CPolicy builds one of these to send its UPDATE statement to
 * the persist context.
 */
using dmsHelper;
using Renrato.Dms.CalloutBase;

namespace renvevex
{
	public class CPassThroughQuery : IQuery
	{
		#region " Class Definitions "
		#region " Private Members "
		private int mlMaxRows;

		private int miEntityTypeCode;

		private string msSQL = string.Empty;

		private System.Collections.Generic.List<object> moParameters = new System.Collections.Generic.List<object>();
		#endregion

		#region " Public Properties "
		/// <summary>
		/// Gets or sets the SQL statement
		/// </summary>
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

		/// <summary>
		/// Gets or sets the maximium number of rows to be returned. Default is 500.
		/// </summary>
		/// <summary>
		/// Values bound, in order, to the "?" markers of SQL when the statement runs.
		/// </summary>
		public System.Collections.Generic.List<object> Parameters
		{
			get
			{
				return moParameters;
			}
		}

		public int MaxRows
		{
			get
			{
				return mlMaxRows;
			}
			// Zero is not kept and falls back to the 500-row default, so setting 0 gives MaxRows
			// 500. Any other value, negative ones included, is stored as given.
			set
			{
				mlMaxRows = value;
				if (mlMaxRows == 0)
				{
					mlMaxRows = 500;
				}
			}
		}

		/// <summary>
		/// Gets or sets the entity type code of the object being searched
		/// </summary>
		public int EntityTypeCode
		{
			get
			{
				return miEntityTypeCode;
			}
			set
			{
				miEntityTypeCode = value;
			}
		}
		#endregion

		#endregion

		#region "Constructors"
		/// <summary>
		/// Initializes a new instance of the CPassThroughQuery class.
		/// </summary>
		public CPassThroughQuery()
		{
			// This is the same 500 default the MaxRows setter applies for zero, so a new query
			// never reports a zero row limit.
			mlMaxRows = 500;
		}
		#endregion

		#region "IQuery Implementation"
		/// <summary>
		/// Gets the entity type code of the object being searched
		/// </summary>
		int IQuery.EntityTypeCode
		{
			get
			{
				return miEntityTypeCode;
			}
		}

		/// <summary>
		/// Gets the maximium number of rows to be returned
		/// </summary>
		int IQuery.MaxRows
		{
			get
			{
				return mlMaxRows;
			}
		}

		/// <summary>
		/// Gets the search mode. This does not apply
		/// </summary>
		int IQuery.SearchMode
		{
			get
			{
				return 0;
			}
		}

		#endregion
	}
}
