/*
 * Carries the entity a callout is about, together with its database, to subscriber handlers.
 */
using Renrato.Dms.CalloutBase;
namespace renvevex
{
public class CCalloutObjectContext : ICalloutObjectArgs
	{
		
		private IEntity moObject;
		private IDB moDB;
		public void Init(IEntity poObject, IDB poDB) {
			// A CEntityProxy is loaded as the full entity from poDB; any other entity is kept as
			// given.
			moObject = poObject is CEntityProxy ? (poObject as CEntityProxy).GetEntity(poDB) : poObject;
			moDB = poDB;
		}
		public IEntity Entity {
			get { return moObject; }
		}
		public object EntityInstance {
			get { return moObject; }
		}
		public int EntityInstanceID {
			get { return moObject.EntityID; }
		}
		public int EntityTypeCode {
			get { return moObject.EntityTypeCode; }
		}
	}

}
