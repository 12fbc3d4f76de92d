using System;

namespace mrg
{
	/// <summary>
	/// Summary description for DbAdaptorFactory.
	/// </summary>
	class DbAdaptorFactory
	{
		/// <summary>
		/// Get an instance of IDBSession using the attribute string.
		/// </summary>
		/// <param name="psAttributeStr"></param>
		/// <returns></returns>
		public IDBSession GetDbSessionAdaptor(string psAttributeStr)
		{
			IDBSession loDbSession = null;

			switch(modGeneral.AttributeValue(psAttributeStr, "dbtype").ToLower())
			{
				case "msaccess":
					loDbSession
						= new DbMsAccessDB();
					break;
	
				case "mssql":
					loDbSession
						= new DbMsSqlDB();
					break;

				case "mysql":
					loDbSession
						= new DbMySqlDB();
					break;

				case "msxml":
					loDbSession
						= new DbMsXML();					
					break;
			}

			return loDbSession;
		}

		/// <summary>
		/// Get factory name corressponding to the db type.
		/// </summary>
		/// <param name="psDbType"></param>
		/// <returns></returns>
		public static string GetFactoryName(string psDbType)
		{
			string lsFactoryName = string.Empty;

			switch(psDbType.ToLower())
			{
				case "msaccess":
					lsFactoryName
						= "Access";
					break;
	
				case "mssql":
					lsFactoryName
						= "SQLServer";					
					break;

				case "mysql":
					lsFactoryName
						= "MySQL";
					break;
			}

			return lsFactoryName;
		}
	}
}
