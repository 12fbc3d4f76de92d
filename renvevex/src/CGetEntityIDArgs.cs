/*
 * Carries one entity id, zero until set, as an argument object.
 */
namespace renvevex
{
	internal class CGetEntityIDArgs: dmsHelper.IArguments
	{
		private int miEntityID;

		public int EntityID
		{
			set
			{
				miEntityID = value;
			}
			get
			{
				return miEntityID;
			}
		}
	}
}
