/*
 * Wraps one XML file as a data connection that is queried and edited with XPath. Init must run
 * first, because it sets the file path and builds the in-memory XmlDocument that every other
 * method reads or changes. Depending on the current locale's language resource, the file is either
 * loaded as it is or first passed through an XSL transform. Edits stay in memory until Save or
 * ExecuteNonQuery writes the whole document back to the same path, which then holds the
 * transformed content when a transform was used.
 */
using Renrato.Workflow.Common;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using WkfHelper;
namespace wkfxml
{
	public class CConnection:IConnection
	{
		/// <summary>
		/// The numeric values match System.Xml.XmlNodeType, from Element as 1 to Notation as 12, so
		/// CreateNode can cast one to the other directly.
		/// </summary>
		public enum NodeTypeEnum:int
		{
			NODE_ELEMENT=1,
			NODE_ATTRIBUTE=2,
			NODE_TEXT=3,
			NODE_CDATA_SECTION=4,
			NODE_ENTITY_REFERENCE=5,
			NODE_ENTITY=6,
			NODE_PROCESSING_INSTRUCTION=7,
			NODE_COMMENT=8,
			NODE_DOCUMENT=9,
			NODE_DOCUMENT_TYPE=10,
			NODE_DOCUMENT_FRAGMENT=11,
			NODE_NOTATION=12

		}

		XmlDocument moDOM = null;
		XslCompiledTransform moXslTransform = null; 
		string msConnStr = string.Empty;

		public CConnection()
		{
			moXslTransform = null;

		}
		/// <summary>
		/// A non-empty XML resource for the current locale turns on the transform. The transform
		/// then always runs, because moXslTransform is never assigned and stays null. Its output
		/// text is parsed into moDOM; otherwise the file at psDBLocation is loaded directly.
		/// </summary>
		public void Init(string psDBLocation)
		{
			msConnStr = psDBLocation;
			bool IsLangXslInUse = (modErrorHandling.GetXmlResourceInstance(modErrorHandling.GetCurrentInstanceLCID()).Length > 0);
			if(IsLangXslInUse)
			{
				StringWriter writer = null;
				writer = new StringWriter();
				if (moXslTransform == null)
				{
					XslCompiledTransform oXslTransform = new System.Xml.Xsl.XslCompiledTransform();
                    using (MemoryStream resStream = new MemoryStream(Encoding.UTF8.GetBytes(modErrorHandling.GetTransformXsl())))
					{
						XmlReader reader = XmlReader.Create(resStream);
						oXslTransform.Load(reader);
						XPathDocument doc = new System.Xml.XPath.XPathDocument(msConnStr);
						XPathNavigator nav = doc.CreateNavigator();
						oXslTransform.Transform(nav, null, writer);
					}
				}
				moDOM = new XmlDocument();
				moDOM.LoadXml(writer.ToString());
			}
			else
			{
				moDOM = new XmlDocument();
				moDOM.Load(msConnStr);
			}
		}

		public IListIterator ConvertToList(XmlNodeList poXMLDomList)
		{
			CXmlList oList = new CXmlList();
			oList.Init(poXMLDomList);
			return oList;
		}

		public bool DeleteNodes(string psXPathQuery)
		{

			XmlNodeList oNodeList = moDOM.SelectNodes(psXPathQuery) ;
			// The matches are copied into a list before any node is removed, so the removals
			// cannot disturb the loop over the SelectNodes result.
			foreach(XmlNode oNode in oNodeList.Cast<XmlNode>().ToList())
			{
				oNode.ParentNode.RemoveChild(oNode);
			}

			return true;
		}
		public XmlNode RetriveNode(string psXPathQuery)
		{
			return  moDOM.SelectSingleNode(psXPathQuery);
		}
		public XmlNodeList BulkRetriveNodes(string psXPathQuery)
		{
			return moDOM.SelectNodes(psXPathQuery);
		}
		public XmlNode CreateNode(NodeTypeEnum peNodeType, string psElement, string psNameSpace="")
		{
			return moDOM.CreateNode((XmlNodeType)peNodeType, psElement, psNameSpace);
		}
		public bool Save()
		{
			moDOM.Save(msConnStr);
			return true;
		}
		public string ConnectionString()
		{
			return msConnStr;
		}
		public void EndSession(bool pbCommit)
		{ 
		
		}
		public IListIterator  Execute(string psXPathQuery)
		{
			XmlNodeList oNode;

			oNode = moDOM.SelectNodes(psXPathQuery);
			CXmlList oList = new CXmlList();
			oList.Init(oNode);

			return oList;
		}
		public int ExecuteNonQuery(string psXPathQuery)
		{
			// Writes the whole in-memory document to the connection path and returns 1.
			moDOM.Save(msConnStr);
			return 1;
		}
		public string ExecuteScalar(string psXPathQuery, string psDefaultValue)
		{
			string sValue = string.Empty;
			XmlNodeList oNodeList = moDOM.SelectNodes(psXPathQuery);

			if (oNodeList != null)
			{
				// The result is the number of matching nodes as text, for example "3" when three
				// nodes match, and psDefaultValue is not used.
				sValue = oNodeList.Count.ToString() ;
				oNodeList = null;
			}
			else
			{
				sValue = "0";
			}
			return sValue;
		}
		public void StartSession()
		{ 
		
		}
		public bool TestConnection()
		{
			return true;
		}

	}
}
