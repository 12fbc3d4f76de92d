/*
 * An observer that ignores every update and reports an empty ID.
 */
using WkfHelper;
namespace Wkfdesigner
{
	public class IObserver_CoClass : IObserver
	{

		public void Update(string psSender, int plEventID)
		{
		}

		public string ID => string.Empty;
	}

}
