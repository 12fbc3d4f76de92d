/*
 * Plain holder for a reference to another entity: its type code, type name, id, and major and
 * minor version numbers, all settable through properties.
 */
namespace LibDmsSvr20
{
	public class CLookup
	{
		private int miEntityTypeCode;
		int miEntityID;
		string msEntityType = string.Empty;
		private int miEntityMajorVersion;
		private int miEntityMinorVersion;
		
		public CLookup()
		{
			// EntityType starts as the text "0" rather than empty, alongside the zero defaults of
			// the numeric fields.
			msEntityType = "0";
			miEntityID = 0;
			miEntityTypeCode = 0;
			miEntityMajorVersion = 0;
			miEntityMinorVersion = 0;
		}
		
		public int EntityMinorVersion
		{
			get
			{
				return miEntityMinorVersion;
			}
			set
			{
				miEntityMinorVersion = value;
			}
		}
		
		public int EntityMajorVersion
		{
			get
			{
				return miEntityMajorVersion;
			}
			set
			{
				miEntityMajorVersion = value;
			}
		}
		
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
		
		public int EntityID
		{
			get
			{
				return miEntityID;
			}
			set
			{
				miEntityID = value;
			}
		}
		
		public string EntityType
		{
			get
			{
				return msEntityType;
			}
			set
			{
				msEntityType = value;
			}
		}
	}
}
