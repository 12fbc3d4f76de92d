/*
 * Holds the subscriber name and the DMS lookup selector as shared constants.
 */
namespace idmswkfbrg {
	static class modAppConstants {
		public const string SUBSCRIBER_NAME = "idmswkfbridge";

		public const string DMSOBJECT_SELECTOR = "dms.object";
	}
}
