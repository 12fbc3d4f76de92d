/*
 * Describes one attribute used in a transition condition: its activity, schema name, display name
 * and data type. init stores the workflow definition and the transition id that Register and
 * Unregister rely on; before init the id is empty and both do nothing. They look up the activity
 * by id and add or remove the transition as its observer, skipping the activity id "document".
 */
using Renrato.Common;
using WkfHelper;
namespace Wkfdesigner
{
	internal class ConditionAttribute
	{
		#region Member Variables
		private string msActivityName = string.Empty;
		private string msActivityID = string.Empty;
		private string msAttributeName = string.Empty;
		private string msAttributeSchemaName = string.Empty;
		private string msID = string.Empty;
		private wkfDataTypeEnum meAttributeDataType;
		private CWkfDefinition moWkfDef;
		#endregion
		#region Public Methods
		public void init(CWkfDefinition poWkfDef, string psID)
		{
			moWkfDef = null;
			moWkfDef = poWkfDef;
			msID = psID;
		}
		#endregion
		#region Properties
		public wkfDataTypeEnum AttributeDataType
		{
			get { return meAttributeDataType; }
			set { meAttributeDataType = value; }
		}
		public string ActivityID
		{
			get { return msActivityID; }
			set { msActivityID = value; }
		}
		public string ActivityName
		{
			get {
				// With an activity id set, the name comes from the workflow's activity or is
				// "document", which needs init first; the stored name is used only when the id is
				// empty.
				string sRetVal = string.Empty; 
				if (msActivityID.Length != 0)
				{
					if (msActivityID != "document")
						sRetVal = moWkfDef.Activities.Item(msActivityID).DisplayName;
					else
						sRetVal = "document";
				}
				else
					sRetVal = msActivityName;

				return sRetVal;
			}
			set {msActivityName = value;}
		}
		public string AttributeSchemaName
		{
			get {return msAttributeSchemaName;}
			set { msAttributeSchemaName = value; }
		}
		public string AttributeName
		{
			get { return msAttributeName; }
			set { msAttributeName = value; }
		}

		#endregion
		#region Public Methods
		public void Register()
		{
			ISubject loSubj = null ;
			if (msID.Length!=0)
			{
				if (msActivityID != "document")
				{
					// A failed lookup is swallowed, leaving the subject null so nothing is
					// registered.
					try
					{
						loSubj = moWkfDef.Activities.Item(msActivityID);
					}
					catch 
					{
					}
					if (loSubj != null)
						loSubj.RegisterObserver(moWkfDef.Transitions.Item(msID));
				}
			}
		}
		public void Unregister()
		{
			ISubject loSubj = null;
			if (msID.Length != 0)
			{
				if (msActivityID != "document")
				{
					try
					{
						loSubj = moWkfDef.Activities.Item(msActivityID);
					}
					catch
					{
					}
					if (loSubj != null)
						loSubj.UnRegisterObserver(moWkfDef.Transitions.Item(msID));
				}
			}
		}
		#endregion
	}
}
