/*
 * Stores and queries parameter definitions of activity templates in the XML template document held
 * by a CConnection. Each parameter is a parameter element under
 * /template/activities/activity[@classid]/parameters, and it is found by the owning activity's
 * classid together with the parameter's name attribute. Init must run first to supply the
 * connection. Add, Update and Delete edit the document through that connection and then call Save.
 * The Get methods, Load and ParameterExist only read, and they wrap the matched nodes in an
 * IListIterator through ConvertToList.
 */
using System;
using System.Xml ;
using WkfHelper ;
namespace wkfxml
{
	public class CATParametersDP:IATParametersDP , IDataSource
	{
		CConnection moXml ;
		#region Data Source Object methods
	
		/// <summary>
		/// Params must hold, in order: activity classid, name, display name, description, data type
		/// and parameter type (strings); required and isnull (bools); default value (string); min
		/// and max (doubles); and lookup type (string). The casts unbox, so a boxed int at index 9
		/// or 10, or fewer than twelve entries, throws before the document changes. Returns the
		/// stored name, which is the key the other methods take as psParameterID.
		/// </summary>
		public string Add(params Object[] Params)
		{
			string sParameterID = string.Empty;
			string sToken = string.Empty;
			XmlElement oParentElement = null;
			string sActivityID = modGeneral.GetQuotedString((string)Params[0],true);
			string sName = modGeneral.GetQuotedString((string)Params[1],true);;
			string sDisplayName	= modGeneral.GetQuotedString(((string)Params[2]),true);
			string sDescription = modGeneral.GetQuotedString(((string)Params[3]),true);
			string sDataType = modGeneral.GetQuotedString(((string)Params[4]),true);
			string sParameterType = modGeneral.GetQuotedString(((string)Params[5]),true);
			bool bRequired = (bool)Params[6];
			bool bIsNull = (bool)Params[7];
			string sValue = modGeneral.GetQuotedString(((string)Params[8]),true);
			double dbMin = ((double)Params[9]);
			double dbMax = ((double)Params[10]);
			string LookupType = modGeneral.GetQuotedString(((string)Params[11]),true);

			XmlElement oNewElement = (XmlElement)moXml.CreateNode(CConnection.NodeTypeEnum.NODE_ELEMENT,"parameter");
			oNewElement.SetAttribute("name", sName);
			oNewElement.SetAttribute("displayname", sDisplayName);
			oNewElement.SetAttribute("description", sDescription);
			oNewElement.SetAttribute("datatype", sDataType);
			oNewElement.SetAttribute("parametertype", sParameterType);
			// Booleans are stored as "1" or "0": Convert.ToInt32(true) gives 1, and ToString turns
			// that into "1".
			oNewElement.SetAttribute("required", Convert.ToString(Convert.ToInt32(bRequired)));
			oNewElement.SetAttribute("isnull", Convert.ToString(Convert.ToInt32(bIsNull)));
			// When isnull is set, the supplied value is dropped and defaultvalue is written as an
			// empty string, so the attribute exists in both cases.
			if(bIsNull== true)
			{
				oNewElement.SetAttribute("defaultvalue", "");
			}
			else
			{
				oNewElement.SetAttribute("defaultvalue", sValue);
			}
			// Convert.ToString(double) formats with the current culture, so 2.5 can be written as
			// "2,5" where the decimal separator is a comma.
			oNewElement.SetAttribute("min", Convert.ToString(dbMin));
			oNewElement.SetAttribute("max", Convert.ToString(dbMax));
			oNewElement.SetAttribute("lookuptype", LookupType);




			//find the parent node
			XmlNode oParentNode = moXml.RetriveNode("/template/activities/activity[@classid='"+ sActivityID +"']/parameters");
			// The parameters container is created on the first Add for an activity. If no activity
			// has this classid, the second lookup also gives null and AppendChild throws
			// NullReferenceException before Save, so nothing is written.
			if(oParentNode==null)
			{
				oParentElement = (XmlElement)moXml.CreateNode(CConnection.NodeTypeEnum.NODE_ELEMENT,"parameters");

				oParentNode = moXml.RetriveNode("/template/activities/activity[@classid='"+ sActivityID +"']");
				
				oParentNode.AppendChild(oParentElement);
				// From here the new container is the parent, so both branches share the append
				// below.
				oParentNode = oParentElement;
				oParentElement = null;
			}

			oParentNode.AppendChild(oNewElement);
			moXml.Save();
		
			return sName;

		}
	
		/// <summary>
		/// Removes every parameter with this name under the given activity and saves; returns true
		/// whether or not anything matched.
		/// </summary>
		public bool Delete(string psTemplateID, string psParameterID)
		{
			string sXPath = string.Empty;
			sXPath = @"/template/activities/activity[@classid='" + psTemplateID + "']/parameters/parameter[@name='" + psParameterID + "']";
			moXml.DeleteNodes(sXPath); 

			moXml.Save();
			return true;
		}
		
		/// <summary>
		/// Parameters are identified by their name attribute, so psParameterID is the name that Add
		/// returned. The result holds one node unless the same name was added twice.
		/// </summary>
		public	IListIterator GetParameterByID(string psTemplateID, string psParameterID)
		{
			string sXPath = string.Empty;
			sXPath = @"/template/activities/activity[@classid='" + psTemplateID + "']/parameters/parameter[@name='" + psParameterID + "']";
			return moXml.ConvertToList(moXml.BulkRetriveNodes(sXPath));
		}
		
		public IListIterator GetParameterForActivity(string psTemplateID)
		{
			string sXPath = string.Empty;
			sXPath = @"/template/activities/activity[@classid='" + psTemplateID + "']/parameters/*";
			return moXml.ConvertToList(moXml.BulkRetriveNodes(sXPath));
		}
		
		public IListIterator Load(string psQueryXML  = "")
		{
			string sXPath = string.Empty;
			sXPath = "/template/activities/activity/" + ParseFilter(psQueryXML) ;
			return moXml.ConvertToList(moXml.BulkRetriveNodes(sXPath));
		}

		/// <summary>
		/// The argument order is parameter name first, then activity classid, the reverse of
		/// Delete; true when RetriveNode finds a match.
		/// </summary>
		public bool ParameterExist(string psParameterID, string psActivityTemplateID)
		{
			string sXPath = @"/template/activities/activity[@classid='" + psActivityTemplateID + "']/parameters/parameter[@name='" + psParameterID + "']";
			return !(moXml.RetriveNode(sXPath) == null) ;
		}
		/// <summary>
		/// Must run before any other method; a connection that is not a CConnection makes the cast
		/// throw InvalidCastException.
		/// </summary>
		public void Init(IConnection poConn)
		{
			moXml = (CConnection)poConn;
		}
		/// <summary>
		/// Params use the same twelve-entry layout as Add and are all cast before the lookup, so a
		/// bad entry throws even when the parameter does not exist. ParameterID selects the element
		/// by its current name and Params[1] becomes its new name, so a different name renames it
		/// in place.
		/// </summary>
		public bool Update(string ParameterID, params Object[] Params)
		{
			string sXPath = string.Empty;

			string sActivityID = modGeneral.GetQuotedString((string)Params[0],true);
			string sName = modGeneral.GetQuotedString((string)Params[1],true);;
			string sDisplayName	= modGeneral.GetQuotedString(((string)Params[2]),true);
			string sDescription = modGeneral.GetQuotedString(((string)Params[3]),true);
			string sDataType = modGeneral.GetQuotedString(((string)Params[4]),true);
			string sParameterType = modGeneral.GetQuotedString(((string)Params[5]),true);
			bool bRequired = (bool)Params[6];
			bool bIsNull = (bool)Params[7];
			string sValue = modGeneral.GetQuotedString(((string)Params[8]),true);
			double dbMin = ((double)Params[9]);
			double dbMax = ((double)Params[10]);
			string LookupType = modGeneral.GetQuotedString(((string)Params[11]),true);




			XmlElement oNewElement = null;

			sXPath = @"/template/activities/activity[@classid='" + sActivityID + "']/parameters/parameter[@name='" + ParameterID + "']";
			oNewElement = (XmlElement)moXml.RetriveNode(sXPath);

			// No match returns false without saving.
			if(oNewElement == null)
			{
				oNewElement = null;
				return false;
			}
			oNewElement.SetAttribute("name", sName);
			oNewElement.SetAttribute("displayname", sDisplayName);
			oNewElement.SetAttribute("description", sDescription);
			oNewElement.SetAttribute("datatype", sDataType);
			oNewElement.SetAttribute("parametertype", sParameterType);
			oNewElement.SetAttribute("required", Convert.ToString(Convert.ToInt32(bRequired)));
			oNewElement.SetAttribute("isnull", Convert.ToString(Convert.ToInt32(bIsNull)));
			// Every attribute is overwritten, including defaultvalue, which is emptied when isnull
			// is set.
			if(bIsNull== true)
			{
				oNewElement.SetAttribute("defaultvalue", "");
			}
			else
			{
				oNewElement.SetAttribute("defaultvalue", sValue);
			}
			oNewElement.SetAttribute("min", Convert.ToString(dbMin));
			oNewElement.SetAttribute("max", Convert.ToString(dbMax));
			oNewElement.SetAttribute("lookuptype", LookupType);

			
			moXml.Save();

			return true ;
		}
		#endregion Data Source Object methods


		#region Private Members
		/// <summary>
		/// Supplies the relative step that Load appends after the activity path.
		/// </summary>
		private string ParseFilter(string psQueryXML)
		{
			return "/parameters/*";
		}


		#endregion

	}
}
