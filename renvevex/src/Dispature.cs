/*
 * Describes jobs for the dispatcher. Each class implements IDispature by exposing a dispatcher ID,
 * a job ID as text, and a CPropertyBag whose XML is the job's payload. CDispatureGeneral takes its
 * dispatcher ID from the caller, and CDispatureWorkflow carries workflow and task IDs; both return
 * XML only when some property is marked dirty. CDispatureRecordSeries registers every key it uses
 * in its constructor and stores each of five principals as an ID value plus a LookupType naming
 * user, group or role. It also keeps a ConditionExpression in step with entity.itemfilter and
 * always returns the whole bag.
 */
using System;
using System.Data;
using dmsHelper;


namespace renvevex
{/// <summary>
/// Summary description for CDispatureGeneral.
/// </summary>
public class CDispatureGeneral : IDispature
{
	/// <summary>
	/// Created empty; callers add job settings through Properties, which hands out this same bag.
	/// </summary>
	private CPropertyBag moProperties;
	/// <summary>
	/// Set only through the public setter; the IDispature view of the ID reads the same field.
	/// </summary>
	private string msDispature=string.Empty;

    private string msJobID = String.Empty;

    public CDispatureGeneral()
	{
        this.msJobID = String.Empty;
		this.moProperties = new CPropertyBag();
	}

	public string DispatureID
	{
		get
		{
			return msDispature;
		}
		set
		{
			msDispature = value;
		}
	}

	public string JobID
	{
		get
		{
            return this.msJobID;
		}
		set
		{
            this.msJobID = value;
		}
	}

	public CPropertyBag Properties
	{
		get
		{
			return moProperties;
		}
	}

	string IDispature.DispatureID
	{
		get
		{
			return msDispature;
		}
	}

	/// <summary>
	/// Public and of the interface member's type, so it also serves as IDispature.DispatureXML.
	/// </summary>
	public string DispatureXML
	{
		get
		{
			string lsXML = string.Empty ;

			bool lbDirtyExist = false;
			// A property counts as changed only when IsDirty equals -1, and the scan stops at the
			// first such property.
			foreach (dmsHelper.IPersistData io in moProperties)
			{
				if	( io.IsDirty == -1)
				{
					lbDirtyExist = true;
					break;
				}
			}

			if (lbDirtyExist)
			{
			// Once any property is dirty, the whole bag is serialized, not only the changed
			// entries.
			lsXML = ((IXMLSerializer)moProperties).Serialize();
			}
			else
			{
				// When nothing is dirty, including when the bag is empty, the dispatcher gets an
				// empty string.
				lsXML = string.Empty;
			}

			return lsXML;
		}
	}

	string IDispature.JobID
	{
		get
        {
            return this.msJobID;
		}
		set
		{
            // The interface setter passes the value through Int32: "007" is stored as "7", null as
            // "0", and non-numeric text throws. The public setter stores the text as given.
            this.msJobID = Convert.ToInt32(value).ToString();
		}
	}

	CPropertyBag IDispature.Properties
	{
		get
		{
			return moProperties;
		}
	}


}

/// <summary>
/// Summary description for CDispatureRecordSeries.
/// </summary>
public class CDispatureRecordSeries : IDispature
{
	/// <summary>
	/// Starts as jiNotSet; the interface exposes it as integer text.
	/// </summary>
	private RSJobIDEnum meRSJobID;
	private CPropertyBag moProperties;
	/// <summary>
	/// Null until FilterExpression is read or set; DispatureXML uses it to refresh
	/// entity.itemfilter.
	/// </summary>
	private ConditionExpression moConditionExpression;

    public CDispatureRecordSeries()
	{
		meRSJobID = RSJobIDEnum.jiNotSet;

		moProperties = new CPropertyBag();

		// Every key is registered here with its type, so the properties below always address
		// entries that exist.
		moProperties.SetValue("entity.dbguid", string.Empty);
		moProperties.SetValueEx("entity.entitytypecode", (int)DataType.Integer,String.Empty);
		moProperties.SetValueEx("entity.entitytype", (int)DataType.Integer,string.Empty);

		moProperties.SetValue("entity.itemfilter", null);

		moProperties.SetValueEx("workflow.id", (int)DataType.Integer,string.Empty);

		// Each principal slot holds the principal's ID as its value and, in LookupType, the
		// principal kind as the integer text of an EntityTypeCodeEnum list code.
		moProperties.SetValueEx("workflow.rsmarkasrecordalert",	(int)DataType.ID, string.Empty);
		moProperties.SetValueEx("workflow.rsarchivedalert",		(int)DataType.ID, string.Empty);
		moProperties.SetValueEx("workflow.rsdeletedalert",		(int)DataType.ID, string.Empty);
		moProperties.SetValueEx("workflow.rsarchiveapproval",	(int)DataType.ID, string.Empty);
		moProperties.SetValueEx("workflow.rsdeleteapproval",    (int)DataType.ID, string.Empty);
	}

	public string DBGUID
	{
		get
		{
			// Reads and writes the entity.dbguid text directly, with no conversion.
			return moProperties.GetValue("entity.dbguid");
		}
		set
		{
			moProperties.Item("entity.dbguid").Value = value;
		}
	}

	public int EntityTypeCode
	{
		get
		{
			// Empty text gives 0; any other text is parsed, and non-numeric text throws.
			if (!String.IsNullOrEmpty(moProperties.GetValue("entity.entitytypecode")))
			{
				return Convert.ToInt32(moProperties.GetValue("entity.entitytypecode"));
			}
			else
			{
				return 0;
			}
		}
		set
		{
			// Stored as decimal text, so 12 is kept as "12" and read back as 12.
			moProperties.Item("entity.entitytypecode").Value = value.ToString();
		}
	}

	public Renrato.Dms.CalloutBase.CalloutEntityTypeEnum EntityType
	{
		get
		{
            if (!String.IsNullOrEmpty(this.moProperties.GetValue("entity.entitytype")))
			{
                return (Renrato.Dms.CalloutBase.CalloutEntityTypeEnum)Convert.ToInt32(moProperties.GetValue("entity.entitytype"));
			}
			else
			{
                // Empty text gives the enum value -1 instead of a parsed one.
                return (Renrato.Dms.CalloutBase.CalloutEntityTypeEnum)(-1);
			}
		}
		set
		{
            moProperties.Item("entity.entitytype").Value = ((int)value).ToString();
		}
	}

    public int WorkflowID
	{
		get
		{
			// Follows the same rule as EntityTypeCode: empty text reads as 0.
			if (!String.IsNullOrEmpty(moProperties.GetValue("workflow.id")))
			{
				return Convert.ToInt32(moProperties.GetValue("workflow.id"));
			}
			else
			{
				return 0;
			}
		}
		set
		{
			moProperties.Item("workflow.id").Value = value.ToString();
		}
	}

	public CSecurityObjectProxy MarkedAsRecordAlert
	{
		get
		{
            CSecurityObjectProxy lxSecurityObjectProxy = null;

            // Returns null unless both the ID and LookupType are non-empty. Example: value "15"
            // with the esGroupList code gives ID 15 and PrincipalType Group. Any other code gives
            // ID 15 with PrincipalType left at its default.
            if (!String.IsNullOrEmpty(moProperties.GetValue("workflow.rsmarkasrecordalert")) && moProperties.Item("workflow.rsmarkasrecordalert").LookupType.Length > 0)
            {
                lxSecurityObjectProxy = new CSecurityObjectProxy();
                // Non-numeric ID text throws here.
                lxSecurityObjectProxy.ID = Convert.ToInt32(moProperties.GetValue("workflow.rsmarkasrecordalert"));

                switch ((dmsHelper.EntityTypeCodeEnum)Convert.ToInt32(moProperties.Item("workflow.rsmarkasrecordalert").LookupType))
                {
                    case EntityTypeCodeEnum.esUserList:
                        {
                            lxSecurityObjectProxy.PrincipalType = SecurityPrincipalTypeEnum.User;
                            break;
                        }
                    case EntityTypeCodeEnum.esGroupList:
                        {
                            lxSecurityObjectProxy.PrincipalType = SecurityPrincipalTypeEnum.Group;
                            break;
                        }
                    case EntityTypeCodeEnum.esRoleList:
                        {
                            lxSecurityObjectProxy.PrincipalType = SecurityPrincipalTypeEnum.Role;
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }

            }

			return lxSecurityObjectProxy;
		}
		set
		{
			// Null marks the value null and empties LookupType; the empty LookupType alone makes
			// the getter return null afterwards.
			if (value == null)
			{
				moProperties.Item("workflow.rsmarkasrecordalert").IsNullValue = true;
                moProperties.Item("workflow.rsmarkasrecordalert").LookupType = string.Empty;
			}
			else
			{
                // The ID is written before the kind. A PrincipalType other than user, group or
                // role leaves whatever LookupType was stored before.
                moProperties.Item("workflow.rsmarkasrecordalert").Value = value.ID.ToString();
                switch (value.PrincipalType)
                {
                    case SecurityPrincipalTypeEnum.User:
                        {
                            moProperties.Item("workflow.rsmarkasrecordalert").LookupType = ((int)EntityTypeCodeEnum.esUserList).ToString();
                            break;
                        }
                    case SecurityPrincipalTypeEnum.Group:
                        {
                            moProperties.Item("workflow.rsmarkasrecordalert").LookupType = ((int)EntityTypeCodeEnum.esGroupList).ToString();
                            break;
                        }
                    case SecurityPrincipalTypeEnum.Role:
                        {
                            moProperties.Item("workflow.rsmarkasrecordalert").LookupType = ((int)EntityTypeCodeEnum.esRoleList).ToString();
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
			}
		}
	}

	/// <summary>
	/// Uses the same ID plus LookupType mapping as MarkedAsRecordAlert, applied to the
	/// workflow.rsarchivedalert entry.
	/// </summary>
	public CSecurityObjectProxy MarkedAsArchiveAlert
	{
		get
		{
            CSecurityObjectProxy lxSecurityObjectProxy = null;

            if (!String.IsNullOrEmpty(moProperties.GetValue("workflow.rsarchivedalert")) && moProperties.Item("workflow.rsarchivedalert").LookupType.Length > 0)
            {
                lxSecurityObjectProxy = new CSecurityObjectProxy();
                lxSecurityObjectProxy.ID = Convert.ToInt32(moProperties.GetValue("workflow.rsarchivedalert"));

                switch ((dmsHelper.EntityTypeCodeEnum)Convert.ToInt32(moProperties.Item("workflow.rsarchivedalert").LookupType))
                {
                    case EntityTypeCodeEnum.esUserList:
                        {
                            lxSecurityObjectProxy.PrincipalType = SecurityPrincipalTypeEnum.User;
                            break;
                        }
                    case EntityTypeCodeEnum.esGroupList:
                        {
                            lxSecurityObjectProxy.PrincipalType = SecurityPrincipalTypeEnum.Group;
                            break;
                        }
                    case EntityTypeCodeEnum.esRoleList:
                        {
                            lxSecurityObjectProxy.PrincipalType = SecurityPrincipalTypeEnum.Role;
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }

            }

			return lxSecurityObjectProxy;
		}
		set
		{
			if (value == null)
			{
				moProperties.Item("workflow.rsarchivedalert").IsNullValue = true;
                moProperties.Item("workflow.rsarchivedalert").LookupType = string.Empty;
			}
			else
			{
                moProperties.Item("workflow.rsarchivedalert").Value = value.ID.ToString();
                switch (value.PrincipalType)
                {
                    case SecurityPrincipalTypeEnum.User:
                        {
                            moProperties.Item("workflow.rsarchivedalert").LookupType = ((int)EntityTypeCodeEnum.esUserList).ToString();
                            break;
                        }
                    case SecurityPrincipalTypeEnum.Group:
                        {
                            moProperties.Item("workflow.rsarchivedalert").LookupType = ((int)EntityTypeCodeEnum.esGroupList).ToString();
                            break;
                        }
                    case SecurityPrincipalTypeEnum.Role:
                        {
                            moProperties.Item("workflow.rsarchivedalert").LookupType = ((int)EntityTypeCodeEnum.esRoleList).ToString();
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
			}
		}
	}

	/// <summary>
	/// Uses the same mapping, applied to workflow.rsdeletedalert.
	/// </summary>
	public CSecurityObjectProxy MarkedAsDeleteAlert
	{
		get
		{
            CSecurityObjectProxy lxSecurityObjectProxy = null;

            if (!String.IsNullOrEmpty(moProperties.GetValue("workflow.rsdeletedalert")) && moProperties.Item("workflow.rsdeletedalert").LookupType.Length > 0)
            {
                lxSecurityObjectProxy = new CSecurityObjectProxy();
                lxSecurityObjectProxy.ID = Convert.ToInt32(moProperties.GetValue("workflow.rsdeletedalert"));

                switch ((dmsHelper.EntityTypeCodeEnum)Convert.ToInt32(moProperties.Item("workflow.rsdeletedalert").LookupType))
                {
                    case EntityTypeCodeEnum.esUserList:
                        {
                            lxSecurityObjectProxy.PrincipalType = SecurityPrincipalTypeEnum.User;
                            break;
                        }
                    case EntityTypeCodeEnum.esGroupList:
                        {
                            lxSecurityObjectProxy.PrincipalType = SecurityPrincipalTypeEnum.Group;
                            break;
                        }
                    case EntityTypeCodeEnum.esRoleList:
                        {
                            lxSecurityObjectProxy.PrincipalType = SecurityPrincipalTypeEnum.Role;
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }

            }

			return lxSecurityObjectProxy;
		}
		set
		{
			if (value == null)
			{
				moProperties.Item("workflow.rsdeletedalert").IsNullValue = true;
                moProperties.Item("workflow.rsdeletedalert").LookupType = string.Empty;
			}
			else
			{
                moProperties.Item("workflow.rsdeletedalert").Value = value.ID.ToString();
                switch (value.PrincipalType)
                {
                    case SecurityPrincipalTypeEnum.User:
                        {
                            moProperties.Item("workflow.rsdeletedalert").LookupType = ((int)EntityTypeCodeEnum.esUserList).ToString();
                            break;
                        }
                    case SecurityPrincipalTypeEnum.Group:
                        {
                            moProperties.Item("workflow.rsdeletedalert").LookupType = ((int)EntityTypeCodeEnum.esGroupList).ToString();
                            break;
                        }
                    case SecurityPrincipalTypeEnum.Role:
                        {
                            moProperties.Item("workflow.rsdeletedalert").LookupType = ((int)EntityTypeCodeEnum.esRoleList).ToString();
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
			}
		}
	}

	/// <summary>
	/// Uses the same mapping, applied to workflow.rsarchiveapproval.
	/// </summary>
	public CSecurityObjectProxy RequestArchiveApprovalFrom
	{
		get
		{
            CSecurityObjectProxy lxSecurityObjectProxy = null;

            if (!String.IsNullOrEmpty(moProperties.GetValue("workflow.rsarchiveapproval")) && moProperties.Item("workflow.rsarchiveapproval").LookupType.Length > 0)
            {
                lxSecurityObjectProxy = new CSecurityObjectProxy();
                lxSecurityObjectProxy.ID = Convert.ToInt32(moProperties.GetValue("workflow.rsarchiveapproval"));

                switch ((dmsHelper.EntityTypeCodeEnum)Convert.ToInt32(moProperties.Item("workflow.rsarchiveapproval").LookupType))
                {
                    case EntityTypeCodeEnum.esUserList:
                        {
                            lxSecurityObjectProxy.PrincipalType = SecurityPrincipalTypeEnum.User;
                            break;
                        }
                    case EntityTypeCodeEnum.esGroupList:
                        {
                            lxSecurityObjectProxy.PrincipalType = SecurityPrincipalTypeEnum.Group;
                            break;
                        }
                    case EntityTypeCodeEnum.esRoleList:
                        {
                            lxSecurityObjectProxy.PrincipalType = SecurityPrincipalTypeEnum.Role;
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }

            }

			return lxSecurityObjectProxy;
		}
		set
		{
			if (value == null)
			{
				moProperties.Item("workflow.rsarchiveapproval").IsNullValue = true;
				moProperties.Item("workflow.rsarchiveapproval").LookupType = string.Empty;
			}
			else
			{
                moProperties.Item("workflow.rsarchiveapproval").Value = value.ID.ToString();
                switch (value.PrincipalType)
                {
                    case SecurityPrincipalTypeEnum.User:
                        {
                            moProperties.Item("workflow.rsarchiveapproval").LookupType = ((int)EntityTypeCodeEnum.esUserList).ToString();
                            break;
                        }
                    case SecurityPrincipalTypeEnum.Group:
                        {
                            moProperties.Item("workflow.rsarchiveapproval").LookupType = ((int)EntityTypeCodeEnum.esGroupList).ToString();
                            break;
                        }
                    case SecurityPrincipalTypeEnum.Role:
                        {
                            moProperties.Item("workflow.rsarchiveapproval").LookupType = ((int)EntityTypeCodeEnum.esRoleList).ToString();
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
			}
		}
	}

	/// <summary>
	/// Uses the same mapping, applied to workflow.rsdeleteapproval.
	/// </summary>
	public CSecurityObjectProxy RequestDeleteApprovalFrom
	{
		get
		{
            CSecurityObjectProxy lxSecurityObjectProxy = null;

            if (!String.IsNullOrEmpty(moProperties.GetValue("workflow.rsdeleteapproval")) && moProperties.Item("workflow.rsdeleteapproval").LookupType.Length > 0)
            {
                lxSecurityObjectProxy = new CSecurityObjectProxy();
                lxSecurityObjectProxy.ID = Convert.ToInt32(moProperties.GetValue("workflow.rsdeleteapproval"));

                switch ((dmsHelper.EntityTypeCodeEnum)Convert.ToInt32(moProperties.Item("workflow.rsdeleteapproval").LookupType))
                {
                    case EntityTypeCodeEnum.esUserList:
                        {
                            lxSecurityObjectProxy.PrincipalType = SecurityPrincipalTypeEnum.User;
                            break;
                        }
                    case EntityTypeCodeEnum.esGroupList:
                        {
                            lxSecurityObjectProxy.PrincipalType = SecurityPrincipalTypeEnum.Group;
                            break;
                        }
                    case EntityTypeCodeEnum.esRoleList:
                        {
                            lxSecurityObjectProxy.PrincipalType = SecurityPrincipalTypeEnum.Role;
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }

            }

			return lxSecurityObjectProxy;
		}
		set
		{
			if (value == null)
			{
				moProperties.Item("workflow.rsdeleteapproval").IsNullValue = true;
                moProperties.Item("workflow.rsdeleteapproval").LookupType = string.Empty;
			}
			else
			{
                moProperties.Item("workflow.rsdeleteapproval").Value = value.ID.ToString();
                switch (value.PrincipalType)
                {
                    case SecurityPrincipalTypeEnum.User:
                        {
                            moProperties.Item("workflow.rsdeleteapproval").LookupType = ((int)EntityTypeCodeEnum.esUserList).ToString();
                            break;
                        }
                    case SecurityPrincipalTypeEnum.Group:
                        {
                            moProperties.Item("workflow.rsdeleteapproval").LookupType = ((int)EntityTypeCodeEnum.esGroupList).ToString();
                            break;
                        }
                    case SecurityPrincipalTypeEnum.Role:
                        {
                            moProperties.Item("workflow.rsdeleteapproval").LookupType = ((int)EntityTypeCodeEnum.esRoleList).ToString();
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
			}
		}
	}

	/// <summary>
	/// The typed job ID; IDispature.JobID reads and writes the same field as integer text.
	/// </summary>
	public RSJobIDEnum JobID
	{
		get
		{
			return meRSJobID;
		}
		set
		{
			meRSJobID = value;
		}
	}

	/// <summary>
	/// A fixed value; this member and the interface member return the same constant.
	/// </summary>
	public string DispatureID
	{
		get
		{
			return "RS_DISPATURE";
		}
	}

	public CPropertyBag Properties
	{
		get
		{
			return moProperties;
		}
	}

    public ConditionExpression FilterExpression
    {
        get
        {
            // Built once on first read, from the XML in entity.itemfilter when that text is
            // non-empty. After that the cached object is returned even if the bag entry changes.
            if (moConditionExpression == null)
            {
                moConditionExpression = new ConditionExpression();

                if (moProperties.GetValue("entity.itemfilter").Length > 0)
                {
                    ((IXMLSerializer)moConditionExpression).Deserialize(moProperties.GetValue("entity.itemfilter"));
                }
            }
            return moConditionExpression;
        }
        set
        {
            // The setter caches the object and writes its XML into entity.itemfilter at once; null
            // marks the entry null.
            moConditionExpression = value;

            if (moConditionExpression == null)
            {
                moProperties.Item("entity.itemfilter").IsNullValue = true;
            }
            else
            {
                IXMLSerializer lxSerializer = moConditionExpression;
                // This is a snapshot: later edits to the object reach the bag only when
                // DispatureXML runs.
                moProperties.Item("entity.itemfilter").Value = lxSerializer.Serialize();
            }
        }
    }

	#region IDispature Members

	string IDispature.DispatureID
	{
		get
		{
			return "RS_DISPATURE";
		}
	}

	string IDispature.DispatureXML
	{
		get
		{
			string lsXML = String.Empty;

            // Refreshes entity.itemfilter before serializing. An expression with at least one
            // condition or nested expression overwrites it, and an empty expression leaves the
            // previous text. When FilterExpression was never read or set, the entry is set to
            // null.
            if (moConditionExpression != null)
            {
                if (moConditionExpression.ConditionExpressions.Count > 0 || moConditionExpression.Conditions.Count > 0)
                {
                    lsXML = ((IXMLSerializer)moConditionExpression).Serialize();
                    moProperties.Item("entity.itemfilter").Value = lsXML;
                }
            }
            else
            {
                moProperties.Item("entity.itemfilter").Value = null;
            }

			// The whole bag is returned every time, without the dirty check that the other two
			// classes apply.
			return ((IXMLSerializer)moProperties).Serialize();
		}
	}

	string IDispature.JobID
	{
		get
		{
			return ((int)meRSJobID).ToString();
		}
		set
		{
			// Text is parsed as Int32 and cast with no range check, so "3" becomes (RSJobIDEnum)3
			// whether or not such a member exists; non-numeric text throws.
			meRSJobID = (RSJobIDEnum)Convert.ToInt32(value);
		}
	}

	CPropertyBag IDispature.Properties
	{
		get
		{
			return moProperties;
		}
	}

	#endregion
}

/// <summary>
/// Summary description for CDispatureWorkflow.
/// </summary>
public class CDispatureWorkflow : IDispature
{
	private WkfJobIDEnum meWkfJobID;
	private CPropertyBag moProperties;

	public CDispatureWorkflow()
	{
		// Starts as jiNotSet until a caller assigns a job.
		meWkfJobID = WkfJobIDEnum.jiNotSet;

		moProperties = new CPropertyBag();

		// Both IDs are registered as integers with no value, so the setters below address existing
		// entries.
		moProperties.SetValueEx("workflow.id", (int)DataType.Integer, null);
		moProperties.SetValueEx("workflow.taskid", (int)DataType.Integer, null);

	}

	public int TaskID
	{
		get
		{
			// Empty text reads as 0; anything else is parsed as Int32.
			if (moProperties.GetValue("workflow.taskid") != String.Empty)
			{
				return Convert.ToInt32(moProperties.GetValue("workflow.taskid"));
			}
			else
			{
				return 0;
			}
		}
		set
		{
			moProperties.Item("workflow.taskid").Value = value.ToString();
		}
	}

	public int WorkflowID
	{
		get
		{
			// Follows the same rule as TaskID: empty text reads as 0.
			if (moProperties.GetValue("workflow.id") != String.Empty)
			{
				return Convert.ToInt32(moProperties.GetValue("workflow.id"));
			}
			else
			{
				return 0;
			}
		}
		set
		{
			moProperties.Item("workflow.id").Value = value.ToString();
		}
	}

	public WkfJobIDEnum JobID
	{
		get
		{
			return meWkfJobID;
		}
		set
		{
			meWkfJobID = value;
		}
	}

	/// <summary>
	/// A fixed ID, returned by both this member and the interface member.
	/// </summary>
	public string DispatureID
	{
		get
		{
			return "WORKFLOW_DISPATURE";
		}
	}

	public CPropertyBag Properties
	{
		get
		{
			return moProperties;
		}
	}

	#region IDispature Members

	string IDispature.DispatureID
	{
		get
		{
			return "WORKFLOW_DISPATURE";
		}
	}

	/// <summary>
	/// Public, so it also serves as IDispature.DispatureXML. Like the general dispatcher, it
	/// returns the whole bag when any entry has IsDirty equal to -1, and an empty string otherwise.
	/// </summary>
	public string DispatureXML
	{
		get
		{
			string lsXML = string.Empty;

			bool lbDirtyExist = false;
			foreach (dmsHelper.IPersistData io in moProperties)
			{
				if	( io.IsDirty == -1)
				{
					lbDirtyExist = true;
					break;
				}
			}
			if (lbDirtyExist)
			{
                lsXML = ((IXMLSerializer)moProperties).Serialize();
			}

			return lsXML;
		}
	}

	string IDispature.JobID
	{
		get
		{
			return ((int)meWkfJobID).ToString();
		}
		set
		{
			// Parsed as Int32 and cast straight to WkfJobIDEnum with no range check; the getter
			// turns it back into integer text.
			meWkfJobID = (WkfJobIDEnum)Convert.ToInt32(value);
		}
	}

	CPropertyBag IDispature.Properties
	{
		get
		{
			return moProperties;
		}
	}

	#endregion
}
}
