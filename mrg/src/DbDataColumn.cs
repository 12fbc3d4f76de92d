/*
 * Holds the short form of a column used by a data set: its name, data type group and list
 * position, set together by Init. GetString writes them as one delimited line in the order name,
 * group, position, and DbDataSet.ColumnSetFormat reads the name first and the group second from
 * such fields.
 */
using System.Linq;
using System.Text;


namespace mrg
{
	public class DbDataColumn
	{
		private string msColumnName = string.Empty;
		private int mlDataTypeGroup = 0;
		private int mlListOrder = 0;

		public string ColumnName
        {
			get
            {
				return(msColumnName);
			}
		}

		public int DataTypeGroup
		{
			get
            {
				return(mlDataTypeGroup);
			}
		}

		public int ListOrder
		{
            get
            {
				return(mlListOrder);
			}
		}

        public void Init(string psColumnName, int plDataTypeGroup, int plPosition)
        {
			msColumnName = psColumnName;
			mlDataTypeGroup = plDataTypeGroup;
			mlListOrder = plPosition;
		}

        public string GetString(string psColumnDelimiter)
        {
			var loBuffer = new System.Text.StringBuilder();
	
			loBuffer.Append(msColumnName);
			loBuffer.Append(psColumnDelimiter);
			loBuffer.Append(mlDataTypeGroup.ToString());
			loBuffer.Append(psColumnDelimiter);
			loBuffer.Append(mlListOrder.ToString());

			return(loBuffer.ToString());
		}
	}
}
