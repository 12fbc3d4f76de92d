/*
 * Creates, reads, rewrites and removes activity elements under /template/activities in the XML
 * document behind a CConnection. Each activity is identified by its classid attribute and linked
 * to a category by that category's name. Init must run first. Add, Update and Delete change the
 * document and Save it, and the query methods return matched activity elements through
 * ConvertToList. Properties and parameters are nested inside an activity element, so they move or
 * vanish with it.
 */
using System;
using System.Xml ;
using WkfHelper ;
namespace wkfxml
{
	public class CActivityTemplateDP:IActivityTemplateDP , IDataSource
	{
		#region Private Members
		CConnection moXml ;


		string ParseFilter(string psQueryXML)
		{
			return "*";
		}

		#endregion

		#region Data Source Object methods
	
		/// <summary>
		/// Params hold name, classid, category and type, all cast to string, so the type must be
		/// passed as a string. Add does not look for an existing classid, so a second Add with the
		/// same classid leaves two activity elements, and GetTemplateByID then returns both.
		/// Returns the stored classid.
		/// </summary>
		public string Add(params Object[] Params)
		{
			string sActivityTemplateID = string.Empty;
			string sToken = string.Empty;
			string sQuerySQL = string.Empty;
			string sTypeString = string.Empty;

			string sName = modGeneral.GetQuotedString((string)Params[0],true);
			string sClassID = modGeneral.GetQuotedString((string)Params[1],true);;
			string sCategoryID = modGeneral.GetQuotedString((string)Params[2],true);
			string sTypeInt = modGeneral.GetQuotedString((string)(Params[3]),true);

			sClassID = modGeneral.GetQuotedString((string)Params[1],true);

			XmlElement oNewElement = (XmlElement)moXml.CreateNode(CConnection.NodeTypeEnum.NODE_ELEMENT,"activity");
			oNewElement.SetAttribute("name", sName);
			oNewElement.SetAttribute("classid", sClassID);
			oNewElement.SetAttribute("type", sTypeInt);
			oNewElement.SetAttribute("category", sCategoryID);


			// If /template/activities is missing, AppendChild throws NullReferenceException and
			// nothing is saved.
			XmlNode oParentNode = moXml.RetriveNode("/template/activities");

			oParentNode.AppendChild(oNewElement);
			moXml.Save();

			return sClassID;
		}
	
		/// <summary>
		/// Removing the activity element also removes its nested properties and parameters; returns
		/// true regardless of matches.
		/// </summary>
		public bool Delete(string psTemplateID)
		{
            string sXPath = string.Empty;
			sXPath = @"/template/activities/activity[@classid='" + psTemplateID + "']";
			moXml.DeleteNodes(sXPath); 

			moXml.Save();
			return true;
		}
		
		public	IListIterator GetTemplateByCategory(string psCategoryID)
		{
			string sXPath = string.Empty;
			sXPath = @"/template/activities/activity[@category='" + psCategoryID + "']";
			return moXml.ConvertToList(moXml.BulkRetriveNodes(sXPath));
		}
		public	IListIterator GetTemplateByID(string psTemplateID)
		{
			string sXPath = string.Empty;
			sXPath = @"/template/activities/activity[@classid='" + psTemplateID + "']";
			return moXml.ConvertToList(moXml.BulkRetriveNodes(sXPath));
		}
		
		public IListIterator Load(string psQueryXML  = "")
		{
			string sXPath = string.Empty;
			sXPath = "/template/activities/" + ParseFilter(psQueryXML) ;
			return moXml.ConvertToList(moXml.BulkRetriveNodes(sXPath));
		}

		/// <summary>
		/// psName is compared with the classid attribute, not with name.
		/// </summary>
		public bool TemplateExist(string psName)
		{
			string sXPath = @"/template/activities/activity[@classid='" + psName + "']";
			return !(moXml.RetriveNode(sXPath) == null) ;
		}
		
		/// <summary>
		/// The lookup runs before Params are read, so an unknown psTemplateID returns false even
		/// with bad Params. Params[1] overwrites classid, so after a change the activity and its
		/// nested properties and parameters are found only under the new value.
		/// </summary>
		public bool Update(string psTemplateID, params Object[] Params)
		{
			string sXPath = string.Empty;
			string sTypeString = string.Empty;

			XmlElement oNewElement = null;

			sXPath = @"/template/activities/activity[@classid='" + psTemplateID + "']";
			oNewElement = (XmlElement)moXml.RetriveNode(sXPath);

			if(oNewElement == null)
			{
				oNewElement = null;
				return false;
			}

			string sName = modGeneral.GetQuotedString((string)Params[0],true);
			string sClassID = modGeneral.GetQuotedString((string)Params[1],true);;
			string sCategoryID = modGeneral.GetQuotedString((string)Params[2],true);
			string sTypeInt = modGeneral.GetQuotedString((string)(Params[3]),true);

			oNewElement.SetAttribute("name", sName);
			oNewElement.SetAttribute("classid", sClassID);
			oNewElement.SetAttribute("type", sTypeInt);
			oNewElement.SetAttribute("category", sCategoryID);
			
			moXml.Save();

			return true;
		}
		public void Init(IConnection poConn)
		{
			moXml = (CConnection)poConn;
		}
		#endregion Data Source Object methods
	}
}
