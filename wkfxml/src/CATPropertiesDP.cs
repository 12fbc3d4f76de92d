/*
 * Keeps the property definitions of activity templates in the XML document behind a CConnection.
 * Each one is a property element inside its activity's properties element and is found by the
 * activity's classid and the property's name. Init supplies the connection. Add, Update and Delete
 * change the document and then Save it, and the read methods return matches wrapped by
 * ConvertToList. Unlike a parameter, a property has no parameter type, stores its data in a value
 * attribute and carries an IsHidden flag.
 */
using System;
using System.Xml ;
using WkfHelper ;

namespace wkfxml
{
	public class CATPropertiesDP:IATPropertiesDP , IDataSource
	{
		CConnection moXml ;

		#region Data Source Object methods
	
		/// <summary>
		/// Params order: activity classid, name, display name, description, data type, required,
		/// isnull, value, min, max, lookup type, IsHidden. Indexes 5, 6 and 11 must be boxed bools
		/// and indexes 8 and 9 boxed doubles, because unboxing to another type throws
		/// InvalidCastException. The return value is the stored name, which is later used as
		/// psPropertyID.
		/// </summary>
		public string Add(params Object[] Params)
		{
			string sPropertyID = string.Empty;
			string sToken = string.Empty;
			XmlElement oParentElement = null;

			string sActivityID = modGeneral.GetQuotedString((string)Params[0],true);
			string sName = modGeneral.GetQuotedString((string)Params[1],true);;
			string sDisplayName	= modGeneral.GetQuotedString(((string)Params[2]),true);
			string sDescription = modGeneral.GetQuotedString(((string)Params[3]),true);
			string sDataType = modGeneral.GetQuotedString(((string)Params[4]),true);
			bool bRequired = (bool)Params[5];
			bool bIsNull = (bool)Params[6];
			string sValue = modGeneral.GetQuotedString(((string)Params[7]),true);
			double dbMin = ((double)Params[8]);
			double dbMax = ((double)Params[9]);
			string LookupType = modGeneral.GetQuotedString(((string)Params[10]),true);
			bool bIsHidden = (bool)Params[11];

			XmlElement oNewElement = (XmlElement)moXml.CreateNode(CConnection.NodeTypeEnum.NODE_ELEMENT,"property");
			oNewElement.SetAttribute("name", sName);
			oNewElement.SetAttribute("displayname", sDisplayName);
			oNewElement.SetAttribute("description", sDescription);
			oNewElement.SetAttribute("datatype", sDataType);
			// required and isnull become "0" or "1" through Convert.ToInt32(bool).
			oNewElement.SetAttribute("required", Convert.ToString(Convert.ToInt32(bRequired)));
			oNewElement.SetAttribute("isnull", Convert.ToString(Convert.ToInt32(bIsNull)));
			// With isnull true, value is written empty and Params[7] is not stored.
			if(bIsNull== true)
			{
				oNewElement.SetAttribute("value", "");
			}
			else
			{
				oNewElement.SetAttribute("value", sValue);
			}
			oNewElement.SetAttribute("min", Convert.ToString(dbMin));
			oNewElement.SetAttribute("max", Convert.ToString(dbMax));
			oNewElement.SetAttribute("lookuptype", LookupType);
			// The attribute keeps its capital letters. CXmlListItem lowercases attribute names, so
			// list readers can ask for ishidden in any casing.
			oNewElement.SetAttribute("IsHidden", Convert.ToString(Convert.ToInt32(bIsHidden)));


			// create the parent node if it's the first one.
			XmlNode oParentNode = moXml.RetriveNode("/template/activities/activity[@classid='"+ sActivityID +"']/properties");
			// If no activity matches the classid either, oParentNode stays null and AppendChild
			// throws NullReferenceException, so nothing is saved.
			if(oParentNode==null)
			{
				oParentElement = (XmlElement)moXml.CreateNode(CConnection.NodeTypeEnum.NODE_ELEMENT,"properties");

				oParentNode = moXml.RetriveNode("/template/activities/activity[@classid='"+ sActivityID +"']");

				oParentNode.AppendChild(oParentElement);
				// The new container becomes the parent for the append below.
				oParentNode = oParentElement;
				oParentElement = null;
			}

			// create and add new node
			oParentNode.AppendChild(oNewElement);
			moXml.Save();
			
			return sName;

		}
	
		/// <summary>
		/// Deletes all properties of that name under the activity, saves, and returns true even if
		/// none matched.
		/// </summary>
		public bool Delete(string psTemplateID, string psPropertyID)
		{
			string sXPath = string.Empty;
			sXPath = @"/template/activities/activity[@classid='" + psTemplateID + "']/properties/property[@name='" + psPropertyID + "']";
			moXml.DeleteNodes(sXPath); 


			moXml.Save();
			return true;
		}
		
		/// <summary>
		/// psPropertyID is matched against the name attribute.
		/// </summary>
		public	IListIterator GetPropertyByID(string psTemplateID, string psPropertyID)
		{
			string sXPath = string.Empty;
			sXPath = @"/template/activities/activity[@classid='" + psTemplateID + "']/properties/property[@name='" + psPropertyID + "']";
			return moXml.ConvertToList(moXml.BulkRetriveNodes(sXPath));
		}
		
		/// <summary>
		/// Returns every child of the activity's properties element, or an empty match if the
		/// activity has none.
		/// </summary>
		public IListIterator GetPropertyForActivity(string psTemplateID)
		{
			string sXPath = string.Empty;
			sXPath = @"/template/activities/activity[@classid='" + psTemplateID + "']/properties/*";
			return moXml.ConvertToList(moXml.BulkRetriveNodes(sXPath));
		}
		
		public IListIterator Load(string psQueryXML  = "")
		{
			string sXPath = string.Empty;
			sXPath = "/template/activities/activity/" + ParseFilter(psQueryXML) ;
			return moXml.ConvertToList(moXml.BulkRetriveNodes(sXPath));
		}

		public void Init(IConnection poConn)
		{
			moXml = (CConnection)poConn;
		}
		/// <summary>
		/// Property name comes first, then activity classid.
		/// </summary>
		public bool PropertyExist(string psPropertyID, string psActivityTemplateID)
		{
			string sXPath = @"/template/activities/activity[@classid='" + psActivityTemplateID + "']/properties/property[@name='" + psPropertyID + "']";
			return !(moXml.RetriveNode(sXPath) == null) ;

		}
		/// <summary>
		/// Params follow the Add layout and are read before the lookup. psPropertyID finds the
		/// element by its present name and Params[1] replaces that name, so Update can rename;
		/// Params[0] decides which activity is searched.
		/// </summary>
		public bool Update(string psPropertyID, params Object[] Params)
		{
			string sXPath = string.Empty;

			string sActivityID = modGeneral.GetQuotedString((string)Params[0],true);
			string sName = modGeneral.GetQuotedString((string)Params[1],true);;
			string sDisplayName	= modGeneral.GetQuotedString(((string)Params[2]),true);
			string sDescription = modGeneral.GetQuotedString(((string)Params[3]),true);
			string sDataType = modGeneral.GetQuotedString(((string)Params[4]),true);
			bool bRequired = (bool)Params[5];
			bool bIsNull = (bool)Params[6];
			string sValue = modGeneral.GetQuotedString(((string)Params[7]),true);
			double dbMin = ((double)Params[8]);
			double dbMax = ((double)Params[9]);
			string LookupType = modGeneral.GetQuotedString(((string)Params[10]),true);
			bool bIsHidden = (bool)Params[11];


			XmlElement oNewElement = null;
			
			sXPath = @"/template/activities/activity[@classid='" + sActivityID + "']/properties/property[@name='" + psPropertyID + "']";
			oNewElement = (XmlElement)moXml.RetriveNode(sXPath);

			// Returns false and saves nothing when the property is absent.
			if(oNewElement == null)
			{
				oNewElement = null;
				return false;
			}
			oNewElement.SetAttribute("name", sName);
			oNewElement.SetAttribute("displayname", sDisplayName);
			oNewElement.SetAttribute("description", sDescription);
			oNewElement.SetAttribute("datatype", sDataType);
			oNewElement.SetAttribute("required", Convert.ToString(Convert.ToInt32(bRequired)));
			oNewElement.SetAttribute("isnull", Convert.ToString(Convert.ToInt32(bIsNull)));
			if(bIsNull== true)
			{
				oNewElement.SetAttribute("value", "");
			}
			else
			{
				oNewElement.SetAttribute("value", sValue);
			}
			oNewElement.SetAttribute("min", Convert.ToString(dbMin));
			oNewElement.SetAttribute("max", Convert.ToString(dbMax));
			oNewElement.SetAttribute("lookuptype", LookupType);
			// All attributes are rewritten, IsHidden included, so callers pass the current values
			// of anything they mean to keep.
			oNewElement.SetAttribute("IsHidden", Convert.ToString(Convert.ToInt32(bIsHidden)));

			
			moXml.Save();

			return true;
		}
		#endregion Data Source Object methods


		#region Private Members
		private string ParseFilter(string psQueryXML)
		{
			return "/properties/*";
		}


		#endregion
	}
}
