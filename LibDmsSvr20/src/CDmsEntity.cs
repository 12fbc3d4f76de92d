/*
 * Represents one record with a type code, type name, numeric id and a lazily created attribute
 * collection that fill strategies write row values into.
 */
using System;
using System.Reflection;

namespace LibDmsSvr20
{
	[DefaultMember("TypeName")]
	public class CDmsEntity : ITemplate
	{
		
        #region AUTO-GENERATED CLASS PROPERTIES
        private int miTypeCode;
		public int TypeCode
		{
			get
			{
				return miTypeCode;
			}
			set
			{
				miTypeCode = value;
			}
		}
		private string msTypeName = string.Empty;
		public string TypeName
		{
			get
			{
				return msTypeName;
			}
			set
			{
				msTypeName = value;
			}
		}
		
		private int miId;
		public int Id
		{
			get
			{
				return miId;
			}
			set
			{
				miId = value;
			}
		}
        #endregion


		private CAttributesCollection mcAttributes;
		public CAttributesCollection Attributes
		{
			get
			{
				// The collection is created on first read, so this never returns null; after null
				// is assigned, the next read makes a new empty collection.
				if (mcAttributes == null)
				{
					mcAttributes = new CAttributesCollection();
				}
				return mcAttributes;
			}
			set
			{
				if (mcAttributes != null)
				{
					mcAttributes = null;
				}
				mcAttributes = value;
			}
		}
		public CDmsEntity()
		{
			Init();
		}
		private void Init()
		{
			// TypeCode is not reset here and stays at its default of zero.
			miId = 0;
			msTypeName = "";
			mcAttributes = null;
		}
	}
}
