/*
 * Fill strategy whose FillObject does nothing and leaves the entity unchanged.
 */
namespace LibDmsSvr20
{
	internal class IFillStrategy_CoClass : IFillStrategy
	{
		public void FillObject(object poMainObj, CDmsEntity poProxyObj)
		{
		}
		public IFillStrategy_CoClass()
		{
		}
	}
}
