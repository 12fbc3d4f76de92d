/*
 * Keeps database connection settings (location, name, type, network protocol, password, port and
 * user name) in private fields. Public properties read and write them, while the explicit
 * wkflib.IDPConnector members only read them. Both views share the same fields, so whatever the
 * public setters assign is what interface callers receive.
 */
using DBNetworkProtocolEnum = wkfeng.DBNetworkProtocolEnum;

namespace Wkfdesigner
{
	public class CDatabaseConnector : wkflib.IDPConnector
	{
		private DBNetworkProtocolEnum meNetworkProtocol;

		private string msDBLocation = string.Empty;
		private string msDBName = string.Empty;
		private string msDBType = string.Empty;
		private string msPassword = string.Empty;
		private string msPort = string.Empty;
		private string msUserName = string.Empty;

		public CDatabaseConnector()
		{
			msDBLocation = string.Empty;
			msDBName = string.Empty;
			msDBType = string.Empty;
			// Strings start empty rather than null, and the protocol starts as npDefault, until a
			// setter assigns something else.
			meNetworkProtocol = DBNetworkProtocolEnum.npDefault;
			msPassword = string.Empty;
			msPort = string.Empty;
			msUserName = string.Empty;
		}
		
		string wkflib.IDPConnector.DBLocation {
			get { return msDBLocation; }
		}
		string wkflib.IDPConnector.DBName {
			get { return msDBName; }
		}
		string wkflib.IDPConnector.DBType {
			get { return msDBType; }
		}
		wkflib.EnumNetworkProtocol wkflib.IDPConnector.NetworkProtocol {
			// The cast between the two enum types maps by underlying integer value, not by member
			// name.
			get { return (wkflib.EnumNetworkProtocol)meNetworkProtocol; }
		}
		string wkflib.IDPConnector.Password {
			get { return msPassword; }
		}
		string wkflib.IDPConnector.Port {
			get { return msPort; }
		}
		string wkflib.IDPConnector.UserName {
			get { return msUserName; }
		}
		
		public string DBLocation {
			get { return msDBLocation; }
			set {msDBLocation = value; }
		}
		
		public string DBName {
			get { return msDBName; }
			set {msDBName = value; }
		}
		
		public string DBType {
			get { return msDBType; }
			set {msDBType = value; }
		}
		
		public DBNetworkProtocolEnum NetworkProtocol {
			get { return meNetworkProtocol; }
			set {meNetworkProtocol = value; }
		}
		
		public string Password {
			get { return msPassword; }
			set {msPassword = value; }
		}
		
		public string Port {
			get { return msPort; }
			set {msPort = value; }
		}
		
		public string UserName {
			get { return msUserName; }
			set {msUserName = value; }
		}
	}
}
