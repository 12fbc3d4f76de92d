/*
 * Turns a master/detail view definition into XML and back. The XML is a detailview element holding
 * the view name, then a relation element with its name, master and detail entities and a
 * columnmaplist of column pairs, then the query's own XML. Every Deserialize builds a fresh
 * CMasterDetailRelation and CQuery and hands the query part to CQuery's IXMLSerializer, so
 * Relation and Query must both be set before Serialize. CDetailViews keeps views in an
 * OrderedDictionary keyed by the lower-cased view name, so lookup by name ignores case and lookup
 * by index follows insertion order.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Xml;
using System.Text;

namespace renvevex
{
	/// <summary>
	/// Both serializer members are implemented explicitly, so callers cast a view to IXMLSerializer
	/// to read or write its XML.
	/// </summary>
	public class CDetailView:IXMLSerializer
	{
		#region privates

		private CMasterDetailRelation moRelation;
		private CQuery moQuery;
        /// <summary>
        /// Stays empty until set or deserialized; in that case Serialize writes the query's entity
        /// name in its place.
        /// </summary>
        private string msDetailViewName = String.Empty;

		#endregion

        public CMasterDetailRelation Relation
        {
            get
            {
                return this.moRelation;
            }
            set
            {
                this.moRelation = value;
            }
        }

        /// <summary>
        /// Relation query
        /// </summary>
        public CQuery Query
        {
            get
            {
                return this.moQuery;
            }
            set
            {
                this.moQuery = value;
            }
        }

        /// <summary>
        /// DetailView name
        /// </summary>
        public string DetailViewName
        {
            get
            {
                return this.msDetailViewName;
            }
            set
            {
                // The name is stored trimmed, so a name set as "Orders " gets the key "orders"
                // once it is added to CDetailViews.
                this.msDetailViewName = value.Trim();
            }
        }

        /// <summary>
        /// Desirializes the master/detail relation from XML
        /// </summary>
        void IXMLSerializer.Deserialize(string psXML)
		{
            // Null, empty or whitespace-only text returns at once and leaves the current relation,
            // query and name as they were.
            if (String.IsNullOrEmpty(psXML) || psXML.Trim().Length == 0) { return; }

            String lsMasterColumn = String.Empty;
            String lsDetailColumn = String.Empty;

            XmlDocument lxXML = new XmlDocument();
            lxXML.LoadXml(psXML);

            XmlNode lxDetailViewNode = lxXML.SelectSingleNode("/detailview");
            // This writes the field directly, so a name read from XML is not trimmed the way the
            // property setter trims it.
            this.msDetailViewName = lxDetailViewNode.Attributes.GetNamedItem("viewname").InnerText;
            lxDetailViewNode = lxXML.SelectSingleNode("/detailview/relation");

            // A new relation replaces any earlier one, so deserializing twice does not merge two
            // column maps.
            this.moRelation = new CMasterDetailRelation();

            this.moRelation.RelationName = lxDetailViewNode.Attributes.GetNamedItem("relationname").InnerText;
            this.moRelation.MasterEntity = lxDetailViewNode.Attributes.GetNamedItem("masterentity").InnerText;
            this.moRelation.DetailEntity = lxDetailViewNode.Attributes.GetNamedItem("detailentity").InnerText;

            lxDetailViewNode = lxXML.SelectSingleNode("/detailview/relation/columnmaplist");

            // Each child of columnmaplist gives one master/detail column pair, added in document
            // order; an empty columnmaplist adds none.
            foreach (XmlNode lxNode in lxDetailViewNode.ChildNodes)
            {
                lsMasterColumn = lxNode.Attributes.GetNamedItem("mastercolumn").InnerText;
                lsDetailColumn = lxNode.Attributes.GetNamedItem("detailcolumn").InnerText;

                this.moRelation.ColumnMap.Add(lsMasterColumn, lsDetailColumn);
            }

            lxDetailViewNode = lxXML.SelectSingleNode("/detailview/query");
            // The query is rebuilt from the whole query element, tag included, through CQuery's
            // own deserializer.
            this.moQuery = new CQuery();

            ((IXMLSerializer)moQuery).Deserialize(lxDetailViewNode.OuterXml);
        }


		/// <summary>
		/// Serializes the master/detail relation to XML
		/// </summary>
		string IXMLSerializer.Serialize()
		{
            String lsName = String.Empty;
            // Example: with no view name and a query whose EntityName is "Invoice", the root is
            // written as viewname="Invoice", and a later Deserialize sets the name to "Invoice".
            lsName = String.IsNullOrEmpty(this.msDetailViewName) ? this.moQuery.EntityName : this.msDetailViewName;

			StringBuilder lsbXMLtext = new StringBuilder();

            lsbXMLtext.Append(string.Empty);

            lsbXMLtext.Append("<detailview viewname=\"" + System.Security.SecurityElement.Escape(lsName) + "\">");
			lsbXMLtext.Append("<relation relationname=\"" + System.Security.SecurityElement.Escape(moRelation.RelationName) + "\" masterentity=\"" + System.Security.SecurityElement.Escape(moRelation.MasterEntity) + "\" detailentity=\"" + System.Security.SecurityElement.Escape(moRelation.DetailEntity) + "\">");
			// An empty map is written as a self-closing element, which Deserialize reads back as
			// zero pairs.
			if (moRelation.ColumnMap.Count == 0)
			{
				lsbXMLtext.Append("<columnmaplist />");
			}
			else
			{
				lsbXMLtext.Append("<columnmaplist>");
				
				foreach (CColumnMap col in moRelation.ColumnMap)
				{
					lsbXMLtext.Append("<columnmap mastercolumn=\"" + System.Security.SecurityElement.Escape(col.MasterColumn) + "\" detailcolumn=\"" + System.Security.SecurityElement.Escape(col.DetailColumn) + "\" />");
				}

				lsbXMLtext.Append("</columnmaplist>");
			}
			lsbXMLtext.Append("</relation>");

			// The query's XML goes after the closing relation tag and inside detailview, which is
			// where Deserialize looks for it at /detailview/query.
			IXMLSerializer moSerializer = moQuery;
			lsbXMLtext.Append(moSerializer.Serialize());
			lsbXMLtext.Append("</detailview>");

			return lsbXMLtext.ToString();
		}
	}

	/// <summary>
	/// Collection of CDetailView
	/// </summary>
	[System.Reflection.DefaultMember("Item")]
	public class CDetailViews:IEnumerable
	{
		/// <summary>
		/// Maps each lower-cased view name to its CDetailView and keeps insertion order for the
		/// index-based members.
		/// </summary>
		private OrderedDictionary mcolDetailViews;
        
		public CDetailViews()
		{
			mcolDetailViews = new OrderedDictionary();	
		}

		public void Add(CDetailView poDetailView)
		{
			// The key comes from the name at the moment of adding, so renaming a view later does
			// not change its key. Adding a second view whose name differs only in case throws,
			// because that key already exists.
			mcolDetailViews.Add(poDetailView.DetailViewName.ToLower(), poDetailView);
		}

        /// <summary>
        /// Returns a boolean value indicating whether the DetailView exists at the index given
        /// </summary>	
        /// <param name="piIndexKey">the index of the item to be checked</param>
        /// <returns>bool</returns>
        public bool Exist(int piIndexKey)
		{
			return piIndexKey < mcolDetailViews.Count;
		}

		/// <summary>
		/// Returns a boolean value indicating whether the DetailView exists with the key given
		/// </summary>	
		/// <param name="psIndexKey">the key of the item to be checked</param>
		/// <returns>bool</returns>
		public bool Exist(string psIndexKey)
		{
            // Lower-cased to match the keys made in Add, so "Orders" and "ORDERS" find the same
            // view.
            return mcolDetailViews.Contains(psIndexKey.ToLower());
		}

		public CDetailView Item(int piIndexKey)
		{
            // Positions follow insertion order and shift down after a removal.
            return (CDetailView)mcolDetailViews[piIndexKey];
		}

		public CDetailView Item(string psIndexKey)
		{
            // An unknown name returns null instead of throwing.
            return (CDetailView)mcolDetailViews[psIndexKey.ToLower()];
		}

        /// <summary>
        /// Get the DetailView count
        /// </summary>
        public int Count
        {
            get
            {
                return this.mcolDetailViews.Count;
            }
        }

        /// <summary>
        /// Removes a DetailView with a speical index
        /// </summary>
        /// <param name="piIndexKey">index key of the DetailView to remove</param>
        public void Remove(int piIndexKey)
        {
            // Indexes at or past Count are ignored instead of throwing.
            if (piIndexKey < mcolDetailViews.Count)
            {
                mcolDetailViews.RemoveAt(piIndexKey);
            }
        }


        /// <summary>
        /// Removes a DetailView with a speical key
        /// </summary>
        /// <param name="psIndexKey">key of the DetailView to remove</param>
        public void Remove(string psIndexKey)
        {
            if (mcolDetailViews.Contains(psIndexKey.ToLower()))
            {
                mcolDetailViews.Remove(psIndexKey.ToLower());
            }
        }

		public IEnumerator GetEnumerator()
		{
			// Enumerates the views themselves, not their keys, in insertion order.
			return mcolDetailViews.Values.GetEnumerator();
		}
	}
}
