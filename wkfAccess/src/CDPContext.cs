/*
 * Carries one database connection as an argument object, readable and replaceable.
 */
using WkfHelper;

namespace wkfAccess {
	/// <remarks>A Model;</remarks>
	public class CDPContext : IArgument {
		private IConnection moConnection;
		public IConnection Connection {
			get => moConnection;
			set => moConnection = value;
		}
	}
}
