/*
 * Wraps the database passed to Init for callout handlers; every property reads through it, so Init
 * must run before any property is read.
 */
using Renrato.Dms.CalloutBase;
namespace renvevex
{
public class CCalloutContext : ICalloutSessionContext
	{
		
		private IDB moDB;
		public void Init(IDB poDB) {
			moDB = poDB;
		}
		public object DB {
			get { return moDB; }
		}
		public int DBID {
			get { return moDB.DBID; }
		}
		public string DBName {
			get { return moDB.DBName; }
		}
		public object Session {
			get { return moDB.Session; }
		}
	}

}
