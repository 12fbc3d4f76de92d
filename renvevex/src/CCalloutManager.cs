/*
 * Holds the callout list, built first from the master database and then from callout.xml in the
 * session's config folder. Callouts builds the list on first read by calling Refresh, and Refresh
 * empties and rebuilds it, so MasterDB must be set before either is used.
 */
using dmsHelper;
namespace renvevex
{
public class CCalloutManager : ICacheItem
	{
		
		private string msCacheKey = string.Empty;
		private string msCalloutConfigFile = string.Empty;
		private CCallouts moCallouts;
		private CMasterDB moMasterDB;
		public CMasterDB MasterDB {
			get { return moMasterDB; }
			set { moMasterDB = value; }
		}

		public CCallouts Callouts {
			get {
				if (moCallouts == null) {
					Refresh();
				}
				return moCallouts;
			}
		}

		/// <summary>
		/// A fixed cache key; the setter does not change what the getter returns.
		/// </summary>
		public string Key {
			get { return "ccalloutmanager"; }
			set { msCacheKey = "ccalloutmanager"; }
		}

		public void Refresh() {
			msCalloutConfigFile = string.Format("{0}\\{1}", moMasterDB.Session.ConfigFolder, "callout.xml");
			if (moCallouts == null) {
				moCallouts = new CCallouts();
			} else {
				moCallouts.Clear();
			}
			RefreshDB();
			RefreshXml();
		}

		private void RefreshXml() {
			CCallout loCallout = null;
			renvevex.CDBConnectors cDBs;

			if (!basFileManagement.CheckIfFileExists(msCalloutConfigFile, FileAttribute.Normal, ErrorModeEnum.IgnoreAndContinue)) {
				RefreshDB();
				return;
			}
			
			var oDOC = new System.Xml.XmlDocument();
			
			oDOC.Load(msCalloutConfigFile);
			
			var oRoot = oDOC.SelectSingleNode("/callouts");
			
			if (oRoot != null){

				cDBs = new renvevex.CDBManager { MasterDB = moMasterDB }.DBConnectors;
				
				foreach (System.Xml.XmlNode oNode in oRoot.ChildNodes) {
					loCallout = new CCallout();
					loCallout.Deserialize(oNode.OuterXml);
					// A DBID of zero or less binds the callout to the master database; otherwise
					// the GUID comes from the connector with that ID. A callout whose ID matches
					// no connector keeps an empty GUID and is dropped.
					if (loCallout.DBID <= 0) {
						loCallout.DBGUID = moMasterDB.DBGUID;
					} else if (cDBs.Exist(loCallout.DBID.ToString())) {
						loCallout.DBGUID = cDBs.Item(loCallout.DBID.ToString()).DBGUID;
					} 
					if (loCallout.DBGUID.Length > 0) {
						moCallouts.Add(loCallout);
					}
				}
			}
		}

			private void RefreshDB() {((IObjectRepository)moCallouts).Init(moMasterDB);}
}
}
