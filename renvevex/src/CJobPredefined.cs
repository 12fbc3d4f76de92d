/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
namespace renvevex
{
	
	public class CJobPredefined
	{
		
		public CJobPredefined()
		{
		}
	}
}
