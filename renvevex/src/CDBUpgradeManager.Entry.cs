/*
 * The public entry of the database upgrade and its progress reporting. UpgradeMasterDB and
 * UpgradeDataDB run the chained steps up to the last version the steps know: data 3820 (the
 * version the SDK demands) and master 4009 (the SDK demands 4017; no step 4010-4017 exists);
 * each step adds to miMaxProgress, advances miProgressValue and reports through ShowProgress to the
 * UpgradeProgress subscribers, who may set Cancel.
 */
using System;

namespace renvevex
{
	public delegate void UpgradeProgressEventHandler(object sender, ProgressArgs e);

	public partial class CDBUpgradeManager
	{
		const int SDK_MASTER_DB_VERSION_3900 = 3900;
		const int SDK_MASTER_DB_VERSION_4000 = 4000;
		const int SDK_MASTER_DB_VERSION_4004 = 4004;
		const int SDK_MASTER_DB_VERSION_4005 = 4005;
		const int SDK_MASTER_DB_VERSION_4006 = 4006;
		const int SDK_MASTER_DB_VERSION_4007 = 4007;
		const int SDK_MASTER_DB_VERSION_4008 = 4008;
		const int SDK_MASTER_DB_VERSION_4009 = 4009;
		const int SDK_DATA_DB_VERSION_3806 = 3806;
		const int SDK_DATA_DB_VERSION_3807 = 3807;
		const int SDK_DATA_DB_VERSION_3808 = 3808;
		const int SDK_DATA_DB_VERSION_3809 = 3809;
		const int SDK_DATA_DB_VERSION_3810 = 3810;
		const int SDK_DATA_DB_VERSION_3811 = 3811;
		const int SDK_DATA_DB_VERSION_3812 = 3812;
		const int SDK_DATA_DB_VERSION_3813 = 3813;
		const int SDK_DATA_DB_VERSION_3814 = 3814;
		const int SDK_DATA_DB_VERSION_3815 = 3815;
		const int SDK_DATA_DB_VERSION_3816 = 3816;
		const int SDK_DATA_DB_VERSION_3817 = 3817;
		const int SDK_DATA_DB_VERSION_3818 = 3818;
		const int SDK_DATA_DB_VERSION_3819 = 3819;
		const int SDK_DATA_DB_VERSION_3820 = 3820;

		private int miProgressValue;
		private int miMaxProgress;

		public event UpgradeProgressEventHandler UpgradeProgress;

		/// <summary>
		/// Upgrades the master database the connector names as far as the steps go (4009) and
		/// returns the version it reached; a database at 4009 or later keeps its version.
		/// </summary>
		public string UpgradeMasterDB(CDBConnector poConnector)
		{
			CUnregisteredDB loDB = new CUnregisteredDB();
			loDB.Mount(poConnector);
			miProgressValue = 0;
			miMaxProgress = 0;
			string lsVersion = UpgradeMasterDBTo4009(loDB);
			loDB.Unmount();
			return lsVersion;
		}

		/// <summary>
		/// Upgrades the data database the connector names to the version this SDK demands and
		/// returns the version it reached; the steps read the session's master DB and the
		/// Reports folder of its config folder.
		/// </summary>
		public string UpgradeDataDB(CDBConnector poConnector, CSessionContext poSessionCtx)
		{
			CUnregisteredDB loDB = new CUnregisteredDB();
			loDB.Mount(poConnector);
			miProgressValue = 0;
			miMaxProgress = 0;
			string lsVersion = UpgradeDataDBTo3820(loDB, poSessionCtx);
			loDB.Unmount();
			return lsVersion;
		}

		/// <summary>
		/// Reports the progress to the handler, if any; returns false when a subscriber cancelled.
		/// </summary>
		private bool ShowProgress(UpgradeProgressEventHandler poHandler, object poSender, int piValue, int piMax)
		{
			if (poHandler == null)
			{
				return true;
			}
			ProgressArgs loArgs = new ProgressArgs(piValue, piMax);
			poHandler(poSender, loArgs);
			return !loArgs.Cancel;
		}
	}
}
