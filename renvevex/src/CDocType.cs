/*
 * A document of a document type: a CDocument plus the custom columns of its type's table, one
 * typed value per custom, non-virtual field of the type's schema. The values load from the same
 * row as the document (the typed views join the type's table) and are written to the type's table,
 * keyed by the document ID, after the document row.
 */
using System;
using System.Collections.Generic;
using System.Data;

using dmsHelper;

namespace renvevex
{
    public class CDocType : CDocument, IPersistData
    {
        private CEntity moEntity;
        private CFieldValueList moColumns = new CFieldValueList();

        public CFieldValueList Columns
        {
            get { return moColumns; }
        }

        /// <summary>
        /// Takes the type's schema and makes one empty value per custom, non-virtual field.
        /// </summary>
        internal void LoadSchema(CEntity poEntity)
        {
            moEntity = poEntity;
            SetDocumentTypeCode(poEntity.EntityTypeCode);
            ResetTypeChange();
            moColumns = new CFieldValueList();
            CLoadAttributeInitArgs loInitArg = new CLoadAttributeInitArgs();
            loInitArg.EditMonitor = moDocBase.EditMonitor;

            foreach (IField loAttr in poEntity.Attributes)
            {
                if (!loAttr.IsCustomField || loAttr.IsVirtual)
                {
                    continue;
                }
                ISerializable loValue = NewValue(loAttr.FieldType);
                if (loValue == null)
                {
                    continue;
                }
                loInitArg.AttributeMetadata = loAttr;
                loValue.Deserialize(loInitArg);
                moColumns.AddColumn((IFieldValue)loValue, loAttr.SchemaName);
            }
        }

        private void ResetTypeChange()
        {
            ((IPersistData)moDocBase).ResetDirty();
        }

        private static ISerializable NewValue(DBFieldTypeEnum peFieldType)
        {
            switch (peFieldType)
            {
                case DBFieldTypeEnum.ftInteger: return new CIntegerValue();
                case DBFieldTypeEnum.ftCurrency: return new CCurrencyValue();
                case DBFieldTypeEnum.ftDouble: return new CDoubleValue();
                case DBFieldTypeEnum.ftDate: return new CDateValue();
                case DBFieldTypeEnum.ftTime: return new CTimeValue();
                case DBFieldTypeEnum.ftDateTime: return new CDateTimeValue();
                case DBFieldTypeEnum.ftYesNo: return new CYesNoValue();
                case DBFieldTypeEnum.ftLookup: return new CLookupValue();
                case DBFieldTypeEnum.ftPicklist: return new CPickListValue();
                case DBFieldTypeEnum.ftBitMask: return new CBitMaskValue();
                case DBFieldTypeEnum.ftSmallText:
                case DBFieldTypeEnum.ftLargeText: return new CStringValue();
            }
            return null;
        }

        /// <summary>
        /// The stored form of a value, as CDataListItem stores the same field types: null, a
        /// lookup's entity ID, a date, a yes/no flag, a bit mask (0 when empty), a pick list as
        /// "|a|b|", else the value's text.
        /// </summary>
        private static object DBValue(IFieldValue poValue)
        {
            switch (poValue.FieldType)
            {
                case DBFieldTypeEnum.ftBitMask: return poValue.IsNullValue ? "0" : poValue.ToString;
                case DBFieldTypeEnum.ftYesNo: return ((CYesNoValue)poValue).Value;
            }
            if (poValue.IsNullValue)
            {
                return null;
            }
            switch (poValue.FieldType)
            {
                case DBFieldTypeEnum.ftLookup: return ((CLookupValue)poValue).Value.EntityID;
                case DBFieldTypeEnum.ftDate: return ((CDateValue)poValue).Value;
                case DBFieldTypeEnum.ftTime: return ((CTimeValue)poValue).Value;
                case DBFieldTypeEnum.ftDateTime: return ((CDateTimeValue)poValue).Value;
                case DBFieldTypeEnum.ftPicklist: return "|" + poValue.ToString.Replace(";", "|") + "|";
            }
            return poValue.ToString;
        }

        void IPersistData.Load(IArguments poArgument)
        {
            ((IPersistData)moDocBase).Load(poArgument);
            if (!(poArgument is CLoadFromDataset))
            {
                return;
            }
            DataRow loRow = ((CLoadFromDataset)poArgument).Fields;
            CLoadAttributeArgs loArgs = new CLoadAttributeArgs();
            foreach (IFieldValue loAttr in moColumns)
            {
                if (!loRow.Table.Columns.Contains(loAttr.SchemaName))
                {
                    continue;
                }
                if (loAttr.FieldType == DBFieldTypeEnum.ftLookup && loRow[loAttr.SchemaName] != DBNull.Value)
                {
                    CEntityProxy loProxy = new CEntityProxy();
                    loProxy.EntityID = Convert.ToInt32(loRow[loAttr.SchemaName]);
                    loProxy.EntityIDName = loRow.Table.Columns.Contains(loAttr.SchemaName + "Name") ? Convert.ToString(loRow[loAttr.SchemaName + "Name"]) : string.Empty;
                    loArgs.Value = loProxy;
                }
                else
                {
                    loArgs.Value = loRow[loAttr.SchemaName] == DBNull.Value ? null : loRow[loAttr.SchemaName];
                }
                ((ISerializable)loAttr).Deserialize(loArgs);
            }
        }

        void IPersistData.Insert(bool pbValidate)
        {
            IPersistContext loCtx = ((IPersistData)moDocBase).PersistContext;
            ((IPersistData)moDocBase).Insert(pbValidate);
            if (moEntity == null || moDocBase.OID == 0)
            {
                return;
            }

            List<string> loCols = new List<string>();
            CPassThroughQuery loCmd = new CPassThroughQuery();
            loCols.Add(moEntity.Attributes.PrimaryKey.SchemaName);
            loCmd.Parameters.Add(moDocBase.OID);
            foreach (IFieldValue loValue in moColumns)
            {
                loCols.Add(loValue.SchemaName);
                loCmd.Parameters.Add(DBValue(loValue));
            }
            loCmd.SQL = " INSERT INTO " + moEntity.SchemaName + " (" + string.Join(",", loCols) + ") VALUES (" + string.Join(",", loCols.ConvertAll(c => "?")) + ")";
            loCtx.ExecuteNonQuery(loCmd);
        }

        void IPersistData.Update(bool pbValidate)
        {
            IPersistContext loCtx = ((IPersistData)moDocBase).PersistContext;
            ((IPersistData)moDocBase).Update(pbValidate);
            if (moEntity == null)
            {
                return;
            }

            List<string> loSets = new List<string>();
            CPassThroughQuery loCmd = new CPassThroughQuery();
            foreach (IFieldValue loValue in moColumns)
            {
                if (loValue.IsValueSet)
                {
                    loSets.Add(loValue.SchemaName + " = ?");
                    loCmd.Parameters.Add(DBValue(loValue));
                }
            }
            if (loSets.Count == 0)
            {
                return;
            }
            loCmd.SQL = " UPDATE " + moEntity.SchemaName + " SET " + string.Join(",", loSets) + " WHERE " + moEntity.Attributes.PrimaryKey.SchemaName + " = ?";
            loCmd.Parameters.Add(moDocBase.OID);
            loCtx.ExecuteNonQuery(loCmd);
        }
    }
}
