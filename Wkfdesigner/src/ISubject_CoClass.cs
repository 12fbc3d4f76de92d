/*
 * A subject stub: registering returns 0, and unregistering and notifying do nothing.
 */
using WkfHelper;
namespace Wkfdesigner
{
	public class ISubject_CoClass : ISubject
	{

		public int RegisterObserver(IObserver poObserver)
		{
			return 0;
		}

		public void UnRegisterObserver(IObserver poObserver)
		{
			return;
		}

		public void Notify(int plEventID)
		{
			return;
		}
	}
}
