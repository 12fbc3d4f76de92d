/*
 * Copies one data-list row into an entity. The row's OID becomes the entity Id, and each attribute
 * already in the entity's collection is filled from the column named by its KeyName.
 */
namespace LibDmsSvr20
{
	internal class CFillDataEntityStrategy : IFillStrategy
	{
		public void FillObject(object poMainObj, CDmsEntity poProxyObj)
		{
			string[] tmpErrPars = null;
			renvevex.CLookupValue oTmpLkupValue = null;
			
			// Any other row type raises a type-mismatch error that names the expected and actual
			// types, and the entity is left untouched.
			if (!(poMainObj is renvevex.CDataListItem))
			{
				tmpErrPars = new string[]{string.Empty, string.Empty};
				tmpErrPars[0] = "CDataListItem";
				tmpErrPars[1] = poMainObj.GetType().Name;
				modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CFillDataEntityStrategy: IFillStrategy_FillObject Sub", tmpErrPars);
				return;
            }
			renvevex.CDataListItem poDataListItem = (renvevex.CDataListItem) poMainObj;
			
			poProxyObj.Id = poDataListItem.OID;
			renvevex.IFieldValue oFieldValue = null;
			foreach (IAttribute oAttribute in poProxyObj.Attributes)
			{
				oFieldValue = poDataListItem.Columns[oAttribute.KeyName];
				if (!oFieldValue.IsNullValue)
				{
					// The string check runs first, so a string-valued attribute on an object-link
					// column receives text rather than the linked entity id.
					if (oAttribute.Value is string)
					{
						oAttribute.Value = oFieldValue.ToString;
					}
					else if (oFieldValue.FieldType == renvevex.DBFieldTypeEnum.ftObjectLink)
					{
						oTmpLkupValue = (renvevex.CLookupValue) poDataListItem.Columns[oAttribute.KeyName];
						oAttribute.Value = oTmpLkupValue.Value.EntityID;
						oTmpLkupValue = null;
					}
					else
					{
						oAttribute.Value = oFieldValue.ToString;
					}
				}
				else
				{
					oAttribute.IsNullValue = true;
				}
			}
		}
		public CFillDataEntityStrategy()
		{
		}
	}
}
