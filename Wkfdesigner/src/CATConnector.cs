/*
 * Supplies fixed connection settings for an XML data provider: a database file in a folder under
 * common program files, with an empty user name, password and port.
 */
using System;
using Renrato.Common;
using WkfHelper;

namespace Wkfdesigner
{
	// This is the DPConnector object for the XML data provider.
	internal class CATConnector : wkflib.IDPConnector
	{
		public string DBLocation
		{
			get { return Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + @"\RENRATO\Common"; }
		}
		public string DBName
		{
			get { return "at.xml"; }
		}
		public string DBType
		{
			get { return ("XML"); }
		}
		public wkflib.EnumNetworkProtocol NetworkProtocol
		{
			// Builds a new enum value on every read, so it is the enum's zero value.
			get	{ return new wkflib.EnumNetworkProtocol(); }
		}
		public string Password
		{
			get { return ""; }
		}
		public string Port
		{
			get { return ""; }
		}
		public string UserName
		{
			get { return ""; }
		}
	}
}
