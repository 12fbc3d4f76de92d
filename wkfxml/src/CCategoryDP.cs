/*
 * Manages categories stored as category elements under /template/categories, keyed by their name
 * attribute, and keeps the category attribute of activity elements in step with them. Deleting a
 * category blanks that attribute on its activities, and renaming one through Update rewrites the
 * attribute to the new name. IsLinkedToActivity reports whether any activity still refers to a
 * category. Init supplies the CConnection, and a Save follows every change.
 */
using System;
using System.Xml ;
using WkfHelper ;
namespace wkfxml
{
	public class CCategoryDP:IActivityCategoryDP , IDataSource
	{
		#region Private Members
		CConnection moXml ;

		#endregion

		/// <summary>
		/// The category element is removed first. Each activity that points at it then gets an
		/// empty category, so no activity names a category that is gone. Returns true even if the
		/// category did not exist.
		/// </summary>
		public bool Delete(string psCategoryID)
		{
		
			string sXPath = string.Empty;
			sXPath = @"/template/categories/category[@name='" + psCategoryID + "']";
			moXml.DeleteNodes(sXPath); 

			// clear the category of all activities using this category
			sXPath = @"/template/activities/activity[@category='" + psCategoryID + "']";

			XmlNodeList oNodeList = moXml.BulkRetriveNodes(sXPath);
			XmlElement oNode = null;
            foreach (XmlNode oTempNode in oNodeList)
			{
				oNode = (XmlElement)oTempNode;
				oNode.SetAttribute("category", "");
			}

			moXml.Save();
			return true;
		}
		
		public bool IsLinkedToActivity(string psCategoryID)
		{
			string sXPath = string.Empty;
			sXPath = @"/template/activities/activity[@category='" + psCategoryID + "']";
			return !(moXml.RetriveNode(sXPath) == null) ;
		}
		
		public IListIterator Load(string psQueryXML  = "")
		{
			string sXPath = string.Empty;
			sXPath = "/template/categories/" + ParseFilter(psQueryXML) ;
			return moXml.ConvertToList(moXml.BulkRetriveNodes(sXPath));
		}
		
		public bool NameExist(string psName)
		{
			string sXPath = @"/template/categories/category[@name='" + psName + "']";
			return !(moXml.RetriveNode(sXPath) == null) ;
		}
		
		/// <summary>
		/// Params[0] is the new name and Params[1] the new display name. The display name is always
		/// written; the name and the linked activities change only when the raw Params[0] differs
		/// from psCategoryID. Returns false without saving if no category has that name.
		/// </summary>
		public bool Update(string psCategoryID, params Object[] Params)
		{
			string sXPath = string.Empty;

			XmlElement oNewElement = null;

			sXPath = @"/template/categories/category[@name='" + psCategoryID + "']";
			oNewElement = (XmlElement)moXml.RetriveNode(sXPath);

			if(oNewElement == null)
			{
				oNewElement = null;
				return false;
			}
				
			string sNewCategoryName= string.Empty;
			string sNewCategoryDisplayName= modGeneral.GetQuotedString((string)Params[1],true);
			oNewElement.SetAttribute("displayname", sNewCategoryDisplayName);
			// update the category name in the activity if the category is renamed.
			string sTempNewCategoryName = string.Empty;
			sTempNewCategoryName = (string)Params[0];

			// Example: psCategoryID "A" with Params[0] "B" renames the element to B and moves
			// every activity with category A to B, while Params[0] "A" leaves all names untouched.
			// The check compares the value before GetQuotedString, but the stored name is the
			// value after it.
			if(!(sTempNewCategoryName ==psCategoryID))
			{
				// if the categoy name actually change, this is a rename
				sNewCategoryName = modGeneral.GetQuotedString((string)Params[0],true);
				// change the category name
				oNewElement.SetAttribute("name", sNewCategoryName);
				
				//get all activities linked to this category
				sXPath = @"/template/activities/activity[@category='" + psCategoryID + "']";

				XmlNodeList oNodeList = moXml.BulkRetriveNodes(sXPath);
				foreach (XmlNode tempNode in oNodeList)
				{
					// The loop reuses oNewElement; the category element itself was already updated
					// above.
					oNewElement = (XmlElement)tempNode;
					oNewElement.SetAttribute("category", sNewCategoryName );
				}
                oNewElement = null;
			}

			moXml.Save();
			return true;
		}
		
		
		/// <summary>
		/// Params hold name, then display name. A name that already exists returns an empty string
		/// and leaves the document unsaved, so an empty result signals a duplicate; otherwise the
		/// new name is returned. If /template/categories is missing, the append throws
		/// NullReferenceException.
		/// </summary>
		public string Add(params Object[] Params)
		{
			string sNewCategoryName = string.Empty;
			string sTempNewCategoryName = string.Empty;
			sNewCategoryName = "";
	
			string sCategoryName= modGeneral.GetQuotedString((string)Params[0],true);
			string sCategoryDisplayName= modGeneral.GetQuotedString((string)Params[1],true);

			// check for duplicate
			XmlElement oNode = (XmlElement)moXml.RetriveNode("/template/categories/category[@name='" + sCategoryName + "']");
			if(oNode != null)
			{
				oNode = null;
				return sNewCategoryName;
			}

			oNode = (XmlElement)moXml.CreateNode(CConnection.NodeTypeEnum.NODE_ELEMENT, "category");
			oNode.SetAttribute("name", sCategoryName);
			oNode.SetAttribute("displayname", sCategoryDisplayName);
			(moXml.RetriveNode("/template/categories")).AppendChild(oNode);
			  
			moXml.Save();

			return sCategoryName;
		}

		public void Init(IConnection poConn)
		{
			moXml = (CConnection)poConn;
		}
		/// <summary>
		/// Load appends "*" and so lists every child of /template/categories, whatever psQueryXML
		/// holds.
		/// </summary>
		private string ParseFilter(string psQueryXML)
		{
			return "*";
		}
	}
}
