/*
 * Defines small IArgument holders, each carrying the input for one kind of load: a list item, a
 * list iterator, a parent name, an activity template, a query filter, a dataset item or a workflow
 * definition. The holders that carry an edit mode set it to emEdit in their constructors, so
 * callers only assign EditMode for other modes. Every other field stays at its default until its
 * setter runs.
 */
using WkfHelper;
using wkflib;

namespace Wkfdesigner
{
	public class CLoadInitListItemArg : IArgument
	{
		private IListItem moListItem;

		public IListItem ListItem {
			get { return moListItem; }
			set {moListItem = value; }
		}
	}
	
	internal class CLoadInitListArg : IArgument
	{
		/// <summary>
		/// The setter stores the caller's iterator reference as given; this holder neither copies
		/// nor advances it.
		/// </summary>
		private WkfHelper.IListIterator moList;
		private wkfEditModeEnum meEditMode;

		public CLoadInitListArg()
		{
			meEditMode = wkfEditModeEnum.emEdit;
		}

		public WkfHelper.IListIterator List {
			get { return moList; }
			set {moList = value; }
		}

		public wkfEditModeEnum EditMode {
			get { return meEditMode; }
			set {meEditMode = value; }
		}
	}
	
	internal class CLoadParentInfo : IArgument
	{
		/// <summary>
		/// Parent reads as an empty string, not null, when it is never assigned.
		/// </summary>
		private string msParent = string.Empty;


		public string Parent {
			get { return msParent; }
			set {msParent = value; }
		}
	}

	internal class CLoadFromList : IArgument
	{
		private WkfHelper.IListIterator moList;
		private wkfEditModeEnum meEditMode;

		public CLoadFromList()
		{
			meEditMode = wkfEditModeEnum.emEdit;
		}

		public WkfHelper.IListIterator List {
			get { return moList; }
			set {moList = value; }
		}

		public wkfEditModeEnum EditMode {
			get { return meEditMode; }
			set {meEditMode = value; }
		}
	}
	
	internal class CLoadFromTemplate : IArgument
	{
		private CActivityTemplate moTemplate;

		public CActivityTemplate Template {
			get { return moTemplate; }
			set {moTemplate = value; }
		}
	}
	
	internal class CQuery
	{
		public string ToXML()
		{
			return string.Empty;
		}
	}
	internal class CLoadFilterArg : IArgument
	{
		private CQuery moQuery;
		private wkfEditModeEnum meEditMode;

		public CLoadFilterArg()
		{
			meEditMode = wkfEditModeEnum.emEdit;
		}

		/// <summary>
		/// Returns an empty string when Query is null. Otherwise it returns CQuery.ToXML, which
		/// also yields an empty string.
		/// </summary>
		public string FilterXML()
		{
			string sXML = string.Empty;

			if (moQuery != null)
				sXML = moQuery.ToXML();
			return sXML;
		}

		public CQuery Query {
			get { return moQuery; }
			set {moQuery = value; }
		}

		public wkfEditModeEnum EditMode {
			get { return meEditMode; }
			set {meEditMode = value; }
		}
	}
	
	internal class CLoadFromDataset : IArgument
	{
		private IListItem moListItem;
		private wkfEditModeEnum meEditMode;

		public CLoadFromDataset()
		{
			meEditMode = wkfEditModeEnum.emEdit;
		}

		public IListItem ListItem {
			get { return moListItem; }
			set {moListItem = value; }
		}

		public wkfEditModeEnum EditMode {
			get { return meEditMode; }
			set {meEditMode = value; }
		}
	}
	
	internal class CLoadWkfDefinition : IArgument
	{
		private CWkfDefinition moWkfDefinition;

		public CWkfDefinition WkfDefinition {
			get { return moWkfDefinition; }
			set {moWkfDefinition = value; }
		}
	}
}
