/*
 * Empty ITemplate implementation with just a parameterless constructor.
 */
namespace LibDmsSvr20
{
	public class ITemplate_CoClass : ITemplate
	{
		public ITemplate_CoClass()
		{
		}
	}
}
