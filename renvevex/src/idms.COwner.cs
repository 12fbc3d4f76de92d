/*
 * Holds an owner record: a security principal type, a numeric ID and a name, stored as set with no
 * checks on any of them.
 */
namespace renvevex
{
	public class COwner
	{
		SecurityPrincipalTypeEnum meOwnerType ;
		int miID;
		string msName = string.Empty;

		public SecurityPrincipalTypeEnum OwnerType
		{
			get
			{
				return meOwnerType ;
			}
			set
			{
				meOwnerType = value;
			}
		}

		public int ID
		{
			get
			{
				return miID ;
			}
			set
			{
				miID = value;
			}
		}

		public string Name
		{
			get
			{
				return msName;
			}
			set
			{
				msName = value;
			}
		}
	}
}
