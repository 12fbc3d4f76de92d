/*
 * Carries one parameter's metadata and value as plain settable properties, with no checks between
 * them. Min and Max are not compared with each other or with Value, and Datatype does not limit
 * what Value holds. String fields start empty rather than null, and numeric and enum fields start
 * at their default values.
 */
using WkfHelper;

namespace wkfeng
{
	public class GlobalParameter
	{
		private string msParameterName = string.Empty;
		private string msDisplayName = string.Empty;
		private object mvValue;
		private wkfDataTypeEnum meDatatype;
		private int mlAttributes;
		private string msEntityID = string.Empty;
		private int mlMin;
		private int mlMax;
		private ParameterTypeEnum meParameterType;
		private int mlEntityType;
		private string msLookupTypeCode = string.Empty;
		private string msListAttribute = string.Empty;
		private string msRelevance = string.Empty;
		private int miWorkItemID;

		public GlobalParameter()
		{
		}
		public string ParameterName
		{
			get 
			{
				return msParameterName;
			}
			set
			{
				msParameterName = value;
			}
		}

		public string DisplayName
		{
			get 
			{
				return msDisplayName;
			}
			set
			{
				msDisplayName = value;
			}
		}

		/// <summary>
		/// The property is declared dynamic over an object field, so member access and operators on
		/// the returned value bind at run time; if the stored object lacks them, the failure comes
		/// then, not at compile time.
		/// </summary>
		public dynamic Value
		{
			get
			{
				return mvValue;
			}
			set
			{
				mvValue = value;
			}
		}

		public wkfDataTypeEnum Datatype
		{
			get
			{
				return meDatatype;
			}
			set
			{
				meDatatype = value;
			}
		}

		public int Attributes
		{
			get
			{
				return mlAttributes;
			}
			set
			{
				mlAttributes = value;
			}
		}

		public int Min
		{
			get
			{
				return mlMin;
			}
			set
			{
				mlMin = value;
			}
		}

		public int Max
		{
			get
			{
				return mlMax;
			}
			set
			{
				mlMax = value;
			}
		}

		public ParameterTypeEnum ParameterType
		{
			get
			{
				return meParameterType;
			}
			set
			{
				meParameterType = value;
			}
		}

		public string EntityID
		{
			get
			{
				return msEntityID;
			}
			set
			{
				msEntityID = value;
			}
		}

		public int EntityType
		{
			get
			{
				return mlEntityType;
			}
			set
			{
				mlEntityType = value;
			}
		}

		public string LookupTypeCode
		{
			get
			{
				return msLookupTypeCode;
			}
			set
			{
				msLookupTypeCode = value;
			}
		}

		public string ListAttribute
		{
			get
			{
				return msListAttribute;
			}
			set
			{
				msListAttribute = value;
			}
		}

		public string Relevance
		{
			get
			{
				return msRelevance;
			}
			set
			{
				msRelevance = value;
			}
		}

		public int WorkItemID
		{
			get
			{
				return miWorkItemID;
			}
			set
			{
				miWorkItemID = value;
			}
		}
	}
}
