/*
 * Collects a table name and the fields of a table to be created, kept in the order they are added.
 * The read methods take a position in that order and throw for a position outside it.
 */
using System;
using System.Collections.Generic;
using dmsHelper;

namespace renvevex
{
	/// <summary>
	/// Summary description for CCreateTableArgs.
	/// </summary>
	internal class CCreateTableArgs : IArguments
	{
		string msTableName = string.Empty;
		List<FieldInfo> maFields = new List<FieldInfo>();
		private const int BLOCK_SIZE = 20;
		
		public int FieldCount { get { return this.maFields.Count; } }
		
		public string TableName { get { return this.msTableName; }  set { this.msTableName = value;} }

		public string FieldName(int plIndex)
		{
			return this.maFields[plIndex].FieldName;
		}
		public DBMainFieldTypeEnum FieldType(int plIndex)
		{
			return this.maFields[plIndex].FieldType;
		}
		public int FieldLength(int plIndex)
		{
			return this.maFields[plIndex].FieldLength;
		}
		public int FieldAttributes(int plIndex)
		{
			return this.maFields[plIndex].Attribute;
		}

		public object AddField(string psFieldName, DBMainFieldTypeEnum peFieldType, int plFieldLength, CreateFieldAttributeEnum peFieldAttribute)
		{
			FieldInfo loField = new FieldInfo();
			loField.Attribute = (int)peFieldAttribute;
			loField.FieldLength = plFieldLength;
			loField.FieldName= psFieldName;
			loField.FieldType = peFieldType;

			this.maFields.Add(loField);

			// FieldInfo is a struct, so the returned object is a boxed copy, and changing it does
			// not change the stored field.
			return loField;
		}

		public object RemoveField(string psFieldName)
		{
			// A name not in the list makes FindIndex return -1, and the indexer then throws
			// ArgumentOutOfRangeException. With duplicate names only the first is removed.
			int Index = this.maFields.FindIndex(loFieldInfo => loFieldInfo.FieldName == psFieldName);
			FieldInfo loFieldData = this.maFields[Index];
			this.maFields.RemoveAt(Index);
			return loFieldData;
		}

		struct FieldInfo
		{
			public string FieldName;
			public DBMainFieldTypeEnum FieldType;
			public int FieldLength;
			public int Attribute;
			
			public static FieldInfo CreateInstance()
			{
				FieldInfo loNewStruc = new FieldInfo();
				loNewStruc.FieldName = string.Empty;
				
				return loNewStruc;
			}
		}
	}
}
