/*
 * Adapts the CDBConnector given to Init to the IDPConnector interface by reading each connection
 * setting from it on demand. Init must run before any property is read, since every getter
 * dereferences the stored connector.
 */
using wkflib;
using renvevex;

namespace idmswkfbrg {
	public class CDmsDPConnector : IDPConnector {
		#region "Interface Implementations"
		public void Init(CDBConnector poMasterDBConnector) {//init
			moDBConnector = poMasterDBConnector;
		}

		public string DBLocation {
			get {
				return moDBConnector.DBLocation;
			}
		}

		public string DBName {
			get {
				return moDBConnector.DBName;
			}
		}

		public string DBType {
			get {
				// Any enum value other than the three listed leaves the empty string as the
				// result.
				string lsDBType = string.Empty;
				switch (moDBConnector.DBType) {
					case DBTypeEnum.MsAccess:
						lsDBType = "MSACCESS";
						break;
					case DBTypeEnum.MsSQLServer:
						lsDBType = "MSSQLSERVER";
						break;
					case DBTypeEnum.MySQL:
						lsDBType = "MYSQL";
						break;

				}
				return lsDBType;
			}
		}

		public wkflib.EnumNetworkProtocol NetworkProtocol {
			get {
				// The cast keeps the numeric value, so each protocol maps correctly only where
				// both enums number their members alike.
				return (wkflib.EnumNetworkProtocol)moDBConnector.NetworkProtocol;
			}
		}

		public string Password {
			get {
				return moDBConnector.Password;
			}
		}

		public string Port {
			get {
				return moDBConnector.Port;
			}
		}

		public string UserName {
			get {
				return moDBConnector.UserName;
			}
		}
		#endregion
		private CDBConnector moDBConnector = null;

	}
}
