/*
 * Walks an XmlNodeList forward one node at a time and exposes the current node's attributes
 * through a single CXmlListItem that GetNext refills. Init must be called before GetNext. Reset
 * restarts the walk, and Skip advances it by repeated GetNext calls.
 */
using System.Collections;
using System.Xml;
using WkfHelper;
namespace wkfxml
{
	public class CXmlList:IListIterator
	{

		#region Private Members
		XmlNodeList moNodeList;

		/// <summary>
		/// One item object is reused for every node, so a reference taken from CurrentItem shows
		/// the newest node after the next GetNext; copy its values before advancing.
		/// </summary>
		CXmlListItem moListItem ;

		bool mbNextItem;

		private IEnumerator moIterator;
		#endregion //Private Members


		#region Public Methods


		public void Init(XmlNodeList poNodeList)
		{
			moNodeList = poNodeList;
			moListItem = new CXmlListItem();
		}

		#endregion //Public Methods

		public void SetKey(string psKey)
		{
			msKey = psKey;

		}

		public int Count()
		{
			int lSize = 0;
			if(moNodeList == null)
			{
				lSize = 0;
			}
			else
			{
				lSize = moNodeList.Count;
			}
			return lSize;
		}

		/// <summary>
		/// Returns null before the first GetNext and after the list is exhausted.
		/// </summary>
		public IListItem CurrentItem()
		{
			IListItem oItem = null;
			if(mbNextItem)
			{
				oItem = moListItem;
			}
			return oItem;
		}

		public bool Exists(ref object pvIndexKey)
		{
			return false;
		}

		public IListItem GetItem(ref object pvIndexKey)
		{
			return null;
		}

		/// <summary>
		/// The enumerator is created on the first call and again after Reset. Returns false at the
		/// end of the list or when no list was given.
		/// </summary>
		public bool GetNext()
		{
			XmlNode oNode = null;

			if(moNodeList!= null)
			{
				if(moIterator == null)
				{
					moIterator = moNodeList.GetEnumerator();
				}
				if(moIterator.MoveNext())
				{
					oNode = (XmlNode)(moIterator.Current);
				}

				if(oNode!=null)
				{
					moListItem.Init(oNode);
					mbNextItem = true;
				}
				else
				{
					mbNextItem = false;
				}
			}
			else
			{
				mbNextItem = false;
			}

			return mbNextItem;

		}


		public  void Reset()
		{
			mbNextItem = false;
			if(moNodeList==null)
			{
				return ;
			}
			moIterator = null;
		}

		/// <summary>
		/// The do-while always advances at least once, so Skip(0) and Skip(1) both move to the next
		/// node. From the start, Skip(3) on five nodes leaves the third node current. Stops early
		/// if the list runs out.
		/// </summary>
		public void Skip(int plSkipCount)
		{
			int i = 0;

			if(moNodeList==null)
			{
				return ;
			}
			if(! (moNodeList.Count==0))
			{

				i = 0;
				do
				{
					GetNext();
					i++;
				} while(mbNextItem && i < plSkipCount);
			}
			else
			{
				mbNextItem = false;
			}
		}

		#region Private Members
		private string msKey = string.Empty;
		#endregion
	}
}
