/*
 * Holds a single name string, empty until it is set.
 */
namespace renvevex
{
	public class CObjectName
	{
		string msName = string.Empty;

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
