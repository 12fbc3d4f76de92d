/*
 * Serves as the XML data provider. Init opens one CConnection from the connector's location and
 * file name. GetDataSource then hands out the category, activity template, property or parameter
 * data source, each initialised with that same connection. StartSession and EndSession do nothing,
 * because each data source saves its own changes.
 */
using System;

using WkfHelper ;

namespace wkfxml
{
	#region Data Source Providers
	public class CXMLDP:IWkfDataHandler, wkflib.IDataProvider
	{
		private const string PROVIDER_TYPE = "XML";

		private IConnection moConn;

	
		public string Type
		{ 
			get 
			{
				return PROVIDER_TYPE;
			}
		}
	
		/// <summary>
		/// Each call builds a new data source on the shared connection, so Init on this provider
		/// must come first. An enum value outside the four cases leaves oDS null, and Init then
		/// throws NullReferenceException.
		/// </summary>
		public object GetDataSource(DataSourceEnum peDataSource)
		{
			IDataSource oDS= null;
			switch (peDataSource)
			{
				case DataSourceEnum.CATEGORYDP:
					oDS  = new CCategoryDP();
					break;
				case DataSourceEnum.ACTIVITYTEMPLATEDP:
					oDS = new CActivityTemplateDP();
					break;
				case DataSourceEnum.ATPROPERTIESDP:
					oDS = new CATPropertiesDP();
					break;
				case DataSourceEnum.ATPARAMETERSDP:
					oDS = new CATParametersDP();
					break;
			}
			oDS.Init(moConn);
			return oDS;
		}
	
		public void Init(wkflib.IDPConnector poDPConnector)
		{
			string sInitializedConnectionString = string.Empty;
			// Example: DBLocation "data" and DBName "wkf.xml" give "data\wkf.xml". The backslash
			// is always added, so a DBLocation that already ends in one yields two.
			string sTempConnString = poDPConnector.DBLocation + @"\" + poDPConnector.DBName;

			CConnection oXmlConn = new CConnection();
			oXmlConn.Init(sTempConnString);
			
			moConn = oXmlConn ;

		}
		public void StartSession()
		{
		}
		public void EndSession(bool pbCommit)
		{	
		}
	}
	#endregion
}
