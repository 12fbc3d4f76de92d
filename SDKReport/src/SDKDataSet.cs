/*
 * Provides a DataSet that also implements the DevExpress IDataDictionary interface. Display names
 * come from the DataSet name, table names and column captions.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using DevExpress.Data;

namespace SDKReport
{
	/// <summary>
    /// IDMS SDK Report Data Set
	/// </summary>
	public class SDKDataSet : DataSet, IDataDictionary
	{

        #region Methods
        public SDKDataSet() : base()
		{
		}

		public SDKDataSet(string dataSetName) : base(dataSetName)
		{
		}
		protected SDKDataSet(SerializationInfo info, StreamingContext context) : base(info, context) 
        {
		}
		protected SDKDataSet(SerializationInfo info, StreamingContext context, bool ConstructSchema) : base(info, context, ConstructSchema)
		{
		}


		public string GetDataSourceDisplayName()
		{
			return this.DataSetName;
		}

		/// <summary>
		/// Splits the member path on dots. A single part gives the matching table's name, or the
		/// text as given; a longer path uses its first part as the table and its last as the
		/// column. For example, "Orders.Sub.Total" gives the caption of column Total, or "Total" if
		/// that column is missing.
		/// </summary>
		public string GetObjectDisplayName(string dataMember)
		{
			// A null or empty path, or a set with no tables, gives an empty name.
			if ((String.IsNullOrEmpty(dataMember)) || (this.Tables.Count == 0))
				return "";
			string[] obj = dataMember.Split('.');
			if (obj.Length == 1)
			{
				if (this.Tables.IndexOf(obj[0]) != -1)
					return this.Tables[obj[0]].TableName;
				return obj[0];
			}
			if (this.Tables[obj[0]].Columns.Contains(obj[obj.Length - 1]))
				return this.Tables[obj[0]].Columns[obj[obj.Length - 1]].Caption;
			return obj[obj.Length - 1];
        }
        #endregion
    }
}
